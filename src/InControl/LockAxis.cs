/*
 * None, Horizontal or Vertical; None is zero, the default.
 */
namespace InControl
{
	public enum LockAxis
	{
		None,
		Horizontal,
		Vertical
	}
}
