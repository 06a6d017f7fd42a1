using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric.Quad
{
	/// <summary>
	/// One line of text for a CImageFont: its rectangle (top-left and width), alignment, glyph height in pixels and colour.
	/// </summary>
	public class CStringBlock
	{
		public string m_clText;
		public RectangleF m_stRect;
		public CImageFont.EAlign m_eAlign;
		public float m_fSize;
		public ColorValue m_stColor;
		private bool m_bFlag;	// unused: every caller passes true; the copies keep it

		public CStringBlock(string clText, RectangleF stRect, CImageFont.EAlign eAlign, float fSize, ColorValue stColor, bool bFlag)
		{
			m_clText = clText;
			m_stRect = stRect;
			m_eAlign = eAlign;
			m_fSize = fSize;
			m_stColor = stColor;
			m_bFlag = bFlag;
		}

		/// <summary>
		/// A copy with the rectangle and size multiplied by fScale (design pixels to screen pixels).
		/// </summary>
		public CStringBlock GetAdjusted(float fScale)
		{
			// With fScale 1.25, a rectangle at x 40 with size 24 becomes x 50 with size 30.
			return new CStringBlock(m_clText,
				new RectangleF(m_stRect.X * fScale, m_stRect.Y * fScale, m_stRect.Width * fScale, m_stRect.Height * fScale),
				m_eAlign, m_fSize * fScale, m_stColor, m_bFlag);
		}

		/// <summary>
		/// Line iLine of the page whose first line this is (each next line 1.5 sizes lower), holding clText.
		/// </summary>
		public CStringBlock GetLine(int iLine, string clText, CImageFont.EAlign eAlign)
		{
			return new CStringBlock(clText, new RectangleF(m_stRect.X, m_stRect.Y + iLine * m_fSize * 1.5f, m_stRect.Width, m_stRect.Height),
				eAlign, m_fSize, m_stColor, m_bFlag);
		}
	}
}
