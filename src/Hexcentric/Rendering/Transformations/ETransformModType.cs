/*
 * Names three transform changes: translate, rotate and scale.
 */
namespace Hexcentric
{
	public enum ETransformModType
	{
		Translate,
		Rotate, 
		Scale,
	}
}
