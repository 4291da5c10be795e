/*
 * Each frame, logs every analog axis 0–19 on joysticks 1–10 whose absolute value exceeds 0.1, and
 * every joystick button 0–19 held down.
 */
using UnityEngine;

public class GamePadInputLogger : MonoBehaviour
{	
	// Update is called once per frame
	void Update () 
	{
		for(int i = 1; i <= 10; i++)
		{
			for(int j = 0; j < 20; j++)
			{
				string axis = "joystick " + i + " analog " + j;
				if (Mathf.Abs(Input.GetAxis(axis)) > 0.1f)
				{
					Debug.Log("axis : " + axis + " " + Input.GetAxis(axis));
				}
			}
		}
		
		for (int btn = 0; btn < 20; ++btn)
		{						
			string strButton = "Joystick Button " + btn;
			if ( Input.GetButton(strButton) )
			{
				Debug.Log ("button : " + strButton);
			}				
		}
	}
}
