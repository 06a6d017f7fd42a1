/*
 * Defines a texture base that records its texture type, plus a static-texture subclass whose Copy
 * first runs the base copy and then takes the source's texture, rectangle flag and rectangle.
 */
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Drawing;

namespace Hexcentric
{
	public abstract class CBaseTexture
	{
		protected ETextureType m_eType;

		public ETextureType GTextureType
		{
			get
			{
				return m_eType;
			}
		}
		
		public virtual void Copy(CBaseTexture clCopyMe)
		{
			m_eType = clCopyMe.m_eType;
		}
	}

	public class CStaticTexture : CBaseTexture
	{
		public Rectangle m_stDRect;
		public CTexture m_clTexture = null;
		public bool m_bUseRect = false;

		public override void Copy(CBaseTexture clCopyMe)
		{
			base.Copy(clCopyMe);
			// The cast needs the argument to be a CStaticTexture or a subclass of it.
			m_clTexture = ((CStaticTexture)clCopyMe).m_clTexture;
			m_bUseRect = ((CStaticTexture)clCopyMe).m_bUseRect;
			m_stDRect.X = ((CStaticTexture)clCopyMe).m_stDRect.X;
			m_stDRect.Y = ((CStaticTexture)clCopyMe).m_stDRect.Y;
			m_stDRect.Width = ((CStaticTexture)clCopyMe).m_stDRect.Width;
			m_stDRect.Height = ((CStaticTexture)clCopyMe).m_stDRect.Height;
		}
	}
}
