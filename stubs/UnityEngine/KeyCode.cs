// Stand-in for the Unity engine's KeyCode: the keys the game names and the keys the host gives its
// cheats (and None, the value of an unassigned key field), with the engine's numbers.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Escape = 27,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		H = 104,
		I = 105,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		Keypad0 = 256,
		Keypad1 = 257,
		Keypad2 = 258,
		Keypad3 = 259,
		KeypadDivide = 267,
		KeypadMinus = 269,
		KeypadPlus = 270,
		PageDown = 281,
		F1 = 282,
		F11 = 292,
		F12 = 293,
		F15 = 296,
		Menu = 319
	}
}
