// Stand-in for the Unity engine's Input class: the device. Nothing is read from hardware; the host
// sets touches, keys, axes and joysticks through the Set.../Begin.../End.../Tap... methods below (the
// device has no mouse and lies still), and the frame loop calls NextFrame() at the end of every
// frame, so a "Down"/"Up" state and a touch's Began/Ended phase last exactly one frame, as on the
// device.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static List<Touch> mTouches = new List<Touch>();

		private static Vector3 mMousePosition = Vector3.zero;
		private static bool mMousePresent = false;
		private static bool[] mMouseHeld = new bool[3];
		private static bool[] mMouseHeldLastFrame = new bool[3];

		private static HashSet<KeyCode> mKeysHeld = new HashSet<KeyCode>();
		private static HashSet<KeyCode> mKeysHeldLastFrame = new HashSet<KeyCode>();
		private static HashSet<KeyCode> mKeysToRelease = new HashSet<KeyCode>();

		private static HashSet<string> mButtonsHeld = new HashSet<string>();
		private static HashSet<string> mButtonsHeldLastFrame = new HashSet<string>();

		private static Dictionary<string, float> mAxes = new Dictionary<string, float>();

		// Joysticks are numbered from 1 as in the engine's axis and button names.
		private static List<string> mJoystickNames = new List<string>();

		private static Vector3 mAcceleration = Vector3.zero;

		// --- read by the game ---

		public static int touchCount
		{
			get { return mTouches.Count; }
		}

		public static Touch[] touches
		{
			get { return mTouches.ToArray(); }
		}

		public static Touch GetTouch(int index)
		{
			return mTouches[index];
		}

		public static Vector3 mousePosition
		{
			get { return mMousePosition; }
		}

		public static bool mousePresent
		{
			get { return mMousePresent; }
		}

		public static bool GetMouseButton(int button)
		{
			return mMouseHeld[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return mMouseHeld[button] && !mMouseHeldLastFrame[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return !mMouseHeld[button] && mMouseHeldLastFrame[button];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return mKeysHeld.Contains(key) && !mKeysHeldLastFrame.Contains(key);
		}

		/// <summary>
		/// Keys by name; "joystick N button M" and "joystick button M" (any joystick) are the
		/// joystick buttons.
		/// </summary>
		public static bool GetKey(string name)
		{
			return mButtonsHeld.Contains(ButtonName(name));
		}

		public static bool GetButton(string buttonName)
		{
			return mButtonsHeld.Contains(ButtonName(buttonName));
		}

		public static bool GetButtonDown(string buttonName)
		{
			string name = ButtonName(buttonName);
			return mButtonsHeld.Contains(name) && !mButtonsHeldLastFrame.Contains(name);
		}

		public static bool GetButtonUp(string buttonName)
		{
			string name = ButtonName(buttonName);
			return !mButtonsHeld.Contains(name) && mButtonsHeldLastFrame.Contains(name);
		}

		/// <summary>
		/// An axis the host has not set reads 0, as an axis at rest. Axes of joysticks are named
		/// "joystick N analog M".
		/// </summary>
		public static float GetAxis(string axisName)
		{
			float value;
			return mAxes.TryGetValue(axisName.ToLowerInvariant(), out value) ? value : 0f;
		}

		public static string[] GetJoystickNames()
		{
			return mJoystickNames.ToArray();
		}

		public static Vector3 acceleration
		{
			get { return mAcceleration; }
		}

		// --- set by the host ---

		/// <summary>
		/// A finger touches the screen: the touch is in phase Began for this frame. As on a touch
		/// device, the mouse position is where the last finger touched.
		/// </summary>
		public static void BeginTouch(int fingerId, Vector2 position)
		{
			mMousePosition = position;
			int index = FindTouch(fingerId);
			Touch touch = new Touch(fingerId, position, TouchPhase.Began);
			if (index < 0)
			{
				mTouches.Add(touch);
			}
			else
			{
				mTouches[index] = touch;
			}
		}

		/// <summary>
		/// The finger moves: phase Moved unless it began this frame.
		/// </summary>
		public static void MoveTouch(int fingerId, Vector2 position)
		{
			int index = FindTouch(fingerId);
			if (index < 0)
			{
				BeginTouch(fingerId, position);
				return;
			}
			mMousePosition = position;
			Touch touch = mTouches[index];
			touch.position = position;
			if (touch.phase != TouchPhase.Began)
			{
				touch.phase = TouchPhase.Moved;
			}
			mTouches[index] = touch;
		}

		/// <summary>
		/// The finger lifts: phase Ended for this frame, then the touch is gone.
		/// </summary>
		public static void EndTouch(int fingerId)
		{
			SetTouchPhase(fingerId, TouchPhase.Ended);
		}

		/// <summary>
		/// A key pressed and let go: down this frame, up the next. The engine never reports None
		/// (no key) as pressed.
		/// </summary>
		public static void TapKey(KeyCode key)
		{
			if (key != KeyCode.None)
			{
				mKeysHeld.Add(key);
				mKeysToRelease.Add(key);
			}
		}

		public static void SetButton(string buttonName, bool held)
		{
			string name = ButtonName(buttonName);
			if (held)
			{
				mButtonsHeld.Add(name);
			}
			else
			{
				mButtonsHeld.Remove(name);
			}
		}

		public static void SetAxis(string axisName, float value)
		{
			mAxes[axisName.ToLowerInvariant()] = value;
		}

		/// <summary>
		/// Plugs in joystick number (from 1) under a name; an empty name is a free slot, as the
		/// engine reports an unplugged joystick.
		/// </summary>
		public static void SetJoystick(int joystick, string name)
		{
			while (mJoystickNames.Count < joystick)
			{
				mJoystickNames.Add(string.Empty);
			}
			mJoystickNames[joystick - 1] = name;
		}

		public static void SetJoystickAxis(int joystick, int analog, float value)
		{
			SetAxis("joystick " + joystick + " analog " + analog, value);
		}

		public static void SetJoystickButton(int joystick, int button, bool held)
		{
			SetButton("joystick " + joystick + " button " + button, held);
			// "joystick button N" is the button on any joystick.
			bool anyHeld = held;
			for (int i = 1; i <= mJoystickNames.Count && !anyHeld; i++)
			{
				anyHeld = mButtonsHeld.Contains("joystick " + i + " button " + button);
			}
			SetButton("joystick button " + button, anyHeld);
		}

		/// <summary>
		/// Called by the frame loop at the end of every frame: this frame's states become the
		/// previous frame's, ended touches go, the others hold still until moved again.
		/// </summary>
		public static void NextFrame()
		{
			for (int i = mTouches.Count - 1; i >= 0; i--)
			{
				Touch touch = mTouches[i];
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					mTouches.RemoveAt(i);
					continue;
				}
				touch.phase = TouchPhase.Stationary;
				mTouches[i] = touch;
			}

			for (int i = 0; i < mMouseHeld.Length; i++)
			{
				mMouseHeldLastFrame[i] = mMouseHeld[i];
			}

			mKeysHeldLastFrame = new HashSet<KeyCode>(mKeysHeld);
			foreach (KeyCode key in mKeysToRelease)
			{
				mKeysHeld.Remove(key);
			}
			mKeysToRelease.Clear();

			mButtonsHeldLastFrame = new HashSet<string>(mButtonsHeld);
		}

		private static string ButtonName(string name)
		{
			return name.ToLowerInvariant();
		}

		private static int FindTouch(int fingerId)
		{
			for (int i = 0; i < mTouches.Count; i++)
			{
				if (mTouches[i].fingerId == fingerId)
				{
					return i;
				}
			}
			return -1;
		}

		private static void SetTouchPhase(int fingerId, TouchPhase phase)
		{
			int index = FindTouch(fingerId);
			if (index >= 0)
			{
				Touch touch = mTouches[index];
				touch.phase = phase;
				mTouches[index] = touch;
			}
		}
	}
}
