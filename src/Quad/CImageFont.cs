using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Globalization;

namespace Hexcentric.Quad
{
	/// <summary>
	/// A bitmap font: a texture cut into a fixed grid of glyph cells, drawing a list of CStringBlocks through its own sprite.
	/// The font description file (read from the texture manager's GSTexturePath) has four "Key = value" lines (only the values are read):
	///   CellWidth = 16      width of a glyph cell in texture pixels (also the advance)
	///   CellHeight = 32     height of a glyph cell in texture pixels
	///   Columns = 16        cells per row of the texture
	///   FirstChar = 32      character code of the top-left cell; the cells follow in code order, left to right, then down
	/// A character below FirstChar takes its place in the line but draws nothing.
	/// </summary>
	public class CImageFont
	{
		public enum EAlign
		{
			Left,
			Center
		}

		private string m_clFontFile;
		private string m_clTextureFile;
		private int m_iCellWidth;
		private int m_iCellHeight;
		private int m_iColumns;
		private int m_iFirstChar;
		private CTexture m_clTexture = null;
		private Sprite m_clSprite = null;
		private ArrayList m_clStrings = new ArrayList();
		private ArrayList m_clDisps = new ArrayList();

		/// <summary>
		/// clFontFile: the font description; clTextureFile: the glyph texture (both under the texture manager's path).
		/// </summary>
		public CImageFont(string clFontFile, string clTextureFile)
		{
			m_clFontFile = clFontFile;
			m_clTextureFile = clTextureFile;
		}

		/// <summary>
		/// Reads the head of a text page (Split(' '), values from token [2] on): "Font = desc.fnt glyphs.tga" (the font, returned),
		/// a CSpriteLoader block (the backdrop), "Dims = w h" (the design size, into clScaleDim) and "Text = x y size":
		/// the page's first line at design size, from x to width - x, white, left aligned (CStringBlock.GetLine places the others).
		/// </summary>
		public static CImageFont LoadPage(StreamReader clFile, Device clD3D, CTextureManager clTexM, out CBaseSprite clBack, CScaleDim clScaleDim, out CStringBlock clFirstLine)
		{
			// "Font = desc.fnt glyphs.tga": s[2] is the description file and s[3] the texture.
			string[] s = clFile.ReadLine().Split(' ');
			CImageFont clFont = new CImageFont(s[2], s[3]);
			clFont.OnCreateDevice(clD3D, clTexM);

			clBack = CSpriteLoader.LoadSprite(clFile, clTexM, clD3D);

			s = clFile.ReadLine().Split(' ');
			// "Dims = w h" must hold integers.
			clScaleDim.m_stDim = new Size(Convert.ToInt32(s[2]), Convert.ToInt32(s[3]));

			s = clFile.ReadLine().Split(' ');
			float fX = Convert.ToSingle(s[2], CultureInfo.InvariantCulture);
			float fSize = Convert.ToSingle(s[4], CultureInfo.InvariantCulture);
			clFirstLine = new CStringBlock("", new RectangleF(fX, Convert.ToSingle(s[3], CultureInfo.InvariantCulture), clScaleDim.m_stDim.Width - 2 * fX, fSize),
				EAlign.Left, fSize, new ColorValue(255, 255, 255), true);
			return clFont;
		}

		public void OnCreateDevice(Device clD3D, CTextureManager clTexM)
		{
			using (StreamReader clFile = new StreamReader(clTexM.GSTexturePath + m_clFontFile))
			{
				// The four lines must come in this fixed order, because the keys are never
				// checked.
				m_iCellWidth = Convert.ToInt32(clFile.ReadLine().Split(' ')[2]);
				m_iCellHeight = Convert.ToInt32(clFile.ReadLine().Split(' ')[2]);
				m_iColumns = Convert.ToInt32(clFile.ReadLine().Split(' ')[2]);
				m_iFirstChar = Convert.ToInt32(clFile.ReadLine().Split(' ')[2]);
			}

			// The texture is added before it is fetched, so GetTexture finds it.
			clTexM.AddTexture(m_clTextureFile, clD3D, true);
			m_clTexture = clTexM.GetTexture(m_clTextureFile);

			// Builds the first sprite on this device.
			OnResetDevice(clD3D);
		}

		/// <summary>
		/// Replaces the font's sprite with one on this device.
		/// </summary>
		public void OnResetDevice(Device clD3D)
		{
			// The old sprite belongs to the previous device, so it is released before it is
			// replaced.
			if (null != m_clSprite)
			{
				m_clSprite.Dispose();
			}
			m_clSprite = new Sprite(clD3D);
		}

		/// <summary>
		/// Draws every displayed string: one glyph cell per character, scaled so a cell is m_fSize pixels high.
		/// </summary>
		public void Render(Device clD3D)
		{
			m_clSprite.Begin(SpriteFlags.AlphaBlend);

			for (int i = 0; i < m_clStrings.Count; i++)
			{
				if (!(bool)m_clDisps[i])
				{
					continue;
				}

				CStringBlock clString = (CStringBlock)m_clStrings[i];
				// With size 24 and a cell height of 32, the scale is 0.75. Each glyph then
				// advances 16 × 0.75 = 12 pixels.
				float fScale = clString.m_fSize / m_iCellHeight;
				float fX = clString.m_stRect.X;
				if (EAlign.Center == clString.m_eAlign)
				{
					// Centring uses character count times the scaled advance. For example, width
					// 720 and 10 characters at 12 give an offset of (720 − 120) / 2 = 300. Text
					// wider than the rectangle starts left of it.
					fX += (clString.m_stRect.Width - clString.m_clText.Length * m_iCellWidth * fScale) / 2;
				}
				int iColor = clString.m_stColor.ToArgb();

				foreach (char cChar in clString.m_clText)
				{
					// With FirstChar 32 and 16 columns, 'A' (65) is cell 33, which is column 1,
					// row 2. That is source x 16, y 64 for 16×32 cells.
					int iCell = cChar - m_iFirstChar;
					if (0 <= iCell)
					{
						// Scaling comes first, so the glyph shrinks about its top-left corner
						// before being moved to (fX, Y).
						m_clSprite.Transform = Matrix.Scaling(fScale, fScale, 1) * Matrix.Translation(fX, clString.m_stRect.Y, 0);
						m_clSprite.Draw(m_clTexture.GTexture,
							new Rectangle((iCell % m_iColumns) * m_iCellWidth, (iCell / m_iColumns) * m_iCellHeight, m_iCellWidth, m_iCellHeight),
							Vector3.Empty, Vector3.Empty, iColor);
					}
					fX += m_iCellWidth * fScale;
				}
			}

			m_clSprite.End();
		}

		public void ClearStrings()
		{
			m_clStrings.Clear();
			m_clDisps.Clear();
		}

		/// <summary>
		/// m_clStrings and m_clDisps are parallel lists. Index i of each refers to the same string,
		/// so they are only added to and cleared together.
		/// </summary>
		public void AddString(CStringBlock clString, bool bDisplay)
		{
			m_clStrings.Add(clString);
			m_clDisps.Add(bDisplay);
		}

		public int GStringCount
		{
			get
			{
				return m_clStrings.Count;
			}
		}

		public bool GetStringDisp(int iInd)
		{
			return (bool)m_clDisps[iInd];
		}

		public void SetStringDisp(int iInd, bool bDisplay)
		{
			m_clDisps[iInd] = bDisplay;
		}
	}
}
