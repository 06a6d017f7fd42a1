/*
 * Finds chains of matching hex sides on a board. SearchForLinks tries each side index of the piece
 * at the start position. CheckForLink follows neighbours whose facing sides share a type, marking
 * link state on each hex and recording the start side in each visited cell. A chain counts when it
 * returns to the start position or reaches a hex already carrying that link state.
 * CheckForLinkEffects then scans the board for linked hexes, counting them and gathering attack
 * and fire effects; it reads the start position kept by the last search.
 */
using System;
using System.Collections;

namespace Hexcentric
{
	public class CLinkFinder {

		private CBaseBoard m_clBoardCheck = null;
		private bool m_bRemoveInner;

		/// <summary>
		/// The start position and the side being tried are shared with the recursion in
		/// CheckForLink, which compares against them.
		/// </summary>
		private SBoardLoc m_stStartPos;
		private Int32 m_iCurrStartSeg;

		public CLinkFinder() {
			m_clBoardCheck = null;
			m_bRemoveInner = false;
		}

		public void SetRemoveInner(bool bRemoveInner) {
			m_bRemoveInner = bRemoveInner;
		}

		public bool SearchForLinks(ref SBoardLoc rPosStartCheck, CBaseBoard clBoardCheck) {

			m_clBoardCheck = clBoardCheck;
			m_stStartPos = rPosStartCheck;

			bool c_bRetTest = false;

			// When no link grows from a side, ResetSegLinkStartVal clears the records of that
			// start side left by the failed attempt.
			for(int c_iSegCheck = 0; c_iSegCheck < CHexcentricConstants.C_FULL_AROUND_HEX; c_iSegCheck++) {
				m_iCurrStartSeg = c_iSegCheck;
				if (true == CheckForLink(c_iSegCheck, ref m_stStartPos)) {
					c_bRetTest = true;
				}
				else {
					m_clBoardCheck.ResetSegLinkStartVal(m_iCurrStartSeg);
				}
			}

			m_clBoardCheck = null;

			return c_bRetTest;
		}

		/// <summary>
		/// Returns the side index facing back from the neighbour. With C_FULL_AROUND_HEX at 6,
		/// sides 0–5 map to 3, 4, 5, 0, 1, 2.
		/// </summary>
		static public Int32 GetSegTouching(int iSeg) {
			Int32 c_iSeg = iSeg + 3;

			if (5 < c_iSeg) { c_iSeg -= CHexcentricConstants.C_FULL_AROUND_HEX; }

			return c_iSeg;
		}

		/// <summary>
		/// True only when the neighbour across side iSegCheck holds a piece whose opposite side has
		/// the same type as this piece's side. A null cell off the board gives false.
		/// </summary>
		private bool CheckPiecesForMatch(Int32 iSegCheck, ref SBoardLoc rPiecePos) {

			SBoardLoc stBoardPos = new SBoardLoc();
			CBaseBoard.GetPosHexTouching(iSegCheck, ref rPiecePos, ref stBoardPos);

			CHexBoardSeg c_clSegCheck = m_clBoardCheck.GetSeg(stBoardPos.iC, stBoardPos.iR);

			CHexBoardSeg c_clSegPiece = m_clBoardCheck.GetSeg(rPiecePos.iC, rPiecePos.iR);
			
			if ((null != c_clSegCheck) && (true == c_clSegCheck.m_bHoldsPiece)) {
				Int32 c_iSeg = GetSegTouching(iSegCheck);
				if (c_clSegCheck.m_clSegObj.GetSegType(c_iSeg) == c_clSegPiece.m_clSegObj.GetSegType(iSegCheck)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same test as the private overload, but against the board passed in instead of the one
		/// held during a search.
		/// </summary>
		public bool CheckPiecesForMatch(Int32 iSegCheck, ref SBoardLoc rPiecePos, CBaseBoard clBoard) {

			SBoardLoc stBoardPos = new SBoardLoc();
			CBaseBoard.GetPosHexTouching(iSegCheck, ref rPiecePos, ref stBoardPos);

			CHexBoardSeg c_clSegCheck = clBoard.GetSeg(stBoardPos.iC, stBoardPos.iR);

			CHexBoardSeg c_clSegPiece = clBoard.GetSeg(rPiecePos.iC, rPiecePos.iR);
			
			if ((null != c_clSegCheck) && (true == c_clSegCheck.m_bHoldsPiece)) {
				Int32 c_iSeg = GetSegTouching(iSegCheck);
				if (c_clSegCheck.m_clSegObj.GetSegType(c_iSeg) == c_clSegPiece.m_clSegObj.GetSegType(iSegCheck)) {
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// On true, the neighbour's facing side type is written to rTouchingVal; on false it is
        /// left unchanged.
        /// </summary>
        public bool GetTouchingSegVal(Int32 iSegCheck, ref SBoardLoc rPiecePos, CBaseBoard clBoard, ref Int32 rTouchingVal) {
            
            SBoardLoc stBoardPos = new SBoardLoc();
            CBaseBoard.GetPosHexTouching(iSegCheck, ref rPiecePos, ref stBoardPos);

            CHexBoardSeg c_clSegCheck = clBoard.GetSeg(stBoardPos.iC, stBoardPos.iR);

            if ((null != c_clSegCheck) && (true == c_clSegCheck.m_bHoldsPiece)) {
                Int32 c_iSeg = GetSegTouching(iSegCheck);
                rTouchingVal = c_clSegCheck.m_clSegObj.GetSegType(c_iSeg);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Walks the other sides of the hex at rPiecePos, starting one past the entry side
        /// iSegCheck and wrapping round until it is back at the entry side.
        /// </summary>
        private bool CheckForLink(Int32 iSegCheck, ref SBoardLoc rPiecePos) {

			bool c_bReturnTest = false;

            CBaseHex c_clHex = m_clBoardCheck.GetSegContent(ref rPiecePos);
            
            Int32 c_iSType = c_clHex.GetSegType(iSegCheck);
            Int32 c_iNumLinked = 0;

			for(Int32 c_iLoopsThrough = iSegCheck + 1; iSegCheck != c_iLoopsThrough; c_iLoopsThrough++) {
			
				if (CHexcentricConstants.C_FULL_AROUND_HEX == c_iLoopsThrough) { c_iLoopsThrough = 0; }

                // When the entry side is 0 the wrap lands on 0 after the loop test. Setting −1
                // makes the increment reach 0 and end the loop. For entry side 0 this tries sides
                // 1–5; for entry 3 it tries 4, 5, 0, 1, 2.
                if (iSegCheck == 0 && c_iLoopsThrough == 0) {
                    c_iLoopsThrough = -1;
                }
                else {

                    // The side must match the entry side's type, and the neighbour's facing side
                    // must match as well.
                    if ((c_iSType == c_clHex.GetSegType(c_iLoopsThrough)) && (true == CheckPiecesForMatch(c_iLoopsThrough, ref rPiecePos))) {

                        // Check board for end of chain
                        SBoardLoc c_stPos = new SBoardLoc();
                        CBaseBoard.GetPosHexTouching(c_iLoopsThrough, ref rPiecePos, ref c_stPos);

                        // Link exists!
                        c_iNumLinked++;

                        // Every cell on the path records which start side reached it, except the
                        // start position itself.
                        if (m_stStartPos.iC != rPiecePos.iC || m_stStartPos.iR != rPiecePos.iR) 
                        {
                            m_clBoardCheck.GetSeg(rPiecePos.iC, rPiecePos.iR).AddLinkStart(m_iCurrStartSeg);
                        }

                        if ((c_stPos.iC == m_stStartPos.iC) && (c_stPos.iR == m_stStartPos.iR)) {
                            c_clHex.SetLinkState(c_iLoopsThrough, c_iSType);
                            c_clHex.SetLinkState(iSegCheck, c_iSType);
                            c_bReturnTest = true;
                        }
                        else if ((true == m_clBoardCheck.GetSegContent(ref c_stPos).HasLinkState(c_iSType))) {
                            // Spot not empty or starting point, but still on chain
                            c_clHex.SetLinkState(c_iLoopsThrough, c_iSType);
                            c_clHex.SetLinkState(iSegCheck, c_iSType);
                            c_bReturnTest = true;
                        }
                        else {

                            // Marking before recursing means a branch that reaches this hex by
                            // another route stops at the HasLinkState test instead of recursing
                            // again.
                            c_clHex.SetLinkState(c_iLoopsThrough, c_iSType);
                            c_clHex.SetLinkState(iSegCheck, c_iSType);

                            // Recurse
                            if (true == CheckForLink(GetSegTouching(c_iLoopsThrough), ref c_stPos)) {
                                c_bReturnTest = true;
                            } else {
                                // reset link status
                                c_iNumLinked--;
                                if (0 == c_iNumLinked) { c_clHex.SetLinkState(iSegCheck, -1); }
                                c_clHex.SetLinkState(c_iLoopsThrough, -1);
                            }
                        }
                    }
                }
            }
			return c_bReturnTest;
		}
        
        /// <summary>
        /// Must follow SearchForLinks, because it reads m_stStartPos left by that search.
        /// </summary>
        public void CheckForLinkEffects(CLinkedEffects clEffects, CBaseBoard clBoardCheck) {

            ArrayList c_clStartPoints = new ArrayList();
            SBoardLoc stIter = new SBoardLoc(0, 0);

            // The do-while visits cell (0,0) first, then every cell NextIndexStandard yields until
            // it returns false.
            do {
                CHexBoardSeg c_clSeg = clBoardCheck.GetSeg(stIter.iC, stIter.iR);
                if (null != c_clSeg) {
                    if ((null != c_clSeg.m_clSegObj) && (true == c_clSeg.m_clSegObj.HasAnyLink())) {
                        clEffects.m_iNumPieces++;

                        EObjectTypes c_eRemType = c_clSeg.m_clSegObj.Type;

                        if (EObjectTypes.ATTACK_ITEM == c_eRemType) {
                            clEffects.StoreAttackType(((CAttackItem)c_clSeg.m_clSegObj).GAttackType);
                        }

						if (EObjectTypes.FIRE_ITEM == c_eRemType) {
							// Only the first three link-start entries are read, and −1 marks an
							// empty entry. Each distinct start side is collected once, since
							// ArrayList.IndexOf compares boxed integers by value. Fire items add a
							// fire event for every entry, so duplicates across pieces repeat.
							for(Int32 c_iSeg = 0; c_iSeg < 3; c_iSeg++) {
								if (-1 != c_clSeg.m_aLinkStart[c_iSeg]) {
									if (-1 == c_clStartPoints.IndexOf(c_clSeg.m_aLinkStart[c_iSeg])) { c_clStartPoints.Add(c_clSeg.m_aLinkStart[c_iSeg]); }
                                    clEffects.AddFireEvent(c_clSeg.m_aLinkStart[c_iSeg]);
								}
							}
						} else {
							for(Int32 c_iSeg = 0; c_iSeg < 3; c_iSeg++) {
								if (-1 != c_clSeg.m_aLinkStart[c_iSeg])
								{
									if (-1 == c_clStartPoints.IndexOf(c_clSeg.m_aLinkStart[c_iSeg])) { c_clStartPoints.Add(c_clSeg.m_aLinkStart[c_iSeg]); }
								}
							}
						}
                    }
                }
            } while (true == clBoardCheck.NextIndexStandard(ref stIter));

            CHexBoardSeg c_clStartSeg = clBoardCheck.GetSeg(m_stStartPos.iC, m_stStartPos.iR);

			// When the start piece is a fire item, each collected start side becomes a fire event
			// and is also recorded on the start cell. The start cell must hold an object.
			if (EObjectTypes.FIRE_ITEM == c_clStartSeg.m_clSegObj.Type) {
				for(Int32 c_iSegs = 0; c_iSegs < c_clStartPoints.Count; c_iSegs++) {
					clEffects.AddFireEvent((Int32)(c_clStartPoints[c_iSegs]));
					c_clStartSeg.AddLinkStart((Int32)(c_clStartPoints[c_iSegs]));
				}
			}
		}
	}
}
