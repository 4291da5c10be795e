// Stand-in for the Unity engine's Animator (with AnimatorStateInfo, AnimatorClipInfo, AnimationClip
// and RuntimeAnimatorController). Nothing is animated on screen: the animator keeps its parameters
// and layer weights, and on each layer the state last played, whose time runs on with the game time
// times the animator's speed. A state's length is that of the controller's clip of the same name
// (1 second when there is none). Of the state machine there are the controller's default state
// (the first layer plays it once the animator is enabled) and its transitions taken by a trigger (it
// plays their state on the first layer and uses the trigger up), and of a clip's curves those that
// show and hide the animator's children and those that scale them: the engine sets them every frame
// as the first layer's clip's time passes their keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		// A key of an active-state curve: at time the child at path (from the animator's object)
		// becomes active or inactive.
		[Serializable]
		public class ActiveKey
		{
			public string path = string.Empty;
			public float time;
			public bool active;
		}

		// A key of a scale curve: at time the child at path has the local scale; between two keys the
		// scale runs straight from the one to the other.
		[Serializable]
		public class ScaleKey
		{
			public string path = string.Empty;
			public float time;
			public Vector3 scale = Vector3.one;
		}

		public float length = 1f;
		public ActiveKey[] activeKeys = new ActiveKey[0];
		public ScaleKey[] scaleKeys = new ScaleKey[0];
	}

	public class RuntimeAnimatorController : Object
	{
		// From any state to state, when trigger is set.
		[Serializable]
		public class Transition
		{
			public string trigger = string.Empty;
			public string state = string.Empty;
		}

		public AnimationClip[] animationClips = new AnimationClip[0];
		public Transition[] transitions = new Transition[0];
		public string defaultState = string.Empty;
	}

	public struct AnimatorClipInfo
	{
		private AnimationClip mClip;
		private float mWeight;

		internal AnimatorClipInfo(AnimationClip clip, float weight)
		{
			mClip = clip;
			mWeight = weight;
		}

		public AnimationClip clip
		{
			get { return mClip; }
		}

		public float weight
		{
			get { return mWeight; }
		}
	}

	public struct AnimatorStateInfo
	{
		private string mName;
		private float mLength;
		private float mNormalizedTime;

		internal AnimatorStateInfo(string name, float length, float normalizedTime)
		{
			mName = name;
			mLength = length;
			mNormalizedTime = normalizedTime;
		}

		/// <summary>
		/// The state's name, alone or after its layer's name ("Base Layer.Idle").
		/// </summary>
		public bool IsName(string name)
		{
			return !string.IsNullOrEmpty(mName) && (name == mName || name.EndsWith("." + mName));
		}

		public float length
		{
			get { return mLength; }
		}

		/// <summary>
		/// Times through the state so far: 1 at the end of the first pass, and on from there.
		/// </summary>
		public float normalizedTime
		{
			get { return mNormalizedTime; }
		}
	}

	public class Animator : Behaviour
	{
		private class LayerState
		{
			public string mStateName = string.Empty;
			public float mTime = 0f;
		}

		private Dictionary<string, float> mFloats = new Dictionary<string, float>();
		private Dictionary<string, bool> mBools = new Dictionary<string, bool>();
		private HashSet<string> mTriggers = new HashSet<string>();
		private Dictionary<int, float> mLayerWeights = new Dictionary<int, float>();
		private Dictionary<int, LayerState> mLayers = new Dictionary<int, LayerState>();
		private float mLastTime = -1f;

		public RuntimeAnimatorController runtimeAnimatorController = null;
		public float speed = 1f;

		// The engine animates every animator: a new one takes its default state in the next step.
		public Animator()
		{
			sAnimating.Add(this);
		}

		/// <summary>
		/// Plays the state on the layer (the first for -1) from normalizedTime; left out, a state
		/// already playing goes on and another starts from its beginning.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Advance();
			LayerState state = Layer(layer);
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (state.mStateName != stateName)
				{
					state.mStateName = stateName;
					state.mTime = 0f;
				}
			}
			else
			{
				state.mStateName = stateName;
				state.mTime = normalizedTime * StateLength(stateName);
			}
			if (!sAnimating.Contains(this))
			{
				sAnimating.Add(this);
			}
		}

		/// <summary>
		/// As Play: with nothing drawn, the blend takes no time.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(stateName, layer, normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			LayerState state = Layer(layerIndex);
			float length = StateLength(state.mStateName);
			return new AnimatorStateInfo(state.mStateName, length, state.mTime / length);
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			AnimationClip clip = Clip(Layer(layerIndex).mStateName);
			return (clip != null) ? new AnimatorClipInfo[] { new AnimatorClipInfo(clip, 1f) } : new AnimatorClipInfo[0];
		}

		public void SetFloat(string name, float value)
		{
			mFloats[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			return mFloats.TryGetValue(name, out value) ? value : 0f;
		}

		public void SetBool(string name, bool value)
		{
			mBools[name] = value;
		}

		/// <summary>
		/// A trigger stays set until a transition of the controller uses it.
		/// </summary>
		public void SetTrigger(string name)
		{
			mTriggers.Add(name);
			Transition();
		}

		/// <summary>
		/// The first layer always weighs 1; the others start at 0.
		/// </summary>
		public float GetLayerWeight(int layerIndex)
		{
			if (layerIndex == 0)
			{
				return 1f;
			}
			float weight;
			return mLayerWeights.TryGetValue(layerIndex, out weight) ? weight : 0f;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			mLayerWeights[layerIndex] = weight;
		}

		private LayerState Layer(int layer)
		{
			if (layer < 0)
			{
				layer = 0;
			}
			LayerState state;
			if (!mLayers.TryGetValue(layer, out state))
			{
				state = new LayerState();
				mLayers[layer] = state;
			}
			return state;
		}

		private AnimationClip Clip(string stateName)
		{
			if (runtimeAnimatorController == null || string.IsNullOrEmpty(stateName))
			{
				return null;
			}
			AnimationClip[] clips = runtimeAnimatorController.animationClips;
			for (int i = 0; i < clips.Length; i++)
			{
				if (clips[i] != null && clips[i].name == stateName)
				{
					return clips[i];
				}
			}
			return null;
		}

		private float StateLength(string stateName)
		{
			AnimationClip clip = Clip(stateName);
			return (clip != null && clip.length > 0f) ? clip.length : 1f;
		}

		// The engine's animation step of each frame, between Update and LateUpdate: the clips that
		// show, hide and scale children set them as their time passes the keys.
		internal static void Animate()
		{
			for (int i = sAnimating.Count - 1; i >= 0; i--)
			{
				Animator animator = sAnimating[i];
				if (animator == null || !animator.SetKeys())
				{
					sAnimating.RemoveAt(i);
				}
			}
		}

		private static List<Animator> sAnimating = new List<Animator>();

		private void Transition()
		{
			if (runtimeAnimatorController == null)
			{
				return;
			}
			foreach (RuntimeAnimatorController.Transition transition in runtimeAnimatorController.transitions)
			{
				if (mTriggers.Remove(transition.trigger))
				{
					Play(transition.state, 0, 0f);
					return;
				}
			}
		}

		// Sets the children the first layer's clip has keys for as they stand at its time; false once
		// the clip has passed its last key.
		private bool SetKeys()
		{
			if (!isActiveAndEnabled)
			{
				return true;
			}
			Advance();
			LayerState state = Layer(0);
			if (state.mStateName.Length == 0 && runtimeAnimatorController != null && runtimeAnimatorController.defaultState.Length > 0)
			{
				state.mStateName = runtimeAnimatorController.defaultState;
			}
			AnimationClip clip = Clip(state.mStateName);
			bool keysLeft = false;
			Dictionary<string, bool> active = new Dictionary<string, bool>();
			if (clip != null)
			{
				// The keys are in the order of their times: the last one passed holds.
				foreach (AnimationClip.ActiveKey key in clip.activeKeys)
				{
					if (key.time <= state.mTime)
					{
						active[key.path] = key.active;
					}
					keysLeft |= key.time > state.mTime;
				}
			}
			foreach (KeyValuePair<string, bool> path in active)
			{
				Transform child = transform.Find(path.Key);
				if (child != null)
				{
					child.gameObject.SetActive(path.Value);
				}
			}
			// Each child's scale between the last key passed and the next (the first key's before it).
			Dictionary<string, AnimationClip.ScaleKey> from = new Dictionary<string, AnimationClip.ScaleKey>();
			Dictionary<string, AnimationClip.ScaleKey> to = new Dictionary<string, AnimationClip.ScaleKey>();
			foreach (AnimationClip.ScaleKey key in (clip != null) ? clip.scaleKeys : new AnimationClip.ScaleKey[0])
			{
				if (key.time <= state.mTime || !from.ContainsKey(key.path))
				{
					from[key.path] = key;
				}
				if (key.time > state.mTime && !to.ContainsKey(key.path))
				{
					to[key.path] = key;
				}
				keysLeft |= key.time > state.mTime;
			}
			foreach (KeyValuePair<string, AnimationClip.ScaleKey> path in from)
			{
				Transform child = transform.Find(path.Key);
				AnimationClip.ScaleKey next;
				if (child != null)
				{
					child.localScale = to.TryGetValue(path.Key, out next) && next.time > path.Value.time ? Vector3.Lerp(path.Value.scale, next.scale, (state.mTime - path.Value.time) / (next.time - path.Value.time)) : path.Value.scale;
				}
			}
			return keysLeft;
		}

		// The states' time runs on with the game time while the animator is enabled.
		private void Advance()
		{
			float now = Time.time;
			if (mLastTime >= 0f && isActiveAndEnabled)
			{
				foreach (LayerState state in mLayers.Values)
				{
					state.mTime += (now - mLastTime) * speed;
				}
			}
			mLastTime = now;
		}
	}
}
