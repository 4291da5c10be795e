// Stand-in for the gamepad profiles that come with InControl: one profile, for the common pad
// layout under the joystick names below. Buttons: 0-3 A B X Y (Action1-4), 4-5 bumpers, 8-9 stick
// buttons. Axes: analog 0-1 left stick, 3-4 right stick, 5-6 d-pad, 8-9 triggers; a stick's or the
// d-pad's Y reads positive upwards.
namespace InControl
{
	public class UnityGamepadProfile : UnityInputDeviceProfile
	{
		public UnityGamepadProfile()
		{
			Name = "Gamepad";
			Meta = "Gamepad with the common layout";
			Sensitivity = 1f;
			LowerDeadZone = 0.2f;
			JoystickNames = new string[] {
				"Controller (XBOX 360 For Windows)",
				"Xbox 360 Controller"
			};

			AnalogMappings = new InputControlMapping[] {
				new InputControlMapping { Handle = "Left Stick X", Source = Analog(0), Target = InputControlType.LeftStickX },
				new InputControlMapping { Handle = "Left Stick Y", Source = Analog(1), Target = InputControlType.LeftStickY },
				new InputControlMapping { Handle = "Right Stick X", Source = Analog(3), Target = InputControlType.RightStickX },
				new InputControlMapping { Handle = "Right Stick Y", Source = Analog(4), Target = InputControlType.RightStickY },
				new InputControlMapping { Handle = "DPad X", Source = Analog(5), Target = InputControlType.DPadX },
				new InputControlMapping { Handle = "DPad Y", Source = Analog(6), Target = InputControlType.DPadY },
				new InputControlMapping { Handle = "Left Trigger", Source = Analog(8), Target = InputControlType.LeftTrigger },
				new InputControlMapping { Handle = "Right Trigger", Source = Analog(9), Target = InputControlType.RightTrigger }
			};

			ButtonMappings = new InputControlMapping[] {
				new InputControlMapping { Handle = "A", Source = Button(0), Target = InputControlType.Action1 },
				new InputControlMapping { Handle = "B", Source = Button(1), Target = InputControlType.Action2 },
				new InputControlMapping { Handle = "X", Source = Button(2), Target = InputControlType.Action3 },
				new InputControlMapping { Handle = "Y", Source = Button(3), Target = InputControlType.Action4 },
				new InputControlMapping { Handle = "Left Bumper", Source = Button(4), Target = InputControlType.LeftBumper },
				new InputControlMapping { Handle = "Right Bumper", Source = Button(5), Target = InputControlType.RightBumper },
				new InputControlMapping { Handle = "Left Stick Button", Source = Button(8), Target = InputControlType.LeftStickButton },
				new InputControlMapping { Handle = "Right Stick Button", Source = Button(9), Target = InputControlType.RightStickButton }
			};
		}
	}
}
