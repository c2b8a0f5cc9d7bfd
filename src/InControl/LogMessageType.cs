/*
 * Three severities; Info is zero and so the default value.
 */
namespace InControl
{
	public enum LogMessageType
	{
		Info,
		Warning,
		Error
	}
}
