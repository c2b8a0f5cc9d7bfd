namespace InControl
{
    /// <summary>
    /// Defines a class of input device using an enum.
    /// </summary>
	public enum InputDeviceClass
	{
		/// <summary>
		/// Unknown is zero, so an unset device class reads as Unknown.
		/// </summary>
		Unknown,
  		Keyboard,
		Mouse,
		Controller,
		Remote,
		FlightStick
	}
}
