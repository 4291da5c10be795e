/*
 * Baby variant: skips base Start, ignores resizing and always reports minimum wool.
 */
using UnityEngine;
public class WoolSizeControllerBaby : WoolSizeController {
	protected override void Start () {
	}
	
	public override float SetWoolSize(WoolSize newSize, bool showAnimation){
		return 0f;
	}
	
	public override WoolSize GetWoolSize(){
		return WoolSize.kSizeMinimum;
	}
}
