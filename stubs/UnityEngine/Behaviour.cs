// Stand-in for the Unity engine's Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool mEnabled = true;

		// A MonoBehaviour of an active object gets OnEnable / OnDisable as the flag changes.
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled != value)
				{
					mEnabled = value;
					EngineLoop.EnabledChanged(this);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return mEnabled && mGameObject.IsLive; }
		}
	}
}
