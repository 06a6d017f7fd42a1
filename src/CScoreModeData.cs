/*
 * Holds the score mode's loaded setup as public fields, filled by CLoadSetupData.LoadScoreMode,
 * together with the small containers it uses for object counts and spawn rules. CStoreObjAmounts
 * keeps one CObjCount per object type and merges a repeated type according to an EAddMethod.
 * CStoreSpawnRules keeps spawn rules in the order they are stored.
 */
namespace Hexcentric {
	using System;
	using System.Collections;

    using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;

	using Hexcentric.Quad;
	

	#region Data
	//Self contained data structs
	public class CScoreModeData : CBaseModeData {
		public CStoreObjAmounts m_clObjCounts = null;
		public int m_iNumStorePieces = 0;
		public float m_fForcePlaceTime = 0.0f;

		public CBoardData m_clBoardData = null;
		public CDisplayBoard m_clBoardDisplayData = null;
		public CBoardTransformManager m_clBoardTransformM = null;
		public CChallangeManager m_clChallanges;

		public CStoreSpawnRules m_clPlayerSpawnData = null;
		public CCreateTransformMod[] m_aPlayerSpawnMethodData = null;
		public CSpawnLoc m_clPlayerSpawnLocData = null;
		public SInsertData m_stInsertData;

		public CStoreSpawnRules m_clNPPSpawnData = null;
		public CCreateTransformMod[] m_aNPPSpawnMethodData = null;
		public CSpawnLoc m_clNPPSpawnLocData = null;
		public float m_fNPPWait = 0.0f;

        public CRemovalSetups m_clRemovalSetups = null;

		public SInputSetupVals m_stInputSetupVals;
		public String m_clObjFileToLoad = null;

		public ArrayList m_clParticleMData = null;

		/// <summary>
		/// Tags the instance with its mode type, so code holding a CBaseModeData can tell it is
		/// score-mode data.
		/// </summary>
		public CScoreModeData() {
			m_eType = EModeDataType.ScoreMode;
		}
	}
	
	public class CObjCount {
		public EObjectTypes eType;
		public int iCount;

		public CObjCount(EObjectTypes eObjType, int iObjCount) {
			eType = eObjType;
			iCount = iObjCount;
		}
	}
	
	public class CStoreObjAmounts {
		public ArrayList m_clCounts = null;

		public CStoreObjAmounts() {
			m_clCounts = new ArrayList();
		}

		/// <summary>
		/// Searches linearly for an entry of the same type. Add_To_Existing adds the amounts, and
		/// Overwrite_Existing replaces the stored count. KeepLargest keeps the maximum: with 4
		/// stored, a new 3 leaves 4, while a new 6 makes it 6. A type not yet present is appended
		/// with the given count.
		/// </summary>
		public void StoreCount(EObjectTypes eType, int iObjCount, EAddMethod eMethod) {
			for(int i = 0; m_clCounts.Count > i; ++i) {
				if(((CObjCount)m_clCounts[i]).eType == eType) {
					if(EAddMethod.Add_To_Existing == eMethod) {
						((CObjCount)m_clCounts[i]).iCount += iObjCount;
						return;
					} else if(EAddMethod.KeepLargest == eMethod) {
						if(((CObjCount)m_clCounts[i]).iCount < iObjCount)
							((CObjCount)m_clCounts[i]).iCount = iObjCount;
						return;
					} else if(EAddMethod.Overwrite_Existing == eMethod) {
						((CObjCount)m_clCounts[i]).iCount = iObjCount;
						return;
					}
				}
			}

			//This type is not represented yet,  add it
			m_clCounts.Add(new CObjCount(eType, iObjCount));
		}
	}
	
	/// <summary>
	/// One object type's spawn entry: an integer iProb and the allowed create-transform types, as
	/// read by LoadSpawnRules.
	/// </summary>
	public class CSpawnRulesForObj {
		public EObjectTypes eObjType;
		public EControlTransformType[] aSpawnMethods;
		public int iProb;
	}

	/// <summary>
	/// LoadSpawnRules sets the default object type and default transform only when m_bDoColorCheck
	/// is true; rules are appended in file order.
	/// </summary>
	public class CStoreSpawnRules {
		public bool m_bDoColorCheck;
		public EObjectTypes m_eDefaultObjType;
		public EControlTransformType m_eDefaultTransform;
		public ArrayList m_clSpawnRules = null;

		public CStoreSpawnRules() {
			m_clSpawnRules = new ArrayList();
		}

		public void StoreRule(CSpawnRulesForObj clStore) {
			m_clSpawnRules.Add(clStore);
		}
	}
	#endregion
}
