/*
 * Holds a hex setup, a validity flag and a board location together.
 */
namespace Hexcentric
{
	public class CSegmentSetup
	{
		public CHexSetup m_clHexSetup;
		public bool m_bValid;
		public SBoardLoc m_stLoc;
	}
}
