using System.Diagnostics;

namespace Hexcentric
{
	/// <summary>
	/// Frame timer on a managed clock (Stopwatch): EllapsedTime is the seconds between the last two Updates,
	/// clamped to GSEllapsedCap when GSUseEllapseCap is set.
	/// </summary>
	public class CTimer
	{
		private Stopwatch		m_clClock = new Stopwatch ();
		private long			m_lLastTicks;
		private float			m_fEllapsed;
		private float			m_fEllapsedCap;
		private bool			m_bUseEllapseCap;

		public CTimer ()
		{
		}

		/// <summary>
		/// Starts timing from now; the next Update measures from here.
		/// </summary>
		public void Start ()
		{
			m_clClock.Start ();
			m_lLastTicks = m_clClock.ElapsedTicks;
			m_fEllapsed = 0.0f;
		}

		public void Restart ()
		{
			Start ();
		}

		public void Update ()
		{
			long lNow = m_clClock.ElapsedTicks;
			m_fEllapsed = ( float )( lNow - m_lLastTicks ) / Stopwatch.Frequency;
			m_lLastTicks = lNow;

			if ( m_bUseEllapseCap && m_fEllapsed > m_fEllapsedCap )
				m_fEllapsed = m_fEllapsedCap;
		}

		public float EllapsedTime ()
		{
			return m_fEllapsed;
		}

		public float GSEllapsedCap {
			get { return m_fEllapsedCap; }
			set { m_fEllapsedCap = value; }
		}

		public bool GSUseEllapseCap {
			get { return m_bUseEllapseCap; }
			set { m_bUseEllapseCap = value; }
		}
	}
}
