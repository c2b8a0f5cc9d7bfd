 // ReSharper disable InconsistentNaming



namespace InControl
{
	/// <summary>
	/// Axes a drag applies to; Both is zero and the default.
	/// </summary>
	public enum DragAxis
	{
		Both,
		Horizontal,
		Vertical
	}
}
