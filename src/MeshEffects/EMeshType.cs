/*
 * STATIC_X_MESH is value zero, so a default-initialized field selects it rather than NO_MESH.
 */
namespace Hexcentric
{
	public enum EMeshType
	{
		STATIC_X_MESH,
		NO_MESH
	}
}
