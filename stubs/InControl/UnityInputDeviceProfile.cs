// Stand-in for InControl's UnityInputDeviceProfile: how the joysticks of the names it lists are
// read, as mappings from joystick axes and buttons to the device's controls. Analog values within
// LowerDeadZone of rest read 0; the rest of the range is spread over 0 to 1 and scaled by
// Sensitivity.
namespace InControl
{
	public class UnityInputDeviceProfile
	{
		public string Name;
		public string Meta;
		public float Sensitivity = 1f;
		public float LowerDeadZone;
		public string[] SupportedPlatforms;
		public string[] JoystickNames;
		public InputControlMapping[] AnalogMappings;
		public InputControlMapping[] ButtonMappings;

		// A known profile serves the joysticks it names; an unknown one is made for a joystick that
		// no known profile names.
		public virtual bool IsKnown
		{
			get { return true; }
		}

		protected static UnityJoystickSource Analog(int index)
		{
			return new UnityJoystickSource(index, false);
		}

		protected static UnityJoystickSource Button(int index)
		{
			return new UnityJoystickSource(index, true);
		}
	}
}
