/*
 * Carries a touch position as a 2D vector, which is zero by default.
 */
using UnityEngine;

public class TouchInformation
{
	//	 ====================
	//	     Variables
	//	 ====================
	
	public          Vector2         position;
	
	//	 ====================
	//	   Public Functions
	//	 ====================
	
	public TouchInformation(Vector2 pos, float t)
	{
		// The float argument is not stored.
		position = pos;
	}
	
	public TouchInformation()
	{
		position = Vector2.zero;
	}
}
