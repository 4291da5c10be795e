/*
 * Hands mouse and touch presses on this object to the input master's fallback handler, claiming
 * the input for that handler when a press begins and releasing it when the press ends.
 */
using UnityEngine;

public class MoveCamera : IInputModule
{
	private ModularInputHandler mPropHandler;
	private InputHandler mCameraHandler;
	
	public override bool WantsToClaim()
	{
		return true;
	}
	
	/// <summary>
	/// Looks the handlers up on first use and caches them.
	/// </summary>
	private void GetComponents()
	{
		if(mPropHandler == null)
		{
			mPropHandler = GetComponent<ModularInputHandler>();
		}
		
		if(mCameraHandler == null)
		{
			mCameraHandler = GlobalGameObjects.InputMaster.GetFallbackInputHandler();
		}
	}
	
	public override bool GamePadBegin(int index)
	{
		GetComponents();
		
		return base.GamePadBegin (index);
	}

	public override bool MouseBegin(int mouseBtn)
	{
		GetComponents();

		// Without a fallback handler the press is left unclaimed.
		if(mCameraHandler != null)
		{
			mCameraHandler.ClaimMouseInput(mouseBtn);
			GlobalGameObjects.InputMaster.ClaimInputHandler(mCameraHandler);
		}
		return false;
	}

	public override bool TouchBegin(int fingerId)
	{
		GetComponents();

		Touch t;
		// The claim is skipped when the fallback handler is missing or the finger can't be found.
		if(mCameraHandler != null && Helper.GetTouchByFingerId(fingerId, out t))
		{
			mCameraHandler.ClaimTouch(t);
			GlobalGameObjects.InputMaster.ClaimInputHandler(mCameraHandler);
		}
		return false;
	}
	
	public override bool MouseEnded (int mouseBtn, bool justCleanUp)
	{
		mCameraHandler.ReleaseMouseInput(mouseBtn);
		GlobalGameObjects.InputMaster.ReleaseClaimedInput(mCameraHandler);
		return false;
	}
	
	public override bool TouchEnded (int fingerId, Touch t, bool justCleanUp)
	{
		mCameraHandler.ReleaseTouchInput(fingerId);
		GlobalGameObjects.InputMaster.ReleaseClaimedInput(mCameraHandler);
		return false;
	}
	
	/// <summary>
	/// Drops every input the fallback handler holds and releases its claim.
	/// </summary>
	public void ReleaseCamera()
	{
		if(mCameraHandler != null)
		{
			mCameraHandler.ReleaseAllInputs(false);
			GlobalGameObjects.InputMaster.ReleaseClaimedInput(mCameraHandler);
		}
	}
}
