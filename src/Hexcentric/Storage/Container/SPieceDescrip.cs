/*
 * Internal value type that pairs an integer description ID with a CHexSetup field.
 */
namespace Hexcentric
{
	internal struct SPieceDescrip
	{
		public int iDescripID;
		public CHexSetup m_clHexD;
	}
}
