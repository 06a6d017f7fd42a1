/*
 * Defines the message objects sent between networked players. Each is a subclass of
 * CBaseNetworkMessage whose constructor stamps an EMessageType tag, which receivers read through
 * GType to tell the kinds apart. Some carry a payload: an attack type with a count of removed
 * pieces, per-piece-type counts for an attack received, a board description string, a reaction
 * integer or a random seed. The rest are bare signals, such as win, loss, start, disconnect and
 * lost server.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Activation;


namespace Hexcentric.Networking
{
	#region BaseMessage
	public abstract class CBaseNetworkMessage
	{
		public EMessageType GType
		{
			get {return m_eType;}
		}
		protected CBaseNetworkMessage() {}
		/// <summary>
		/// Stays None unless a subclass constructor overwrites it, and every subclass here does.
		/// </summary>
		protected EMessageType m_eType = EMessageType.None;
	}
	#endregion
	#region NetworkMessages
	public class CPLostMessage : CBaseNetworkMessage
	{
		public CPLostMessage() 
		{
			m_eType = EMessageType.PlayerLostGame;
		}
	}

	public class CPWonMessage : CBaseNetworkMessage
	{
		public CPWonMessage()
		{
			m_eType = EMessageType.PlayerWonGame;
		}
	}

	public class CPlayerStartMessage : CBaseNetworkMessage
	{
		public CPlayerStartMessage()
		{
			m_eType = EMessageType.PlayerStartGame;
		}
	}
	public class CPAttacksMessage : CBaseNetworkMessage
	{
		public CPAttacksMessage()
		{
			m_eType = EMessageType.PlayerAttacks;
			m_iNumRem = 0;
			m_eAttackType = CAttackItem.EAttackTypes.NONE;
		}
		/// <summary>
		/// Records which attack was made and how many pieces it removed, while the parameterless
		/// form leaves NONE and 0 for the setters to fill.
		/// </summary>
		public CPAttacksMessage( CAttackItem.EAttackTypes eType, 
			int iPiecesRemoved)
		{
			m_eType = EMessageType.PlayerAttacks;
			m_iNumRem = iPiecesRemoved;
			m_eAttackType = eType;
		}

		public int GSNumPieces
		{
			set { m_iNumRem = value; } 
			get { return m_iNumRem; }
		}
		public CAttackItem.EAttackTypes GSAttackType
		{
			set { m_eAttackType = value; } 
			get { return m_eAttackType; }
		}

		private int m_iNumRem = 0;
		private CAttackItem.EAttackTypes m_eAttackType = 
			CAttackItem.EAttackTypes.NONE;
	}
	public class CPAttackedMessage : CBaseNetworkMessage
	{
		public CPAttackedMessage()
		{
			m_eType = EMessageType.PlayerAttacked;
			m_clAttackVals = new ArrayList();
		}
		/// <summary>
		/// Merges counts per piece type with a linear scan, so the list holds at most one entry per
		/// type. For example, adding two of a type and then three more gives one entry with count
		/// 5. Counts are added as given, including zero or negative values.
		/// </summary>
		public void AddType(EObjectTypes ePieceType, int iCount)
		{
			foreach(CEntry clCurr in m_clAttackVals)
			{
				if (clCurr.m_eType == ePieceType)
				{
					clCurr.m_iCount += iCount;
					return;
				}
			}
			m_clAttackVals.Add( new CEntry(ePieceType, iCount) );
		}
		/// <summary>
		/// Returns the list itself rather than a copy, so callers see later additions and can
		/// change entries, each of which is a CEntry.
		/// </summary>
		public ArrayList GValues 
		{ 
			get { return m_clAttackVals; } 
		}

		public class CEntry : Object
		{
			public EObjectTypes m_eType;
			public int m_iCount;
			public CEntry(EObjectTypes eType, int iCount)
			{
				m_eType = eType;
				m_iCount = iCount;
			}
		}
		private ArrayList m_clAttackVals = null;
	}

	public class CPDisconnected : CBaseNetworkMessage
	{
		public CPDisconnected()
		{
			m_eType = EMessageType.PlayerDisconnected;
		}
	}


	public class CBoardDescrip : CBaseNetworkMessage
	{
		public CBoardDescrip()
		{
			m_eType = EMessageType.BoardDescrip;
		}
		public CBoardDescrip(string clData)
		{
			m_eType = EMessageType.BoardDescrip;
			m_clBoardDesc = clData;
		}

		public string GSBoardDesc
		{
			set { m_clBoardDesc = value; } 
			get { return m_clBoardDesc; }
		}
	
		private string m_clBoardDesc;

	}

	public class CReactionData : CBaseNetworkMessage
	{
		public CReactionData()
		{
			m_eType = EMessageType.ReactionData;
			m_iData = 0;
		}
		public CReactionData(int iData)
		{
			m_eType = EMessageType.ReactionData;
			m_iData = iData;
		}
		public int GSData
		{
			set { m_iData = value; } 
			get { return m_iData; }
		}
		public int m_iData;
	}

	public class CSeed : CBaseNetworkMessage
	{
		public CSeed()
		{
			m_eType = EMessageType.RandSeed;
			m_iSeed = 0;
		}
		public CSeed(int iData)
		{
			m_eType = EMessageType.RandSeed;
			m_iSeed = iData;
		}
		public int GSSeed
		{
			set { m_iSeed = value; } 
			get { return m_iSeed; }
		}
		public int m_iSeed;
	}

	public class CLostServer : CBaseNetworkMessage 
	{
		public CLostServer()
		{
			m_eType = EMessageType.LostServer;
		}
	}

	#endregion
}
