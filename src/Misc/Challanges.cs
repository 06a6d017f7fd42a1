using System.Collections;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;
using Microsoft.Win32;

namespace Hexcentric
{

	/// <summary>
	/// This is a challange which is based on the number of times
	/// a given set of dimensions of links are removed.
	/// </summary>
	public class CRemoveLinkSize : CBaseChallange
	{
		/// <summary>
		/// The amount of times the link of piece count have been removed
		/// </summary>
		protected int		m_iCombinedRemoval;
		/// <summary>
		/// The amount of times it needs to be removed
		/// </summary>
		protected int		m_iLinkReq;
		/// <summary>
		/// The number of pieces this removal needs.
		/// </summary>
		protected int		m_iSizeReq;
		/// <summary>
		/// The type of requirment we need
		/// </summary>
		protected EReqType	m_eTypeReq;

		/// <summary>
		/// Constructor
		/// </summary>
		public CRemoveLinkSize() : base()
		{
			m_iLinkReq = 0;
			m_iSizeReq = 0;
			m_aObjReqs = new EObjReqs[] {EObjReqs.LinkRemEvents};
			// By default a removal counts when its link piece count is at least m_iSizeReq.
			m_eTypeReq = EReqType.GreaterThanOrEqual;
			Restart();
		}

		/// <summary>
		/// Restarts the challange
		/// </summary>
		public override void Restart()
		{
			m_iCombinedRemoval = 0;
			m_eState = EChallangeStates.InProgress;
		}

		/// <summary>
		/// Update for the time step
		/// </summary>
		public override void Update(ArrayList clObjs)
		{
			//decide the test based on the type of test involved
			if(EReqType.Equal == m_eTypeReq)
			{
				//test for equality
				if(m_iSizeReq == ((CRemovalEvents)clObjs[0]).m_iNumPiecesRemovedByLinks)
					m_iCombinedRemoval++;
			}	//END if(CBaseChallange.EReqType.Equal == m_eTypeReq)
			else if(EReqType.GreaterThanOrEqual == m_eTypeReq)
			{
				//test for greater than or equal to
				if(m_iSizeReq <= ((CRemovalEvents)clObjs[0]).m_iNumPiecesRemovedByLinks)
					m_iCombinedRemoval++;
			}
			else
			{
				//test for less than or equal to
				if(m_iSizeReq >= ((CRemovalEvents)clObjs[0]).m_iNumPiecesRemovedByLinks)
					m_iCombinedRemoval++;
			}	//END else

			//test for completion
			if(m_bSuccess)
			{
				// When m_bSuccess is true, reaching the count completes the challenge. Otherwise
				// reaching it fails the challenge, so the count works as a limit.
				if(m_iCombinedRemoval >= m_iLinkReq)
					m_eState = EChallangeStates.Completed;
			}	//END if(m_bSuccess)
			else
			{
				if(m_iCombinedRemoval >= m_iLinkReq)
					m_eState = EChallangeStates.Failed;
			}	//END else
		} //END public override void Update(ArrayList clObjs)

		/// <summary>
		/// Accessor for the challange left
		/// </summary>
		public override string GChallangeLeft
		{
			get
			{
				if(m_bSuccess)
				{
					if(EChallangeStates.Completed == m_eState)
						return "0";
					else
						return (m_iLinkReq - m_iCombinedRemoval).ToString();
				}//END if(m_bSuccess)
				else
				{
					if(EChallangeStates.Completed == m_eState)
						return m_iLinkReq.ToString();
					else
						return (m_iLinkReq - m_iCombinedRemoval).ToString();
				}//END else
			}//END get
		}//END public override string GChallangeLeft

		/// <summary>
		/// Sets up the link challanges requirment.  The requirment is
		/// a link of the requested size needs to be removed m_iRemCount
		/// times.  The requirment can be =, >= and <=.
		/// </summary>
		/// <param name="iLinkSize">The link size to top it off</param>
		/// <param name="iRemCount">The count needed</param>
		/// <param name="eType">The type of challange</param>
		public void SetRequirments(int iLinkSize, int iRemCount, EReqType eType)
		{
			m_iLinkReq = iRemCount;
			m_iSizeReq = iLinkSize;
			m_eTypeReq = eType;
			// The state is reset but the count so far is kept; Restart clears the count.
			m_eState = EChallangeStates.InProgress;
		}	// END public void SetRequirments(int iLinkSize, int iRemCount, CBaseChallange.EReqType eType)
	}	// END public class CRemoveLinkSize : CBaseChallange


	/// <summary>
	/// This is a challange that lets you remove a certain number of pieces
	/// </summary>
	public class CRemovePieceCount : CBaseChallange
	{
		/// <summary>
		/// The amount of pieces removed so far
		/// </summary>
		protected int	m_iCombinedRemoval;
		/// <summary>
		/// The number of pieces to remove
		/// </summary>
		protected int	m_iPieceReq;

		/// <summary>
		/// Constructor
		/// </summary>
		public CRemovePieceCount() : base()
		{
			m_iPieceReq = 0;
			m_aObjReqs = new EObjReqs[] {EObjReqs.LinkRemEvents};
			Restart();
		}

		/// <summary>
		/// Restarts the challange
		/// </summary>
		public override void Restart()
		{
			m_iCombinedRemoval = 0;
			m_eState = EChallangeStates.InProgress;
		}

		/// <summary>
		/// Updates the challanges for a time step
		/// </summary>
		public override void Update(ArrayList clObjs)
		{
			CRemovalEvents clEvents = (CRemovalEvents)clObjs[0];

			//increment the pieces removed
			m_iCombinedRemoval += clEvents.CombinedRemoval();

			//test for completion
			if(m_iCombinedRemoval >= m_iPieceReq)
			{
				//yes it's met
				if(m_bSuccess)
					m_eState = EChallangeStates.Completed;
				else
					m_eState = EChallangeStates.Failed;
			}	//END if(m_iCombinedRemoval >= m_iPieceReq)
		}	//END public override void Update(ArrayList clObjs)

		/// <summary>
		/// Accessor for the challange left parameter
		/// </summary>
		public override string GChallangeLeft
		{
			get
			{
				if(EChallangeStates.Completed == m_eState)
					return "0";
				else
					return (m_iPieceReq - m_iCombinedRemoval).ToString();
			}	//END get
		}	//END public override string GChallangeLeft

		/// <summary>
		/// Mutator for the pieces to remove.
		/// </summary>
		public int GSPieceReq
		{
			get	{return m_iPieceReq;}
			set	{m_iPieceReq = value;}
		}

		/// <summary>
		/// Gets how complete the challange is in the range of [0, 1]
		/// </summary>
		public float GPercentComplete
		{
			get
			{
				// With 20 required and 5 removed: 1 - 15/20 = 0.25.
				return 1f - ((float)(m_iPieceReq - m_iCombinedRemoval))/m_iPieceReq;
			}
		}	//END public float GPercentComplete
	}	//END public class CRemovePieceCount : CBaseChallange


	/// <summary>
	/// This this the challange which allows for the removal of a piece type
	/// a certain amount of times.
	/// </summary>
	public class CRemoveTypeCount : CBaseChallange
	{
		/// <summary>
		/// The amount of times removed so far
		/// </summary>
		protected int			m_iCombinedRemoval;
		/// <summary>
		/// The amount of times needed to be removed
		/// </summary>
		protected int			m_iPieceReq;
		/// <summary>
		/// The type of piece that needs to be removed
		/// </summary>
		protected EObjectTypes	m_eRemType;

		/// <summary>
		/// Constructor
		/// </summary>
		public CRemoveTypeCount() : base()
		{
			m_iPieceReq = 0;
			m_aObjReqs = new EObjReqs[] {EObjReqs.LinkRemEvents};
			// NONE until GSRequirment sets the piece type to count.
			m_eRemType = EObjectTypes.NONE;
			Restart();
		}

		/// <summary>
		/// Restarts the challange
		/// </summary>
		public override void Restart()
		{
			m_iCombinedRemoval = 0;
			m_eState = EChallangeStates.InProgress;
		}

		/// <summary>
		/// Updates the challange
		/// </summary>
		public override void Update(ArrayList clObjs)
		{
			CRemovalEvents clEvents = (CRemovalEvents)clObjs[0];

			//increment the total removed
			m_iCombinedRemoval += clEvents.GetRemovedTypeCount(m_eRemType);

			//test for completion
			if(m_bSuccess)
			{
				if(m_iCombinedRemoval >= m_iPieceReq)
					m_eState = EChallangeStates.Completed;
			}	//END if(m_bSuccess)
			else
			{
				if(m_iCombinedRemoval >= m_iPieceReq)
					m_eState = EChallangeStates.Failed;
			}	//END else
		}	//END public override void Update(ArrayList clObjs)

		/// <summary>
		/// Accessor for the challange left
		/// </summary>
		public override string GChallangeLeft
		{
			get
			{
				if(m_bSuccess)
				{
					if(EChallangeStates.Completed == m_eState)
						return "0";
					else
						return (m_iPieceReq - m_iCombinedRemoval).ToString();
				}	//END if(m_bSuccess)
				else
				{
					if(EChallangeStates.Completed == m_eState)
						return m_iPieceReq.ToString();
					else
						return (m_iPieceReq - m_iCombinedRemoval).ToString();
				}	//END else
			}	//END get
		}	//END public override string GChallangeLeft

		/// <summary>
		/// The removal requirments for this challange.  The key is the 
		/// part type, the value the number of pieces needed to be removed.
		/// </summary>
		public DictionaryEntry GSRequirment
		{
			get	{return new DictionaryEntry(m_eRemType, m_iPieceReq);}
			set
			{
				// Key must be a boxed EObjectTypes and Value a boxed int, or the unboxing casts
				// throw.
				m_eRemType = (EObjectTypes)value.Key;
				m_iPieceReq = (int)value.Value;
			}	//END set
		}	//END public DictionaryEntry GSRequirment
	}	//END public class CRemoveTypeCount : CBaseChallange


	/// <summary>
	/// This is the simple timer challange, you have as much time
	/// as specified to finish the challange.
	/// </summary>
	public class CTimeChallange : CBaseChallange
	{
		private float	m_fTimePassed = 0;
		private float	m_fEndTime = 0;


		/// <summary>
		/// Constructor
		/// </summary>
		public CTimeChallange() : base()
		{
			m_eState = EChallangeStates.InProgress;
			m_aObjReqs = new EObjReqs[] {EObjReqs.TimeEllapsed};			
		}

		/// <summary>
		/// Updates the challange for a time step
		/// </summary>
		public override void Update(ArrayList clObjs)
		{
			// clObjs[0] must be a boxed float of the seconds elapsed. The time is added before the
			// compare, so the end is reached on the update where the total passes m_fEndTime.
			if(m_fEndTime <= (m_fTimePassed += (float)clObjs[0]))
			{
				if(m_bSuccess)
					m_eState = EChallangeStates.Completed;
				else
					m_eState = EChallangeStates.Failed;
			}
		}	//END public override void Update(ArrayList clObjs)

		/// <summary>
		/// Restarts the challange
		/// </summary>
		public override void Restart()
		{
			// When m_bSuccess is false the challenge restarts as Completed, and Update turns it
			// Failed once the time runs out.
			if(m_bSuccess)
				m_eState = EChallangeStates.InProgress;
			else
				m_eState = EChallangeStates.Completed;
			m_fTimePassed = 0;
		}	//END public override void Restart()

		/// <summary>
		/// Mutator for the end time.
		/// </summary>
		public float SEndTime
		{
			set {m_fEndTime = value;}
		}	//END public float SEndTime

		/// <summary>
		/// Gets the challange left in string format
		/// </summary>
		public override string GChallangeLeft
		{
			// Whole seconds left, truncated: 59.7 left shows "59".
			get {return ((int)(m_fEndTime - m_fTimePassed)).ToString();}
		}	//END public override string GChallangeLeft
	}	//END public class CTimeChallange : CBaseChallange
}	//END namespace Hexcentric
