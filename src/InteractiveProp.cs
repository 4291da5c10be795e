using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// The part of a prop that reacts when tapped, or when a rolling sheep bumps into the prop: it plays
/// its animation from the start together with its sound.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/InteractiveProp")]
public class InteractiveProp : IInputModule
{
	public string animationName = string.Empty;
	public string soundGroup = string.Empty;

	private Animator mAnimator;

	public override void HitTouch(int fingerId)
	{
		OnTapped();
	}

	public override void HitControllerInput(int number)
	{
		OnTapped();
	}

	public override void HitMouseInput(int buttonNumber)
	{
		OnTapped();
	}

	public void OnTapped()
	{
		// Looked up on first use, because a sheep can bump into the prop before Start ran.
		if (mAnimator == null)
		{
			mAnimator = GetComponentInChildren<Animator>();
		}

		if (mAnimator != null && !string.IsNullOrEmpty(animationName))
		{
			mAnimator.Play(animationName, 0, 0f);
		}

		if (!string.IsNullOrEmpty(soundGroup))
		{
			MasterAudio.PlaySound3DAtVector3AndForget(soundGroup, transform.position);
		}
	}
}
