/*
 * Taps, clicks and controller hits on this object all run TriggerBounce. It first looks for the
 * nearest available PlanController within a radius of 2 that can reach this Item, and interrupts
 * its plan. It then plays an optional 3D sound and either hands the bounce to a puddle mesh or
 * runs a 0.25 s tween. The tween swells the mesh shadow and can stretch child sprites vertically.
 * Start must run first, because it caches the mesh generator, the default shadow size and the
 * tween component that TriggerBounce uses.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/BounceMeshOnTap")]
public class BounceMeshOnTap : InputHandler 
{	
	public bool bounceChildren = false;
	public string soundGroup;

	private TweenComponent mTweenComponent;
	private MeshGenerator mMeshGenerator;	
	private Vector2 mShadowsize;
	

	#region MonoBehaviour
	
	protected override void Start()
	{
		base.Start();
		// ButtonInputHandler.Start raises a priority of exactly 100 to 10000, so an object that
		// also carries a button ends up outranking this value.
		mPriority = 100f;
		mMeshGenerator = GetComponent<MeshGenerator>();
		mShadowsize = mMeshGenerator.GetDefaultSize();
		
		mTweenComponent = gameObject.GetComponent<TweenComponent>();
		if (mTweenComponent == null)
		{
			mTweenComponent = gameObject.AddComponent<TweenComponent>();
		}
	}
	
	public override bool WantsToClaim()
	{
		return false;
	}
	
	#endregion
	
	
	#region private methods	
	
	private void UpdateScale(float value)
	{		
		// As value runs from 0 to 1, (1 - cos(2πv)) / 2 rises from 0 to 1 and falls back to 0, so
		// the scale starts and ends at 1 and peaks at 1.2 halfway through. For example, value 0.25
		// gives cos(π/2) = 0, so the term is 0.5 and the scale is 1.1.
		float effectiveValue = 1f + 0.2f * ((1f - Mathf.Cos(value * 2 * Mathf.PI)) / 2f);
			
		if (mMeshGenerator != null)
		{	
			//set shadow
			mMeshGenerator.shadowSize = effectiveValue * mShadowsize;
			mMeshGenerator.SetDirty();
		}
		
		if (bounceChildren)
		{
			Vector3 scale = new Vector3(1, effectiveValue, 1);
			
			foreach(SpriteRenderer childRenderer in GetComponentsInChildren<SpriteRenderer>())
			{
				// Only the children are stretched; the object's own renderer keeps its scale.
				if (childRenderer.gameObject == gameObject)
					continue;
					
				childRenderer.transform.localScale = scale;
			}
		}
	}
	
	#endregion
	
	#region public methods	
	
	/// <summary>
	/// Stops the running tween first, so repeated taps restart the bounce from the default shadow
	/// size.
	/// </summary>
	public void TriggerBounce()
	{
		StopAllCoroutines();
		
		Item item = GetComponent<Item>();
		
		//create cast around
		if (item != null)
		{	
			Collider[] hits = Physics.OverlapSphere(transform.position, 2f);
		
			PlanController closest = null;
			float dist = float.MaxValue;
			Vector3 planPosition = Vector3.zero;
		
			foreach(Collider col in hits)
			{
				PlanController controller = col.GetComponent<PlanController>();
				if (controller != null && controller.IsAvailable())
				{
					float newDist = (transform.position - controller.transform.position).sqrMagnitude;
					// Squared distance is enough to pick the nearest controller and avoids a
					// square root; GetTargetPosition writes the plan position through ref.
					if (newDist < dist && item.GetTargetPosition(controller, ref planPosition))
					{
						dist = newDist;
						closest = controller;
					}
				}
			}
		
			if (closest != null) 
			{
				closest.InterruptPlan(new TargetedItem<Item>(item, planPosition));
			}
		}

		
		//play soundeffect
		if (!string.IsNullOrEmpty(soundGroup))
		{
			MasterAudio.PlaySound3DAtVector3AndForget(soundGroup, transform.position);
		}
		
		//start bounce animation when not a puddle

		mTweenComponent.destroyOnFinish = false;

		if (mMeshGenerator == null)
			mMeshGenerator = GetComponent<MeshGenerator>();

		// Puddles run their own Bounce and skip the shadow tween entirely.
		if (mMeshGenerator is PuddleMeshGenerator)
		{
			((PuddleMeshGenerator)mMeshGenerator).Bounce();
			return;
		}


		// Uses the default shadow size as the base, so a bounce started mid-tween does not
		// compound the enlarged size.
		mShadowsize = mMeshGenerator.GetDefaultSize();
		// The linear 0.25 s tween feeds its progress from 0 to 1 into UpdateScale every step.
		StartCoroutine(mTweenComponent.Run(new Tween[]{
			new TweenValueCustom(new TweenValue.ProgressAction(this.UpdateScale), 0.25f, Tween.TweenType.kTweenLinear)
		}));
	}
	
	public override void HitTouch(int fingerId)
	{
		TriggerBounce();
	}
	
	public override void HitMouseInput(int buttonNumber)
	{
		TriggerBounce();	
	}

	public override void HitControllerInput(int number)
	{
		TriggerBounce();
	}
	#endregion
}
