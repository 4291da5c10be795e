/*
 * Subscribes a handler to the logger's event, logs one warning, unsubscribes, and checks the text
 * and type of the message received.
 */
using InControl;
using Xunit;

public class LoggerTests
{
	[Fact]
	public void WarningReachesSubscriberWithItsType()
	{
		LogMessage received = default(LogMessage);
		Logger.LogMessageHandler handler = message => received = message;
		Logger.OnLogMessage += handler;
		Logger.LogWarning("pad lost");
		Logger.OnLogMessage -= handler;
		Assert.Equal("pad lost", received.text);
		Assert.Equal(LogMessageType.Warning, received.type);
	}
}
