/*
 * Marks a texture as static or animated; Static is the zero default.
 */
namespace Hexcentric
{
	public enum ETextureType
	{
		Static,
		Animated,
	}
}
