/**
 * @file CMysteryPiece.cs
 * @version 1.0
 * @date 5/16/2005
 * 
 * @brief Hold information about a piece that can be shrouded in mystery.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
    /// @par Overview
    /// The CMysteryPiece class is a class that holds information about an
    /// piece that resides in in the CObjectManager and will represent 
    /// a game object rather than one that is more abstract, (like a Timeline event).
    /// 
    /// @date 5/16/2005
    public class CMysteryPiece : CBaseHex
    {
#region Data Members

         ////////////////////////
        /// Member variables ///
        ////////////////////////

        /// @brief Indication that the texture is mystery or not.
        /// @date 7/26/2005
        private bool m_bIsMystery;

        /// @brief Save the texture data.
        /// @date 7/26/2005
        private CTexture[] m_clSegTexs = new CTexture[CHexcentricConstants.C_FULL_AROUND_HEX]{null, null, null, null, null, null};
#endregion 
#region Methods

        /// @brief Create a new mystery piece.
        /// @date 7/26/2005
        public CMysteryPiece()
        {
#region Function vars
#endregion
#region Operations
            m_eObjType = EObjectTypes.MYSTERY_PIECE;

            m_bLinkable = true;
#endregion

        }

        /// @brief Copy the base values out of the given hex.
        /// @date 11/1/2005
        public override void CopyBaseVals(CBaseHex clCopyMe)
        {
#region Function vars
#endregion
#region Operations
            CopyRotInds(clCopyMe);
            for (int iIndex = 0; iIndex < CHexcentricConstants.C_FULL_AROUND_HEX; ++iIndex)
            {
               // The source textures go only into the saved array, not the display. The piece
               // keeps showing its current textures until Reveal.
               m_clSegTexs[iIndex] = clCopyMe.m_clDisp.GetTexure(iIndex);
            }
#endregion

        }

        /// @brief Set the piece to be mystery.
        /// @date 7/26/2005
        public void SetAsMystery(CTexture clTex)
        {
#region Function vars
#endregion
#region Operations
            for (int iIndex = 0; iIndex < CHexcentricConstants.C_FULL_AROUND_HEX; ++iIndex)
            {
               // Save each real texture before covering it. A second call without Reveal would
               // save the mystery texture and lose the originals.
               m_clSegTexs[iIndex] = m_clDisp.GetTexure(iIndex);
                m_clDisp.SetTexture(iIndex, clTex);
            }

            m_bIsMystery = true;
#endregion

        }

        /// @brief Show the symbol on the piece.
        /// @date 7/26/2005
        public void Reveal()
        {
#region Function vars
#endregion
#region Operations
            for (int iIndex = 0; iIndex < CHexcentricConstants.C_FULL_AROUND_HEX; ++iIndex)
            {
               // If nothing was saved, each slot is set to null.
               m_clDisp.SetTexture(iIndex, m_clSegTexs[iIndex]);
            }

            m_bIsMystery = false;
#endregion

        }

        /// @brief Return true if the piece is really a mystery piece.
        /// @date 7/26/2005
        public bool GIsMystery
        {
            get
            {
#region Function vars
#endregion
#region Operations
                return m_bIsMystery;
#endregion

            }

        }

        /// @brief Reinsert the mystery piece.
        /// @date 7/26/2005
        public override void Reinsert(CObjectManager clObjM)
        {
#region Function vars
#endregion
#region Operations
            base.Reinsert(clObjM);

            m_bLinkable = true;
            // The piece is flagged as mystery again, but its displayed textures are not changed
            // here.
            m_bIsMystery = true;
#endregion

        }

#endregion 

    }

}
