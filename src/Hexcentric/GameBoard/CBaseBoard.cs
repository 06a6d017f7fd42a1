/*
 * Holds a rectangular grid of hex board segments, stored as an ArrayList of row ArrayLists and
 * indexed [row][column]. Pieces are placed at world positions from CHexPiecePos and rendered with
 * one board transform. Objects removed by ClearBoard or SetPiece are handed back to the object
 * manager through Reinsert, so SetObjManager is needed before those calls find a piece. The
 * traversal methods step a location row-major or column-major, and GetPosHexTouching maps a side
 * number to the neighbouring cell in a layout where even and odd columns are offset by half a
 * cell.
 */
using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

/// <summary>
/// iC is the column and iR the row, and the constructor takes column first.
/// </summary>
public struct SBoardLoc
{
    public SBoardLoc(int iNewC, int iNewR)
    {
        iC = iNewC;
        iR = iNewR;
    }

    public int iC;
    public int iR;
}

namespace Hexcentric
{
	public class CBaseBoard : IDisposable
	{
        public enum ETraversalMethod
        {
            RowLRTB, ColLRTB
        }

        /// <summary>
        /// A traversal step advances the location in place and returns false when there is no next
        /// cell or the start is off the board.
        /// </summary>
        public delegate bool DBoardTraverse(ref SBoardLoc rIndex);

		public CBaseBoard()
		{
            m_clBoardTransformM = new CBoardTransformManager();
            m_clBoard = new ArrayList(0);
            m_clSetHexPos = new CHexPiecePos();
		}


        public void CreateBoard(int iNumR, int iNumC)
        {
            // Existing pieces are returned to the object manager before the rows holding them are
            // dropped.
            ClearBoard();
            m_clBoard.Clear();
            // Capacity cannot be set below Count, so it is set only after Clear.
            m_clBoard.Capacity = iNumR;
            for (int iCurrRow = 0; iCurrRow < iNumR; ++iCurrRow)
            {
                ArrayList clRowArray = new ArrayList(iNumC);
                m_clBoard.Add(clRowArray);
                for (int iCurrCol = 0; iCurrCol < iNumC; ++iCurrCol)
                {
                    clRowArray.Add(new CHexBoardSeg());
                }
            }
        }

        //Disposable interface
        public void Dispose()
        {
            // After Dispose, m_clBoard is null and any member reading NumRows throws; ReleaseBoard
            // replaces it with an empty list.
            ClearBoard();
            for (int iCurrRow = 0; iCurrRow < m_clBoard.Count; ++iCurrRow)
            {
                m_clBoard[iCurrRow] = null;
            }
            m_clBoard = null;
        }

        /// <summary>
        /// The segments themselves are kept and only emptied; segments with no object are not
        /// touched, so their link starts are not reset here.
        /// </summary>
        public void ClearBoard()
        {
            for (int iCurrRow = 0; iCurrRow < m_clBoard.Count; ++iCurrRow)
            {
                ArrayList clRow = (ArrayList)m_clBoard[iCurrRow];
                for (int iCurrCol = 0; iCurrCol < clRow.Count; ++iCurrCol)
                {
                    if (((CHexBoardSeg)clRow[iCurrCol]).m_clSegObj != null)
                    {
                        // The exception is raised only when a piece is found, so an empty board
                        // clears without an object manager.
                        if (m_clObjM == null)
                        {
                            throw (new Exception("Attempted to reinsert an object in CBoard while using a null object manager."));
                        }
                        ((CHexBoardSeg)clRow[iCurrCol]).m_clSegObj.Reinsert(m_clObjM);
                        ((CHexBoardSeg)clRow[iCurrCol]).m_clSegObj = null;
                        ((CHexBoardSeg)clRow[iCurrCol]).m_bHoldsPiece = false;
                        ((CHexBoardSeg)clRow[iCurrCol]).m_eRem = ERemTypes.REM_NONE;
                        ((CHexBoardSeg)clRow[iCurrCol]).ResetLinkStarts();
                    }
                }
            }
        }

        public void SetObjManager(CObjectManager clObjM)
        {
            m_clObjM = clObjM;
        }

        public void SetHexSideSize(float fSize, bool bUpdateHexSegs)
        {
            m_clSetHexPos.SetPieceWidth(fSize);
            // When false, existing pieces keep the positions from the old size until they are next
            // set or swapped.
            if (bUpdateHexSegs)
            {
                UpdateHexSegPositions();
            }
        }

        public int NumRows { get { return (m_clBoard.Count); } }
        /// <summary>
        /// Row 0 is used because CreateBoard makes every row the same length.
        /// </summary>
        public int NumCols
        {
            get
            {
                if (NumRows > 0)
                {
                    return (((ArrayList)m_clBoard[0]).Count);
                }
                else
                {
                    return (0);
                }
            }
        }

        /// <summary>
        /// Arguments are column then row, while storage is indexed row first; an off-board location
        /// gives null instead of throwing.
        /// </summary>
        public CHexBoardSeg GetSeg(int iC, int iR)
        {
            if (!CheckIfOnBoard(iC, iR))
            {
                return null;
            }
            return (CHexBoardSeg)(((ArrayList)m_clBoard[iR])[iC]);
        }

        public CBaseHex GetSegContent(ref SBoardLoc rSegPos)
        {
            CHexBoardSeg clSeg = GetSeg(rSegPos.iC, rSegPos.iR);
            if (clSeg == null)
            {
                return null;
            }
            else
            {
                return clSeg.m_clSegObj;
            }
        }

        /// <summary>
        /// Sets a piece on a certain spot, specifying whether to make the spot as filled as well as replace the object or something.
        /// </summary>
        /// <param name="clObj">the object to set, may be null</param>
        /// <param name="bSetAsFilled">self-explanatory, true to set as filled</param>
        /// <param name="bReinsertOldObj">false to return the object replaced, true to reinsert it in the master list</param>
        /// <returns>null if bReinsertObj == true, else the old CBaseObj stored</returns>
        public CBaseHex SetPiece(int iC, int iR, CBaseHex clObj, bool bSetAsFilled, bool bReinsertOldObj)
        {
            // SetPiece throws for an off-board location instead of returning null.
            CHexBoardSeg clBoardSeg = GetSeg(iC, iR);
            if (clBoardSeg == null)
            {
                throw (new Exception("Attempted to retrive an invalid segment."));
            }
            CBaseHex clReturnObj = clBoardSeg.m_clSegObj;
            clBoardSeg.m_clSegObj = clObj;
            // The filled flag is stored as given, independently of whether clObj is null.
            clBoardSeg.m_bHoldsPiece = bSetAsFilled;

            if (clObj != null)
            {
                Vector3 stWorld = new Vector3(0, 0, 0);
                // The new object is moved to the cell's world position from CHexPiecePos. For
                // example, SetPiece(2, 3, obj, true, false) places obj at column 2, row 3 and
                // returns whatever was there, which the caller then owns.
                Vector3 stPiecePos = m_clSetHexPos.GetPiecePos(iC, iR, ref stWorld);
                clBoardSeg.m_clSegObj.GetBaseTransform().AbsTrans(stPiecePos.X, stPiecePos.Y, stPiecePos.Z);
            }

            // When reinserting, the old object goes back to the manager and null is returned, even
            // if the cell was empty.
            if (bReinsertOldObj == true)
            {
                if (clReturnObj != null)
                {
                    clReturnObj.Reinsert(m_clObjM);
                }
                return null;
            }
            else
            {
                return clReturnObj;
            }
        }

        public virtual void ReleaseBoard()
        {
            Dispose();
            // The board is left empty but usable, with zero rows, instead of holding a null list.
            m_clBoard = new ArrayList();
        }

        /// <summary>
        /// Only filled segments are visited; their piece links are reset and their removal type
        /// cleared. This relies on a filled segment always holding an object.
        /// </summary>
        public virtual void ResetLinks()
        {
            for (int iCurrRow = 0; iCurrRow < NumRows; ++iCurrRow)
            {
                for (int iCurrCol = 0; iCurrCol < NumCols; ++iCurrCol)
                {
                    CHexBoardSeg clSeg = GetSeg(iCurrCol, iCurrRow);
                    if (clSeg.m_bHoldsPiece == true)
                    {
                        clSeg.m_clSegObj.ResetLinks();
                        clSeg.m_eRem = ERemTypes.REM_NONE;
                    }
                }
            }
        }

        /// <summary>
        /// Link starts are reset on every segment and piece links on filled ones, but removal types
        /// are left as they are.
        /// </summary>
        public virtual void ResetSegLinks()
        {
            for (int iCurrRow = 0; iCurrRow < NumRows; ++iCurrRow)
            {
                for (int iCurrCol = 0; iCurrCol < NumCols; ++iCurrCol)
                {
                    CHexBoardSeg clSeg = GetSeg(iCurrCol, iCurrRow);
                    clSeg.ResetLinkStarts();
                    if (clSeg.m_bHoldsPiece == true)
                    {
                        clSeg.m_clSegObj.ResetLinks();
                    }
                }
            }
        }

        //This function is virtual in case someone wants to update a flashing segment or something
        public virtual void UpdateBoard()
        {
        }

        public virtual void Render(Device clD3D)
        {
            // Assigning the transform to itself makes the manager's setter run again before
            // GMatrix is read.
            GSBoardTransformM.STransform = GSBoardTransformM.STransform;
            // One matrix is read once and passed to every piece for this frame.
            Matrix clMatrix = m_clBoardTransformM.GMatrix;
            for (int iCurrRow = 0; iCurrRow < NumRows; ++iCurrRow)
            {
                for (int iCurrCol = 0; iCurrCol < NumCols; ++iCurrCol)
                {
                    CHexBoardSeg clSeg = GetSeg(iCurrCol, iCurrRow);
                    if (clSeg != null && clSeg.m_clSegObj != null)
                    {
                        clSeg.m_clSegObj.Render(ref clMatrix, clD3D);
                    }
                }
            }
        }

        public virtual void SetSegRem(int iC, int iR, ERemTypes eRem)
        {
            CHexBoardSeg clBoardSeg = GetSeg(iC, iR);
            if (clBoardSeg == null)
            {
                throw (new Exception("Attempted set an invalid segment."));
            }
            clBoardSeg.m_eRem = eRem;
        }

        public virtual bool SwapSegments(int iC0, int iR0, int iC1, int iR1)
        {
            // Off-board locations, or a location swapped with itself, return false and change
            // nothing.
            if (CheckIfOnBoard(iC0, iR0) && CheckIfOnBoard(iC1, iR1) && (iR0 != iR1 || iC0 != iC1))
            {
                CHexBoardSeg clBoardSeg0 = GetSeg(iC0, iR0);
                CHexBoardSeg clBoardSeg1 = GetSeg(iC1, iR1);

                ((ArrayList)m_clBoard[iR0])[iC0] = clBoardSeg1;
                ((ArrayList)m_clBoard[iR1])[iC1] = clBoardSeg0;

                if (clBoardSeg0.m_clSegObj != null)
                {
                    Vector3 stWorld = new Vector3(0, 0, 0);
                    // Each piece is moved to the world position of its new cell. Swapping (0,0)
                    // with (1,0) puts the first segment's piece at GetPiecePos(1, 0).
                    Vector3 stPiecePos = m_clSetHexPos.GetPiecePos(iC1, iR1, ref stWorld);
                    clBoardSeg0.m_clSegObj.GetBaseTransform().AbsTrans(stPiecePos.X, stPiecePos.Y, stPiecePos.Z);
                }
                if (clBoardSeg1.m_clSegObj != null)
                {
                    Vector3 stWorld = new Vector3(0, 0, 0);
                    Vector3 stPiecePos = m_clSetHexPos.GetPiecePos(iC0, iR0, ref stWorld);
                    clBoardSeg1.m_clSegObj.GetBaseTransform().AbsTrans(stPiecePos.X, stPiecePos.Y, stPiecePos.Z);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public virtual bool RotateHex(int iC, int iR, bool bRight)
        {
            // Returns false when the location is off the board or the cell has no object.
            CHexBoardSeg clBoardSeg = GetSeg(iC, iR);
            if (clBoardSeg != null && clBoardSeg.m_clSegObj != null)
            {
                clBoardSeg.m_clSegObj.RotateHex(bRight);
                return true;
            }
            return false;
        }

        public bool CheckIfOnBoard(int iC, int iR)
        {
            if (iR < 0 || iR >= NumRows || iC < 0 || iC >= NumCols)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Repositions every placed object after the piece size changes.
        /// </summary>
        void UpdateHexSegPositions()
        {
            for (int iCurrRow = 0; iCurrRow < NumRows; ++iCurrRow)
            {
                for (int iCurrCol = 0; iCurrCol < NumCols; ++iCurrCol)
                {
                    CHexBoardSeg clSeg = GetSeg(iCurrCol, iCurrRow);
                    if (clSeg.m_clSegObj != null)
                    {
                        Vector3 stWorld = new Vector3(0, 0, 0);
                        Vector3 stPiecePos = m_clSetHexPos.GetPiecePos(iCurrCol, iCurrRow, ref stWorld);
                        clSeg.m_clSegObj.GetBaseTransform().AbsTrans(stPiecePos.X, stPiecePos.Y, stPiecePos.Z);
                    }
                }
            }
        }

        //Get and Set functions
        public virtual CTransform STransform { set { m_clBoardTransformM.STransform = value; } }
        public CBoardTransformManager GSBoardTransformM { get { return m_clBoardTransformM; } set { m_clBoardTransformM = value; } }
        public Matrix GetTransformMatrix() { return m_clBoardTransformM.GMatrix; }

        //This is the standard type of traversing through rows left-right then top-bottom
        public virtual bool NextIndexStandard(ref SBoardLoc rIndex)
        {
            if (CheckIfOnBoard(rIndex.iC, rIndex.iR) == false)
            {
                return false;
            }
            // On a board with 3 columns and 2 rows, (2,0) steps to (0,1). At (2,1) the method
            // returns false and leaves the location unchanged.
            if (rIndex.iC < NumCols - 1)
            {
                ++rIndex.iC;
                return true;
            }
            else if (rIndex.iR < NumRows - 1)
            {
                rIndex.iC = 0;
                ++rIndex.iR;
                return true;
            }
            return false;
        }

        //walking up and down columns
        public virtual bool NextIndexColumn(ref SBoardLoc rIndex)
        {
            if (CheckIfOnBoard(rIndex.iC, rIndex.iR) == false)
            {
                return false;
            }
            // On a board with 2 rows, (0,1) steps to (1,0); the last cell of the last column
            // returns false.
            if (rIndex.iR < NumRows - 1)
            {
                ++rIndex.iR;
                return true;
            }
            else if (rIndex.iC < NumCols - 1)
            {
                rIndex.iR = 0;
                ++rIndex.iC;
                return true;
            }
            return false;
        }

        public void ResetSegLinkStartVal(int iVal)
        {
            // The first cell is handled before the loop because NextIndexStandard advances before
            // each visit. The board must have at least one segment, or GetSeg returns null and the
            // call throws.
            SBoardLoc stIndex = new SBoardLoc(0,0);
            GetSeg(stIndex.iC, stIndex.iR).ResetLinkStart(iVal);

            while (NextIndexStandard(ref stIndex) == true)
            {
                GetSeg(stIndex.iC, stIndex.iR).ResetLinkStart(iVal);
            }
        }

        public void ResetAllSegLinkStartVals()
        {
            SBoardLoc stIndex = new SBoardLoc(0, 0);
            GetSeg(stIndex.iC, stIndex.iR).ResetLinkStarts();

            while (NextIndexStandard(ref stIndex) == true)
            {
                GetSeg(stIndex.iC, stIndex.iR).ResetLinkStarts();
            }
        }

        //used to get the segment on the side of any location
        public static void GetPosHexTouching(int iSegOnFrom, ref SBoardLoc rCheckFrom, ref SBoardLoc rPointFound)
        {
            rPointFound = rCheckFrom;
            if (rCheckFrom.iC % 2 == 0)
            {
                if (iSegOnFrom == 0)
                {
                    rPointFound.iR = rPointFound.iR - 1;
                }
                else if (1 == iSegOnFrom)
                {
                    rPointFound.iC = rPointFound.iC + 1;
                }
                else if (2 == iSegOnFrom)
                {
                    rPointFound.iC = rPointFound.iC + 1;
                    rPointFound.iR = rPointFound.iR + 1;
                }
                else if (3 == iSegOnFrom)
                {
                    rPointFound.iR = rPointFound.iR + 1;
                }
                else if (4 == iSegOnFrom)
                {
                    rPointFound.iC = rPointFound.iC - 1;
                    rPointFound.iR = rPointFound.iR + 1;
                }
                else
                {
                    rPointFound.iC = rPointFound.iC - 1;
                }
            }
            else //column is not even
            {
                if (iSegOnFrom == 0)
                {
                    rPointFound.iR = rPointFound.iR - 1;
                }
                else if (1 == iSegOnFrom)
                {
                    rPointFound.iC = rPointFound.iC + 1;
                    rPointFound.iR = rPointFound.iR - 1;
                }
                else if (2 == iSegOnFrom)
                {
                    rPointFound.iC = rPointFound.iC + 1;
                }
                else if (3 == iSegOnFrom)
                {
                    rPointFound.iR = rPointFound.iR + 1;
                }
                else if (4 == iSegOnFrom)
                {
                    rPointFound.iC = rPointFound.iC - 1;
                }
                else
                {
                    rPointFound.iC = rPointFound.iC - 1;
                    rPointFound.iR = rPointFound.iR - 1;
                }
            }
        }

        public Vector3 GetWorldPos(int iC, int iR)
        {
            Vector3 stWorld = new Vector3(0,0,0);
            // This is the same position SetPiece gives a piece placed at that cell.
            return m_clSetHexPos.GetPiecePos(iC, iR, ref stWorld);
        }

        /// <summary>
        /// Returns a fraction from 0 to 1, not a percentage: 12 filled out of 48 segments gives
        /// 0.25. An empty board returns 0, which avoids dividing by zero.
        /// </summary>
        public float GFillPercent
        {
            get
            {
                int iNumFilled = 0, iNumSegs = 0;
                SBoardLoc stIndex = new SBoardLoc(0, 0);
                CHexBoardSeg clSeg = GetSeg(stIndex.iC, stIndex.iR);
                if (clSeg == null)
                {
                    return 0.0f;
                }
                if (true == clSeg.m_bHoldsPiece)
                {
                    ++iNumFilled;
                }
                ++iNumSegs;
                while (NextIndexStandard(ref stIndex) == true)
                {
                    if (true == GetSeg(stIndex.iC, stIndex.iR).m_bHoldsPiece)
                    {
                        ++iNumFilled;
                    }
                    ++iNumSegs;
                }
                return (float)iNumFilled / iNumSegs;
            }
        }

        /// <summary>
        /// Returns null when the neighbour on that side lies off the board.
        /// </summary>
        public CHexBoardSeg GetSegTouching(int iSegOnFrom, ref SBoardLoc rCheckFrom)
        {
            SBoardLoc stCheck = new SBoardLoc();
            GetPosHexTouching(iSegOnFrom, ref rCheckFrom, ref stCheck);
            return GetSeg(stCheck.iC, stCheck.iR);
        }

        public Vector3 GSOrient
        {
            get { return m_clBoardTransformM.m_stOrient; }
            set { m_clBoardTransformM.m_stOrient = value; this.GSBoardTransformM = GSBoardTransformM; }
        }

        /// <summary>
        /// The returned delegates are bound to this instance, so overrides of the two traversal
        /// methods are the ones called.
        /// </summary>
        public CBaseBoard.DBoardTraverse GetTraversalMethod(CBaseBoard.ETraversalMethod eType)
        {

            if (CBaseBoard.ETraversalMethod.RowLRTB == eType)
            {
                return NextIndexStandard;
            }
            else if (CBaseBoard.ETraversalMethod.ColLRTB == eType)
            {
                return NextIndexColumn;
            }
            throw (new Exception("Never set to use the enum " + eType.ToString()));
        }

        /// <summary>
        /// Produces one character per cell in row-major order: '2' for no object or an invalid
        /// segment, '1' for a filled segment, '0' for an empty segment with an object. The ignored
        /// location always gives '0'. For example, a one-row board of blank, filled and missing
        /// cells gives "012". Passing an off-board location ignores nothing.
        /// </summary>
        public string GenerateBasicBoardDesc(ref SBoardLoc rIgnoreLoc)
        {
            char[] aChars = new char[NumRows * NumCols];

            int iCurrChar = 0;

            for (int iCurrRow = 0; iCurrRow < NumRows; ++iCurrRow)
            {
                for (int iCurrCol = 0; iCurrCol < NumCols; ++iCurrCol)
                {
                    if (rIgnoreLoc.iC != iCurrCol || rIgnoreLoc.iR != iCurrRow)
                    {
                        CHexBoardSeg clSeg = GetSeg(iCurrCol, iCurrRow);
                        if (clSeg == null)
                        {
                            throw (new Exception("The segment was null, why?"));
                        }

                        if (clSeg.m_clSegObj == null || clSeg.m_bValid == false)
                        {
                            aChars[iCurrChar++] = '2';
                        }
                        else if (clSeg.m_bHoldsPiece)
                        {
                            aChars[iCurrChar++] = '1';
                        }
                        else
                        {
                            aChars[iCurrChar++] = '0';
                        }
                    }
                    else
                    {
                        aChars[iCurrChar++] = '0';
                    }
                }
            }

            return (new string(aChars));
        }

        CHexPiecePos m_clSetHexPos;

        //Master array of all HexBoardSegs making up this board
        private ArrayList m_clBoard = null;
        /// <summary>
        /// ClearBoard and SetPiece hand displaced objects back to this manager.
        /// </summary>
        private CObjectManager m_clObjM = null;
        CBoardTransformManager m_clBoardTransformM = null;
	}
}
