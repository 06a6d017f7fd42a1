/*
 * Holds application options, key bindings, file paths and two high-score tables, and saves them as
 * text. Key bindings round-trip through "Name = value" lines: SaveInputVals writes them and
 * LoadInputVals reads them back. StoreScore inserts into a table and then calls SaveHighScores.
 * SaveHighScores writes scores, a blank line, then scores, which is the layout LoadHighScores
 * reads. m_clOptionPath and m_clKeyPath must be set before saving.
 */
using System;
using System.IO;
using System.Drawing;
using Microsoft.DirectX.Direct3D;


namespace Hexcentric.MiscAppObjs
{
	public class CAppValues
	{
		#region Options
		public Size m_stWindowedRes;
		public Size m_stFullScreenRes;
		public int m_iDifficultyLevel;
		public bool m_bStartFullscreen;
		public bool m_bDisplayMovementArrows;
		public string m_clServerIP;
		#endregion
		#region Input Values
		public CInputValues m_clInput = null;
		#endregion
		#region Static Input Values
		public CInputValues m_clFactoryInput = null;
		public CInputValues m_clMenuInput = null;
		#endregion
		#region Paths
		public string m_clOptionPath = null;
		public string m_clKeyPath = null;
		public string m_clScoreModePath = null;
		public string m_clChallengeModePath = null;
		public string m_clProgressModePath = null;
		public string m_clNetworkModePath = null;
		public string m_clSoundPath = null;
		public string m_clMenuPath = null;
		public string m_clMenuTexturePath = null;
		#endregion
		#region High Scores
		public int[] m_aScoreModeHighScores = null;
		public int[] m_aProgressModeHighScores = null;
		#endregion
		//the ip address of this machine.
		public string m_clMachineIP = null;
		//a delegate for accessing the d3ddevice
		public delegate Device DDevice();
		public DDevice m_dlDevice = null;
		//Multi Player Variables
		public int m_iMultiPlayerPieceHandycap = -1;
		public int m_iMaxHandycap = -1;

		/// <summary>
		/// Fills slots in file-line order from the third space-separated token, so "Up = 38" gives
		/// 38, and the name token is ignored. A file with too few lines makes ReadLine return null
		/// and the call throw.
		/// </summary>
		public static CInputValues LoadInputVals(StreamReader clFile)
		{
			CInputValues oInput = new CInputValues();

			for (int i = 0; i < oInput.m_aInputVals.Length; i++)
				oInput.m_aInputVals[i] = (System.Windows.Forms.Keys)int.Parse(clFile.ReadLine().Split(' ')[2]);
			return oInput;
		}
		/*
		 * Set High Score Values*/
		public void StoreScore(int iScore, CRunGame.EGameType eType)
		{
			bool bWrite = false;
			int[] piScores = null;

			if (CRunGame.EGameType.ScoreMode == eType)
				piScores = m_aScoreModeHighScores;
			else if (CRunGame.EGameType.ProgressMode == eType)
				piScores = m_aProgressModeHighScores;

			// Carries the new score down a high-to-low table and swaps wherever it is larger, so
			// order is kept and the lowest entry drops off: [50,30,10] with 40 becomes [50,40,30].
			// Ties do not displace an entry.
			for (int i = 0; i < piScores.Length; i++)
				if (iScore > piScores[i])
				{
					bWrite = true;
					int tmp = iScore;
					iScore = piScores[i];
					piScores[i] = tmp;
				}
			// The file is rewritten only when some entry changed.
			if (bWrite)
				SaveHighScores();
		}
		/*
		 * Save Options*/
		public void SaveOptions()
		{
			StreamWriter clFile = new StreamWriter(m_clOptionPath + "InitValues.txt");

			clFile.WriteLine("WindowedRes = " + m_stWindowedRes.Width + " " + m_stWindowedRes.Height);
			clFile.WriteLine("FullscreenRes = " + m_stFullScreenRes.Width + " " + m_stFullScreenRes.Height);

			if (m_bStartFullscreen)
				clFile.WriteLine("StartFullscreen = 1");
			else
				clFile.WriteLine("StartFullscreen = 0");

			if (m_bDisplayMovementArrows)
				clFile.WriteLine("DisplayMovementArrows = 1");
			else
				clFile.WriteLine("DisplayMovementArrows = 0");

			clFile.WriteLine("DifficultyLevel = " + m_iDifficultyLevel.ToString());
			clFile.Close();
		}
		/*
		 * Save High Scores*/
		public void SaveHighScores()
		{
			StreamWriter clFile = new StreamWriter(m_clOptionPath + "HighScores.txt");

			foreach (int iScore in m_aScoreModeHighScores)
				clFile.WriteLine(iScore.ToString());
			clFile.WriteLine();
			foreach (int iScore in m_aProgressModeHighScores)
				clFile.WriteLine(iScore.ToString());
			clFile.Close();
		}
		/*
		 * Load High Scores from file*/
		public void LoadHighScores()
		{
			// Uses a fixed relative path, not m_clOptionPath. It reads exactly six scores, skips
			// the separator line, then reads six more; a non-numeric line makes int.Parse throw.
			using (StreamReader clFile = new StreamReader("Options//HighScores.txt"))
			{

				m_aScoreModeHighScores = new int[6];
				for (int i=0; i<6; i++)
					m_aScoreModeHighScores[i] = int.Parse(clFile.ReadLine());

				clFile.ReadLine();

				m_aProgressModeHighScores = new int[6];
				for (int i = 0; i < 6; i++)
					m_aProgressModeHighScores[i] = int.Parse(clFile.ReadLine());
			}
		}
		/*
		 * Save Key Bindings for input*/
		public void SaveInputVals()
		{
			StreamWriter clKeys = new StreamWriter(m_clKeyPath);

			for (int i = 0; i < m_clInput.m_aInputVals.Length; i++)
				clKeys.WriteLine(((CInputValues.EKeyTypes)i).ToString() + " = " + (int)m_clInput.m_aInputVals[i]);
			clKeys.Close();
		}

	}
}
