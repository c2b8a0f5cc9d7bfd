/*
 * Transport kinds stored as ushort with explicit values zero, one and two.
 */
namespace InControl
{
	public enum NativeDeviceTransportType : ushort
	{
		Unknown    = 0,
		USB        = 1,
		Bluetooth  = 2
	}
}
