/*
 * Single-bit values (1, 2, 4, 8), so they can be OR-combined into one mask.
 */
namespace Hexcentric
{
	public enum EGameTypeFlags
	{
		STANDARD_RULES = 1<<0,
		MOVE_PAST_ALL = 1<<1,
		MOVE_PAST_SINGLE = 1<<2,
		MUST_ATTACH = 1<<3
	}
}
