// Stand-in for the Unity engine's bridge to the device's Java side (AndroidJavaClass). There is no
// Java side here: static calls do nothing and return the type's default value.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string mClassName;

		public AndroidJavaClass(string className)
		{
			mClassName = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return default(ReturnType);
		}
	}
}
