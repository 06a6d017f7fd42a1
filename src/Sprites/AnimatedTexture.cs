namespace Hexcentric
{
	/// <summary>
	/// A sprite texture with frames: CBaseSprite.Render draws its current frame.
	/// Nothing builds one or gives it frames, so it has no current frame.
	/// </summary>
	public class CAnimatedTexture : CBaseTexture
	{
		/// <summary>
		/// Always null, so CBaseSprite.Render never has a frame to draw.
		/// </summary>
		public CStaticTexture GTexture
		{
			get
			{
				return null;
			}
		}
	}
}
