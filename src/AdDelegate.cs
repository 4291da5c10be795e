using galrerel;

/// <summary>
/// The game's listener on the banner ad service. The banner's room on screen comes from Config,
/// so the game acts on none of the service's news.
/// </summary>
public class AdDelegate : AdManager.Delegate
{
}
