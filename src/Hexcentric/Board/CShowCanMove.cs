/*
 * Highlights the hexes a piece can move into by temporarily swapping one texture slot on each
 * target hex's mesh, and later puts the original textures back. SetMoveToDisps asks the move
 * checker about each of the four input values 0 to 3. For each reachable segment that holds an
 * object, it records the location, the texture slot and the texture it replaces, then installs
 * m_clDispTex. ResetMoveToDisps replays that record to restore the textures. It must run before
 * the next SetMoveToDisps, because that call discards the record.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric.Board
{
    public class CShowCanMove
    {
        public CShowCanMove()
        {
            // The arrays hold four entries because SetMoveToDisps checks exactly four move values,
            // so at most four swaps are recorded.
            m_aTexVals = new CTexture[4];
            m_aChangedLocs = new SBoardLoc[4];
            m_aSegChange = new int[4];
            m_iNumChanged = 0;
        }

        public void SetMoveToDisps(ref SBoardLoc rCurrLoc, CMoveChecker clMoveChecker, CBaseBoard clBoard)
        {
            int iTexMod = -1;
            // Starting the count at zero drops any record from an earlier call, so swaps not yet
            // undone can no longer be restored.
            m_iNumChanged = 0;
            SBoardLoc stWalkLoc = new SBoardLoc();
            for (int iCurrMove = 0; iCurrMove <= 3; ++iCurrMove)
            {
                // On success, MovePossible fills stWalkLoc with the target cell and iTexMod with
                // the texture slot to change, both through ref.
                if (clMoveChecker.MovePossible((EInputTypes)iCurrMove, ref rCurrLoc, ref stWalkLoc, ref iTexMod) == true)
                {
                    CBaseHex clBaseHex = clBoard.GetSeg(stWalkLoc.iC, stWalkLoc.iR).m_clSegObj;
                    if (clBaseHex != null)
                    {
                        // The old texture is saved before it is overwritten, so ResetMoveToDisps
                        // has something to restore.
                        m_aTexVals[m_iNumChanged] = (CTexture)clBaseHex.m_clDisp.GMesh.Textures[iTexMod];
                        clBaseHex.m_clDisp.GMesh.Textures[iTexMod] = m_clDispTex;
                        m_aSegChange[m_iNumChanged] = iTexMod;
                        m_aChangedLocs[m_iNumChanged++] = stWalkLoc;
                    }
                }
            }
        }

        public void ResetMoveToDisps(CBaseBoard clBoard)
        {
            for (int iCurrMove = 0; iCurrMove < m_iNumChanged; ++iCurrMove)
            {
                CBaseHex clBaseHex = clBoard.GetSeg(m_aChangedLocs[iCurrMove].iC, m_aChangedLocs[iCurrMove].iR).m_clSegObj;
                // The saved texture goes back into the same slot index that was changed, read from
                // m_aSegChange.
                clBaseHex.m_clDisp.GMesh.Textures[m_aSegChange[iCurrMove]] = m_aTexVals[iCurrMove];
            }
        }

        //Gets and Sets
        public CTexture GSDispTex { get { return m_clDispTex; } set { m_clDispTex = value; } }

        //Member data
        private int m_iNumChanged;
        private SBoardLoc[] m_aChangedLocs = null;
        private CTexture m_clDispTex = null;
        private CTexture[] m_aTexVals = null;
        private int[] m_aSegChange = null;
    }
}
