// Stand-in for Master Audio's MasterAudio class (DarkTonic.MasterAudio): nothing is heard.
// Every sound played is recorded in PlayedSounds (group, variation, volume, pitch, delay, position
// or transform, start time) for the host and tests to read back. As in the library, a sound's volume
// is the one it was played or adjusted at times its group's bus volume (1 for a group routed to no
// bus) times MasterVolumeLevel, which apply at once to the sounds playing. It counts as playing
// until it is stopped or, unless its clip loops, until its clip length has passed in game time.
// There are no audio files: the host or a test gives a group's clips with AddVariation; a group or
// clip nobody gave plays as one clip of length 0 named after the variation asked for, else the group.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		class Clip
		{
			public string mName;
			public float mLength;
			public bool mLoop;
		}

		static Dictionary<string, List<Clip>> sGroups = new Dictionary<string, List<Clip>>();
		static List<SoundGroupVariation> sPlaying = new List<SoundGroupVariation>();
		static Dictionary<string, string> sGroupBuses = new Dictionary<string, string>();
		static Dictionary<string, float> sBusVolumes = new Dictionary<string, float>();
		// The object whose Update ends the sounds whose time is up; made with the first sound.
		static MasterAudio sInstance;

		public static readonly List<SoundGroupVariation> PlayedSounds = new List<SoundGroupVariation>();
		static float sMasterVolumeLevel = 1f;
		public static float PlaylistMasterVolume = 1f;

		public static float MasterVolumeLevel
		{
			get { return sMasterVolumeLevel; }
			set
			{
				sMasterVolumeLevel = value;
				foreach (SoundGroupVariation variation in sPlaying)
				{
					variation.AdjustVolume(variation.volumePercentage);
				}
			}
		}

		public static void RouteGroupToBus(string sourceGroupName, string destinationBusName)
		{
			sGroupBuses[sourceGroupName] = destinationBusName;
		}

		public static void SetBusVolumeByName(string busName, float newVolume)
		{
			sBusVolumes[busName] = newVolume;
			foreach (SoundGroupVariation variation in sPlaying)
			{
				variation.AdjustVolume(variation.volumePercentage);
			}
		}

		// The volume of the group's bus: 1 for a group on no bus or on a bus whose volume was never set.
		internal static float GetBusVolume(string soundGroupName)
		{
			string bus;
			float volume;
			return sGroupBuses.TryGetValue(soundGroupName, out bus) && sBusVolumes.TryGetValue(bus, out volume) ? volume : 1f;
		}

		public static void AddVariation(string soundGroupName, string variationName, float clipLength, bool loop)
		{
			GetGroup(soundGroupName).Add(new Clip { mName = variationName, mLength = clipLength, mLoop = loop });
		}

		// The two trailing flags the callers pass (always false) change nothing here.
		public static PlaySoundResult PlaySound(string soundGroupName, float volume = 1f, float? pitch = null, float delay = 0f, string variationName = null, bool option1 = false, bool option2 = false)
		{
			return Play(soundGroupName, volume, pitch, delay, variationName, null, null, false);
		}

		public static PlaySoundResult PlaySound3DAtVector3(string soundGroupName, Vector3 position, float volume = 1f, float? pitch = null, float delay = 0f, string variationName = null)
		{
			return Play(soundGroupName, volume, pitch, delay, variationName, position, null, false);
		}

		public static void PlaySound3DAtVector3AndForget(string soundGroupName, Vector3 position, float volume = 1f, float? pitch = null, float delay = 0f, string variationName = null)
		{
			Play(soundGroupName, volume, pitch, delay, variationName, position, null, false);
		}

		// Plays where the transform is now; the sound belongs to the transform for the Stop calls.
		public static PlaySoundResult PlaySound3DAtTransform(string soundGroupName, Transform sourceTransform, float volume = 1f, float? pitch = null, float delay = 0f, string variationName = null, bool option1 = false, bool option2 = false)
		{
			return Play(soundGroupName, volume, pitch, delay, variationName, sourceTransform.position, sourceTransform, false);
		}

		// As PlaySound3DAtTransform, and the sound's position follows the transform while it plays.
		public static PlaySoundResult PlaySound3DFollowTransform(string soundGroupName, Transform sourceTransform, float volume = 1f, float? pitch = null, float delay = 0f, string variationName = null)
		{
			return Play(soundGroupName, volume, pitch, delay, variationName, sourceTransform.position, sourceTransform, true);
		}

		public static void StopAllOfSound(string soundGroupName)
		{
			foreach (SoundGroupVariation variation in sPlaying.ToArray())
			{
				if (variation.soundGroup == soundGroupName)
				{
					variation.Stop();
				}
			}
		}

		public static void StopAllSoundsOfTransform(Transform sourceTransform)
		{
			foreach (SoundGroupVariation variation in sPlaying.ToArray())
			{
				if (variation.sourceTransform == sourceTransform)
				{
					variation.Stop();
				}
			}
		}

		public static void StopSoundGroupOfTransform(Transform sourceTransform, string soundGroupName)
		{
			foreach (SoundGroupVariation variation in sPlaying.ToArray())
			{
				if (variation.sourceTransform == sourceTransform && variation.soundGroup == soundGroupName)
				{
					variation.Stop();
				}
			}
		}

		// The clip's length in seconds; 0 for a clip nobody gave.
		public static float GetVariationLength(string soundGroupName, string variationName)
		{
			Clip clip = GetGroup(soundGroupName).Find(c => c.mName == variationName);
			return clip != null ? clip.mLength : 0f;
		}

		internal static void RemovePlaying(SoundGroupVariation variation)
		{
			sPlaying.Remove(variation);
		}

		static List<Clip> GetGroup(string soundGroupName)
		{
			List<Clip> clips;
			if (!sGroups.TryGetValue(soundGroupName, out clips))
			{
				clips = new List<Clip>();
				sGroups.Add(soundGroupName, clips);
			}
			return clips;
		}

		// Without a variation name a clip of the group is picked at random, as the group's clips
		// take turns.
		static PlaySoundResult Play(string soundGroupName, float volume, float? pitch, float delay, string variationName, Vector3? position, Transform sourceTransform, bool follows)
		{
			List<Clip> clips = GetGroup(soundGroupName);
			Clip clip = null;
			if (variationName != null)
			{
				clip = clips.Find(c => c.mName == variationName);
			}
			else if (clips.Count > 0)
			{
				clip = clips[Random.Range(0, clips.Count)];
			}
			if (clip == null)
			{
				clip = new Clip { mName = variationName != null ? variationName : soundGroupName };
			}

			SoundGroupVariation variation = new SoundGroupVariation();
			variation.soundGroup = soundGroupName;
			variation.name = clip.mName;
			variation.length = clip.mLength;
			variation.loop = clip.mLoop;
			variation.AdjustVolume(volume);
			variation.pitch = pitch.HasValue ? pitch.Value : 1f;
			variation.delay = delay;
			variation.position = position;
			variation.sourceTransform = sourceTransform;
			variation.follows = follows;
			variation.startTime = Time.time + delay;
			variation.isPlaying = true;
			PlayedSounds.Add(variation);
			sPlaying.Add(variation);

			if (sInstance == null)
			{
				sInstance = new GameObject("MasterAudio").AddComponent<MasterAudio>();
			}
			return new PlaySoundResult(variation);
		}

		void Update()
		{
			foreach (SoundGroupVariation variation in sPlaying.ToArray())
			{
				if (variation.follows && variation.sourceTransform != null)
				{
					variation.position = variation.sourceTransform.position;
				}
				if (!variation.loop && Time.time >= variation.startTime + variation.length)
				{
					variation.Stop();
				}
			}
		}
	}
}
