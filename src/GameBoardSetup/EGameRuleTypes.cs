/*
 * Names categories of board-setup rules, with NONE as the zero default.
 */
namespace Hexcentric
{
	public enum EGameRuleTypes
	{
		NONE,
		BoardInitObjects,
		BoardDimensions,
		BoardHandlerSetup,
		BoardObjectUse,
		SetupDetSpawn
	}
}
