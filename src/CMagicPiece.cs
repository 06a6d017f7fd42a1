/**
 * @file CMagicPiece.cs
 * @version 1.0
 * @date 5/16/2005
 * 
 * @brief Hold information about the magic piece used in magic pass.
 */
using Microsoft.DirectX;

namespace Hexcentric
{
    /// @par Overview
    /// The CMagicPiece class is a class that holds information about an
    /// piece that resides in in the CObjectManager and will represent 
    /// a game object rather than one that is more abstract, (like a Timeline event).
    /// @date 5/16/2005
    public class CMagicPiece : CBaseHex
    {
#region Data Members

        /// @brief Indication that the this magic piece allows magic pass.
        /// @date 7/26/2005
        private bool m_bIsMagic;

#endregion 

#region Methods

        /// @brief Create a new magic piece.
        /// @date 7/26/2005
        public CMagicPiece()
        {
#region Function vars
#endregion
#region Operations
            // Magic pieces are linkable, but m_bIsMagic starts false until SetValues says
            // otherwise.
            m_eObjType = EObjectTypes.MAGIC_PIECE;
            m_bIsMagic = false;
            m_bLinkable = true;
#endregion

        }

        /// @brief Set the values of this magic piece.
        /// @date 7/26/2005
        public void SetValues(CTexture clTexture, int iSegVal, bool bIsMagic)
        {
#region Function vars
#endregion
#region Operations
            for (int i = 0; i < CHexcentricConstants.C_FULL_AROUND_HEX; ++i)
            {
               // All six segments get the same texture and value, so RotateHex never changes their
               // types.
               SetSeg(i, clTexture, iSegVal);
            }

            m_bIsMagic = bIsMagic;
#endregion

        }

#region Required Methods

#endregion

#region Properties

        /// @brief Is the magic piece really a magic piece?
        /// @date 7/26/2005
        public bool GIsMagic
        {
            get
            {
#region Function vars
#endregion
#region Operations
                return m_bIsMagic;
#endregion

            }

        }

        /// @brief Reinsert the magic piece.
        /// @date 7/26/2005
        public override void Reinsert(CObjectManager clObjM)
        {
#region Function vars
#endregion
#region Operations
            base.Reinsert(clObjM);

            // base.Reinsert clears m_bLinkable, so it must be restored afterwards. m_bIsMagic
            // keeps its last value.
            m_bLinkable = true;
            m_clTransform.Reset();
            ResetLinks();
#endregion

        }

#endregion 

#endregion

    }

}
