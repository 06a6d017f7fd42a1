/*
 * Builds a CScoreModeData by reading five text files from one folder: BoardData, SpawnData,
 * RemovalData, GameData and ParticleData. Each instance Load helper reads the next lines from the
 * shared m_clFile and fills part of m_clModeData, so the calls must come in exactly the order the
 * file's lines are laid out; a helper that reads one line too many or too few shifts every later
 * field. Label and separator lines are consumed with bare ReadLine calls. Fractional numbers are
 * parsed with the invariant culture, so the files use '.' as the decimal point whatever the
 * machine locale. The static overloads do the same reads on a reader the caller passes in.
 */
namespace Hexcentric {
	using System;
	using System.Collections;
	using System.IO;
	using Hexcentric.Menus;
	using Microsoft.DirectX.Direct3D;
	using Hexcentric.Quad;
	using System.Globalization;

	public partial class CLoadSetupData {
		/// <summary>
		/// Reader for the file currently being parsed; LoadScoreMode opens it for each file in turn
		/// and closes it before opening the next, and every instance helper reads from it.
		/// </summary>
		private StreamReader m_clFile = null;
		/// <summary>
		/// Result under construction, typed as the base class, so LoadScoreMode casts it to
		/// CScoreModeData at each assignment.
		/// </summary>
		private CBaseModeData m_clModeData = null;

		public CLoadSetupData() {
		}

		/// <summary>
		/// Reads BoardData.txt, SpawnData.txt, RemovalData.txt, GameData.txt and ParticleData.txt
		/// under clFolder in that fixed order. A missing file, a line with too few tokens or an
		/// unparsable number throws out of this method.
		/// </summary>
		public CScoreModeData LoadScoreMode(string clFolder) {
			m_clModeData = new CScoreModeData();

			//Board Data
			m_clFile = new StreamReader(clFolder + "/BoardData.txt");
			// Piece descriptions are read first because the default board's segment lines refer to
			// them by ID.
			SPieceDescrip[] aDefinedPieces = LoadPieceDescriptions();
            ((CScoreModeData)m_clModeData).m_clObjCounts = new CStoreObjAmounts();
			// Object counts are read from both BoardData and SpawnData into the same store; with
			// Add_To_Existing, a type listed with 3 in one file and 2 in the other ends at 5.
			LoadObjAmounts(((CScoreModeData)m_clModeData).m_clObjCounts);
			m_clFile.ReadLine(); //#default board
			((CScoreModeData)m_clModeData).m_clBoardData = LoadDefaultBoard(aDefinedPieces);
			m_clFile.ReadLine();
			((CScoreModeData)m_clModeData).m_clBoardDisplayData = LoadDisplayBoardData();
			m_clFile.ReadLine();
			((CScoreModeData)m_clModeData).m_clBoardTransformM = LoadBoardTransformManager();
			m_clFile.Close();

			//Spawn Data
			m_clFile = new StreamReader(clFolder + "/SpawnData.txt");
			LoadObjAmounts(((CScoreModeData)m_clModeData).m_clObjCounts);
			m_clFile.ReadLine();
			((CScoreModeData)m_clModeData).m_stInsertData = LoadInsertData();
			m_clFile.ReadLine();
			// The spawn count line sits between two label lines and must be consumed here so that
			// the spawn-method block starts on the right line.
			int iNumSpawns = Convert.ToInt32(m_clFile.ReadLine());
			m_clFile.ReadLine();
			((CScoreModeData)m_clModeData).m_aPlayerSpawnMethodData = LoadSpawnMethods();
			m_clFile.ReadLine();
			m_clFile.ReadLine();
			((CScoreModeData)m_clModeData).m_clPlayerSpawnData = LoadSpawnRules();
			m_clFile.ReadLine();
			((CScoreModeData)m_clModeData).m_clPlayerSpawnLocData = LoadSpawnLoc();
			m_clFile.ReadLine();
			m_clFile.ReadLine();
			((CScoreModeData)m_clModeData).m_clNPPSpawnData = LoadSpawnRules();
			m_clFile.ReadLine();
			((CScoreModeData)m_clModeData).m_clNPPSpawnLocData = LoadSpawnLoc();
			m_clFile.ReadLine();
			((CScoreModeData)m_clModeData).m_fNPPWait = (float)Convert.ToDouble(m_clFile.ReadLine().Split(' ')[2], CultureInfo.InvariantCulture);
			m_clFile.Close();

            //Removal Data
            m_clFile = new StreamReader(clFolder + "/RemovalData.txt");
            ((CScoreModeData)m_clModeData).m_clRemovalSetups = LoadRemovalSetups();
            m_clFile.Close();

			//Game Data
			m_clFile = new StreamReader(clFolder + "/GameData.txt");
			((CScoreModeData)m_clModeData).m_clChallanges = LoadChallanges();
			m_clFile.ReadLine();
			((CScoreModeData)m_clModeData).m_fForcePlaceTime = (float)Convert.ToDouble(m_clFile.ReadLine().Split(' ')[2], CultureInfo.InvariantCulture);
			m_clFile.ReadLine();
			((CScoreModeData)m_clModeData).m_iNumStorePieces = Convert.ToInt32(m_clFile.ReadLine());
			m_clFile.Close();

			//Particle Data
			m_clFile = new StreamReader(clFolder + "/ParticleData.txt");
			((CScoreModeData)m_clModeData).m_clParticleMData = LoadParticleManagerData();
			m_clFile.Close();
			
			aDefinedPieces = null;

			return (CScoreModeData)m_clModeData;
		}

		/// <summary>
		/// Picks the display board from a type line. A solid board needs no further lines, and a
		/// SolidTransformMod also reads one create-transform block and passes it to SetCreateMod.
		/// Any other type returns null after consuming only the type line.
		/// </summary>
		private CDisplayBoard LoadDisplayBoardData() {
			CDisplayBoard.EDisplayBoardType eType = CDisplayBoard.StringToType(m_clFile.ReadLine());
			CDisplayBoard clRet = null;

			if (eType == CDisplayBoard.EDisplayBoardType.DisplaySolidBoard) {
				clRet = new CDisplaySolidBoard();
			} else if (CDisplayBoard.EDisplayBoardType.SolidTransformMod == eType) {
				CSolidTransformMod clMod = new CSolidTransformMod();
				clMod.SetCreateMod(LoadCreateTransform());
				clRet = clMod;
			}

			return clRet;
		}

		/// <summary>
		/// Reads a three-line standard transform and wraps it in a new manager.
		/// </summary>
		private CBoardTransformManager LoadBoardTransformManager() {
			CBoardTransformManager clRet = new CBoardTransformManager();
			clRet.STransform = LoadStandardTransform();
			return clRet;
		}

		/// <summary>
		/// Reads three lines of three space-separated floats: position, then rotation, then scale,
		/// and passes all nine values to SetTransform. Each line needs at least three tokens; any
		/// extra tokens are ignored.
		/// </summary>
		protected CTransform LoadStandardTransform() {
			CTransform clRet = new CTransform();

			//position
			string[] aPos = m_clFile.ReadLine().Split(' ');
			Microsoft.DirectX.Vector3 pos = new Microsoft.DirectX.Vector3((float)Convert.ToDouble(aPos[0], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aPos[1], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aPos[2], CultureInfo.InvariantCulture));

			//rotation
			string[] aRot = m_clFile.ReadLine().Split(' ');
			Microsoft.DirectX.Vector3 rot = new Microsoft.DirectX.Vector3((float)Convert.ToDouble(aRot[0], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aRot[1], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aRot[2], CultureInfo.InvariantCulture));

			//scale
			string[] aScale = m_clFile.ReadLine().Split(' ');
			Microsoft.DirectX.Vector3 scale = new Microsoft.DirectX.Vector3((float)Convert.ToDouble(aScale[0], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aScale[1], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aScale[2], CultureInfo.InvariantCulture));

			//set the transform and return
			clRet.SetTransform(pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z, scale.X, scale.Y, scale.Z);
			return clRet;
		}


		/// <summary>
		/// Uses the same three-line layout as the instance overload, but reads from the given
		/// reader and needs no instance state.
		/// </summary>
		public static CTransform LoadStandardTransform(StreamReader clFile) {
			CTransform clRet = new CTransform();

			//position
			string[] aPos = clFile.ReadLine().Split(' ');
			Microsoft.DirectX.Vector3 pos = new Microsoft.DirectX.Vector3((float)Convert.ToDouble(aPos[0], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aPos[1], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aPos[2], CultureInfo.InvariantCulture));

			//rotation
			string[] aRot = clFile.ReadLine().Split(' ');
			Microsoft.DirectX.Vector3 rot = new Microsoft.DirectX.Vector3((float)Convert.ToDouble(aRot[0], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aRot[1], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aRot[2], CultureInfo.InvariantCulture));

			//scale
			string[] aScale = clFile.ReadLine().Split(' ');
			Microsoft.DirectX.Vector3 scale = new Microsoft.DirectX.Vector3((float)Convert.ToDouble(aScale[0], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aScale[1], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aScale[2], CultureInfo.InvariantCulture));

			//set the transform and return
			clRet.SetTransform(pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z, scale.X, scale.Y, scale.Z);
			return clRet;
		}

		/// <summary>
		/// Reads a count line, that many description lines, then one more line that is skipped.
		/// Slots are filled from the end: with a count of 3, the first line read lands in index 2
		/// and the last in index 0. This order does not matter because LoadSegVal looks
		/// descriptions up by iDescripID.
		/// </summary>
		private SPieceDescrip[] LoadPieceDescriptions() {
			int iNumDescriptions = Convert.ToInt32(m_clFile.ReadLine());
			SPieceDescrip[] aRet = new SPieceDescrip[iNumDescriptions];
			while(--iNumDescriptions >= 0) {
				SPieceDescrip stToSetup = new SPieceDescrip();

				string[] aLine = m_clFile.ReadLine().Split(' ');

				stToSetup.iDescripID = Convert.ToInt32(aLine[0]);
				stToSetup.m_clHexD = new CHexSetup();
				stToSetup.m_clHexD.m_eHexTypeID = CBaseObj.ObjTypeOfString(aLine[1]);

				// The token count after 'ID type' picks the layout. 8 tokens give an array of
				// C_FULL_AROUND_HEX (six) segment values, and 3 tokens give a single segment
				// value. 1 or 2 tokens leave m_aSegments unset, and any other count throws.
				if(8 == aLine.Length) {
					stToSetup.m_clHexD.m_aSegments = new int[CHexcentricConstants.C_FULL_AROUND_HEX] { Convert.ToInt32(aLine[2]), Convert.ToInt32(aLine[3]), Convert.ToInt32(aLine[4]),
															Convert.ToInt32(aLine[5]), Convert.ToInt32(aLine[6]), Convert.ToInt32(aLine[7]) };
				} else if(3 == aLine.Length) {
					stToSetup.m_clHexD.m_aSegments = new int[1] { Convert.ToInt32(aLine[2]) };
				} else if(1 == aLine.Length || 2 == aLine.Length) {
					//empties and none block
				} else
					throw new Exception("Invalid file piece descrition ID used.");

				aRet[iNumDescriptions] = stToSetup;
			}

			m_clFile.ReadLine();
			return aRet;
		}

		/// <summary>
		/// Reads 'W H', skips one line, then reads a segment count and that many segment lines.
		/// m_clInits is non-null only when at least one segment is listed.
		/// </summary>
		private CBoardData LoadDefaultBoard(SPieceDescrip[] aDefinedPieces) {

			CBoardData clRet = new CBoardData();
			clRet.m_clInits = null;

			string[] aLine = m_clFile.ReadLine().Split(' ');
			clRet.m_iW = Convert.ToInt32(aLine[0]);
			clRet.m_iH = Convert.ToInt32(aLine[1]);

			m_clFile.ReadLine();

			int iNumSegments = Convert.ToInt32(m_clFile.ReadLine());
			if(0 != iNumSegments) {
				clRet.m_clInits = new CBoardInitObjects();
				CSegmentSetup clSegSetup;

				while(--iNumSegments >= 0) {
					clSegSetup = new CSegmentSetup();
					LoadSegVal(clSegSetup, aDefinedPieces);
					clRet.m_clInits.AddSetupValue(clSegSetup);
				}
			}

			return clRet;
		}

		/// <summary>
		/// Parses 'column row descriptionID flag'. The matching description's CHexSetup object is
		/// assigned by reference, so every segment using the same ID shares one instance. m_bValid
		/// is set to true only when the flag is exactly '1'. An ID with no match throws.
		/// </summary>
		private void LoadSegVal(CSegmentSetup clSegToSet, SPieceDescrip[] aDefinedPieces) {
			string[] aLine = m_clFile.ReadLine().Split(' ');

			clSegToSet.m_stLoc.iC = Convert.ToInt32(aLine[0]);
			clSegToSet.m_stLoc.iR = Convert.ToInt32(aLine[1]);
			int iDescrip = Convert.ToInt32(aLine[2]);
			
			foreach(SPieceDescrip stPiece in aDefinedPieces) {
				if(stPiece.iDescripID == iDescrip) {
					clSegToSet.m_clHexSetup = stPiece.m_clHexD;
					if("1" == aLine[3])
						clSegToSet.m_bValid = true;

					return; //found
				}
			}

			throw new Exception("Invalid piece descrition ID used, there was no match.");
		}

		/// <summary>
		/// Reads a count line, then that many 'type amount' lines, adding each amount onto any
		/// count already stored for that type.
		/// </summary>
		private void LoadObjAmounts(CStoreObjAmounts clCounts) {
			int iNumToLoad = Convert.ToInt32(m_clFile.ReadLine());
			while(--iNumToLoad >= 0) {
				string[] aLine = m_clFile.ReadLine().Split(' ');

				clCounts.StoreCount(CBaseObj.ObjTypeOfString(aLine[0]), Convert.ToInt32(aLine[1]), EAddMethod.Add_To_Existing);
			}
		}

		/// <summary>
		/// In the first line, a third token of '1' turns the color check on and takes the default
		/// object type and default transform from tokens four and five. Anything else turns the
		/// check off and ignores the rest of the line. After one skipped line come a rule count and
		/// one line per rule.
		/// </summary>
		private CStoreSpawnRules LoadSpawnRules() {
			CStoreSpawnRules clRet = new CStoreSpawnRules();
			string[] aLine = m_clFile.ReadLine().Split(' ');
			if("1" == aLine[2]) {
				clRet.m_bDoColorCheck = true;
				clRet.m_eDefaultObjType = CBaseObj.ObjTypeOfString(aLine[3]);
				clRet.m_eDefaultTransform = CCreateTransformMod.ControlTransformTypeOfString(aLine[4]);
			} else
				clRet.m_bDoColorCheck = false;

			m_clFile.ReadLine();

			int iNumRules = Convert.ToInt32(m_clFile.ReadLine());
			while(--iNumRules >= 0) {
				CSpawnRulesForObj clCur = new CSpawnRulesForObj();
				// A rule line reads 'type prob n method1 ... methodn'. For example, 'T 40 2 M1 M2'
				// gives iProb 40 and two methods read from tokens 3 and 4. Fewer than n method
				// tokens throws.
				string[] aRule = m_clFile.ReadLine().Split(' ');

				clCur.eObjType = CBaseObj.ObjTypeOfString(aRule[0]);
				clCur.iProb = Convert.ToInt32(aRule[1]);
				clCur.aSpawnMethods = new EControlTransformType[Convert.ToInt32(aRule[2])];
				for(int i = 0; i < clCur.aSpawnMethods.Length; ++i)
					clCur.aSpawnMethods[i] = CCreateTransformMod.ControlTransformTypeOfString(aRule[3+i]);

				clRet.StoreRule(clCur);
			}

			return clRet;
		}

		/// <summary>
		/// Reads three header lines: a goal flag ('1' sets GSSuccessType true, any other text
		/// false), the update type and the challenge type. Then it reads the type's own data, which
		/// is one integer line, one float line or one line of tokens. An unhandled type throws
		/// before GSSuccessType is set.
		/// </summary>
		public CBaseChallange LoadChallange(out CChallangeManager.EUpdateType oUpdateType) {
			CBaseChallange clRet = null;
			bool bGoalIsSuccess = ("1" == m_clFile.ReadLine());
			oUpdateType = CChallangeManager.StringToUpdateType(m_clFile.ReadLine());
			EChallangeType eType = CBaseChallange.StringToEChallangeType(m_clFile.ReadLine());

			if(EChallangeType.RemovePieceCount == eType) {
				CRemovePieceCount clCur = new CRemovePieceCount();
				clCur.GSPieceReq = Convert.ToInt32(m_clFile.ReadLine());
				clRet = clCur;
			} else if(EChallangeType.EllapsedTime == eType) {
				CTimeChallange clCur = new CTimeChallange();
				clCur.SEndTime = (float)Convert.ToDouble(m_clFile.ReadLine(), CultureInfo.InvariantCulture);
				clRet = clCur;
			} else if(EChallangeType.RemoveTypeCount == eType) {
				CRemoveTypeCount clCur = new CRemoveTypeCount();

				DictionaryEntry stEntry = new DictionaryEntry();
				string[] aLine = m_clFile.ReadLine().Split(' ');
				stEntry.Key = CBaseObj.ObjTypeOfString(aLine[0]);
				stEntry.Value = Convert.ToInt32(aLine[1]);
				clCur.GSRequirment = stEntry;

				clRet = clCur;
            } else if(EChallangeType.RemoveLinkSize == eType) {
                CRemoveLinkSize clCur = new CRemoveLinkSize();
                string[] aLine = m_clFile.ReadLine().Split(' ');
                clCur.SetRequirments(Convert.ToInt32(aLine[0]), Convert.ToInt32(aLine[1]), CBaseChallange.StringToReqType(aLine[2]));
				clRet = clCur;
            } else if(EChallangeType.RemoveLinkCount == eType) {
                RemoveLinkCount clCur = new RemoveLinkCount();
                clCur.GSLinkReq = Convert.ToInt32(m_clFile.ReadLine());
				clRet = clCur;
			} else
				throw new Exception("Unhandled challange type");

			clRet.GSSuccessType = bGoalIsSuccess;
			return clRet;
		}

		/// <summary>
		/// Reads two bare float lines: fDist, then fTime.
		/// </summary>
		public SInsertData LoadInsertData() {
			SInsertData stData = new SInsertData();
			stData.fDist = (float)Convert.ToDouble(m_clFile.ReadLine(), CultureInfo.InvariantCulture);
			stData.fTime = (float)Convert.ToDouble(m_clFile.ReadLine(), CultureInfo.InvariantCulture);
			return stData;
		}

		/// <summary>
		/// Reads a type line, then, for move, scale and rotate, a time line and an 'x y z' line;
		/// the vector goes by ref to Set along with the time. Values are parsed as decimal and then
		/// cast to float. Any other type returns null having consumed only the type line.
		/// </summary>
		private CCreateTransformMod LoadCreateTransform()
		{
			EControlTransformType eType = CCreateTransformMod.ControlTransformTypeOfString(m_clFile.ReadLine());
			if (EControlTransformType.ControlMove == eType) {
				CSetMove clMove = new CSetMove();
				float fTime = (float)Convert.ToDecimal(m_clFile.ReadLine(), CultureInfo.InvariantCulture);
				string[] aLine = m_clFile.ReadLine().Split(' ');
				Microsoft.DirectX.Vector3 stDist = new Microsoft.DirectX.Vector3((float)Convert.ToDecimal(aLine[0], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(aLine[1], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(aLine[2], CultureInfo.InvariantCulture));
				clMove.Set(ref stDist, fTime);

				return clMove;
			} else if (EControlTransformType.ControlScale == eType) {
				CSetScale clRet = new CSetScale();
				float fTime = (float)Convert.ToDecimal(m_clFile.ReadLine(), CultureInfo.InvariantCulture);
				string[] aLine = m_clFile.ReadLine().Split(' ');
				Microsoft.DirectX.Vector3 stScale = new Microsoft.DirectX.Vector3((float)Convert.ToDecimal(aLine[0], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(aLine[1], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(aLine[2], CultureInfo.InvariantCulture));
				clRet.Set(ref stScale, fTime);

                return clRet;
			} else if (EControlTransformType.ControlRotate == eType) {
				CSetRotate clRet = new CSetRotate();
				float fTime = (float)Convert.ToDecimal(m_clFile.ReadLine(), CultureInfo.InvariantCulture);
				string[] aLine = m_clFile.ReadLine().Split(' ');
				Microsoft.DirectX.Vector3 stRot = new Microsoft.DirectX.Vector3((float)Convert.ToDecimal(aLine[0], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(aLine[1], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(aLine[2], CultureInfo.InvariantCulture));
				clRet.Set(ref stRot, fTime);

				return clRet;
			} else
				return null;
		}

        /// <summary>
        /// Static counterpart that reads from the given reader with the same layout, returning null
        /// for any other type.
        /// </summary>
        public static CCreateTransformMod LoadCreateTransform(StreamReader clFile)
        {
            EControlTransformType eType = CCreateTransformMod.ControlTransformTypeOfString(clFile.ReadLine());
            if (EControlTransformType.ControlMove == eType) {
                CSetMove clMove = new CSetMove();
                float fTime = (float)Convert.ToDecimal(clFile.ReadLine(), CultureInfo.InvariantCulture);
                string[] aLine = clFile.ReadLine().Split(' ');
                Microsoft.DirectX.Vector3 stDist = new Microsoft.DirectX.Vector3((float)Convert.ToDecimal(aLine[0], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(aLine[1], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(aLine[2], CultureInfo.InvariantCulture));
                clMove.Set(ref stDist, fTime);

                return clMove;
            } else if (EControlTransformType.ControlScale == eType) {
                CSetScale clRet = new CSetScale();
                float fTime = (float)Convert.ToDecimal(clFile.ReadLine(), CultureInfo.InvariantCulture);
                string[] aLine = clFile.ReadLine().Split(' ');
                Microsoft.DirectX.Vector3 stScale = new Microsoft.DirectX.Vector3((float)Convert.ToDecimal(aLine[0], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(aLine[1], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(aLine[2], CultureInfo.InvariantCulture));
                clRet.Set(ref stScale, fTime);

                return clRet;
            } if (EControlTransformType.ControlRotate == eType) {
                CSetRotate clRet = new CSetRotate();
                float fTime = (float)Convert.ToDecimal(clFile.ReadLine(), CultureInfo.InvariantCulture);
                string[] aLine = clFile.ReadLine().Split(' ');
                Microsoft.DirectX.Vector3 stRot = new Microsoft.DirectX.Vector3((float)Convert.ToDecimal(aLine[0], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(aLine[1], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(aLine[2], CultureInfo.InvariantCulture));
                clRet.Set(ref stRot, fTime);

                return clRet;
            } else
                return null;
        }

		/// <summary>
		/// Reads a count, then that many create-transform blocks, with one separator line between
		/// consecutive blocks and none after the last. With 3 blocks, two separators are skipped. A
		/// count of 0 gives an empty array.
		/// </summary>
		public CCreateTransformMod[] LoadSpawnMethods() {
			CCreateTransformMod[] clRet = new CCreateTransformMod[Convert.ToInt32(m_clFile.ReadLine())];
			for (int i = 0; i < clRet.Length; ++i) {
			    clRet[i] = LoadCreateTransform();
                if (i < clRet.Length - 1)
			    	m_clFile.ReadLine();
			}
			return clRet;
	    }

        /// <summary>
        /// Reads a count and one skipped line, then, for each removal, a type line and a
        /// create-transform block, with one separator line between entries. Because iNumRemovals is
        /// decremented before the check, it is 0 after the last entry, so no separator is read
        /// there.
        /// </summary>
        private CRemovalSetups LoadRemovalSetups() {
            CRemovalSetups clRet = new CRemovalSetups();
            int iNumRemovals = Convert.ToInt32(m_clFile.ReadLine());
            m_clFile.ReadLine();

            while (iNumRemovals-- > 0) {
                clRet.AddType(CRemovalSetups.StringToType(m_clFile.ReadLine()), LoadCreateTransform());
                if (0 != iNumRemovals)
                    m_clFile.ReadLine();
            }

            return clRet;
        }

		/// <summary>
		/// Reads a count and one skipped line, then challenge blocks separated by one line each.
		/// GSOrder numbers the challenges 0, 1, 2 and so on in file order before each is handed to
		/// the manager with its update type.
		/// </summary>
		private CChallangeManager LoadChallanges()
		{
			CChallangeManager clRet = new CChallangeManager();
			int iNumChallanges = Convert.ToInt32(m_clFile.ReadLine());
			m_clFile.ReadLine();

			int iOrder = 0;
			for(int j = 0; j < iNumChallanges; ++j) {
				CChallangeManager.EUpdateType eUpdateType;
				CBaseChallange clChallange = LoadChallange(out eUpdateType);
				clChallange.GSOrder = iOrder++;
				clRet.AddChallange(clChallange, eUpdateType);

				if(j+1 != iNumChallanges)
					m_clFile.ReadLine();
			}

			return clRet;
		}

		/// <summary>
		/// Reads until end of file. Each block starts with a header line whose third token names
		/// the particle system type, and LoadParticleData is called with that name before the next
		/// header is read.
		/// </summary>
		private System.Collections.ArrayList LoadParticleManagerData() {
			System.Collections.ArrayList clRet = new System.Collections.ArrayList();

			string line = m_clFile.ReadLine();
			while(null != line) {
				string clSystemType = line.Split(' ')[2];
                clRet.Add(LoadParticleData(clSystemType));

				line = m_clFile.ReadLine();
				// Only one empty line is skipped between blocks; a second empty line in a row
				// would be taken as a header.
				if("" == line)
					line = m_clFile.ReadLine(); //eat empty line 
			}

			return clRet;
		}

	}
}
