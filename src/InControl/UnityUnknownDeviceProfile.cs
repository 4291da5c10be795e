/*
 * Defines a marker attribute and a fallback input profile for unrecognized joysticks. The profile
 * maps 20 analog axes and 20 buttons directly onto the numbered generic controls.
 */
using System;


namespace InControl
{

	public sealed class AutoDiscover : Attribute
	{
		public AutoDiscover()
		{
		}
	}


	public class UnityUnknownDeviceProfile : UnityInputDeviceProfile
	{
		public UnityUnknownDeviceProfile( string joystickName )
		{
			Name = "Unknown Device";

			// An empty joystick name leaves just "Unknown Device".
			if (joystickName != string.Empty)
			{
				Name += " (" + joystickName + ")";
			}
				
			Meta = string.Empty;

			Sensitivity = 1.0f;
			LowerDeadZone = 0.2f;

			SupportedPlatforms = null;

			JoystickNames = new string[] {
				joystickName
			};

			AnalogMappings = new InputControlMapping[20];
			for (int i = 0; i < 20; i++)
			{
				// Targets rely on Analog0 and Button0 onward being consecutive enum values, e.g. i
				// = 3 maps to Analog0 + 3.
				AnalogMappings[i] = new InputControlMapping {
					Handle = "Analog " + i,
					Source = Analog( i ),
					Target = (InputControlType) ((int) InputControlType.Analog0 + i)
				};
			}

			ButtonMappings = new InputControlMapping[20];
			for (int i = 0; i < 20; i++)
			{
				ButtonMappings[i] = new InputControlMapping {
					Handle = "Button " + i,
					Source = Button( i ),
					Target = (InputControlType) ((int) InputControlType.Button0 + i)
				};
			}
		}

		public override bool IsKnown { get { return false; } }
	}
}
