/*
 * Value type that pairs an EMeshType value with an integer index.
 */
namespace Hexcentric
{
	public struct SMeshID
	{
		public EMeshType eType;
		public int iInd;
	}
}
