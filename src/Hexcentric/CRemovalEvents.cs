using System;

namespace Hexcentric
{
	/// <summary>
	/// What the board removed since the last Reset: the board handler writes it, the modes score and judge it.
	/// </summary>
	public class CRemovalEvents
	{
		/// <summary> Pieces in the links found (the link size the link requirement is checked against). </summary>
		public int m_iNumPiecesRemovedByLinks;
		public int m_iNumPiecesRemovedByExplosion;
		public int m_iNumPiecesRemovedByFire;
		/// <summary> Link removals. </summary>
		public int m_iNumLinks;
		/// <summary> A link requirement piece stayed because its link was too short. </summary>
		public bool m_bLinkRegNotMet;

		/// <summary> Pieces removed, per EObjectTypes value. </summary>
		private int[] m_aRemovedTypeCounts;
		/// <summary> Attack items removed, per CAttackItem.EAttackTypes value. </summary>
		private int[] m_aAttackCounts;

		public CRemovalEvents()
		{
			m_aRemovedTypeCounts = new int[ Enum.GetNames( typeof( EObjectTypes ) ).Length ];
			m_aAttackCounts = new int[ Enum.GetNames( typeof( CAttackItem.EAttackTypes ) ).Length ];
			Reset();
		}

		public void Reset()
		{
			m_iNumPiecesRemovedByLinks = 0;
			m_iNumPiecesRemovedByExplosion = 0;
			m_iNumPiecesRemovedByFire = 0;
			m_iNumLinks = 0;
			m_bLinkRegNotMet = false;

			Array.Clear( m_aRemovedTypeCounts, 0, m_aRemovedTypeCounts.Length );
			Array.Clear( m_aAttackCounts, 0, m_aAttackCounts.Length );
		}

		/// <summary>
		/// True once a piece removal was recorded since the last Reset.
		/// </summary>
		public bool IsSet()
		{
			return 0 < CombinedRemoval();
		}

		/// <summary>
		/// All pieces removed since the last Reset.
		/// </summary>
		public int CombinedRemoval()
		{
			int iTotal = 0;
			foreach ( int iCount in m_aRemovedTypeCounts )
			{
				iTotal += iCount;
			}
			return iTotal;
		}

		public int GetRemovedTypeCount( EObjectTypes eType )
		{
			return m_aRemovedTypeCounts[ (int)eType ];
		}

		public void IncRemovedTypeCount( EObjectTypes eType )
		{
			m_aRemovedTypeCounts[ (int)eType ]++;
		}

		/// <summary>
		/// Add the attack items of a link, counted per attack type.
		/// </summary>
		public void StoreAttackEvents( int[] aAttackCounts )
		{
			for ( int i = 0; i < aAttackCounts.Length; i++ )
			{
				m_aAttackCounts[ i ] += aAttackCounts[ i ];
			}
		}

		/// <summary>
		/// The attack type removed most often (the first of equals), NONE when no attack item was removed.
		/// </summary>
		public CAttackItem.EAttackTypes GAttack
		{
			get
			{
				CAttackItem.EAttackTypes eAttack = CAttackItem.EAttackTypes.NONE;
				int iMost = 0;
				for ( int i = 0; i < m_aAttackCounts.Length; i++ )
				{
					if ( iMost < m_aAttackCounts[ i ] && (int)CAttackItem.EAttackTypes.NONE != i )
					{
						iMost = m_aAttackCounts[ i ];
						eAttack = (CAttackItem.EAttackTypes)i;
					}
				}
				return eAttack;
			}
		}
	}
}
