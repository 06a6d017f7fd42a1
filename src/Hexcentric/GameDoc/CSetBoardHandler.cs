/*
 * Holds one CBoardHandler reference, starting null, as a set tagged BoardHandlerSet.
 */
namespace Hexcentric
{
	public class CSetBoardHandler : CBaseSet
	{
        public CSetBoardHandler()
        {
            m_eType = ESetType.BoardHandlerSet;
        }

        public CBoardHandler m_clBoardHandler = null;
	}
}
