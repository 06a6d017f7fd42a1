namespace Hexcentric
{
	/// <summary>
	/// One value per scoring event. Read from ScoreDataSetup.txt it holds the points per piece (CScoreObj.GSEventMultipliers);
	/// returned by CScoreObj.CalcValue it holds the points gained per event.
	/// </summary>
	public class CScoreVals
	{
		public int m_iBurnVal;			// pieces burned
		public int m_iLink;				// pieces in links
		public int m_iBombVal;			// pieces exploded
		public int m_iSteelPieceVal;	// steel pieces removed

		public CScoreVals()
		{
		}

		public void Reset()
		{
			m_iBurnVal = 0;
			m_iLink = 0;
			m_iBombVal = 0;
			m_iSteelPieceVal = 0;
		}
	}
}
