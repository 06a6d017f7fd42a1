using System;
using System.Drawing;
using System.IO;
using Microsoft.DirectX.Direct3D;
using Hexcentric.Quad;
using System.Globalization;

namespace Hexcentric
{
	/// <summary>
	/// The end-of-level statistics shown after the win display: a backdrop and one line per listed statistic,
	/// "description value", the lines appearing one every LineTime seconds.
	/// The mode folder's EndLevelStats.txt (Split(' '), values from token [2] on):
	///   Font = GameFont.fnt GameFont.tga   font description and glyph texture, under the texture manager's path
	///   one CSpriteLoader block (5 lines): the backdrop
	///   Dims = 1024 768                    design screen size the text is placed in
	///   Text = 312 234 32                  left x, top y, glyph height of the first line; each next line 1.5 heights lower
	///   LineTime = 0.5                     seconds before each next line appears
	///   Stats = 2                          then that many lines "ETypeToDraw = description" (the description may hold spaces)
	///   TotalRemoved = Pieces removed:
	///   Links = Links made:
	/// </summary>
	public class CShowEndLevelStats
	{
		/// <summary> The slots of CAccumulatedStats.m_aAccumStats. BLOCKS: pieces removed (sent as blocks in the network game). </summary>
		public enum EAccumType
		{
			BLOCKS,
			LINKS,
			BURNED,
			EXPLODED,
			STEEL
		}

		/// <summary> The same slots under the names the end-of-level file lists. </summary>
		public enum ETypeToDraw
		{
			/// <summary>
			/// Each name carries its EAccumType value, so (int) of an ETypeToDraw indexes
			/// m_aAccumStats directly.
			/// </summary>
			TotalRemoved = (int)EAccumType.BLOCKS,
			Links = (int)EAccumType.LINKS,
			Burned = (int)EAccumType.BURNED,
			Exploded = (int)EAccumType.EXPLODED,
			Steel = (int)EAccumType.STEEL
		}

		/// <summary>
		/// Removal totals summed over the rounds since Reset, indexed by EAccumType (or ETypeToDraw).
		/// </summary>
		public class CAccumulatedStats
		{
			/// <summary>
			/// Sized from the enum, so a new EAccumType member gets its slot without other changes
			/// here.
			/// </summary>
			public int[] m_aAccumStats = new int[Enum.GetNames(typeof(EAccumType)).Length];

			public CAccumulatedStats()
			{
			}

			public void Reset()
			{
				Array.Clear(m_aAccumStats, 0, m_aAccumStats.Length);
			}

			public void AddStats(CRemovalEvents clEvents)
			{
				m_aAccumStats[(int)EAccumType.BLOCKS] += clEvents.CombinedRemoval();
				m_aAccumStats[(int)EAccumType.LINKS] += clEvents.m_iNumLinks;
				m_aAccumStats[(int)EAccumType.BURNED] += clEvents.m_iNumPiecesRemovedByFire;
				m_aAccumStats[(int)EAccumType.EXPLODED] += clEvents.m_iNumPiecesRemovedByExplosion;
				m_aAccumStats[(int)EAccumType.STEEL] += clEvents.GetRemovedTypeCount(EObjectTypes.STEEL_PIECE);
			}
		}

		private CImageFont m_clFont = null;
		private CBaseSprite m_clBack = null;
		private CScaleDim m_clScaleDim = new CScaleDim();
		private CStringBlock m_clFirstLine = null;	// design size
		private ETypeToDraw[] m_aTypes = null;
		private string[] m_aDescrips = null;
		/// <summary>
		/// Empty until Start, so Update and Resize before the first Start place and show nothing.
		/// </summary>
		private CStringBlock[] m_aLines = new CStringBlock[0];	// design size, filled by Start
		private CTimeWait m_clLineWait = new CTimeWait();
		private int m_iShown;

		public CShowEndLevelStats()
		{
		}

		public void LoadEndStatDescrips(string clModePath, CTextureManager clTexM, Device clD3D)
		{
			using (StreamReader clFile = new StreamReader(clModePath + "EndLevelStats.txt"))
			{
				// Reads the file up to and including the Text line, giving the backdrop, the
				// design size and the first line's placement.
				m_clFont = CImageFont.LoadPage(clFile, clD3D, clTexM, out m_clBack, m_clScaleDim, out m_clFirstLine);

				m_clLineWait.GSTimeWait = Convert.ToSingle(clFile.ReadLine().Split(' ')[2], CultureInfo.InvariantCulture);

				int iNum = Convert.ToInt32(clFile.ReadLine().Split(' ')[2]);
				m_aTypes = new ETypeToDraw[iNum];
				m_aDescrips = new string[iNum];
				for (int i = 0; i < iNum; i++)
				{
					// At most three parts, so the description keeps its spaces: "Links = Links
					// made:" gives "Links", "=", "Links made:".
					string[] s = clFile.ReadLine().Split(new char[] { ' ' }, 3);
					// Enum.Parse throws on a name that is not an ETypeToDraw member.
					m_aTypes[i] = (ETypeToDraw)Enum.Parse(typeof(ETypeToDraw), s[0]);
					m_aDescrips[i] = s[2];
				}
			}
		}

		/// <summary>
		/// Takes the level's totals; the lines then appear one by one through Update.
		/// </summary>
		public void Start(CAccumulatedStats clStats)
		{
			m_aLines = new CStringBlock[m_aTypes.Length];
			for (int i = 0; i < m_aTypes.Length; i++)
			{
				// For example "Links made: 7". Line i is placed i lines below the first.
				m_aLines[i] = m_clFirstLine.GetLine(i, m_aDescrips[i] + " " + clStats.m_aAccumStats[(int)m_aTypes[i]], CImageFont.EAlign.Left);
			}

			// m_iShown is reset before PlaceLines, so every line enters the font hidden.
			m_iShown = 0;
			m_clLineWait.Restart();
			PlaceLines();
		}

		public void Update(float fEllapsed)
		{
			// Once every line is shown the timer is no longer advanced.
			if (m_iShown >= m_aLines.Length)
				return;

			m_clLineWait.Update(fEllapsed);
			if (m_clLineWait.Finished())
			{
				// Index m_iShown matches the string's place in the font because PlaceLines adds
				// the lines in array order.
				m_clFont.SetStringDisp(m_iShown++, true);
				m_clLineWait.Restart();
			}
		}

		public void Render(Sprite clSprite)
		{
			m_clBack.Render(clSprite);
		}

		public void Render(Device clD3D)
		{
			m_clFont.Render(clD3D);
		}

		public void Resize(ref Size stDim)
		{
			m_clScaleDim.CalcNewScale(ref stDim);
			m_clBack.SetDim(stDim);
			// The font is rebuilt from the design-size lines, and the lines already shown stay
			// shown.
			PlaceLines();
		}

		// The lines at screen size into the font, the first m_iShown of them displayed.
		private void PlaceLines()
		{
			m_clFont.ClearStrings();
			for (int i = 0; i < m_aLines.Length; i++)
			{
				m_clFont.AddString(m_aLines[i].GetAdjusted(m_clScaleDim.m_fScale), i < m_iShown);
			}
		}
	}
}
