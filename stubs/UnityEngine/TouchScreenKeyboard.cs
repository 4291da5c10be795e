// Stand-in for the Unity engine's TouchScreenKeyboard: Open gives a keyboard that is active and
// holds its text, but no keyboard appears on screen and nobody types into it.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public string text { get; set; }

		public bool active { get; set; }

		public bool done { get; private set; }

		private TouchScreenKeyboard(string text)
		{
			this.text = text;
			active = true;
			done = false;
		}

		public static TouchScreenKeyboard Open(string text)
		{
			return new TouchScreenKeyboard(text);
		}

		/// <summary>
		/// No keyboard is ever drawn on the screen.
		/// </summary>
		public static bool visible
		{
			get { return false; }
		}
	}
}
