// Stand-in for Master Audio's PlaySoundResult: what a play call gives back, the sound it started.
namespace DarkTonic.MasterAudio
{
	public class PlaySoundResult
	{
		public PlaySoundResult(SoundGroupVariation actingVariation)
		{
			ActingVariation = actingVariation;
		}

		public SoundGroupVariation ActingVariation { get; private set; }
	}
}
