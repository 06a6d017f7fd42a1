using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// Holds one Direct3D texture; the texture manager hands these out by file name.
	/// </summary>
	public class CTexture
	{
		private Texture m_clTexture = null;

		public CTexture()
		{
		}

		public Texture GTexture
		{
			get
			{
				return m_clTexture;
			}
			set
			{
				m_clTexture = value;
			}
		}
	}
}
