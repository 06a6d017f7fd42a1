using System;
using System.Drawing;

namespace Hexcentric
{
	/// <summary>
	/// The design size of a menu (m_stDim) and the factor that takes design pixels to screen pixels (m_fScale).
	/// </summary>
	public class CScaleDim
	{
		public Size m_stDim;
		public float m_fScale = 1.0f;	// 1 until the first CalcNewScale (fonts are set up before the first resize)

		public CScaleDim()
		{
		}

		/// <summary>
		/// One factor for text: the smaller of the width and height ratios, so scaled text stays on screen.
		/// </summary>
		public void CalcNewScale(ref Size stScreen)
		{
			m_fScale = Math.Min((float)stScreen.Width / m_stDim.Width, (float)stScreen.Height / m_stDim.Height);
		}
	}
}
