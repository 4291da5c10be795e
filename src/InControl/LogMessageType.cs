/*
 * Log severities, numbered 0 to 2 from Info to Error.
 */
namespace InControl
{
	public enum LogMessageType
	{
		Info = 0,
		Warning = 1,
		Error = 2
	}
}
