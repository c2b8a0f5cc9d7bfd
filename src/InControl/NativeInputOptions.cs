/*
 * Fields only: update rate as a ushort, with both flags held as ints.
 */
namespace InControl
{
	public struct NativeInputOptions
	{
		public ushort updateRate;
		public int enableXInput;
		public int preventSleep;
	}
}
