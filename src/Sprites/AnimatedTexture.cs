namespace Hexcentric
{
	/// <summary>
	/// A sprite texture with frames: CBaseSprite.Render draws its current frame.
	/// Nothing in src/ builds one or steps its frames, so it holds the one frame it is given.
	/// </summary>
	public class CAnimatedTexture : CBaseTexture
	{
		private CStaticTexture m_clCurrFrame = null;

		public CAnimatedTexture(CStaticTexture clFrame)
		{
			m_eType = ETextureType.Animated;
			m_clCurrFrame = clFrame;
		}

		public CStaticTexture GTexture
		{
			get
			{
				return m_clCurrFrame;
			}
		}

		public override void Copy(CBaseTexture clCopyMe)
		{
			base.Copy(clCopyMe);
			m_clCurrFrame = ((CAnimatedTexture)clCopyMe).m_clCurrFrame;
		}
	}
}
