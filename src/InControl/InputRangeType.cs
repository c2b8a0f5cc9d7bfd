/*
 * Ten named input ranges, None being zero and so the default.
 */
namespace InControl
{
	public enum InputRangeType
	{
		None,
		MinusOneToOne,
		OneToMinusOne,
		ZeroToOne,
		ZeroToMinusOne,
		OneToZero,
		MinusOneToZero,
		ZeroToNegativeInfinity,
		ZeroToPositiveInfinity,
		Everything
	}
}
