// Stand-in for the Unity engine's ScriptableObject: a data asset, loaded through Resources.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
