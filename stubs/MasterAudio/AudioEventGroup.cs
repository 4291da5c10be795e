// Stand-in for Master Audio's AudioEventGroup: the game only names it, as the element type of
// ICustomEventReceiver.GetAllEvents, which nothing implements.
namespace DarkTonic.MasterAudio
{
	public class AudioEventGroup
	{
	}
}
