using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Microsoft.DirectX.Direct3D;
using Hexcentric.Quad;

namespace Hexcentric.Stats
{
	/// <summary>
	/// The level description shown before play: a backdrop sprite, "Level N" and the level's lines of text.
	/// The level description file (Split(' '), values from token [2] on):
	///   Font = GameFont.fnt GameFont.tga     font description and glyph texture, under the texture manager's path
	///   one CSpriteLoader block (5 lines): the backdrop
	///   Dims = 1024 768                      design screen size the text is placed in
	///   Text = 112 200 32                    left edge x, top y, glyph height; lines are centred between x and width - x
	///   Lines = 2                            then that many lines of text, shown under "Level N"
	/// </summary>
	public class CLevelDesc
	{
		private CImageFont m_clFont = null;
		private CBaseSprite m_clBack = null;
		private CScaleDim m_clScaleDim = new CScaleDim();
		private ArrayList m_clLines = new ArrayList();	// CStringBlocks at design size

		public CLevelDesc()
		{
		}

		/// <summary>
		/// Reads the description (clFontPath, the mode folder, is not needed: the font comes with the level's textures).
		/// </summary>
		public void LoadFromFile( string clFontPath, StreamReader clFile, Device clD3D, CTextureManager clTexM, int iLevNum )
		{
			CStringBlock clFirstLine;
			m_clFont = CImageFont.LoadPage( clFile, clD3D, clTexM, out m_clBack, m_clScaleDim, out clFirstLine );

			int iNumLines = Convert.ToInt32( clFile.ReadLine().Split( ' ' )[ 2 ] );
			for ( int i = 0; i <= iNumLines; i++ )
			{
				string clText = ( 0 == i ) ? "Level " + iLevNum : clFile.ReadLine();
				m_clLines.Add( clFirstLine.GetLine( i, clText, CImageFont.EAlign.Center ) );
				m_clFont.AddString( (CStringBlock)m_clLines[ i ], true );
			}
		}

		public void Render( Sprite clSprite )
		{
			m_clBack.Render( clSprite );
		}

		public void Render( Device clD3D )
		{
			m_clFont.Render( clD3D );
		}

		public void Resize( Size stDim )
		{
			m_clScaleDim.CalcNewScale( ref stDim );
			m_clBack.SetDim( stDim );

			m_clFont.ClearStrings();
			foreach ( CStringBlock clLine in m_clLines )
			{
				m_clFont.AddString( clLine.GetAdjusted( m_clScaleDim.m_fScale ), true );
			}
		}
	}
}
