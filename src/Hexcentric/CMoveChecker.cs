/*
 * Decides where the moving piece goes on up, right, down or left input, and which side of the
 * start hex faces the destination. SetMoveRules fills a four-entry delegate table. Standard rules
 * test only the adjacent cells. MOVE_PAST_ALL rules repeat the adjacent test from successive cells
 * along the direction until one succeeds. SetBoardToCheck and SetMoveRules must be called before
 * MovePossible. ResetChecker clears the board and rule flags but leaves the delegate table as it
 * was.
 */
using System;

namespace Hexcentric
{
	public class CMoveChecker {

        private delegate bool DMoveCheck(ref SBoardLoc rStart, ref SBoardLoc rEnd, ref Int32 rSegInd);

        uint m_uiRules;

        private CBaseBoard m_clBoardCheck = null;

        private DMoveCheck[] m_aMoveFuncs = null;

        public CMoveChecker() {
            // The table is indexed by the EInputTypes value, so the four move values must fall in
            // 0–3.
            m_aMoveFuncs = new DMoveCheck[4];

            ResetChecker();
        }

        public void ResetChecker() {
            m_clBoardCheck = null;
            m_uiRules = 0;
        }

        /// <summary>
        /// The side depends on column parity for sideways moves. For example, moving left from
        /// column 3 gives side 1 and from column 2 gives side 0.
        /// </summary>
        public int GetSegIndTouching(ref SBoardLoc rCurrP, EInputTypes eDir) {

            switch(eDir) {
                case EInputTypes.MOVE_HEX_LEFT:
                    if (0 != rCurrP.iC % 2) {return 1;}
                    return 0;

                case EInputTypes.MOVE_HEX_RIGHT:
                    if (0 == rCurrP.iC % 2) {return 4;}
                    return 2;

                case EInputTypes.MOVE_HEX_UP:
                    return 3;

                case EInputTypes.MOVE_HEX_DOWN:
                    return 5;

                default:
                    throw new Exception("Type not handled: " + eDir);
            }
        }

        /// <summary>
        /// The side is worked out from the column and row offsets. From even column (2,4): (1,4)
        /// gives 0, (1,5) gives 1, (3,4) gives 4 and (3,5) gives 2. Any column offset other than −1
        /// takes the right-hand branch.
        /// </summary>
        public int GetSegIndTouching(ref SBoardLoc rStartP, ref SBoardLoc rEndP) {

            bool c_bEvenCol = (0 == rStartP.iC % 2);

            Int32 c_iC = rEndP.iC - rStartP.iC;
            Int32 c_iR = rEndP.iR - rStartP.iR;

            if (-1 == c_iR && 0 == c_iC) { return 3; }
            if (1 == c_iR && 0 == c_iC) { return 5; }

            if (-1 == c_iC) {
                if (true == c_bEvenCol) 
                {
                    if (0 == c_iR) { return 0; }
                    return 1;
                }
                if (0 == c_iR) { return 1; }
                return 0;
            }

            if (true == c_bEvenCol) {
                if (0 == c_iR) { return 4; }
                return 2;
            }
            if (0 == c_iR) { return 2; }
            return 4;
        }

        public void SetBoardToCheck(CBaseBoard clBoardCheck) {
            m_clBoardCheck = clBoardCheck;
        }

        public void SetMoveRules(uint uiRules) {
            m_uiRules = uiRules;

            // STANDARD_RULES is tested first, so it wins if both flags are set. With neither flag
            // set the table keeps whatever it held before.
            if ((uint)EGameTypeFlags.STANDARD_RULES == (m_uiRules & (uint)EGameTypeFlags.STANDARD_RULES)) {
                m_aMoveFuncs[(int)EInputTypes.MOVE_HEX_UP] = new DMoveCheck(MoveUp);
                m_aMoveFuncs[(int)EInputTypes.MOVE_HEX_RIGHT] = new DMoveCheck(MoveRight);
                m_aMoveFuncs[(int)EInputTypes.MOVE_HEX_DOWN] = new DMoveCheck(MoveDown);
                m_aMoveFuncs[(int)EInputTypes.MOVE_HEX_LEFT] = new DMoveCheck(MoveLeft);
            } else if ((uint)EGameTypeFlags.MOVE_PAST_ALL == (m_uiRules & (uint)EGameTypeFlags.MOVE_PAST_ALL)) {
                m_aMoveFuncs[(int)EInputTypes.MOVE_HEX_UP] = new DMoveCheck(MoveUpOver);
                m_aMoveFuncs[(int)EInputTypes.MOVE_HEX_RIGHT] = new DMoveCheck(MoveRightOver);
                m_aMoveFuncs[(int)EInputTypes.MOVE_HEX_DOWN] = new DMoveCheck(MoveDownOver);
                m_aMoveFuncs[(int)EInputTypes.MOVE_HEX_LEFT] = new DMoveCheck(MoveLeftOver);
            }
        }

        public virtual bool MovePossible(EInputTypes eMoveDir, ref SBoardLoc rStartPos, ref SBoardLoc rNewPos) {
            Int32 c_iNotUsed = -1;
            // Directions outside UP..LEFT return false; this overload throws away the side index.
            if (EInputTypes.MOVE_HEX_UP > eMoveDir || EInputTypes.MOVE_HEX_LEFT < eMoveDir) { return false; }
            return m_aMoveFuncs[(int)eMoveDir](ref rStartPos, ref rNewPos, ref c_iNotUsed);
        }

        public virtual bool MovePossible(EInputTypes eMoveDir, ref SBoardLoc rStartPos, ref SBoardLoc rNewPos, ref Int32 rSegInd) {
            if (EInputTypes.MOVE_HEX_UP > eMoveDir || EInputTypes.MOVE_HEX_LEFT < eMoveDir) { return false; }
            return m_aMoveFuncs[(int)eMoveDir](ref rStartPos, ref rNewPos, ref rSegInd);
        }

		#region MoveFunctions
		
		/// <summary>
		/// Tries MoveRight from the start and then from each column further right. The side index
		/// written is measured from the cell the successful step was taken from.
		/// </summary>
		private bool MoveRightOver(ref SBoardLoc rStart, ref SBoardLoc rEnd, ref Int32 rSegInd) {

			SBoardLoc c_stIter = rStart;
			
			while (c_stIter.iC < m_clBoardCheck.NumCols) {
				if (true == MoveRight(ref c_stIter, ref rEnd, ref rSegInd)) { return true; }
				c_stIter.iC++;
			}
			
			return false;
		}
		private bool MoveLeftOver(ref SBoardLoc rStart, ref SBoardLoc rEnd, ref Int32 rSegInd) {

			SBoardLoc c_stIter = rStart;

			// The loop stops before column 0, since a left step from there has no cell to land on;
			// MoveUpOver stops at row 0 the same way.
			while (c_stIter.iC > 0) {

				if (true == MoveLeft(ref c_stIter, ref rEnd, ref rSegInd)) { return true; }
				c_stIter.iC--;
			}
			return false;
		}
		private bool MoveDownOver(ref SBoardLoc rStart, ref SBoardLoc rEnd, ref Int32 rSegInd) {

			SBoardLoc c_stIter = rStart;

			while (c_stIter.iR < m_clBoardCheck.NumRows) {

				if (true == MoveDown(ref c_stIter, ref rEnd, ref rSegInd)) { return true; }
				c_stIter.iR++;
			}
			return false;
		}
		private bool MoveUpOver(ref SBoardLoc rStart, ref SBoardLoc rEnd, ref Int32 rSegInd) {
        
			SBoardLoc c_stIter = rStart;

			while (c_stIter.iR > 0) {
			
				if (true == MoveUp(ref c_stIter, ref rEnd, ref rSegInd)) { return true; }
				c_stIter.iR--;
			}
			return false;
		}

		/// <summary>
		/// A cell is accepted only when it exists, is valid and holds no piece. The same-row cell
		/// one column over is tried first.
		/// </summary>
		private bool MoveRight(ref SBoardLoc rStart, ref SBoardLoc rEnd, ref Int32 rSegInd) {
			CHexBoardSeg c_clNewP = null;
			SBoardLoc c_stNewP = rStart;

			// Check middle (c_iC always changes)
			c_stNewP.iC++;

			c_clNewP = m_clBoardCheck.GetSeg(c_stNewP.iC, c_stNewP.iR);

			// If good, save, return;
			if (null != c_clNewP && (true == c_clNewP.m_bValid) && (false == c_clNewP.m_bHoldsPiece)) {
				rEnd = c_stNewP;
				
				rSegInd = GetSegIndTouching(ref rStart, ref rEnd);
				return true;
			}

			c_clNewP = m_clBoardCheck.GetSeg(c_stNewP.iC, c_stNewP.iR);

			// If good, save, return;
			if ((null != c_clNewP) && (true == c_clNewP.m_bValid) && (false == c_clNewP.m_bHoldsPiece)){
				rEnd = c_stNewP;

				rSegInd = GetSegIndTouching(ref rStart, ref rEnd);
				return true;
			}

			// c_bOddCol is true when the start column (new column minus one) is even; row parity
			// never changes the result. An even start column tries one row down, and an odd one
			// tries one row up. For example, from (2,3) with (3,3) blocked, the next try is (3,4).
			bool c_bOddCol = (0 == (c_stNewP.iC - 1) % 2);
			bool c_bEvenRow = (0 == c_stNewP.iR % 2);

            if (true == c_bEvenRow && false == c_bOddCol) {
                c_stNewP.iR--;
            }
            else if (true == c_bEvenRow && true == c_bOddCol) {
                c_stNewP.iR++;
            }
            else if (false == c_bEvenRow && false == c_bOddCol) {
                c_stNewP.iR--;
            }
            else {
                c_stNewP.iR++;
            }

			c_clNewP = m_clBoardCheck.GetSeg(c_stNewP.iC, c_stNewP.iR);

			// If good, return;
			if ((null != c_clNewP) && (true == c_clNewP.m_bValid) && (false == c_clNewP.m_bHoldsPiece)){
				rEnd = c_stNewP;
				rSegInd = GetSegIndTouching(ref rStart, ref rEnd);
				return true;
			}


			// On failure rEnd is set back to the start and rSegInd is left unchanged.
			rEnd = rStart;
			return false;
		}
		private bool MoveLeft(ref SBoardLoc rStart, ref SBoardLoc rEnd, ref Int32 rSegInd) {
			CHexBoardSeg c_clNewP = null;
			SBoardLoc c_stNewP = rStart;

			// Check middle (c_iC always changes)
			c_stNewP.iC--;

			c_clNewP = m_clBoardCheck.GetSeg(c_stNewP.iC, c_stNewP.iR);

			// If good, save, return;
			if (null != c_clNewP && (true == c_clNewP.m_bValid) && (false == c_clNewP.m_bHoldsPiece)) {
				rEnd = c_stNewP;
                rSegInd = GetSegIndTouching(ref rStart, ref rEnd);
                return true;
			}

			// Here iC − 1 is the start column minus two, so it has the start column's parity. An
			// even start column tries one row down, an odd one a row up: from (3,2) with (2,2)
			// blocked, the next try is (2,1).
			bool c_bOddCol = (0 == (c_stNewP.iC - 1) % 2);
			bool c_bEvenRow = (0 == c_stNewP.iR % 2);

            if (true == c_bEvenRow && false == c_bOddCol) {
                c_stNewP.iR--;
            }
            else if (true == c_bEvenRow && true == c_bOddCol) {
                c_stNewP.iR++;
            }
            else if (false == c_bEvenRow && false == c_bOddCol) {
                c_stNewP.iR--;
            }
            else {
                c_stNewP.iR++;
            }

			c_clNewP = m_clBoardCheck.GetSeg(c_stNewP.iC, c_stNewP.iR);

			// If good, return;
			if ((null != c_clNewP) && (true == c_clNewP.m_bValid) && (false == c_clNewP.m_bHoldsPiece)){
				rEnd = c_stNewP;
				rSegInd = GetSegIndTouching(ref rStart, ref rEnd);
				return true;
			}
			
			rEnd = rStart;
			return false;
		}
		/// <summary>
		/// Up and down test only the cell one row away in the same column.
		/// </summary>
		private bool MoveUp(ref SBoardLoc rStart, ref SBoardLoc rEnd, ref Int32 rSegInd) {
			SBoardLoc c_stNewP = new SBoardLoc(rStart.iC, rStart.iR - 1);
			
			CHexBoardSeg c_clNewP = m_clBoardCheck.GetSeg(c_stNewP.iC, c_stNewP.iR);

			if ((null != c_clNewP) && (true == c_clNewP.m_bValid) && (false == c_clNewP.m_bHoldsPiece)) {
				rEnd = c_stNewP;
				rSegInd = GetSegIndTouching(ref rStart, ref rEnd);
				return true;
			}
			rEnd = rStart;
			return false;
		}
		private bool MoveDown(ref SBoardLoc rStart, ref SBoardLoc rEnd, ref Int32 rSegInd) {
			SBoardLoc c_stNewP = new SBoardLoc(rStart.iC, rStart.iR + 1);
			
			CHexBoardSeg c_clNewP = m_clBoardCheck.GetSeg(c_stNewP.iC, c_stNewP.iR);

			if ((null != c_clNewP) && (true == c_clNewP.m_bValid) && (false == c_clNewP.m_bHoldsPiece)) {
				rEnd = c_stNewP;
				rSegInd = GetSegIndTouching(ref rStart, ref rEnd);
				return true;
			}
			rEnd = rStart;
			return false;
		}
		#endregion
    }
}
