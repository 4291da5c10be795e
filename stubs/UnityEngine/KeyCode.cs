// Stand-in for the Unity engine's KeyCode: the keys the game names (and None, the value of an
// unassigned key field), with the engine's numbers.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Tab = 9,
		Escape = 27,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Keypad0 = 256,
		Keypad1 = 257,
		Keypad2 = 258,
		Keypad3 = 259,
		KeypadDivide = 267,
		KeypadMinus = 269,
		KeypadPlus = 270,
		PageDown = 281,
		F1 = 282,
		F15 = 296,
		Menu = 319
	}
}
