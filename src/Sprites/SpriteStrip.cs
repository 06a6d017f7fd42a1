using System;
using System.Drawing;
using System.IO;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// A menu's sprite sheet: loads its texture and gives the design size its sprites and text are laid out in.
	/// Block (two "Key = value" lines; only the values are read):
	///   Texture = MenuStrip.bmp     texture file, under the texture manager's GSTexturePath
	///   Dims = 800 600              design width and height in pixels
	/// </summary>
	public class CSpriteStrip
	{
		private Size m_stDims;

		public CSpriteStrip()
		{
		}

		public void LoadFromFile(StreamReader clFile, CTextureManager clTexM, Device clD3D)
		{
			clTexM.AddTexture(clFile.ReadLine().Split(' ')[2], clD3D, true);

			string[] aDims = clFile.ReadLine().Split(' ');
			m_stDims = new Size(Convert.ToInt32(aDims[2]), Convert.ToInt32(aDims[3]));
		}

		public Size GDims
		{
			get
			{
				return m_stDims;
			}
		}
	}
}
