// Stand-in for the Unity engine's player loop: the scene's objects, the lifecycle messages,
// coroutines, Invoke, Destroy and level loading. The host drives it:
//   EngineLoop.RunFrame() / RunFrames(n)  run frames of kFrameTime seconds, scaled by Time.timeScale
//   EngineLoop.RegisterLevel(name, build) Application.LoadLevel... of that name calls build, which
//                                         creates the level's objects; their scripts wake (Awake,
//                                         OnEnable) once build returns, as when the engine loads
//                                         a scene, so each Awake finds all the level's objects
//   EngineLoop.SendApplicationPause(paused), SendApplicationQuit()
//                                         the device's messages, sent to the active scripts
//   EngineLoop.hasQuit                    true once the game has quit (Application.Quit or the host)
// Messages are methods found by name (public or not) on the scripts. A script added to an active
// object gets Awake and OnEnable at once, also outside a frame (objects the host creates). A frame
// runs: level loads, Start for new scripts, FixedUpdate steps (each followed by the trigger and
// collision messages, see PhysicsMessages), Update, Invokes and coroutines, LateUpdate, then the end
// of the frame (WaitForEndOfFrame, then the pending Destroys, then Input moves on to the next frame).
// An exception in one callback is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public const float kFrameTime = 1f / 30f;
		internal const float kFixedTime = 0.02f;

		class Invocation
		{
			public MonoBehaviour mOwner;
			public string mMethodName;
			public float mTime;
		}

		class LevelLoad
		{
			public string mName;
			public bool mAdditive;
			public AsyncOperation mOperation;
		}

		static readonly object[] sNoArguments = new object[0];
		static List<GameObject> sObjects = new List<GameObject>();
		// Scripts that had Awake, in that order: the order of Start, Update and LateUpdate.
		static List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static List<Coroutine> sCoroutines = new List<Coroutine>();
		static List<Invocation> sInvokes = new List<Invocation>();
		static List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Action> sLevels = new Dictionary<string, Action>();
		static List<LevelLoad> sLevelLoads = new List<LevelLoad>();
		static Dictionary<Type, Dictionary<string, MethodInfo>> sMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static float sFixedTimeLeft;
		static int sPhase;
		// While a level is built its scripts do not wake: they wake once all its objects exist.
		static bool sBuildingLevel;
		static bool sQuitRequested;
		static bool sQuit;

		public static bool hasQuit
		{
			get { return sQuit; }
		}

		public static void RegisterLevel(string name, Action build)
		{
			sLevels[name] = build;
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !sQuit; i++)
			{
				RunFrame();
			}
		}

		public static void RunFrame()
		{
			if (sQuit)
			{
				return;
			}
			Time.BeginFrame(kFrameTime);
			RunLevelLoads();
			for (int i = 0; i < sBehaviours.Count; i++)
			{
				MonoBehaviour mb = sBehaviours[i];
				if (!mb.mStarted && mb.mOnEnableCalled && !mb.mDestroyed)
				{
					mb.mStarted = true;
					Send(mb, "Start");
				}
			}
			for (sFixedTimeLeft += Time.deltaTime; sFixedTimeLeft >= kFixedTime; sFixedTimeLeft -= kFixedTime)
			{
				Time.sInFixedStep = true;
				SendToStarted("FixedUpdate");
				PhysicsMessages.Step();
				Time.sInFixedStep = false;
			}
			SendToStarted("Update");
			RunInvokes();
			RunCoroutines(false);
			Animator.Animate();
			SendToStarted("LateUpdate");
			RunCoroutines(true);
			RunDestroys();
			Input.NextFrame();
			sObjects.RemoveAll(go => go.mDestroyed);
			sBehaviours.RemoveAll(mb => mb.mDestroyed);
			sCoroutines.RemoveAll(c => c.mDone);
			if (sQuitRequested)
			{
				SendApplicationQuit();
			}
		}

		public static void SendApplicationPause(bool paused)
		{
			SendToLive("OnApplicationPause", paused);
		}

		public static void SendApplicationQuit()
		{
			if (!sQuit)
			{
				SendToLive("OnApplicationQuit");
				sQuit = true;
			}
		}

		internal static void RequestQuit()
		{
			sQuitRequested = true;
		}

		// ---- objects and the lifecycle

		internal static void AddSceneObject(GameObject go)
		{
			sObjects.Add(go);
		}

		// The objects of the scene (not templates), in the order they were made.
		internal static IEnumerable<GameObject> SceneObjects()
		{
			for (int i = 0; i < sObjects.Count; i++)
			{
				if (!sObjects[i].mDestroyed)
				{
					yield return sObjects[i];
				}
			}
		}

		internal static void ComponentAdded(Component component)
		{
			// A box collider added to an object takes the size of its mesh or sprite.
			BoxCollider box = component as BoxCollider;
			if (box != null)
			{
				box.FitToRenderer();
			}
			MonoBehaviour mb = component as MonoBehaviour;
			if (mb != null && component.mGameObject.IsLive && !sBuildingLevel)
			{
				WakeUp(mb);
			}
		}

		// Awake the first time, then OnEnable if the script is enabled and its object still active.
		static void WakeUp(MonoBehaviour mb)
		{
			if (!mb.mAwoken)
			{
				mb.mAwoken = true;
				sBehaviours.Add(mb);
				Send(mb, "Awake");
			}
			if (mb.mEnabled && !mb.mOnEnableCalled && !mb.mDestroyed && mb.mGameObject.IsLive)
			{
				mb.mOnEnableCalled = true;
				Send(mb, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (mb.mOnEnableCalled)
			{
				mb.mOnEnableCalled = false;
				Send(mb, "OnDisable");
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			MonoBehaviour mb = behaviour as MonoBehaviour;
			if (mb == null || mb.mDestroyed || !mb.mGameObject.IsLive)
			{
				return;
			}
			if (mb.mEnabled)
			{
				WakeUp(mb);
			}
			else
			{
				Disable(mb);
			}
		}

		internal static void ActivationChanged(GameObject go, bool live)
		{
			if (!live)
			{
				DeactivateTree(go);
			}
			else if (!sBuildingLevel)
			{
				ActivateTree(go);
			}
		}

		// Wakes the scripts of an object that became active, and of its active children.
		internal static void ActivateTree(GameObject go)
		{
			foreach (Component component in go.mComponents.ToArray())
			{
				MonoBehaviour mb = component as MonoBehaviour;
				if (mb != null && !mb.mDestroyed && go.IsLive)
				{
					WakeUp(mb);
				}
			}
			foreach (Transform child in go.mTransform.mChildren.ToArray())
			{
				if (child.mGameObject.IsLive)
				{
					ActivateTree(child.mGameObject);
				}
			}
		}

		// OnDisable for the scripts of an object that became inactive; their coroutines stop.
		static void DeactivateTree(GameObject go)
		{
			foreach (Component component in go.mComponents.ToArray())
			{
				MonoBehaviour mb = component as MonoBehaviour;
				if (mb != null)
				{
					Disable(mb);
					StopCoroutines(mb, c => true);
				}
			}
			foreach (Transform child in go.mTransform.mChildren.ToArray())
			{
				DeactivateTree(child.mGameObject);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			sDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			for (int i = 0; i < sDestroys.Count; i++)
			{
				if (sDestroys[i].Value <= Time.time)
				{
					Object obj = sDestroys[i].Key;
					sDestroys.RemoveAt(i--);
					DestroyNow(obj);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.mDestroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				if (go.IsLive)
				{
					DeactivateTree(go);
				}
				DestroyTree(go);
				Transform parent = go.mTransform.mParent;
				if (parent != null)
				{
					parent.mChildren.Remove(go.mTransform);
				}
			}
			else if (component is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (component != null)
			{
				DestroyComponent(component);
				component.mGameObject.mComponents.Remove(component);
			}
			else
			{
				obj.mDestroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component component in go.mComponents.ToArray())
			{
				DestroyComponent(component);
			}
			foreach (Transform child in go.mTransform.mChildren.ToArray())
			{
				DestroyTree(child.mGameObject);
			}
			go.mDestroyed = true;
		}

		static void DestroyComponent(Component component)
		{
			MonoBehaviour mb = component as MonoBehaviour;
			if (mb != null && !mb.mDestroyed)
			{
				Disable(mb);
				StopCoroutines(mb, c => true);
				CancelInvokes(mb, null);
				if (mb.mAwoken)
				{
					Send(mb, "OnDestroy");
				}
			}
			component.mDestroyed = true;
		}

		// ---- messages

		static void SendToStarted(string message)
		{
			int count = sBehaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = sBehaviours[i];
				if (mb.mStarted && mb.mOnEnableCalled && !mb.mDestroyed)
				{
					Send(mb, message);
				}
			}
		}

		static void SendToLive(string message, params object[] arguments)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				if (!mb.mDestroyed && mb.mGameObject.IsLive)
				{
					Send(mb, message, arguments);
				}
			}
		}

		// Calls the message if the script has it; a message returning IEnumerator (IEnumerator Start)
		// runs as a coroutine. An exception is logged.
		internal static void Send(MonoBehaviour mb, string message, params object[] arguments)
		{
			MethodInfo method = FindMethod(mb.GetType(), message, arguments.Length);
			if (method == null)
			{
				return;
			}
			try
			{
				IEnumerator routine = method.Invoke(mb, arguments) as IEnumerator;
				if (routine != null)
				{
					StartCoroutine(mb, routine, message);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// Calls a method by name (StartCoroutine(string)); its own exceptions reach the caller.
		internal static object Call(MonoBehaviour mb, string methodName, params object[] arguments)
		{
			MethodInfo method = FindMethod(mb.GetType(), methodName, arguments.Length);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			try
			{
				return method.Invoke(mb, arguments);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		// An instance method of that name and number of parameters, public or not, on the type or
		// its bases up to MonoBehaviour; cached per type.
		static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			Dictionary<string, MethodInfo> methods;
			if (!sMethods.TryGetValue(type, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				sMethods[type] = methods;
			}
			string key = name + "/" + parameterCount;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name == name && method.GetParameters().Length == parameterCount && !method.ContainsGenericParameters)
					{
						found = method;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}

		// ---- Invoke

		internal static void AddInvoke(MonoBehaviour mb, string methodName, float delay)
		{
			sInvokes.Add(new Invocation { mOwner = mb, mMethodName = methodName, mTime = Time.time + delay });
		}

		internal static void CancelInvokes(MonoBehaviour mb, string methodName)
		{
			sInvokes.RemoveAll(i => i.mOwner == (object)mb && (methodName == null || i.mMethodName == methodName));
		}

		static void RunInvokes()
		{
			foreach (Invocation invocation in sInvokes.ToArray())
			{
				if (invocation.mTime <= Time.time && sInvokes.Remove(invocation) && !invocation.mOwner.mDestroyed)
				{
					Send(invocation.mOwner, invocation.mMethodName);
				}
			}
		}

		// ---- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null || mb.mDestroyed)
			{
				return null;
			}
			if (!mb.mGameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine { mOwner = mb, mRoutine = routine, mMethodName = methodName };
			sCoroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
		{
			foreach (Coroutine coroutine in sCoroutines)
			{
				if (coroutine.mOwner == (object)mb && match(coroutine))
				{
					coroutine.mDone = true;
				}
			}
		}

		// Resumes the routine up to its next yield and notes what it waits for. A yielded IEnumerator
		// runs as a coroutine of its own; when a routine ends, those waiting on it go on at once.
		static void Step(Coroutine coroutine)
		{
			coroutine.mPhase = sPhase;
			bool more;
			try
			{
				more = coroutine.mRoutine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (coroutine.mDone)
			{
				return;
			}
			if (!more)
			{
				coroutine.mDone = true;
				foreach (Coroutine waiting in sCoroutines.ToArray())
				{
					if (!waiting.mDone && waiting.mWait == coroutine)
					{
						Step(waiting);
					}
				}
				return;
			}
			object wait = coroutine.mRoutine.Current;
			coroutine.mYieldFrame = Time.frameCount;
			IEnumerator nested = wait as IEnumerator;
			if (nested != null)
			{
				wait = StartCoroutine(coroutine.mOwner, nested, null);
			}
			Coroutine child = wait as Coroutine;
			if (child != null && child.mDone)
			{
				wait = null;
			}
			WaitForSeconds seconds = wait as WaitForSeconds;
			if (seconds != null)
			{
				coroutine.mResumeTime = Time.time + seconds.mSeconds;
			}
			coroutine.mWait = wait;
		}

		// Resumes the routines whose wait is over: at the end of the frame those waiting for it,
		// otherwise those that yielded null (or anything else) in an earlier frame, whose
		// WaitForSeconds has run out, or whose AsyncOperation is done.
		static void RunCoroutines(bool endOfFrame)
		{
			sPhase++;
			foreach (Coroutine coroutine in sCoroutines.ToArray())
			{
				object wait = coroutine.mWait;
				if (coroutine.mDone || coroutine.mPhase == sPhase || wait is Coroutine || (wait is WaitForEndOfFrame) != endOfFrame)
				{
					continue;
				}
				bool ready = coroutine.mYieldFrame < Time.frameCount || endOfFrame;
				if (wait is WaitForSeconds)
				{
					ready = ready && coroutine.mResumeTime <= Time.time;
				}
				else if (wait is AsyncOperation)
				{
					ready = ready && ((AsyncOperation)wait).mDone;
				}
				if (ready)
				{
					Step(coroutine);
				}
			}
		}

		// ---- levels

		internal static AsyncOperation QueueLevelLoad(string name, bool additive)
		{
			AsyncOperation operation = new AsyncOperation();
			sLevelLoads.Add(new LevelLoad { mName = name, mAdditive = additive, mOperation = operation });
			return operation;
		}

		// A level loaded alone first destroys every object of the scene.
		static void RunLevelLoads()
		{
			LevelLoad[] loads = sLevelLoads.ToArray();
			sLevelLoads.Clear();
			foreach (LevelLoad load in loads)
			{
				if (!load.mAdditive)
				{
					foreach (GameObject go in sObjects.ToArray())
					{
						if (!go.mDestroyed && go.mTransform.mParent == null)
						{
							DestroyNow(go);
						}
					}
					sDestroys.Clear();
					Time.sLevelStartTime = Time.time;
				}
				Action build;
				if (sLevels.TryGetValue(load.mName, out build))
				{
					int first = sObjects.Count;
					sBuildingLevel = true;
					try
					{
						build();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					sBuildingLevel = false;
					foreach (GameObject go in sObjects.GetRange(first, sObjects.Count - first))
					{
						if (go.IsLive && go.mTransform.mParent == null)
						{
							ActivateTree(go);
						}
					}
				}
				else
				{
					Debug.LogError("Level '" + load.mName + "' couldn't be loaded because it has not been added to the build settings.");
				}
				load.mOperation.mDone = true;
			}
		}
	}
}
