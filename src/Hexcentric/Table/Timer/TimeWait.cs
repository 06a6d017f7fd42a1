namespace Hexcentric
{
	/// <summary>
	/// Countdown of GSTimeWait seconds, run down by Update( elapsed ).
	/// Setting GSTimeWait also restarts the countdown.
	/// </summary>
	public class CTimeWait
	{
		private float			m_fTimeWait;
		private float			m_fTimeLeft;

		public CTimeWait ()
		{
		}

		public float GSTimeWait {
			get { return m_fTimeWait; }
			set { m_fTimeWait = value; Restart (); }
		}

		public float GSTimeLeft {
			get { return m_fTimeLeft; }
		}

		public void Update ( float fEllapsed )
		{
			m_fTimeLeft -= fEllapsed;
			if ( 0.0f > m_fTimeLeft )
				m_fTimeLeft = 0.0f;
		}

		public bool Finished ()
		{
			return ( 0.0f >= m_fTimeLeft );
		}

		public void Restart ()
		{
			m_fTimeLeft = m_fTimeWait;
		}

		public void SetToFinished ()
		{
			m_fTimeLeft = 0.0f;
		}

		/// <summary>
		/// Fraction of the wait that has passed, 0 at the start to 1 when finished (1 for a wait of 0).
		/// </summary>
		public float PercentPassed ()
		{
			return ( 0.0f < m_fTimeWait ) ? 1.0f - m_fTimeLeft / m_fTimeWait : 1.0f;
		}
	}
}
