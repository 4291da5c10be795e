/*
 * Three view states with fixed values: fullscreen 0, filled 1 and snapped 2.
 */
namespace galrerel
{
	public enum ViewState
	{
		VIEWSTATE_FULLSCREEN = 0,
		VIEWSTATE_FILLED = 1,
		VIEWSTATE_SNAPPED = 2
	}
}
