/*
 * Four touch kinds; Direct is zero and so the default value.
 */
namespace InControl
{
	public enum TouchType
	{
		Direct,
		Indirect,
		Stylus,
		Mouse
	}
}
