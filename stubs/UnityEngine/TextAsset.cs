// Stand-in for the Unity engine's TextAsset: a text file loaded through Resources.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal string mText;

		public string text
		{
			get { return mText; }
		}
	}
}
