/*
 * Builds and runs a single-player challenge level on a Direct3D device. LoadMode asks the level
 * tracker for the next level, reads its setup data, and then builds the game in a fixed order:
 * board, objects and managers, board handler, and finally the challenge game. Each step reads
 * fields that the step before it filled in. UpdateMode rebuilds the whole level whenever the
 * running game asks for a load. The device, pause, restart and sprite calls are passed on to the
 * current game object.
 */
using System.Drawing;

using Microsoft.DirectX.Direct3D;

using Hexcentric;
using Hexcentric.Board;
using Hexcentric.Quad;

namespace Hexcentric
{
    public class CSetupRunChallangeMode : CBaseSetupRunMode
    {
        public CSetupRunChallangeMode()
        {
            
        }


        /// <summary>
        /// Each call builds a new board, managers and game, and replaces the previous ones. The
        /// level path has the form m_clModePath + level name + "/", and every level file below is
        /// read relative to it. The skybox, win/lose display, input and move-arrow setting go onto
        /// m_clRunGame, so they can only be assigned after CreateChallangeMode has created it. That
        /// means StartGame has already run by the time they are assigned.
        /// </summary>
        public override void LoadMode(Device clD3D)
        {
            string clLevPath;
            int iLevID;
            m_clLevelTracker.GetNextLev(out iLevID, out clLevPath);
            clLevPath = m_clModePath + clLevPath + "/";

            CLoadSetupData clLoader = new CLoadSetupData();
            m_clModeData = clLoader.LoadScoreMode(clLevPath);            
            // Input values must be in m_clModeData before CreateBoardHandler copies them into the
            // board handler.
            m_clModeData.m_stInputSetupVals = LoadInputVals();

            CreateBoard();
            CreateObjects(clD3D, clLevPath);
            CreateBoardHandler();
            CreateChallangeMode();

            m_clRunGame.GSSkybox = LoadSkybox(clLevPath + "Skybox.txt", clD3D);
            m_clRunGame.GSWinLoseDisplay = LoadWinLose(clLevPath, clD3D);
            m_clRunGame.GSLevelDesc = LoadLevelDesc(m_clModePath, clLevPath, iLevID, clD3D);
            m_clRunGame.SetWithSetObj(m_clSetInput);
            m_clSetBoardHandler.m_clBoardHandler.m_clLightPiller = LoadSpawnLight(m_clModePath, clD3D);
            m_clSetBoardHandler.m_clBoardHandler.GSDispMove = LoadShowCanMove(clD3D);
            m_clRunGame.SUseMoveArrows = m_bUseMoveArrows;
        }

        private void CreateBoard()
        {
            m_clBoard = new CBaseBoard();
            // The board dimensions come from the level data as height, then width.
            m_clBoard.CreateBoard(m_clModeData.m_clBoardData.m_iH, m_clModeData.m_clBoardData.m_iW);

            CBoardTransformManager clBoardTransformM = new CBoardTransformManager();
            CTransform clTransform = new CTransform();
            clBoardTransformM.STransform = clTransform;            
        }

        private void CreateObjects(Device clD3D, string clPath)
        {
            // CreateBoard must run first, because m_clBoard receives this object manager below.
            m_clObjM = new CObjectManager();
            m_clPieceGen = new CPieceGenerator();

            m_clObjFiles = new CObjFiles();
            m_clObjFiles.GSObjDataPath = m_clModePath;
            m_clObjFiles.GSObjDataPath = clPath;
            m_clObjFiles.SetFile("ObjectData.txt");
            m_clObjFiles.CreateManagers(out m_clTexM, out m_clMeshM);
            m_clObjM.GSTextureManager = m_clTexM;
            m_clObjM.GSMeshManager = m_clMeshM;

            m_clBoard.SetObjManager(m_clObjM);

            m_clObjsToCreate = new CObjsToCreate();

            // Each entry loads that type's mesh, texture and piece data once, then queues iCount
            // objects of the type. For example, an entry of five game pieces queues five objects.
            foreach (CObjCount clCount in m_clModeData.m_clObjCounts.m_clCounts)
            {
                m_clObjFiles.LoadTypeData(clCount.eType, clD3D, m_clPieceGen, m_clTexM, m_clMeshM);
                m_clObjsToCreate.AddObjects(clCount.eType, clCount.iCount, false);
            }

            LoadStatsDisplayM(clD3D, clPath + "StatsSetup.txt");


            // The transform manager comes from the level data. It is set before the queued objects
            // are created.
            m_clBoard.GSBoardTransformM = m_clModeData.m_clBoardTransformM;
            m_clObjsToCreate.CreateObjects(m_clObjM, m_clObjFiles);


            m_clSetPieceGen = new CSetPieceGen();
            m_clSetPieceGen.m_clPieceGen = m_clPieceGen;
            // Fills m_clParticleMs, which CreateBoardHandler later gives to the board handler.
            SetupParticleM(clD3D);

            m_clChallangeDisplays = new CChallangeDisplaySetups();
            // Uses the texture manager created above, so it has to come after CreateManagers.
            m_clChallangeDisplays.Load(clPath, clD3D, m_clTexM);
        }

        private void CreateBoardHandler()
        {
            m_clSetBoardHandler = new CSetBoardHandler();
            m_clSetBoardHandler.m_clBoardHandler = new CBoardHandler();
            m_clSetBoardHandler.m_clBoardHandler.PassBoard(m_clBoard, m_clObjM);
            // The hex side length comes from the game-piece type data loaded in CreateObjects,
            // which is why this runs after that step. The cast expects that data to be a
            // CBaseHexData.
            m_clBoard.SetHexSideSize(((CBaseHexData)m_clPieceGen.GetDataType(EObjectTypes.GAME_PIECE)).m_fHexSideLength, true);

            m_clSetBoardHandler.m_clBoardHandler.SetDistFromBoard(m_clModeData.m_stInsertData.fDist);
            m_clSetBoardHandler.m_clBoardHandler.SetPushInTime(m_clModeData.m_stInsertData.fTime);
            // Challenge mode uses the standard movement rules. The networked client uses
            // MOVE_PAST_ALL instead.
            m_clSetBoardHandler.m_clBoardHandler.SetupMoveChecker(EGameTypeFlags.STANDARD_RULES);

            for (int i = 0; i < m_clModeData.m_aPlayerSpawnMethodData.Length; i++)
                m_clSetBoardHandler.m_clBoardHandler.AddSpawnType(m_clModeData.m_aPlayerSpawnMethodData[i]);

            // Set the data for each slot
            m_clModeData.m_clBoardDisplayData.Set(m_clPieceGen, m_clObjM);
            m_clSetBoardHandler.m_clBoardHandler.SetDisplayBoardObj(m_clModeData.m_clBoardDisplayData);
            m_clSetBoardHandler.m_clBoardHandler.SetShowboard(true);
            // Stores the level's removal setups on the board handler.
            m_clSetBoardHandler.m_clBoardHandler.StoreRemovalSetups(m_clModeData.m_clRemovalSetups);

            m_clSetBoardHandler.m_clBoardHandler.GSParticleMs = m_clParticleMs;
            m_clSetBoardHandler.m_clBoardHandler.GSPieceGenerator = m_clPieceGen;
            m_clSetBoardHandler.m_clBoardHandler.GSBoardInputVals = m_clModeData.m_stInputSetupVals;
            
            CSoundManager clNewSoundM = null;
            m_clSetBoardHandler.m_clBoardHandler.GSBoardSounds = LoadBoardSoundM("BoardSounds.txt", m_clSoundDeviceM, out clNewSoundM);
            m_clSetBoardHandler.m_clBoardHandler.GSSoundM = clNewSoundM;
        }

        private void CreateChallangeMode()
        {
            // Builds a new challenge game. m_clSetBoardHandler, m_clSetPieceGen, m_clStats and
            // m_clChallangeDisplays must already be set up by the earlier steps.
            m_clRunGame = new CChallangeMode();
            m_clRunGame.SetWithSetObj(m_clSetBoardHandler);

            SetSpawning();
            m_clRunGame.SetWithSetObj(m_clSetDetSpawn);
            m_clRunGame.SetWithSetObj(m_clSetPieceGen);
            m_clRunGame.SetInitLayout(m_clModeData.m_clBoardData.m_clInits);

            m_clRunGame.GSMaxPiecesStore = m_clModeData.m_iNumStorePieces;
            // The cast to long drops any fraction, so a force-place time of 2.9 becomes 2.
            m_clRunGame.SetForcePlacementTime((long)m_clModeData.m_fForcePlaceTime);

            m_clRunGame.GSStatsDisplayManager = m_clStats;
            m_clRunGame.GSSpriteManager = m_clSpriteM;

            m_clRunGame.SetTimedSpawn(m_clSetDetTimedSpawn);

            // Passes the level's challenges and their displays on, then starts the game once
            // everything is wired up.
            m_clRunGame.SChallangeM = m_clModeData.m_clChallanges;

            m_clRunGame.SChallangeDisplayManager = m_clChallangeDisplays;

            m_clRunGame.StartGame();
        }

        /// <summary>
        /// Player spawning gets its own CSpawnLoc, filled by Copy from the level data. It is then
        /// followed by the timed non-player spawner.
        /// </summary>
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
            // The non-player spawner fires on the level's wait time.
            m_clSetDetTimedSpawn.SetEventTime(m_clModeData.m_fNPPWait);
        }


        public override void UpdateMode(Device clD3D, Size stSize)
        {
            m_stSize = stSize;
            // When the game asks for a load, the object manager is disposed and everything is
            // rebuilt through LoadMode. The previous game's sprite manager is kept and handed to
            // the new game, and the new game is resized to the current window. Update then runs on
            // the new game in the same call.
            if (m_clRunGame.LoadRequired() == true)
            {
                CSpriteManager clSpriteM = m_clRunGame.GSSpriteManager;
                m_clObjM.Dispose();
                m_clObjM = null;
                LoadMode(clD3D);
                m_clRunGame.GSSpriteManager = clSpriteM;
                m_clRunGame.Resize(stSize);
            }
            m_clRunGame.Update();
        }

        public override void RenderMode(Device clD3D)
        {
            m_clRunGame.Render(clD3D);
        }

        public override void DeviceLost()
        {
            // Particle managers are told about device loss and reset. On DeviceDestroyed, the
            // texture manager is disposed.
            m_clParticleMs.DeviceLost();
        }

        public override void DeviceDestroyed()
        {
            if(m_clTexM != null)
                m_clTexM.Dispose();
        }

        /// <summary>
        /// The input object is only applied during LoadMode, so it has to be set before a level is
        /// loaded to reach that game.
        /// </summary>
        public override void SetInputObj(CSetInputObj clSetInput)
        {
            m_clSetInput = clSetInput;
        }

        public override void DeviceReset(Device clD3D, Size stSize)
        {
            m_stSize = stSize;
            m_clParticleMs.DeviceReset(clD3D);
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

        /// <summary>
        /// m_clRunGame is used without a null check, so this has to follow LoadMode.
        /// </summary>
        public override void SetSpriteM(CSpriteManager clSpriteM)
        {
            m_clSpriteM = clSpriteM;
            m_clRunGame.GSSpriteManager = clSpriteM;
        }

        /// <summary>
        /// The value is kept so that every game built by LoadMode gets it. It is also forwarded at
        /// once if a game already exists.
        /// </summary>
        public override bool SUseMoveArrows
        {
            set
            {
                m_bUseMoveArrows = value;
                if (m_clRunGame != null)
                    m_clRunGame.SUseMoveArrows = value;
            }
        }


        private CSetInputObj m_clSetInput = null;
        private CObjFiles m_clObjFiles = null;
        private CSpriteManager m_clSpriteM = null;
        private CBaseBoard m_clBoard = null;
        private CObjsToCreate m_clObjsToCreate = null;
        /// <summary>
        /// Replaced on every LoadMode, including reloads triggered from UpdateMode.
        /// </summary>
        private CChallangeMode m_clRunGame = null;
        private CSetBoardHandler m_clSetBoardHandler = null;
        private CSetDetSpawn m_clSetDetSpawn = null;
        private CDetTimedSpawn m_clSetDetTimedSpawn = null;
        private CSetPieceGen m_clSetPieceGen = null;
        private CChallangeDisplaySetups m_clChallangeDisplays = null;
    }
}
