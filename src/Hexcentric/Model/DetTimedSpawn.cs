namespace Hexcentric
{
	/// <summary>
	/// The timed non-player spawns: every event time (seconds of play it is updated in) one piece from its rules.
	/// An event time of 0 or no rules: never.
	/// </summary>
	public class CDetTimedSpawn : CDetSpawn
	{
		private CTimer m_clTimer = null;
		private CTimeWait m_clWait = null;

		public CDetTimedSpawn()
		{
			// Capped like the game timer: time away from play (pause, removals) counts one frame at most.
			m_clTimer = new CTimer();
			m_clTimer.GSEllapsedCap = 0.033333333333f;
			m_clTimer.GSUseEllapseCap = true;
			m_clTimer.Start();

			m_clWait = new CTimeWait();
		}

		/// <summary>
		/// Runs the wait on; true once it is time to spawn (and until Restart).
		/// </summary>
		public bool Update()
		{
			if ( 0.0f >= m_clWait.GSTimeWait || null == m_clSpawnRules || 0 == m_clSpawnRules.m_clSpawnRules.Count )
			{
				return false;
			}

			m_clTimer.Update();
			m_clWait.Update( m_clTimer.EllapsedTime() );

			return m_clWait.Finished();
		}

		/// <summary>
		/// Share of the wait still to run, 1 down to 0 (1 when timed spawns are off).
		/// </summary>
		public float GPercentTimeLeft
		{
			get
			{
				if ( 0.0f >= m_clWait.GSTimeWait )
				{
					return 1.0f;
				}

				return m_clWait.GSTimeLeft / m_clWait.GSTimeWait;
			}
		}

		/// <summary>
		/// Type, method and location of the next non-player piece and, for a linkable type, one random colour.
		/// No open location: type NONE (nothing spawns; Update stays true so it spawns once a place opens).
		/// </summary>
		public void GetValsForSpawn( CBoardHandler clHandler, out EObjectTypes oType, out EControlTransformType oSpawnType,
		                             out SBoardLoc oLoc, out int oSegVal )
		{
			oType = DetObjType();
			oSegVal = -1;

			if ( !GetValsForSpawn( clHandler, oType, out oSpawnType, out oLoc ) )
			{
				oType = EObjectTypes.NONE;
			}
			else if ( EObjectTypes.STEEL_PIECE != oType && EObjectTypes.PLACEMENT_REQ_PIECE != oType )
			{
				oSegVal = clHandler.GSPieceGenerator.GRandomColorVal;
			}
		}

		public void Restart()
		{
			m_clTimer.Restart();
			m_clWait.Restart();
		}

		public float GetEventTime()
		{
			return m_clWait.GSTimeWait;
		}

		public void SetEventTime( float fTime )
		{
			m_clWait.GSTimeWait = fTime;
		}
	}
}
