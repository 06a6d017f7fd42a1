/*
 * Tracks unlock thresholds against a running count of removed items and fires each threshold at
 * most once. The Set methods load the threshold lists from ArrayLists. SLockedData supplies the
 * locked hex data that every unlock and Reset act on, so it must be assigned before those calls.
 * Each check keeps its own cursor that only moves forward, so a threshold that has fired is not
 * reported again until Reset rewinds every cursor.
 */
using System.Collections;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CDetUnlocking.
	/// </summary>
	public class CDetUnlocking
	{
		public struct STrigger {
			public int iCount;
			public float fValue;

			public STrigger ( int iC, float fV ){
				iCount = iC;
				fValue = fV;
			}

		}

		private CLockedBaseHexData			m_clHexData = null;
		private int[]						m_aUnlockColorCounts = null, m_aUnlockArraingments = null;
		private int							m_iNextColCheck, m_iNextACheck; 

		private STrigger[]					m_aNPPTimeTriggers = null; 
		private STrigger[]					m_aForcePlaceTimeTriggers = null; 

		private int							m_iNPPTimeTriggerInd, m_iForcePlaceTimeTriggerInd; 

		public CDetUnlocking() {

			m_iNextColCheck = 0;
			m_iNextACheck = 0;

			m_iNPPTimeTriggerInd = 0;
			m_iForcePlaceTimeTriggerInd = 0;

		}

		public void Reset () {
			m_iNextColCheck = 0;
			m_iNextACheck = 0;

			m_iNPPTimeTriggerInd = 0;
			m_iForcePlaceTimeTriggerInd = 0;

			m_clHexData.Reset ();

		}

		/// <summary>
		/// Moves both the color cursor and the arrangement cursor past each threshold strictly
		/// below iTotRemoved, unlocking one item per threshold passed. It returns new base data
		/// only if at least one unlock happened; otherwise it returns null.
		/// </summary>
		public CBaseHexData CheckForBaseHexUnlocks ( int iTotRemoved )
		{
			bool bNew = false;

			if ( ( null != m_aUnlockColorCounts ) && ( m_aUnlockColorCounts.Length > m_iNextColCheck ) ){
				while ( m_aUnlockColorCounts [ m_iNextColCheck ] < iTotRemoved  ){
					bNew = true;

					m_iNextColCheck++;
					m_clHexData.UnlockColor ();
					
					if ( m_aUnlockColorCounts.Length <= m_iNextColCheck ){
						break;
					}
				}
			}

			if ( ( null != m_aUnlockArraingments ) && ( m_aUnlockArraingments.Length > m_iNextACheck ) ){
				while ( m_aUnlockArraingments [ m_iNextACheck ] < iTotRemoved  ){
					bNew = true;

					m_iNextACheck++;
					m_clHexData.UnlockArraingment ();

					// Once every arrangement threshold is used up, the hex data switches to random
					// arrangements.
					if ( m_aUnlockArraingments.Length <= m_iNextACheck ){
						m_clHexData.UseRandArraingments ();
						break;
					}
				}
			}		

			if ( !bNew ){
				return null;
			}

	
			return m_clHexData.CreateWithUnlocked ();
		}

		public float CheckForNewNPPTimeUnlocks ( int iTotRemoved ){

			return TriggerCheck ( iTotRemoved, ref m_iNPPTimeTriggerInd, m_aNPPTimeTriggers );
		}

		public float CheckForForcePlaceTimeUnlocks ( int iTotRemoved ){

			return TriggerCheck ( iTotRemoved, ref m_iForcePlaceTimeTriggerInd, m_aForcePlaceTimeTriggers );

		}

		/// <summary>
		/// Returns the value of the last trigger passed in this call, or -1 if none is passed. For
		/// example, triggers (10, 2.0) and (20, 1.5) with the index at 0 and a total of 25 return
		/// 1.5 and leave the index at 2.
		/// </summary>
		private float TriggerCheck ( int iTotRemoved, ref int rInd, STrigger[] aTriggers  ){

			float fRet = -1.0f;

			if ( ( null != aTriggers ) && ( aTriggers.Length > rInd ) ){
				while ( aTriggers [ rInd ].iCount < iTotRemoved  ){
					fRet = aTriggers [ rInd ].fValue;

					rInd += 1;

					if ( aTriggers.Length <= rInd ){
						break;
					}
				}
			}

			return fRet;
		}
		
		/// <summary>
		/// Each element must be a boxed int or the cast throws; this does not rewind any cursor.
		/// </summary>
		public void SetColorCounts ( ArrayList clVals )
		{
			m_aUnlockColorCounts = new int [ clVals.Count ];

			for ( int i = 0 ; i < clVals.Count ; i++ ){
				 m_aUnlockColorCounts [ i ]  = (int) clVals [ i ];
			}
		}

		public void SetArraingmentCounts ( ArrayList clVals )
		{
			m_aUnlockArraingments = new int [ clVals.Count ];

			for ( int i = 0 ; i < clVals.Count ; i++ ){
				m_aUnlockArraingments [ i ]  = (int) clVals [ i ];
			}
		}

		public void SetNPPTriggers ( ArrayList clVals )
		{
			m_aNPPTimeTriggers = new STrigger [ clVals.Count ];

			for ( int i = 0 ; i < clVals.Count ; i++ ){
				m_aNPPTimeTriggers [ i ]  = (STrigger) clVals [ i ];
			}
		}

		public void SetForcePlaceTriggers ( ArrayList clVals )
		{
			m_aForcePlaceTimeTriggers = new STrigger [ clVals.Count ];

			for ( int i = 0 ; i < clVals.Count ; i++ ){
				m_aForcePlaceTimeTriggers [ i ]  = (STrigger) clVals [ i ];
			}
		}

		public CLockedBaseHexData SLockedData 
		{
			set { m_clHexData = value ; }
		}
	
	}
}
