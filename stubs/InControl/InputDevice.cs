// Stand-in for InControl's InputDevice: a joystick that InputManager attached, read through its
// profile. Each InputManager.Update sets the controls from the joystick's axes and buttons.
using System;
using UnityEngine;

namespace InControl
{
	/// <summary>
	/// Keeps one control for each InputControlType value, found by the enum's integer value, and
	/// Update refreshes them through the profile. Button mappings copy the source value as it is.
	/// Analog mappings drop the lower dead zone, rescale the rest, apply sensitivity, clamp to 0..1
	/// and keep the sign: with dead zone 0.2 and sensitivity 1, a reading of -0.6 gives -(0.4 /
	/// 0.8) = -0.5.
	/// </summary>
	public class InputDevice
	{
		UnityInputDeviceProfile mProfile;
		InputControl[] mControls;
		// Unity's joystick number (1 for the first) and the name it had when attached.
		internal int mJoystickNumber;
		internal string mJoystickName;

		public InputDevice(UnityInputDeviceProfile profile, int joystickNumber, string joystickName)
		{
			mProfile = profile;
			mJoystickNumber = joystickNumber;
			mJoystickName = joystickName;
			mControls = new InputControl[Enum.GetValues(typeof(InputControlType)).Length];
			for (int i = 0; i < mControls.Length; i++)
			{
				mControls[i] = new InputControl();
			}
		}

		public string Name
		{
			get { return mProfile.Name; }
		}

		public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
		public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
		public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
		public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }
		public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
		public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }
		public InputControl LeftStickButton { get { return GetControl(InputControlType.LeftStickButton); } }
		public InputControl RightStickButton { get { return GetControl(InputControlType.RightStickButton); } }
		public InputControl LeftStickX { get { return GetControl(InputControlType.LeftStickX); } }
		public InputControl LeftStickY { get { return GetControl(InputControlType.LeftStickY); } }
		public InputControl RightStickX { get { return GetControl(InputControlType.RightStickX); } }
		public InputControl RightStickY { get { return GetControl(InputControlType.RightStickY); } }
		public InputControl DPadX { get { return GetControl(InputControlType.DPadX); } }
		public InputControl DPadY { get { return GetControl(InputControlType.DPadY); } }
		public InputControl LeftTrigger { get { return GetControl(InputControlType.LeftTrigger); } }
		public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }

		public Vector2 LeftStickVector
		{
			get { return new Vector2(LeftStickX.Value, LeftStickY.Value); }
		}

		public Vector2 RightStickVector
		{
			get { return new Vector2(RightStickX.Value, RightStickY.Value); }
		}

		public Vector2 DPadVector
		{
			get { return new Vector2(DPadX.Value, DPadY.Value); }
		}

		InputControl GetControl(InputControlType type)
		{
			return mControls[(int)type];
		}

		internal void Update()
		{
			foreach (InputControlMapping mapping in mProfile.AnalogMappings)
			{
				float value = mapping.Source.GetValue(this);
				float magnitude = Mathf.Clamp01((Mathf.Abs(value) - mProfile.LowerDeadZone) / (1f - mProfile.LowerDeadZone));
				GetControl(mapping.Target).SetValue(Mathf.Sign(value) * Mathf.Clamp01(magnitude * mProfile.Sensitivity));
			}
			foreach (InputControlMapping mapping in mProfile.ButtonMappings)
			{
				GetControl(mapping.Target).SetValue(mapping.Source.GetValue(this));
			}
		}
	}
}
