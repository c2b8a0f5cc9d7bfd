/*
 * Two sprite shapes, Oval being zero and so the default.
 */
namespace InControl
{
	public enum TouchSpriteShape
	{
		Oval,
		Rectangle
	}
}
