using Microsoft.DirectX;

namespace Hexcentric
{
    /// @par Overview
    /// The CLinkReqPiece class is a class that holds information about an
    /// piece that resides in in the CObjectManager and will represent 
    /// a game object rather than one that is more abstract, (like a Timeline event).
    /// 
    /// The CLinkReqPiece is the condition that you must match the link requirements (like a basic puzzle mechanic)
    /// before it is removed.
    /// 
    /// @date 3/1/2005
    public class CLinkReqPiece : CBaseHex
    {
#region Data Members

        /// @brief Value hexes must equal or exceed to remvoe this piece.
        /// @date 7/26/2005
        private int m_iLinkReq;

        /// @brief Holds display data about the symbol on the hex.
        /// @date 7/26/2005
        private CDisplayObj m_clSymbolDisp = null;

#endregion 

#region Methods

        /// @brief Create a new link requirement piece.
        /// @date 7/26/2005
        public CLinkReqPiece()
        {
#region Function vars
#endregion
#region Operations
            // m_bLinkable stays false from CBaseHex, so this piece never links.
            m_eObjType = EObjectTypes.LINK_REQ_PIECE;
            // With -1, MeetsReq is true for any value of -1 or more.
            m_iLinkReq = (-1); 

            m_clSymbolDisp =
              new CDisplayObj();

#endregion

        }

        /// @brief Set this piece as a link requirement piece.
        /// @date 7/26/2005
        public void SetReq(int iReqVal, CDisplayObj clSymbol)
        {
#region Function vars
#endregion
#region Operations
            m_iLinkReq = iReqVal;
            // The caller's display object is used directly rather than copied, replacing the one
            // made in the constructor.
            m_clSymbolDisp = clSymbol;
#endregion

        }
        /// @brief Render the hex based on it's transform.
        /// @date 7/26/2005
        public override void Render(Microsoft.DirectX.Direct3D.Device clD3D)
        {
#region Function vars
#endregion
#region Operations
            base.Render(clD3D);
                //turn on alpha blending for transparent pieces
                clD3D.RenderState.AlphaBlendEnable = true;

                    // Blending is on only for the symbol, and it is switched off afterwards
                    // whatever the caller had set.
                    m_clSymbolDisp.Render(m_clTransform.Transform, clD3D);

                clD3D.RenderState.AlphaBlendEnable = false;
#endregion

        }

        /// @brief Render the hex.
        /// 
        /// This rendering involves applying a transform
        /// that is applied after the transform held by
        /// this hex transform. 
        /// 
        /// @date 7/26/2005
        public override void Render(ref Microsoft.DirectX.Matrix rTransform, Microsoft.DirectX.Direct3D.Device clD3D)
        {
#region Function vars
#endregion
#region Operations
               // The hex body turns with its own rotation, and the symbol below uses a separate
               // transform with the rotation zeroed, so it keeps its orientation.
               base.Render(ref rTransform, clD3D);

               //dome does'nt rotate with the outer rotation.
               CTransform
                  clRot =
                     new CTransform(m_clTransform);

               //no rot of the mesh on the 'outer' rotation
               clRot.AbsRot(0.0f, 0.0f, 0.0f);

                //turn on alpha blending for transparent pieces
                clD3D.RenderState.AlphaBlendEnable = true;

                    // rTransform still applies to the symbol, so outer movement still moves it.
                    m_clSymbolDisp.Render(clRot.Transform
                                                  * rTransform, clD3D);

                clD3D.RenderState.AlphaBlendEnable = false;
#endregion

        }

        /// @brief Reinsert this piece.
        /// @date 7/26/2005
        public override void Reinsert(CObjectManager clObjM)
        {
#region Function vars
#endregion
#region Operations
            // Going back to -1 makes MeetsReq pass for any value of -1 or more until SetReq is
            // called again.
            m_iLinkReq = -1;
            base.Reinsert(clObjM);
#endregion

        }

        /// @brief Dispose of this piece.
        /// @date 7/26/2005
        public override void Dispose()
        {
#region Function vars
#endregion
#region Operations
            m_iLinkReq = -1; 

            // Rendering after Dispose throws, because the symbol is gone.
            m_clSymbolDisp = null;

            base.Dispose();
#endregion

        }


#region Required Methods

#endregion

#region Properties

        /// @brief Get the display data about the symbol.
        /// @date 7/26/2005
        public CDisplayObj GSymbolObj
        {
            get
            {
#region Function vars
#endregion
#region Operations
                return m_clSymbolDisp;
#endregion

            }

        }

        /// @brief Return true of the hex meets the link requirement.
        /// @date 7/26/2005
        public bool MeetsReq(int iVal)
        {
#region Function vars
            bool
               returnValue = false;
#endregion
#region Operations
            // The check is inclusive. With a requirement of 3, a value of 3 meets it and 2 does
            // not.
            returnValue = m_iLinkReq <= iVal;
#endregion

            return returnValue;

        }

        /// @brief Get and set the link requirement value.
        /// @date 7/26/2005
        public int GSLinkReq
        {
            get
            {
#region Function vars
#endregion
#region Operations
                return m_iLinkReq;
#endregion

            }
            set
            {
#region Function vars
#endregion
#region Operations
                m_iLinkReq = value;
#endregion

            }

        }

#endregion 

#endregion

    }

}
