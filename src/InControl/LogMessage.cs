/*
 * Pairs message text with an Info, Warning or Error severity.
 */
namespace InControl
{
	public struct LogMessage
	{
		public string text;
		public LogMessageType type;
	}
}
