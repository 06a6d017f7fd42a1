using System;
using System.Drawing;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Globalization;

namespace Hexcentric
{
	/// <summary>
	/// Builds one sprite from a block of five "Key = value" lines (only the values are read):
	///   Texture = Title.bmp         texture file, under the texture manager's GSTexturePath
	///   Rect = 0 0 256 64           source rectangle x y width height in texture pixels; a zero width or height draws the whole texture
	///   Position = 272 500          top-left x y in design pixels
	///   Scale = 1 1                 x y scale at the design size
	///   Dims = 800 600              the design width and height that Position and Scale are given in
	/// </summary>
	public class CSpriteLoader
	{
		public static CBaseSprite LoadSprite(StreamReader clFile, CTextureManager clTexM, Device clD3D)
		{
			// Token [2] is what follows "Key" and "=", so single spaces are required, and a name
			// that holds a space is cut at it.
			string clTexName = clFile.ReadLine().Split(' ')[2];
			string[] aRect = clFile.ReadLine().Split(' ');
			string[] aPos = clFile.ReadLine().Split(' ');
			string[] aScale = clFile.ReadLine().Split(' ');
			string[] aDims = clFile.ReadLine().Split(' ');

			// This must run before GetTexture, which gives null for a name not yet loaded.
			clTexM.AddTexture(clTexName, clD3D, true);

			CStaticTexture clTex = new CStaticTexture();
			clTex.m_clTexture = clTexM.GetTexture(clTexName);
			// The values are tokens 2 to 5: "Rect = 0 0 256 64" gives x 0, y 0, width 256, height
			// 64.
			clTex.m_stDRect = new Rectangle(Convert.ToInt32(aRect[2]), Convert.ToInt32(aRect[3]),
				Convert.ToInt32(aRect[4]), Convert.ToInt32(aRect[5]));
			clTex.m_bUseRect = (0 < clTex.m_stDRect.Width && 0 < clTex.m_stDRect.Height);

			CBaseSprite clSprite = new CBaseSprite();
			clSprite.GSTexture = clTex;
			// Parsed with the invariant culture, so "0.5" reads the same under any locale.
			clSprite.GSTransform.SetTransform(Convert.ToSingle(aPos[2], CultureInfo.InvariantCulture), Convert.ToSingle(aPos[3], CultureInfo.InvariantCulture), 0,
				0, 0, 0,
				Convert.ToSingle(aScale[2], CultureInfo.InvariantCulture), Convert.ToSingle(aScale[3], CultureInfo.InvariantCulture), 1);
			clSprite.GSTransform.GSDim = new Vector2(Convert.ToSingle(aDims[2], CultureInfo.InvariantCulture), Convert.ToSingle(aDims[3], CultureInfo.InvariantCulture));

			return clSprite;
		}
	}
}
