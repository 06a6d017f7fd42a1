using System;
using System.Collections;

namespace Hexcentric
{
	/// <summary>
	/// Where a piece may spawn: a start rule and, for the stored rules, the candidate board locations in file order.
	/// </summary>
	public class CSpawnLoc
	{
		private static Random m_clRand = new Random();

		private ESpawnStartTypes m_eStartType = ESpawnStartTypes.FIRST_OPEN;
		private ArrayList m_clLocs = new ArrayList(); // of SBoardLoc

		public CSpawnLoc()
		{
		}

		public void AddLoc(SBoardLoc stLoc)
		{ m_clLocs.Add(stLoc); }

		public void Copy(CSpawnLoc clFrom)
		{
			m_eStartType = clFrom.m_eStartType;
			m_clLocs = new ArrayList(clFrom.m_clLocs);
		}

		// A valid slot that holds no piece.
		public bool FindOpenLoc(CBaseBoard clBoard, ref SBoardLoc rFound)
		{ return Find(EObjectTypes.NONE, clBoard, ref rFound, new SBoardLoc(-1, -1)); }

		// A valid slot that holds a piece of eType, other than the center (the piece in play).
		public bool FindTypeLoc(EObjectTypes eType, CBaseBoard clBoard, ref SBoardLoc rFound, ref SBoardLoc rCenter)
		{ return Find(eType, clBoard, ref rFound, rCenter); }

		// Candidates: the stored locations, or every board location for COMPLETLY_RANDOM. FIRST_OPEN takes
		// the first that fits, the others a random one. eType NONE asks for an empty slot.
		private bool Find(EObjectTypes eType, CBaseBoard clBoard, ref SBoardLoc rFound, SBoardLoc stSkip)
		{
			ArrayList clFrom = m_clLocs;
			if (ESpawnStartTypes.COMPLETLY_RANDOM == m_eStartType)
			{
				clFrom = new ArrayList();
				for (int iR = 0; iR < clBoard.NumRows; ++iR)
					for (int iC = 0; iC < clBoard.NumCols; ++iC)
						clFrom.Add(new SBoardLoc(iC, iR));
			}

			ArrayList clFits = new ArrayList();
			foreach (SBoardLoc stLoc in clFrom)
			{
				CHexBoardSeg clSeg = clBoard.GetSeg(stLoc.iC, stLoc.iR);
				if (null == clSeg || !clSeg.m_bValid || (stLoc.iC == stSkip.iC && stLoc.iR == stSkip.iR))
					continue;

				if (EObjectTypes.NONE == eType ? !clSeg.m_bHoldsPiece
					: (clSeg.m_bHoldsPiece && null != clSeg.m_clSegObj && eType == clSeg.m_clSegObj.Type))
					clFits.Add(stLoc);
			}

			if (0 == clFits.Count)
				return false;

			rFound = (SBoardLoc)clFits[(ESpawnStartTypes.FIRST_OPEN == m_eStartType) ? 0 : m_clRand.Next(clFits.Count)];
			return true;
		}

		public ESpawnStartTypes GSSpawnStartTypes
		{
			get { return m_eStartType; }
			set { m_eStartType = value; }
		}
	}
}
