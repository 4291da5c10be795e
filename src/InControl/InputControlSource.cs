/*
 * Base for sources that report a device control's analog value and its pressed state.
 */
namespace InControl
{
    public abstract class InputControlSource
    {
        public abstract float GetValue(InputDevice inputDevice);

        public abstract bool GetState(InputDevice inputDevice);
    }
}
