using System;
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;

using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Hexcentric.Quad;
using System.Globalization;

namespace Hexcentric
{
	public class CSetupRunProgressMode : CBaseSetupRunMode
	{
		private CImageFont m_clFont = new CImageFont("GameFont.fnt", "GameFont.tga");

		private CSetInputObj m_clSetInput = null;
		private CObjFiles m_clObjFiles = null;
		private CSpriteManager m_clSpriteM = null;
		private CBaseBoard m_clBoard = null;
		private CObjsToCreate m_clObjsToCreate = null;
		private CProgressMode m_clRunGame = null;
		private CSetBoardHandler m_clSetBoardHandler = null;
		private CSetDetSpawn m_clSetDetSpawn = null;
		private CDetTimedSpawn m_clSetDetTimedSpawn = null;
		private CSetPieceGen m_clSetPieceGen = null;

		public CSetupRunProgressMode()
		{
		}

		/// <summary>
		/// Each call asks the level tracker for the next level. UpdateMode calls this again for
		/// every reload.
		/// </summary>
		public override void LoadMode(Device clD3D)
		{
			string clLevPath;
			int iLevID;

			// load in the next level
			m_clLevelTracker.GetNextLev(out iLevID, out clLevPath);

			// construct the path to the level
			clLevPath = m_clModePath + clLevPath + "/";

			// load all mode independent data
			CLoadSetupData clSDLoader = new CLoadSetupData();
			m_clModeData = clSDLoader.LoadScoreMode(clLevPath);

			// load the input setup vals
			m_clModeData.m_stInputSetupVals = this.LoadInputVals();

			// create the minimum components
			CreateBoard();
			CreateObjects(clD3D, clLevPath);
			CreateBoardHandler();
			CreateProgressMode(clD3D);

			// load the skybox
			m_clRunGame.GSSkybox = LoadSkybox(clLevPath + "Skybox.txt", clD3D);

			// load the win/lose screens
			m_clRunGame.GSWinLoseDisplay = LoadWinLose(clLevPath, clD3D);

			m_clRunGame.SetWithSetObj(m_clSetInput);

			// setup the initial board sounds
			CSoundManager clTmpSoundM = null;
			// Replaces the board sounds and sound manager that CreateBoardHandler set.
			m_clSetBoardHandler.m_clBoardHandler.GSBoardSounds = this.LoadBoardSoundM("BoardSounds.txt", 
				m_clSoundDeviceM, out clTmpSoundM);
			m_clSetBoardHandler.m_clBoardHandler.GSSoundM = clTmpSoundM;

			m_clSetBoardHandler.m_clBoardHandler.m_clLightPiller = LoadSpawnLight(m_clModePath, clD3D);
			m_clSetBoardHandler.m_clBoardHandler.GSDispMove = LoadShowCanMove(clD3D);

			// tell it whether to use move arrows
			m_clRunGame.SUseMoveArrows = m_bUseMoveArrows;

			// Must come after CreateObjects, because m_clTexM is only created there.
			m_clFont.OnCreateDevice(clD3D, this.m_clTexM);

			this.m_clRunGame.GSAppVals = m_clAppVals;
		}

		private void CreateBoard()
		{
			m_clBoard = new CBaseBoard();
			m_clBoard.CreateBoard(m_clModeData.m_clBoardData.m_iH, m_clModeData.m_clBoardData.m_iW);
			m_clBoard.GSBoardTransformM = m_clModeData.m_clBoardTransformM;
		}

		private void CreateObjects(Device clD3D, string clPath)
		{
			m_clObjM = new CObjectManager();
			m_clPieceGen = new CPieceGenerator();
			// Only progress mode turns colour reuse off; score mode leaves the generator's setting
			// alone.
			m_clPieceGen.SReuseColorAllowed = false;
			m_clObjFiles = new CObjFiles();

			m_clObjFiles.GSObjDataPath = clPath;
			m_clObjFiles.SetFile("ObjectData.txt");

			// Each level load gets new texture and mesh managers, and everything below uses these.
			m_clObjFiles.CreateManagers(out m_clTexM, out m_clMeshM);
			m_clObjM.GSTextureManager = m_clTexM;
			m_clObjM.GSMeshManager = m_clMeshM;

			m_clBoard.SetObjManager(m_clObjM);
			m_clObjsToCreate = new CObjsToCreate();

			// load each of the object data structures
			IEnumerator clIter = m_clModeData.m_clObjCounts.m_clCounts.GetEnumerator();
			// Every type's data is loaded and its count queued first. The objects themselves are
			// only created once all types have loaded.
			while (clIter.MoveNext())
			{
				m_clObjFiles.LoadTypeData(((CObjCount)(clIter.Current)).eType, clD3D, m_clPieceGen,
					m_clTexM, m_clMeshM);

				m_clObjsToCreate.AddObjects(((CObjCount)clIter.Current).eType,
					((CObjCount)clIter.Current).iCount, false);
			}

			this.LoadStatsDisplayM(clD3D, clPath + "StatsSetup.txt");
			// The font is kept across levels, so its strings are cleared here. The stats display
			// then gets this font.
			m_clFont.ClearStrings();
			m_clStats.m_clFont = m_clFont;

			// now create the objects
			m_clObjsToCreate.CreateObjects(m_clObjM, m_clObjFiles);

			// create the piece generator set object
			m_clSetPieceGen = new CSetPieceGen();
			m_clSetPieceGen.m_clPieceGen = m_clPieceGen;

			// setup the particle manager
			SetupParticleM(clD3D);
		}

		private void CreateBoardHandler()
		{
			m_clSetBoardHandler = new CSetBoardHandler();

			m_clSetBoardHandler.m_clBoardHandler = new CBoardHandler();
			m_clSetBoardHandler.m_clBoardHandler.PassBoard(this.m_clBoard, this.m_clObjM);

			// because I love doing everything backwards get the side length
			this.m_clBoard.SetHexSideSize(((CBaseHexData)this.m_clPieceGen.
				GetDataType(EObjectTypes.GAME_PIECE)).m_fHexSideLength, true);

			m_clSetBoardHandler.m_clBoardHandler.SetDistFromBoard(m_clModeData.m_stInsertData.fDist);
			m_clSetBoardHandler.m_clBoardHandler.SetPushInTime(m_clModeData.m_stInsertData.fTime);
			// Progress mode checks moves with MOVE_PAST_ALL, while score mode uses STANDARD_RULES.
			m_clSetBoardHandler.m_clBoardHandler.SetupMoveChecker(EGameTypeFlags.MOVE_PAST_ALL);

			// add the insertion types
			for (int i = 0; i < m_clModeData.m_aPlayerSpawnMethodData.Length; i++)
			{
				m_clSetBoardHandler.m_clBoardHandler.AddSpawnType(m_clModeData.m_aPlayerSpawnMethodData[i]);
			}

			// Binds the display data to this level's generator and object manager.
			m_clModeData.m_clBoardDisplayData.Set(this.m_clPieceGen, this.m_clObjM);
			m_clSetBoardHandler.m_clBoardHandler.SetDisplayBoardObj(m_clModeData.m_clBoardDisplayData);
			m_clSetBoardHandler.m_clBoardHandler.SetShowboard(true);

			// save the removal setups
			m_clSetBoardHandler.m_clBoardHandler.StoreRemovalSetups(m_clModeData.m_clRemovalSetups);

			// give it the particle manager
			m_clSetBoardHandler.m_clBoardHandler.GSParticleMs = m_clParticleMs;

			// give it the piece generator
			m_clSetBoardHandler.m_clBoardHandler.GSPieceGenerator = this.m_clPieceGen;

			// give it the input vals
			this.m_clSetBoardHandler.m_clBoardHandler.GSBoardInputVals = m_clModeData.m_stInputSetupVals;

			// setup the initial board sounds
			CSoundManager clTmp = null;
			this.m_clSetBoardHandler.m_clBoardHandler.GSBoardSounds = this.LoadBoardSoundM("BoardSounds.txt", 
				m_clSoundDeviceM, out clTmp);
			this.m_clSetBoardHandler.m_clBoardHandler.GSSoundM = clTmp;
		}

		private void CreateProgressMode(Device clD3D)
		{
			m_clRunGame = new Hexcentric.CProgressMode();
			this.m_clRunGame.SetWithSetObj(this.m_clSetBoardHandler);

			// Also builds m_clSetDetTimedSpawn, which SetTimedSpawn uses below.
			SetSpawning();
			m_clRunGame.SetWithSetObj(m_clSetDetSpawn);
			m_clRunGame.SetWithSetObj(m_clSetPieceGen);
			m_clRunGame.SetInitLayout(m_clModeData.m_clBoardData.m_clInits);
			m_clRunGame.GSMaxPiecesStore = m_clModeData.m_iNumStorePieces;
			// The cast truncates toward zero, so 2.9 becomes 2.
			m_clRunGame.SetForcePlacementTime((long)m_clModeData.m_fForcePlaceTime);

			m_clRunGame.GSScoreObj = LoadScoreObj();
			m_clRunGame.GSStatsDisplayManager = m_clStats;

			m_clRunGame.GSSpriteManager = m_clSpriteM;
			m_clRunGame.SetTimedSpawn(m_clSetDetTimedSpawn);

			// Set before StartGame.
			m_clRunGame.SHandleUnlocking = LoadEventUnlocker(clD3D);
			m_clRunGame.StartGame();
		}

		private CDetUnlocking LoadEventUnlocker(Device clD3D)
		{
			// create the event unlocker
			CDetUnlocking clEvent = new CDetUnlocking();

			// now read the levels unlock data
			using (StreamReader srRead = new StreamReader(this.m_clModePath + "//UnlockData.txt"))
			{
				string clLine;

				ArrayList clNewColorCounts = new ArrayList();
				ArrayList clNewArrainging = new ArrayList();
				ArrayList clNPPSpawnTriggers = new ArrayList();
				ArrayList clForcePlacementTriggers = new ArrayList();

				// first of all load the game piece texture and mesh, then pass them to the
				// locked base hex data
				CLoadBaseHexData clLoadBaseData = new CLoadBaseHexData();
				clLoadBaseData.LoadDataFile(srRead);

				CLockedBaseHexData clLockedData = new CLockedBaseHexData();
				clLockedData.SetObjDefaults(clLoadBaseData, clD3D, m_clMeshM, m_clTexM);

				while ((clLine = srRead.ReadLine()) != null)
				{
					// Blank lines are skipped. Any other unknown key throws and ends the load.
					if ("" == clLine)
					{
						// this is an empty linne
						continue;
					}

					// split the string by a space
					string[] aData = clLine.Split(' ');

					if ("NewColor" == aData[0])
					{
						clNewColorCounts.Add(int.Parse(aData[2]));
					}
					else if ("NewArrainge" == aData[0])
					{
						clNewArrainging.Add(int.Parse(aData[2]));
					}
					else if ("SetNPPTime" == aData[0])
					{
						// this is the multi part one, NoAtEvent Time

						clNPPSpawnTriggers.Add(
							new CDetUnlocking.STrigger(int.Parse(aData[2]), float.Parse(aData[3], CultureInfo.InvariantCulture)));
					}
					else if ("NewForcePlaceTime" == aData[0])
					{
						clForcePlacementTriggers.Add(
							new CDetUnlocking.STrigger(int.Parse(aData[2]), float.Parse(aData[3], CultureInfo.InvariantCulture)));
					}
					else
					{
						throw new Exception("Invalid unlock type " + aData[0]);
					}
				}

				// Setters are only called for kinds that appear in the file. An absent kind leaves
				// the unlocker's own setting untouched.
				if (0 != clNewColorCounts.Count)
				{
					// add these to the unlocking, for this mode
					clEvent.SetColorCounts(clNewColorCounts);
				}

				if (0 != clNewArrainging.Count)
				{
					clEvent.SetArraingmentCounts(clNewArrainging);
				}

				if (0 != clNPPSpawnTriggers.Count)
				{
					clEvent.SetNPPTriggers(clNPPSpawnTriggers);
				}

				if (0 != clForcePlacementTriggers.Count)
				{
					clEvent.SetForcePlaceTriggers(clForcePlacementTriggers);
				}

				clEvent.SLockedData = clLockedData;
				return clEvent;
			}
		}

		private void SetSpawning()
		{
			m_clSetDetSpawn = new CSetDetSpawn();
			m_clSetDetSpawn.m_clDetSpawn = new CDetSpawn();

			m_clSetDetSpawn.m_clDetSpawn.SetSpawnRules(m_clModeData.m_clPlayerSpawnData);
			m_clSetDetSpawn.m_clDetSpawn.GSSpawnLoc = new CSpawnLoc();
			m_clSetDetSpawn.m_clDetSpawn.GSSpawnLoc.Copy(m_clModeData.m_clPlayerSpawnLocData);

			CreateNonPlayerSpawn();
		}

		private void CreateNonPlayerSpawn()
		{
			m_clSetDetTimedSpawn = new CDetTimedSpawn();

			m_clSetDetTimedSpawn.SetSpawnRules(m_clModeData.m_clNPPSpawnData);
			m_clSetDetTimedSpawn.GSSpawnLoc = new CSpawnLoc();
			m_clSetDetTimedSpawn.GSSpawnLoc.Copy(m_clModeData.m_clNPPSpawnLocData);

			m_clSetDetTimedSpawn.SetEventTime(m_clModeData.m_fNPPWait);
		}

		public override void UpdateMode(Microsoft.DirectX.Direct3D.Device clD3D, System.Drawing.Size stSize)
		{
			// store the window size
			m_stSize = stSize;

			if (m_clRunGame.LoadRequired())
			{
				// we need to load the next part of the game

				// before we load it we need to copy the score
				int iScore = m_clRunGame.GSTotalScore;

				// we first need to release the old level data, so clear the old object manager
				m_clObjM.Dispose();
				m_clObjM = null;

				// proceed to load the board
				LoadMode(clD3D);

				// first resize it
				m_clRunGame.Resize(stSize);

				// Store the pass the score in: reload adds it to the level, the total should not be
				// increased
				m_clRunGame.GSTotalScore = iScore;
			}

			// update the board
			m_clRunGame.Update();
		}

		public override void RenderMode(Device clD3D)
		{
			// render the board
			this.m_clRunGame.Render(clD3D);
		}

		public override void DeviceLost()
		{
			this.m_clParticleMs.DeviceLost();
		}

		public override void DeviceDestroyed()
		{
			// m_clTexM only exists after the first LoadMode.
			if (null != m_clTexM)
			{
				m_clTexM.Dispose();
			}
		}

		public override void SetInputObj(CSetInputObj clSetInput)
		{
			m_clSetInput = clSetInput;
		}

		public override void DeviceReset(Microsoft.DirectX.Direct3D.Device clD3D, System.Drawing.Size stSize)
		{
			// The font's sprite must be rebuilt on the reset device.
			m_clFont.OnResetDevice(clD3D);
			this.m_clParticleMs.DeviceReset(clD3D);
			m_clRunGame.Resize(stSize);
		}

		public override void SwitchPauseMode()
		{
			m_clRunGame.SwitchPauseState();
		}

		public override void RestartMode()
		{
			m_clRunGame.StartGame();
		}

		public override CRunGame GetGame()
		{
			return m_clRunGame;
		}

		public override void SetSpriteM(CSpriteManager clSpriteM)
		{
			m_clSpriteM = clSpriteM;
			// m_clRunGame is dereferenced here, so this must only be called after LoadMode.
			m_clRunGame.GSSpriteManager = clSpriteM;
		}

		public override bool SUseMoveArrows
		{
			set
			{
				m_bUseMoveArrows = value;
				// The setter can run before LoadMode. LoadMode then applies the stored
				// m_bUseMoveArrows.
				if (null != m_clRunGame)
				{
					m_clRunGame.SUseMoveArrows = value;
				}
			}
		}
	}
}
