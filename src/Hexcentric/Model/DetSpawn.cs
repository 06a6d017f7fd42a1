using System;

namespace Hexcentric
{
	/// <summary>
	/// Decides the player's next pieces from the level's spawn rules: the type by weighted chance,
	/// the spawn method among the type's methods, the location through its CSpawnLoc.
	/// </summary>
	public class CDetSpawn
	{
		protected CStoreSpawnRules m_clSpawnRules = null;
		protected CSpawnLoc m_clSpawnLoc = null;
		protected Random m_clRand = null;

		public CDetSpawn()
		{
			m_clRand = new Random();
		}

		public void SetSpawnRules( CStoreSpawnRules clRules )
		{
			m_clSpawnRules = clRules;
		}

		/// <summary>
		/// The next type: each rule is taken with its iProb out of the sum of all. No rule (or no chance): the default type.
		/// </summary>
		public EObjectTypes DetObjType()
		{
			int iTotal = 0;
			foreach ( CSpawnRulesForObj clRule in m_clSpawnRules.m_clSpawnRules )
			{
				iTotal += clRule.iProb;
			}

			if ( 0 >= iTotal )
			{
				return m_clSpawnRules.m_eDefaultObjType;
			}

			int iPick = m_clRand.Next( iTotal );
			foreach ( CSpawnRulesForObj clRule in m_clSpawnRules.m_clSpawnRules )
			{
				iPick -= clRule.iProb;
				if ( 0 > iPick )
				{
					return clRule.eObjType;
				}
			}

			return m_clSpawnRules.m_eDefaultObjType;
		}

		/// <summary>
		/// Spawn method and location for a piece of eType. False when the board has no open spawn location.
		/// </summary>
		public bool GetValsForSpawn( CBoardHandler clHandler, EObjectTypes eType, out EControlTransformType oSpawnType, out SBoardLoc oLoc )
		{
			oSpawnType = DetSpawnMethod( eType );
			oLoc = new SBoardLoc( -1, -1 );

			return m_clSpawnLoc.FindOpenLoc( clHandler.GetBoard(), ref oLoc );
		}

		/// <summary>
		/// One of the type's spawn methods, at random; a type without a rule spawns with the default method.
		/// </summary>
		protected EControlTransformType DetSpawnMethod( EObjectTypes eType )
		{
			foreach ( CSpawnRulesForObj clRule in m_clSpawnRules.m_clSpawnRules )
			{
				if ( eType == clRule.eObjType && 0 < clRule.aSpawnMethods.Length )
				{
					return clRule.aSpawnMethods[ m_clRand.Next( clRule.aSpawnMethods.Length ) ];
				}
			}

			return m_clSpawnRules.m_eDefaultTransform;
		}

		public CSpawnLoc GSSpawnLoc
		{
			get { return m_clSpawnLoc; }
			set { m_clSpawnLoc = value; }
		}

		/// <summary>
		/// Two spawners seeded alike choose the same types and methods in the same order.
		/// </summary>
		public int SRandSeed
		{
			set { m_clRand = new Random( value ); }
		}
	}
}
