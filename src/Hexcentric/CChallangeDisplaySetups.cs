using System;
using System.Drawing;
using System.IO;
using Microsoft.DirectX.Direct3D;
using Hexcentric.Quad;

namespace Hexcentric
{
	/// <summary>
	/// The challenge list shown while paused: a backdrop and one line per challenge (in GSOrder, the GameData.txt order),
	/// "description left", followed by the Done text while the challenge is marked completed.
	/// The level folder's ChallangeDisplay.txt (Split(' '), values from token [2] on):
	///   Font = GameFont.fnt GameFont.tga   font description and glyph texture, under the texture manager's path
	///   one CSpriteLoader block (5 lines): the backdrop
	///   Dims = 1024 768                    design screen size the text is placed in
	///   Text = 262 234 32                  left x, top y, glyph height of the first line; each next line 1.5 heights lower
	///   Done = - done                      text put after a completed challenge (may hold spaces)
	///   Challanges = 2                     then one description line per challenge of GameData.txt, in its order (whole line)
	///   Steel pieces left to remove:
	///   Seconds left:
	/// </summary>
	public class CChallangeDisplaySetups
	{
		private CImageFont m_clFont = null;
		private CBaseSprite m_clBack = null;
		private CScaleDim m_clScaleDim = new CScaleDim();
		private string m_clDone;
		private string[] m_aDescrips = null;
		private string[] m_aLeft = null;
		private bool[] m_aCompleted = null;
		private CStringBlock[] m_aLines = null;	// design size
		private CStringBlock[] m_aDisps = null;	// screen size, held by the font

		public CChallangeDisplaySetups()
		{
		}

		public void Load(string clLevelPath, Device clD3D, CTextureManager clTexM)
		{
			using (StreamReader clFile = new StreamReader(clLevelPath + "ChallangeDisplay.txt"))
			{
				CStringBlock clFirstLine;
				m_clFont = CImageFont.LoadPage(clFile, clD3D, clTexM, out m_clBack, m_clScaleDim, out clFirstLine);

				m_clDone = clFile.ReadLine().Split(new char[] { ' ' }, 3)[2];

				int iNum = Convert.ToInt32(clFile.ReadLine().Split(' ')[2]);
				m_aDescrips = new string[iNum];
				m_aLeft = new string[iNum];
				m_aCompleted = new bool[iNum];
				m_aLines = new CStringBlock[iNum];
				for (int i = 0; i < iNum; i++)
				{
					m_aDescrips[i] = clFile.ReadLine();
					m_aLines[i] = clFirstLine.GetLine(i, m_aDescrips[i], CImageFont.EAlign.Left);
				}
			}

			Reset();
			PlaceLines();
		}

		/// <summary> Nothing left shown and nothing completed. </summary>
		public void Reset()
		{
			for (int i = 0; i < m_aLines.Length; i++)
			{
				m_aLeft[i] = "";
				m_aCompleted[i] = false;
				SetText(i);
			}
		}

		/// <summary> What is left of challenge iOrder. </summary>
		public void SetChangeable(int iOrder, string clLeft)
		{
			m_aLeft[iOrder] = clLeft;
			SetText(iOrder);
		}

		public void SetCompleted(int iOrder, bool bCompleted)
		{
			m_aCompleted[iOrder] = bCompleted;
			SetText(iOrder);
		}

		public void Render(Sprite clSprite)
		{
			m_clBack.Render(clSprite);
		}

		public void Render(Device clD3D)
		{
			m_clFont.Render(clD3D);
		}

		public void Resize(Size stDim)
		{
			m_clScaleDim.CalcNewScale(ref stDim);
			m_clBack.SetDim(stDim);
			PlaceLines();
		}

		// The line of challenge i, at design size and on screen.
		private void SetText(int i)
		{
			m_aLines[i].m_clText = m_aDescrips[i] + " " + m_aLeft[i] + (m_aCompleted[i] ? " " + m_clDone : "");
			if (null != m_aDisps)
				m_aDisps[i].m_clText = m_aLines[i].m_clText;
		}

		// The lines at screen size into the font.
		private void PlaceLines()
		{
			m_aDisps = new CStringBlock[m_aLines.Length];
			m_clFont.ClearStrings();
			for (int i = 0; i < m_aLines.Length; i++)
			{
				m_aDisps[i] = m_aLines[i].GetAdjusted(m_clScaleDim.m_fScale);
				m_clFont.AddString(m_aDisps[i], true);
			}
		}
	}
}
