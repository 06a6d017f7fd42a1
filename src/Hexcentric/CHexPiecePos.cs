/*
 * Turns a column and row into a 3D position for hexes of a given width: columns step along +Z and
 * rows step along −X from the board's top-left.
 */
using Microsoft.DirectX;
using System;

namespace Hexcentric
{
	public class CHexPiecePos 
    {
		private float m_fPieceWidth;

		public CHexPiecePos() {
            // Width stays 0 until SetPieceWidth is called, and until then every position equals
            // the top-left passed in.
            m_fPieceWidth = 0.0f;
        }

        public void SetPieceWidth(float fWidth) {
            m_fPieceWidth = fWidth;
        }

        public virtual Vector3 GetPiecePos(Int32 iC, Int32 iR, ref Vector3 rBoardTopLeft) {
            
            float c_fA = m_fPieceWidth;
            // H = a·√3⁄2, so width 2 gives H ≈ 1.732. Rows are 2H apart and columns 1.5a apart (3
            // for width 2).
            float c_fH = (float)(Math.Sqrt(c_fA * c_fA - (c_fA / 2.0f) * (c_fA / 2.0f)));
            
            float c_fSegY = iR * c_fH * 2.0f;
            
            float c_fSegX = iC * (c_fA * (3.0f / 2.0f));

            Vector3 c_stRet = rBoardTopLeft;
            c_stRet.Z += c_fSegX;
            

            // Odd columns are shifted by H, half a row spacing, so they sit between the cells of
            // even columns.
            if (0 != iC % 2){
                c_stRet.X -= c_fSegY;
                c_stRet.X += c_fH;
            } else {
                c_stRet.X -= c_fSegY;
            }

            return c_stRet;
        }
	}
}
