/*
 * Plays a timed win or lose banner. Load reads the durations and sprites, and StartWinLose
 * collapses the sprites and starts the timer. Each Update then grows the chosen sprite toward its
 * stored full scale, the win sprite horizontally and the lose sprite vertically, and returns true
 * once the timer ends. Resize resets the sprite dimensions and recaptures their full scales.
 */
using System;
using System.IO;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Globalization;



namespace Hexcentric
{
	public class CWinLoseDisplay
	{
		private bool m_bWinScreen;
		private CBaseSprite m_clWinSprite = null;
		private CBaseSprite m_clLoseSprite = null;
		private float m_fWinTime;
		private float m_fLoseTime;
		private Vector3 m_stStoreWinScale;
		private Vector3 m_stStoreLoseScale;
		private CTimeWait m_clTimeWait = null;
		private Vector3 m_stScreenCenter;

		public CWinLoseDisplay()
		{
			m_fWinTime = 0;
			m_fLoseTime = 0;
			m_clTimeWait = new CTimeWait();
		}
		public void Load(string clPath, CTextureManager clTexM, Device clD3D)
		{
			using (StreamReader clFile = new StreamReader(clPath + "WinLoseData.txt"))
			{

				// The file holds a skipped line, the win duration and the win sprite, then the
				// same three parts for lose; the sprite loader reads its own lines.
				clFile.ReadLine();
				m_fWinTime = (float)Convert.ToDouble(clFile.ReadLine(), CultureInfo.InvariantCulture);
				m_clWinSprite = CSpriteLoader.LoadSprite(clFile, clTexM, clD3D);
				m_stStoreWinScale = m_clWinSprite.GSTransform.Scaling;

				clFile.ReadLine();
				m_fLoseTime = (float)Convert.ToDouble(clFile.ReadLine(), CultureInfo.InvariantCulture);
				m_clLoseSprite = CSpriteLoader.LoadSprite(clFile, clTexM, clD3D);
				m_stStoreLoseScale = m_clLoseSprite.GTransform.Scaling;
			}
		}
		public void Render(Sprite clD3DSprite)
		{
			if (m_bWinScreen)
				m_clWinSprite.Render(clD3DSprite);
			else
				m_clLoseSprite.Render(clD3DSprite);
		}
		public bool GFinished
		{ get { return m_clTimeWait.Finished(); } }
		public void StartWinLose(bool bWin)
		{
			m_clWinSprite.GSTransform.AbsScale(0, m_stStoreWinScale.Y, m_stStoreWinScale.Z);
			m_clLoseSprite.GTransform.AbsScale(0, m_stStoreLoseScale.Y, m_stStoreLoseScale.Z);

			m_bWinScreen = bWin;
			if(m_bWinScreen)
			{
				m_clTimeWait.GSTimeWait = m_fWinTime;
				m_clTimeWait.Restart();
			}
			else
			{
				m_clTimeWait.GSTimeWait = m_fLoseTime;
				m_clTimeWait.Restart();
				// The lose sprite starts with zero height rather than zero width.
				m_clLoseSprite.GSTransform.AbsScale(1, 0, 1);
			}
		}
		public bool Update(float fEllapsed)
		{
			m_clTimeWait.Update(fEllapsed);
			if (m_bWinScreen)
			{
				// Fraction of time elapsed, from 0 at the start to 1 at the end: with a wait of 2
				// and 0.5 left, this gives 0.75 of the stored scale.
				float scale = 1 - m_clTimeWait.GSTimeLeft / m_clTimeWait.GSTimeWait;
				m_clWinSprite.GSTransform.AbsScale(m_stStoreWinScale.X * scale, m_stStoreWinScale.Y, m_stStoreWinScale.Z);
			}
			else
			{
				float scale = 1 - m_clTimeWait.GSTimeLeft / m_clTimeWait.GSTimeWait;
				m_clLoseSprite.GSTransform.AbsScale(m_stStoreLoseScale.X, m_stStoreLoseScale.Y * scale, m_stStoreLoseScale.Z);
			}
			return m_clTimeWait.Finished();
		}
		/// <summary>
		/// Only stored and returned by this class.
		/// </summary>
		public Vector3 GSScreenCenter
		{
			set { m_stScreenCenter = value; }
			get { return m_stScreenCenter; }
		}
		public void Resize(System.Drawing.Size stDim)
		{
			Vector2 dim = new Vector2(stDim.Width, stDim.Height);
			m_clWinSprite.SetDim(dim);
			// Captured after SetDim so that later Updates scale toward the new size.
			m_stStoreWinScale = m_clWinSprite.GSTransform.Scaling;
			m_clLoseSprite.SetDim(dim);
			m_stStoreLoseScale = m_clLoseSprite.GTransform.Scaling;
		}
	}
}
