// Stand-in for InControl's Unity input sources: what a mapping reads, one analog axis or one
// button of the device's joystick, through UnityEngine.Input under Unity's names
// ("joystick 1 analog 0", "joystick 1 button 0"). (The game's InputControlSource lives in the
// game's assembly, which this one cannot see.)
using UnityEngine;

namespace InControl
{
	public class UnityJoystickSource
	{
		int mIndex;
		bool mIsButton;

		public UnityJoystickSource(int index, bool isButton)
		{
			mIndex = index;
			mIsButton = isButton;
		}

		public float GetValue(InputDevice device)
		{
			if (mIsButton)
			{
				return Input.GetKey("joystick " + device.mJoystickNumber + " button " + mIndex) ? 1f : 0f;
			}
			return Input.GetAxis("joystick " + device.mJoystickNumber + " analog " + mIndex);
		}
	}
}
