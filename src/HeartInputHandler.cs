/*
 * Flying input handler with priority 100 that reports the heart highlight mask.
 */
using UnityEngine;
public class HeartInputHandler : FlyingInputHandler,Highlightable
{

	protected override void Start(){
		base.Start();
		mPriority = 100f;
	}

	public int GetHighlightMask(){
		return HighlightProperties.HIGHLIGHT_HEART;
	}

	
}
