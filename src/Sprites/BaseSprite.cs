using System;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Drawing;

namespace Hexcentric
{
	public class CBaseSprite : IDisposable
	{

		protected CSpriteTransform m_clTransform = new CSpriteTransform();
		protected CBaseTexture m_clTexture = null;
		/// <summary>
		/// ARGB tint passed to Draw; white leaves the texture colours unchanged.
		/// </summary>
		protected int m_iColor = Color.White.ToArgb();

		public CBaseSprite()
		{
			m_iColor = Color.White.ToArgb();
		}

		/// <summary>
		/// Same object as GSTransform, exposed as the base type.
		/// </summary>
		public CTransform GTransform
		{
			get
			{
				return m_clTransform;
			}
		}
		
		public CBaseTexture GSTexture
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

		public void Render(Sprite clD3DSprite)
		{
			// Set before Draw so this sprite's transform applies to the draw call.
			clD3DSprite.Transform = m_clTransform.Transform;

			// draw it, first get a reference to the raw static texture
			CStaticTexture clStat = null;
			// Needs a texture; any type other than Animated must be a CStaticTexture, or the cast
			// throws.
			if (ETextureType.Animated == m_clTexture.GTextureType)
			{
				// hard due to aliasing
				clStat = ((CAnimatedTexture)m_clTexture).GTexture;
			}
			else
			{
				clStat = (CStaticTexture)m_clTexture;
			}

			// now use the CStatic render methof
			if (clStat.m_bUseRect)
			{
				clD3DSprite.Draw(clStat.m_clTexture.GTexture, clStat.m_stDRect, Vector3.Empty,
					Vector3.Empty, m_iColor);
			}
			else
			{
				// An empty rectangle draws the whole texture.
				clD3DSprite.Draw(clStat.m_clTexture.GTexture, Rectangle.Empty, Vector3.Empty,
					Vector3.Empty, m_iColor);
			}
		}

		/// <summary>
		/// This handles the update of the sprite; this includes the animation, and everything else
		/// </summary>
		/// <param name="fEllapsed"></param>
		public void Update(float fEllapsed)
		{
		}

		public CSpriteTransform GSTransform
		{
			get
			{
				return m_clTransform;
			}
			set
			{
				m_clTransform = value;
			}
		}

		#region IDisposable Members

		/// <summary>
		/// After this, Render, Copy and GSCurrDim throw; only SetDim checks for null.
		/// </summary>
		public void Dispose()
		{
			m_clTexture = null;
			m_clTransform = null;
		}

		#endregion

		/// <summary>
		/// This tells it the current dimensions of the entire sprite for rendering purposes
		/// it defaults to the texture dimensions
		/// </summary>
		/// <param name="stDim"></param>
		public void SetDim(Microsoft.DirectX.Vector2 stDim)
		{
			if (null != m_clTransform)
			{
				m_clTransform.Resize(stDim);
			}
		}

		public void SetDim(System.Drawing.Size stDim)
		{
			if (null != m_clTransform)
			{
				m_clTransform.Resize(new Microsoft.DirectX.Vector2(stDim.Width,
					stDim.Height));
			}
		}

		/// <summary>
		/// This returns the current dimensions of the entire sprite
		/// </summary>
		/// <returns></returns>
		public Microsoft.DirectX.Vector2 GSCurrDim
		{
			get
			{
				return m_clTransform.GSDim;
			}
			set
			{
				m_clTransform.GSDim = value;
			}
		}

		/// <summary>
		/// copies the passed sprite into this
		/// </summary>
		/// <param name="clCopyMe"></param>
		public void Copy(CBaseSprite clCopyMe)
		{
			// Copies into the existing texture and transform, so both must already be set on each
			// sprite.
			this.m_clTexture.Copy(clCopyMe.m_clTexture);
			this.m_clTransform.Copy(clCopyMe.m_clTransform);
		}

		/// <summary>
		/// Sets the color for the sprite
		/// </summary>
		public int GSColor
		{
			set
			{
				m_iColor = value;
			}
			get
			{
				return m_iColor;
			}
		}
	}
}
