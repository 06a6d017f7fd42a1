using System;

namespace Hexcentric
{
	/// <summary>
	/// What the links just found hold: the number of linked pieces, their attack items and whether fire is among them.
	/// </summary>
	public class CLinkedEffects
	{
		public int m_iNumPieces;
		/// <summary> Linked attack items, per CAttackItem.EAttackTypes value. </summary>
		public int[] m_aAttackEventCounts;
		private bool m_bFireEvent;

		public CLinkedEffects()
		{
			m_iNumPieces = 0;
			m_aAttackEventCounts = new int[ Enum.GetNames( typeof( CAttackItem.EAttackTypes ) ).Length ];
			m_bFireEvent = false;
		}

		public void StoreAttackType( CAttackItem.EAttackTypes eType )
		{
			m_aAttackEventCounts[ (int)eType ]++;
		}

		/// <summary>
		/// A fire item lies in the link started from side iLinkStart (the handler burns all links alike).
		/// </summary>
		public void AddFireEvent( int iLinkStart )
		{
			m_bFireEvent = true;
		}

		public bool ContainsFireEvent()
		{
			return m_bFireEvent;
		}
	}
}
