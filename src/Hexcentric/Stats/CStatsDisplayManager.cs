using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Hexcentric.Quad;
using System.Globalization;

namespace Hexcentric
{
	/// <summary>
	/// What is shown around the board while playing: the score and the force-place seconds as text in
	/// m_clFont (no text without a font), a completeness bar, a force-place bar, the flash that warns of a
	/// timed spawn, and the queued next pieces.
	/// The stats setup file (Split(' '), values from token [2] on):
	///   Dims = 1024 768               design screen size the text is placed in
	///   Score = 20 20 32              score text: x y glyph height
	///   PlaceTime = 20 60 32          force-place seconds text: x y glyph height
	///   completeness bar, force-place bar, flash: one CSpriteLoader block each (5 lines); a bar's Rect must
	///   be non-zero, its width is cut to the share shown
	///   FlashTime = 0.25              seconds the flash stays on, then off
	///   NextPieces = 12 0 6 0 0 -3 0.5   first piece x y z, step to the next x y z, scale (world units)
	/// </summary>
	public class CStatsDisplayManager
	{
		/// <summary> Font of the score and force-place text (the challenge mode has none). </summary>
		public CImageFont m_clFont = null;

		private CScaleDim m_clScaleDim = new CScaleDim();

		// Text at design size, and its screen-size copies in the font.
		private CStringBlock m_clScoreText = null;
		private CStringBlock m_clPlaceText = null;
		private CStringBlock m_clScoreDisp = null;
		private CStringBlock m_clPlaceDisp = null;
		private int m_iPlaceTime = -1;

		private CBaseSprite m_clCompleteBar = null;
		private CBaseSprite m_clPlaceBar = null;
		private CBaseSprite m_clFlash = null;
		private int m_iCompleteBarW;
		private int m_iPlaceBarW;
		private float m_fCompleteness;
		private float m_fPlaceShare;

		private bool m_bShowFlash;
		private bool m_bFlashOn;
		private float m_fFlashTime;
		private float m_fFlashPassed;

		private Queue m_clPieces = null;
		private Vector3 m_stPiecePos;
		private Vector3 m_stPieceStep;
		private float m_fPieceScale;

		public CStatsDisplayManager()
		{
		}

		public void LoadStatsSetup( string clFile, CMeshManager clMeshM, CTextureManager clTexM, Device clD3D )
		{
			using ( StreamReader clIn = new StreamReader( clFile ) )
			{
				// Dims line: token [2] is the width and [3] the height.
				string[] s = clIn.ReadLine().Split( ' ' );
				m_clScaleDim.m_stDim = new Size( Convert.ToInt32( s[ 2 ] ), Convert.ToInt32( s[ 3 ] ) );

				// The score starts as "0". The force-place text stays empty until the first
				// SetPlaceTime.
				m_clScoreText = LoadText( clIn.ReadLine(), "0" );
				m_clPlaceText = LoadText( clIn.ReadLine(), "" );

				m_clCompleteBar = CSpriteLoader.LoadSprite( clIn, clTexM, clD3D );
				m_clPlaceBar = CSpriteLoader.LoadSprite( clIn, clTexM, clD3D );
				m_clFlash = CSpriteLoader.LoadSprite( clIn, clTexM, clD3D );
				// The full widths are kept here because RenderBar overwrites m_stDRect.Width on
				// every draw.
				m_iCompleteBarW = ((CStaticTexture)m_clCompleteBar.GSTexture).m_stDRect.Width;
				m_iPlaceBarW = ((CStaticTexture)m_clPlaceBar.GSTexture).m_stDRect.Width;

				m_fFlashTime = Convert.ToSingle( clIn.ReadLine().Split( ' ' )[ 2 ], CultureInfo.InvariantCulture );

				s = clIn.ReadLine().Split( ' ' );
				m_stPiecePos = new Vector3( Convert.ToSingle( s[ 2 ], CultureInfo.InvariantCulture ), Convert.ToSingle( s[ 3 ], CultureInfo.InvariantCulture ), Convert.ToSingle( s[ 4 ], CultureInfo.InvariantCulture ) );
				m_stPieceStep = new Vector3( Convert.ToSingle( s[ 5 ], CultureInfo.InvariantCulture ), Convert.ToSingle( s[ 6 ], CultureInfo.InvariantCulture ), Convert.ToSingle( s[ 7 ], CultureInfo.InvariantCulture ) );
				m_fPieceScale = Convert.ToSingle( s[ 8 ], CultureInfo.InvariantCulture );
			}
		}

		// "Key = x y size": white, left aligned.
		private static CStringBlock LoadText( string clLine, string clText )
		{
			string[] s = clLine.Split( ' ' );
			return new CStringBlock( clText, new RectangleF( Convert.ToSingle( s[ 2 ], CultureInfo.InvariantCulture ), Convert.ToSingle( s[ 3 ], CultureInfo.InvariantCulture ), 0, 0 ),
			                         CImageFont.EAlign.Left, Convert.ToSingle( s[ 4 ], CultureInfo.InvariantCulture ), new ColorValue( 255, 255, 255 ), true );
		}

		/// <summary>
		/// Shows the score; puts the score and force-place text into the font at the current scale.
		/// </summary>
		public void SetScore( int iScore )
		{
			m_clScoreText.m_clText = iScore.ToString();

			// The score text is stored even without a font, but nothing is placed.
			if ( null == m_clFont )
			{
				return;
			}

			// Screen-size copies are made from the design-size blocks, so repeated calls never
			// compound the scale.
			m_clScoreDisp = m_clScoreText.GetAdjusted( GScale );
			m_clPlaceDisp = m_clPlaceText.GetAdjusted( GScale );
			m_clFont.ClearStrings();
			m_clFont.AddString( m_clScoreDisp, true );
			m_clFont.AddString( m_clPlaceDisp, true );
		}

		/// <summary>
		/// Force-place countdown: whole seconds left (text) and the share of the time left (bar).
		/// </summary>
		public void SetPlaceTime( int iSecondsLeft, float fShareLeft )
		{
			m_fPlaceShare = fShareLeft;

			// The text changes only when the whole second changes. The bar share is taken on every
			// call.
			if ( iSecondsLeft != m_iPlaceTime )
			{
				m_iPlaceTime = iSecondsLeft;
				m_clPlaceText.m_clText = iSecondsLeft.ToString();
				// m_clPlaceDisp is null until the first SetScore with a font. Afterwards the block
				// added to the font gets the new text without being re-placed.
				if ( null != m_clPlaceDisp )
				{
					m_clPlaceDisp.m_clText = m_clPlaceText.m_clText;
				}
			}
		}

		/// <summary> Share of the level done, 0 to 1. </summary>
		public float SCompleteness
		{
			set { m_fCompleteness = value; }
		}

		/// <summary> Flash while set: on and off every FlashTime seconds, starting on. </summary>
		public bool GSShowFlash
		{
			get { return m_bShowFlash; }
			set
			{
				m_bShowFlash = value;
				// Setting true starts with the flash on; setting false turns it off at once.
				// Either way the period restarts.
				m_bFlashOn = value;
				m_fFlashPassed = 0.0f;
			}
		}

		/// <summary> The queue of the next pieces, front first. </summary>
		public void SetPiecesToDisplay( Queue clPieces )
		{
			m_clPieces = clPieces;
		}

		public void Update( float fEllapsed )
		{
			if ( !m_bShowFlash )
			{
				return;
			}

			m_fFlashPassed += fEllapsed;
			// Subtracting keeps the remainder so the period does not drift: with FlashTime 0.25
			// and 0.3 passed, the flash toggles and 0.05 carries over. At most one toggle happens
			// per Update.
			if ( m_fFlashPassed >= m_fFlashTime )
			{
				m_fFlashPassed -= m_fFlashTime;
				m_bFlashOn = !m_bFlashOn;
			}
		}

		/// <summary>
		/// The bars, the flash and the next pieces.
		/// </summary>
		public void Render( Device clD3D, CSpriteManager clSpriteM )
		{
			// The bars and the flash are drawn between Begin and End. The pieces are meshes drawn
			// after End.
			clSpriteM.Begin();
			RenderBar( m_clCompleteBar, m_iCompleteBarW, m_fCompleteness, clSpriteM.GSprite );
			RenderBar( m_clPlaceBar, m_iPlaceBarW, m_fPlaceShare, clSpriteM.GSprite );
			if ( m_bShowFlash && m_bFlashOn )
			{
				m_clFlash.Render( clSpriteM.GSprite );
			}
			clSpriteM.End();

			int i = 0;
			// SetPiecesToDisplay must have been called before the first Render.
			foreach ( CBaseHex clHex in m_clPieces )
			{
				// With position (12, 0, 6) and step (0, 0, -3), the third piece (i = 2) sits at
				// (12, 0, 0).
				Vector3 stAt = m_stPiecePos + m_stPieceStep * i++;
				// Scaling comes first, so the scale does not stretch the translation.
				Matrix stTransform = Matrix.Scaling( m_fPieceScale, m_fPieceScale, m_fPieceScale ) * Matrix.Translation( stAt.X, stAt.Y, stAt.Z );
				clHex.Render( ref stTransform, clD3D );
			}
		}

		// A bar drawn over fShare of its source width.
		private static void RenderBar( CBaseSprite clBar, int iFullW, float fShare, Sprite clSprite )
		{
			// The share is capped at 1: with width 200 and share 0.42 the bar is 84 wide. A share
			// of 0 or less draws nothing.
			int iW = (int)( iFullW * Math.Min( fShare, 1.0f ) );
			if ( 0 >= iW )
			{
				return;
			}

			((CStaticTexture)clBar.GSTexture).m_stDRect.Width = iW;
			clBar.Render( clSprite );
		}

		/// <summary> The score and force-place text. </summary>
		public void RenderScore( Device clD3D )
		{
			if ( null != m_clFont )
			{
				m_clFont.Render( clD3D );
			}
		}

		/// <summary>
		/// New text scale for the screen size (text is re-placed by the next SetScore); the sprites follow if bResizeSprites.
		/// </summary>
		public void Resize( Size stDim, bool bResizeSprites )
		{
			// Only the scale changes here; the text is re-placed on the next SetScore.
			m_clScaleDim.CalcNewScale( ref stDim );

			if ( bResizeSprites )
			{
				m_clCompleteBar.SetDim( stDim );
				m_clPlaceBar.SetDim( stDim );
				m_clFlash.SetDim( stDim );
			}
		}

		/// <summary> Design pixels to screen pixels for text. </summary>
		public float GScale
		{
			get { return m_clScaleDim.m_fScale; }
		}
	}
}
