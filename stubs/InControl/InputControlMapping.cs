// Stand-in for InControl's InputControlMapping: a profile's rule that one source of the joystick
// drives one control of the device.
namespace InControl
{
	public class InputControlMapping
	{
		public string Handle;
		public UnityJoystickSource Source;
		public InputControlType Target;
	}
}
