/*
 * None is value zero, so a default-initialized field means no control transform.
 */
namespace Hexcentric
{
	public enum EControlTransformType
	{
		None,
		ControlMove,
		ControlScale,
		ControlRotate
	}
}
