using Microsoft.DirectX;

namespace Hexcentric
{
	/// <summary>
	/// A sprite's transform. Its position and scale are in pixels of a screen of size GSDim
	/// (the loader gives the design size); Resize moves them to a new screen size.
	/// </summary>
	public class CSpriteTransform : CTransform
	{
		private Vector2 m_stDim;

		public CSpriteTransform()
		{
		}

		/// <summary>
		/// The screen size that the position and scale are currently given for.
		/// </summary>
		public Vector2 GSDim
		{
			get
			{
				return m_stDim;
			}
			set
			{
				m_stDim = value;
			}
		}

		/// <summary>
		/// Scales the x and y of the position and scale by stScreenDim / GSDim, then stScreenDim becomes GSDim.
		/// With no GSDim yet (0), the values are taken as already given for stScreenDim.
		/// </summary>
		public void Resize(Vector2 stScreenDim)
		{
			if (0 != m_stDim.X && 0 != m_stDim.Y)
			{
				float fX = stScreenDim.X / m_stDim.X, fY = stScreenDim.Y / m_stDim.Y;
				AbsTrans(m_stTrans.X * fX, m_stTrans.Y * fY, m_stTrans.Z);
				AbsScale(m_stScale.X * fX, m_stScale.Y * fY, m_stScale.Z);
			}
			m_stDim = stScreenDim;
		}

		public void Copy(CSpriteTransform clCopyMe)
		{
			base.Copy(clCopyMe);
			m_stDim = clCopyMe.m_stDim;
		}
	}
}
