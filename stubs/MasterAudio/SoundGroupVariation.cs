// Stand-in for Master Audio's SoundGroupVariation: one sound that was played (see MasterAudio),
// with what it was played with. Nothing is heard; volume is the one set on it (volumePercentage)
// times its group's bus volume times the master volume level.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class SoundGroupVariation
	{
		public delegate void SoundFinishedEventHandler();

		// Raised when the sound ends, by its clip ending or by Stop.
		public event SoundFinishedEventHandler SoundFinished;

		public string soundGroup;
		public string name;
		public float length;
		public bool loop;
		public float volume;
		public float volumePercentage;
		public float pitch;
		public float delay;
		// Null for a sound played without a position.
		public Vector3? position;
		public Transform sourceTransform;
		public bool follows;
		public float startTime;
		public bool isPlaying;

		public void AdjustVolume(float volume)
		{
			volumePercentage = volume;
			this.volume = volume * MasterAudio.GetBusVolume(soundGroup) * MasterAudio.MasterVolumeLevel;
		}

		public void Stop()
		{
			if (!isPlaying)
			{
				return;
			}
			isPlaying = false;
			MasterAudio.RemovePlaying(this);
			if (SoundFinished != null)
			{
				SoundFinished();
			}
		}
	}
}
