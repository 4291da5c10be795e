// Stand-in for InControl's InputControl: one button or axis of a device, set by each
// InputManager.Update from the device's joystick. A button reads 1 while held, else 0.
namespace InControl
{
	public class InputControl
	{
		float mValue;
		bool mHasChanged;

		public float Value
		{
			get { return mValue; }
		}

		// True after an update that changed the value.
		public bool HasChanged
		{
			get { return mHasChanged; }
		}

		internal void SetValue(float value)
		{
			mHasChanged = value != mValue;
			mValue = value;
		}

		public static implicit operator float(InputControl control)
		{
			return control.mValue;
		}
	}
}
