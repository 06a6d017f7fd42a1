using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// Owns the one D3DX sprite that menus, message boxes and game modes draw through.
	/// </summary>
	public class CSpriteManager
	{
		private Sprite m_clSprite = null;

		public CSpriteManager()
		{
		}

		/// <summary>
		/// Called on every device reset: replaces the sprite with one on this device.
		/// </summary>
		public void CreateSprite(Device clD3D)
		{
			if (null != m_clSprite)
			{
				m_clSprite.Dispose();
			}
			m_clSprite = new Sprite(clD3D);
		}

		public void Begin()
		{
			m_clSprite.Begin(SpriteFlags.AlphaBlend);
		}

		public void End()
		{
			m_clSprite.End();
		}

		public Sprite GSprite
		{
			get
			{
				return m_clSprite;
			}
		}
	}
}
