namespace InControl
{
    /// <summary>
    /// Defines the style of an input device using an enum.
    /// </summary>
	public enum InputDeviceStyle
	{
		/// <summary>
		/// Unknown is zero and the default; other members name controller families and platforms.
		/// </summary>
		Unknown,
		Xbox360,
		XboxOne,
		PlayStation2,
		PlayStation3,
		PlayStation4,
		PlayStationVita,
		PlayStationMove,
		Ouya,
		Steam,
		AppleMFi,
		AmazonFireTV,
		NVIDIAShield,
		NintendoNES,
		NintendoSNES,
		Nintendo64,
		NintendoGameCube,
		NintendoWii,
		NintendoWiiU,
		NintendoSwitch,
		Vive,
		Oculus
	}
}
