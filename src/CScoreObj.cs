namespace Hexcentric
{
	/// <summary>
	/// The running score and how removals score: points per piece from GSEventMultipliers, and link pieces
	/// beyond m_iBaseLinkSize raise the link points by m_fMultiPerPieceOverBase each.
	/// </summary>
	public class CScoreObj
	{
		public int m_iBaseLinkSize;
		public float m_fMultiPerPieceOverBase;

		private CScoreVals m_clEventMultipliers = null;
		private int m_iCurrentScore;

		public CScoreObj()
		{
		}

		public CScoreVals GSEventMultipliers
		{
			get{return m_clEventMultipliers;}
			set{m_clEventMultipliers = value;}
		}

		public int GSCurrentScore
		{
			get{return m_iCurrentScore;}
			set{m_iCurrentScore = value;}
		}

		public void ResetStoredScore()
		{
			m_iCurrentScore = 0;
		}

		/// <summary>
		/// Points for the removals: link pieces x Link x (1 + pieces over the base x multiplier),
		/// burned x BurnMulti, exploded x BombVal, steel removed x SteelVal.
		/// </summary>
		public CScoreVals CalcValue(CRemovalEvents clEvents)
		{
			CScoreVals clGained = new CScoreVals();

			int iLinked = clEvents.m_iNumPiecesRemovedByLinks;
			float fLinkMulti = 1.0f;
			if(iLinked > m_iBaseLinkSize)
				fLinkMulti += (iLinked - m_iBaseLinkSize) * m_fMultiPerPieceOverBase;

			clGained.m_iLink = (int)(iLinked * m_clEventMultipliers.m_iLink * fLinkMulti);
			clGained.m_iBurnVal = clEvents.m_iNumPiecesRemovedByFire * m_clEventMultipliers.m_iBurnVal;
			clGained.m_iBombVal = clEvents.m_iNumPiecesRemovedByExplosion * m_clEventMultipliers.m_iBombVal;
			clGained.m_iSteelPieceVal = clEvents.GetRemovedTypeCount(EObjectTypes.STEEL_PIECE) *
				m_clEventMultipliers.m_iSteelPieceVal;

			return clGained;
		}

		public void IncScore(CScoreVals clGained)
		{
			m_iCurrentScore += clGained.m_iLink + clGained.m_iBurnVal + clGained.m_iBombVal + clGained.m_iSteelPieceVal;
		}
	}
}
