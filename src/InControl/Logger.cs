/*
 * Static logging hub where each call wraps its text in a LogMessage and hands it to the
 * OnLogMessage subscribers. When nobody is subscribed, no message object is built at all.
 */
namespace InControl
{
    public class Logger
    {
        public delegate void LogMessageHandler(LogMessage message);

        public static event LogMessageHandler OnLogMessage;

        public static void LogInfo(string text)
        {
            if (OnLogMessage != null)
            {
                // Only the text is set here, so info messages keep the type field's default value.
                // Warnings and errors set it explicitly.
                LogMessage logMessage = new LogMessage() { text = text };
                OnLogMessage(logMessage);
            }
        }

        public static void LogWarning(string text)
        {
            if (OnLogMessage != null)
            {
                LogMessage logMessage = new LogMessage() { text = text, type = LogMessageType.Warning };
                OnLogMessage(logMessage);
            }
        }

        public static void LogError(string text)
        {
            if (OnLogMessage != null)
            {
                LogMessage logMessage = new LogMessage() { text = text, type = LogMessageType.Error };
                OnLogMessage(logMessage);
            }
        }
    }
}
