/*
 * Tracks one board segment: whether it is valid, whether it holds a piece, a removal type, an
 * attached hex object, and up to three link-start values.
 */
using System;

namespace Hexcentric
{
	public class CHexBoardSeg {

		public bool m_bValid;
		public bool m_bHoldsPiece;

		/// <summary>
		/// Three slots, where -1 marks an empty slot.
		/// </summary>
		public int[] m_aLinkStart = null;
		
		public ERemTypes m_eRem;
		public CBaseHex m_clSegObj;

        
		public CHexBoardSeg() {
			m_clSegObj = null;

			m_bValid = true;
			m_bHoldsPiece = false;

			m_eRem = ERemTypes.REM_NONE;

			m_aLinkStart = new int[3];
			ResetLinkStarts();
		}
		public void ResetLinkStarts() {
			m_aLinkStart[0] = -1;
			m_aLinkStart[1] = -1;
			m_aLinkStart[2] = -1;
		}
		/// <summary>
		/// Clears every slot that equals the value.
		/// </summary>
		public void ResetLinkStart(int iValToReset) {
	        Int32 c_iInd;

			for(c_iInd = 0; c_iInd < 3; c_iInd++) {
				if (iValToReset == m_aLinkStart[c_iInd]) { m_aLinkStart[c_iInd] = -1; }
			}
		}
		public bool CheckForLinkStart(int iVal) {
	        Int32 c_iInd;
			for(c_iInd = 0; c_iInd < 3 ; c_iInd++) {
				if (iVal == m_aLinkStart[c_iInd]) { return true; }
			}
			return false;
		}
		/// <summary>
		/// Ignores values already present; when all three slots are filled, as in {4,7,9}, the new
		/// value is dropped.
		/// </summary>
		public void AddLinkStart(int iVal) {
	        Int32 c_iInd;

			if (true == CheckForLinkStart(iVal)) { return;}

			for(c_iInd = 0; c_iInd < 3 ; c_iInd++) {
				if (-1 == m_aLinkStart[c_iInd]) { m_aLinkStart[c_iInd] = iVal; return;}
			}
		}
	}
}
