/*
 * Lets a button inside a ScrollAreaModule pass presses to the scroll area's handler, so a drag
 * starting on the button can scroll the area; presses outside the area's on-screen rectangle
 * return true without claiming anything.
 */
using UnityEngine;

public class ScrollableButton : IInputModule
{
	public  ScrollAreaModule scrollArea;
	
	protected override void Init()
	{
		base.Init();
		// Init runs after base.Start sets the default priority 0, so this gives 350, above popups.
		priority = Mathf.Max( priority, (int)InputPriorities.kPriorityPopup + 50 );
	}
	
	public override bool WantsToClaim()
	{
		return true;
	}
	
	public override bool MouseBegin(int mouseBtn)
	{
		if(scrollArea != null)
		{
			if(!scrollArea.IsValidInputPosition(Input.mousePosition))
				return true;
			scrollArea.ClaimMouse(mouseBtn);
		}
		return false;
	}
	
	public override bool MouseEnded (int mouseBtn, bool justCleanUp)
	{
		if(scrollArea != null)
		{
			scrollArea.ReleaseMouse(mouseBtn);
		}
		return false;
	}
	
	public override bool TouchBegin(int fingerId)
	{
		Touch t;
		if( scrollArea != null && Helper.GetTouchByFingerId(fingerId, out t) )
		{
			if(!scrollArea.IsValidInputPosition(t.position))
				return true;
			scrollArea.ClaimTouch(t);
		}
		return false;
	}
	
	public override bool TouchEnded (int fingerId, Touch t, bool justCleanUp)
	{
		if(scrollArea != null)
		{
			scrollArea.ReleaseTouch(fingerId);
		}
		return false;
	}
}
