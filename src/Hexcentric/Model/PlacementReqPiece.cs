using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CPlacementReqPiece.
	/// </summary>
	public class CPlacementReqPiece : CBaseHex
	{
        int m_iPlacementReq;            //Number of blocks that this piece needs to be placed
                                                //before it can be linked.
        CDisplayObj m_clSymbolDisp = null;   //The symbol
        ArrayList m_clSymbolTextures = null; //Textures
        

		public CPlacementReqPiece()
		{
			m_eObjType = EObjectTypes.PLACEMENT_REQ_PIECE;
            m_iPlacementReq = -1;
            m_clSymbolDisp = new CDisplayObj();
		}

        /// <summary>
        /// Used to set the requirement before the segment can be linked
        /// </summary>
        /// <param name="iReqVal"></param>
        public void SetReq(int iReqVal)
        {
            m_iPlacementReq = iReqVal;

            SetReqDisplay();
        }

        public override void Render(Device clD3D)
        {
            base.Render(clD3D);
            m_clSymbolDisp.Render(m_clTransform.Transform, clD3D);
        }

        public override void Render(ref Matrix rTransform, Device clD3D)
        {
            base.Render(ref rTransform, clD3D);
            m_clSymbolDisp.Render(m_clTransform.Transform * rTransform, clD3D);
        }

        public override void Reinsert(CObjectManager clObjM)
        {
            m_iPlacementReq = -1;
            m_clSymbolDisp.Dispose();
            m_clSymbolTextures = null;
            base.Reinsert(clObjM);
        }

        public override void Dispose()
        {
            m_clSymbolTextures = null;

            m_iPlacementReq = -1;
            
            m_clSymbolDisp = null;

            base.Dispose ();
        }

        #region Get/Set methods
        public CDisplayObj GSymbolObj
        {
            get
            {
                return m_clSymbolDisp;
            }
        }

        /// <summary>
        /// Used to determine if the placement requirement is met.
        /// </summary>
        /// <returns></returns>
        public bool ReqMet()
        {
            return (m_iPlacementReq <= 0);
        }

        /// <summary>
        /// Used to decrement the requirement, returns true if the object is
        /// now linkable.
        /// </summary>
        /// <returns></returns>
        public bool DecReq()
        {
            --m_iPlacementReq;
            SetReqDisplay();

            return ReqMet();
        }

        public int GSPlacementReq
        {
            get
            {
                return m_iPlacementReq;
            }
            set
            {
                m_iPlacementReq = value;
                SetReqDisplay();
            }
        }

        private void SetReqDisplay()
        {
            int iReq;

            if(ReqMet())
            {
                iReq = 0;
            }
            else
            {
                iReq = m_iPlacementReq;
            }
            foreach(DictionaryEntry clEntry in m_clSymbolTextures)
            {
                if((int)clEntry.Key == iReq)
                {
                    m_clSymbolDisp.SetTexture(0, (CTexture)clEntry.Value);
                    return;
                }
            }

            throw new Exception("Object doesn't contain a texture for the value " + iReq.ToString());
        }

        /// <summary>
        /// Used to set the symbol textures from an arraylist
        /// </summary>
        public ArrayList SSymbolTextures
        {
            set
            {
                m_clSymbolTextures = value;
            }
        }
        #endregion
    }
}
