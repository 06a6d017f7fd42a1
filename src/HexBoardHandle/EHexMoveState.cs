/*
 * UPDATING is value zero, so a default-initialized field reads as UPDATING.
 */
namespace Hexcentric
{
	public enum EHexMoveState
	{
		UPDATING,
		FINISHED,
		NONE
	}
}
