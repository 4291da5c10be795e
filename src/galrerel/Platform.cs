/*
 * Target platforms with fixed values from 0 to 9; ALL is the last value.
 */
namespace galrerel
{
	public enum Platform
	{
		UNKNOWN = 0,
		ANDROID = 1,
		IOS = 2,
		WINDOWS_PHONE_8 = 3,
		WINDOWS_RT = 4,
		LINUX = 5,
		PS4 = 6,
		XBOX_ONE = 7,
		EDITOR = 8,
		ALL = 9
	}
}
