using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CPieceSegment.
    /// This call exists to abstract the idea of a piece segment.  Although it is a
    /// fairly stupid class, it forces the adding and removal of pieces to be 
    /// controlled by a single inventory.
	/// </summary>
	public class CPieceSegment : CBaseObj
	{
		
        private CDisplayObj m_clDisplayObj = null;

		public CPieceSegment()
		{
			m_eObjType = EObjectTypes.PIECE_SEGMENT;
            m_clDisplayObj = new CDisplayObj();
		}

        /// <summary>
        /// For segments, this method will do nothing
        /// </summary>
        public override void Dispose()
        {
        }

        /// <summary>
        /// Used to return the object to the object memory
        /// </summary>
        /// <param name="clObjM"></param>
        public override void Reinsert(CObjectManager clObjM)
        {
            Dispose();
            clObjM.ReinsertObject(this);
        }

        public void SetRotForInd(int iSegInd)
        {
            m_clDisplayObj.Transform.AbsRot( 0.0f, 1.047f * -iSegInd, 0.0f );
        }

        public bool Render(CTransform clTrans, Device clD3D)
        {
            return  m_clDisplayObj.Render(clTrans, clD3D);
        }

        public bool Render(Matrix stTrans, Device clD3D)
        {
            return  m_clDisplayObj.Render(stTrans, clD3D);
        }

        public void SetColor(ColorValue stColor)
        {
            m_clDisplayObj.SetColor(0, stColor);
        }

        public void SetMaterial(Material stMaterial)
        {
            m_clDisplayObj.SetMaterial(0, stMaterial);
        }

        public void SetTexture(CTexture clTexture)
        {
            m_clDisplayObj.SetTexture(0, clTexture);
        }

        #region Get/set Methods
        public CDisplayObj GDisplayObj
        {
            get
            {
                return m_clDisplayObj;
            }
        }        
        #endregion
    }
}
