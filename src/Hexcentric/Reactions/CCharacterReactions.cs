using System;
using System.Diagnostics;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Globalization;

namespace Hexcentric.Reactions
{
	/// <summary>
	/// The network game's character: shows the reaction to the last game event, or, when none is running,
	/// the one for the opponent's fill level (0..3, sent by the server).
	/// ReactionData.txt: four event blocks in CReaction.EDataType order, then four level blocks (0..3):
	///   event block: "Reaction = NAME" (label, not read), "Time = 2.0" (seconds shown, 0 = held), a CSpriteLoader block
	///   level block: "Level = N" (label, not read), a CSpriteLoader block
	/// </summary>
	public class CCharacterReactions
	{
		private const int NUM_LEVELS = 4;

		private CReaction[] m_aEvents = null;
		private CBaseSprite[] m_aLevels = null;
		private CReaction m_clEvent = null;
		private int m_iLevel;
		private Stopwatch m_clEventClock = new Stopwatch();

		public CCharacterReactions()
		{
			m_iLevel = 0;
		}

		public void Load(string clFileName, CTextureManager clTexM, Device clD3D)
		{
			StreamReader clFile = new StreamReader(clFileName);

			// One event block per EDataType member, read in the enum's order, since StartReaction
			// indexes this array by (int)eType.
			m_aEvents = new CReaction[Enum.GetNames(typeof(CReaction.EDataType)).Length];
			for (int i = 0; i < m_aEvents.Length; i++)
			{
				clFile.ReadLine();
				m_aEvents[i] = new CReaction();
				// Token [2] of "Time = 2.0"; the invariant culture keeps "." as the decimal point
				// on any system locale.
				m_aEvents[i].m_fTime = Convert.ToSingle(clFile.ReadLine().Split(' ')[2], CultureInfo.InvariantCulture);
				m_aEvents[i].m_clSprite = CSpriteLoader.LoadSprite(clFile, clTexM, clD3D);
			}

			m_aLevels = new CBaseSprite[NUM_LEVELS];
			for (int i = 0; i < NUM_LEVELS; i++)
			{
				clFile.ReadLine();
				m_aLevels[i] = CSpriteLoader.LoadSprite(clFile, clTexM, clD3D);
			}

			clFile.Close();
		}

		// A game event: its reaction replaces the one running
		public void StartReaction(CReaction.EDataType eType)
		{
			m_clEvent = m_aEvents[(int)eType];
			// A repeated event restarts its time from zero.
			m_clEventClock.Restart();
		}

		// The opponent's fill level: shown once no event reaction is running
		public void StartReaction(int iLevel)
		{
			// Must be 0..3, since Render indexes m_aLevels with it.
			m_iLevel = iLevel;
		}

		public void Render(Sprite clD3DSprite)
		{
			// A Time of 0 never expires and holds the reaction until the next event. The expiry
			// check runs before drawing, so an expired reaction is not drawn for one more frame.
			if (null != m_clEvent && 0 < m_clEvent.m_fTime && m_clEvent.m_fTime <= (float)m_clEventClock.Elapsed.TotalSeconds)
				m_clEvent = null;

			if (null != m_clEvent)
				m_clEvent.m_clSprite.Render(clD3DSprite);
			else
				m_aLevels[m_iLevel].Render(clD3DSprite);
		}

		public void Resize(Vector2 stDim)
		{
			foreach (CReaction clEvent in m_aEvents)
				clEvent.m_clSprite.SetDim(stDim);
			foreach (CBaseSprite clLevel in m_aLevels)
				clLevel.SetDim(stDim);
		}
	}
}
