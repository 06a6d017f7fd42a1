/*
 * Builds and runs the networked client game on a Direct3D device, using level data chosen by the
 * level tracker. LoadMode builds in a fixed order, because each step reads fields the previous one
 * filled in: board, objects and managers, board handler, then a CGameClient. That client is given
 * the stored server port and IP and the network message display object. After that, the font,
 * character reactions and mini-board sprite are loaded. Settings made before a game exists, such
 * as port, IP, message display and move arrows, are stored in fields and applied to each game
 * built. UpdateMode rebuilds everything when the game asks for a load.
 */
using System.Drawing;


using Microsoft.DirectX.Direct3D;

using Hexcentric;
using Hexcentric.Board;
using Hexcentric.Quad;
using Hexcentric.Networking;
using Hexcentric.Reactions;


namespace Hexcentric
{
    public class CSetupRunClient : CBaseSetupRunMode
    {
        public CSetupRunClient()
        {
            // The port stays at -1 until SetIPAndPort stores a value.
            m_iServerPort = -1;
        }

        /// <summary>
        /// The port and IP are stored so CreateClientMode can pass them to every new game. They are
        /// also forwarded at once to a game that already exists.
        /// </summary>
        public void SetIPAndPort(int iPort, string clIP)
        {
            m_iServerPort = iPort;
            m_clServerIP = clIP;

            if (m_clRunGame != null)
                m_clRunGame.SetNetworkPortIP(iPort, clIP);
        }

        /// <summary>
        /// Replaces the board, managers and client game on each call. The font's device setup uses
        /// m_clTexM, so it has to come after CreateObjects has created the texture manager. The
        /// reaction data is read from the app's network mode path, not from the level path.
        /// </summary>
        public override void LoadMode(Device clD3D)
        {
            string clLevPath;
            int iLevID;
            m_clLevelTracker.GetNextLev(out iLevID, out clLevPath);
            clLevPath = m_clModePath + clLevPath + "/";

            CLoadSetupData clLoader = new CLoadSetupData();
            m_clModeData = clLoader.LoadScoreMode(clLevPath);
            m_clModeData.m_stInputSetupVals = LoadInputVals();

            CreateBoard();
            CreateObjects(clD3D, clLevPath);
            CreateBoardHandler();
            CreateClientMode(clD3D);

            m_clRunGame.GSSkybox = LoadSkybox(clLevPath + "Skybox.txt", clD3D);
            m_clRunGame.GSWinLoseDisplay = LoadWinLose(clLevPath, clD3D);
            m_clRunGame.SetWithSetObj(m_clSetInput);

            CSoundManager clNewSoundM = null;
            m_clSetBoardHandler.m_clBoardHandler.GSBoardSounds = LoadBoardSoundM("BoardSounds.txt", m_clSoundDeviceM, out clNewSoundM);
            m_clSetBoardHandler.m_clBoardHandler.GSSoundM = clNewSoundM;
            m_clSetBoardHandler.m_clBoardHandler.m_clLightPiller = LoadSpawnLight(m_clModePath, clD3D);
            m_clSetBoardHandler.m_clBoardHandler.GSDispMove = LoadShowCanMove(clD3D);
            m_clRunGame.SUseMoveArrows = m_bUseMoveArrows;

            m_clFont.OnCreateDevice(clD3D, m_clTexM);
            m_clRunGame.GSAppVals = m_clAppVals;

            CCharacterReactions clReactions = new CCharacterReactions();
            clReactions.Load(m_clAppVals.m_clNetworkModePath + "ReactionData.txt", m_clTexM, clD3D);
            m_clRunGame.m_clReactions = clReactions;

            CGenBoardSprite clOtherSprite = new CGenBoardSprite();
            clOtherSprite.Setup(clD3D, "MiniBoardSprite.txt");
            // Sets up the mini-board sprite from MiniBoardSprite.txt and hands it to the game.
            m_clRunGame.SMiniBoard = clOtherSprite;
        }

        private void CreateBoard()
        {
            m_clBoard = new CBaseBoard();
            m_clBoard.CreateBoard(m_clModeData.m_clBoardData.m_iH, m_clModeData.m_clBoardData.m_iW);
            // The transform manager from the level data is attached to the board as soon as the
            // board exists.
            m_clBoard.GSBoardTransformM = m_clModeData.m_clBoardTransformM;
        }

        private void CreateObjects(Device clD3D, string clPath)
        {
            m_clObjM = new CObjectManager();

            m_clPieceGen = new CPieceGenerator();
            // The piece generator is set not to reuse colours in this mode.
            m_clPieceGen.SReuseColorAllowed = false;


            m_clObjFiles = new CObjFiles();
            m_clObjFiles.GSObjDataPath = clPath;
            m_clObjFiles.SetFile("ObjectData.txt");
            m_clObjFiles.CreateManagers(out m_clTexM, out m_clMeshM);
            m_clObjM.GSTextureManager = m_clTexM;
            m_clObjM.GSMeshManager = m_clMeshM;

            m_clBoard.SetObjManager(m_clObjM);

            m_clObjsToCreate = new CObjsToCreate();

            // For each object count, that type's data is loaded once and iCount objects of the
            // type are queued. All queued objects are then created together below.
            foreach (CObjCount clCount in m_clModeData.m_clObjCounts.m_clCounts)
            {
                m_clObjFiles.LoadTypeData(clCount.eType, clD3D, m_clPieceGen, m_clTexM, m_clMeshM);
                m_clObjsToCreate.AddObjects(clCount.eType, clCount.iCount, false);
            }

            LoadStatsDisplayM(clD3D, clPath + "StatsSetup.txt");

            // The font's strings are cleared before the font is given to the new stats display,
            // because the same font object is used again on every reload.
            m_clFont.ClearStrings();

            m_clStats.m_clFont = m_clFont;


            m_clObjsToCreate.CreateObjects(m_clObjM, m_clObjFiles);

            m_clSetPieceGen = new CSetPieceGen();
            m_clSetPieceGen.m_clPieceGen = m_clPieceGen;
            SetupParticleM(clD3D);

            // The number of colours comes from the app's multiplayer handicap value. It is set
            // after the piece generator has been given its type data.
            m_clPieceGen.SNumColorsToUse = m_clAppVals.m_iMultiPlayerPieceHandycap;
        }

        private void CreateBoardHandler()
        {
            m_clSetBoardHandler = new CSetBoardHandler();
            m_clSetBoardHandler.m_clBoardHandler = new CBoardHandler();
            m_clSetBoardHandler.m_clBoardHandler.PassBoard(m_clBoard, m_clObjM);
            // Reads the hex side length from the game-piece type data loaded in CreateObjects.
            // That data is expected to be a CBaseHexData.
            m_clBoard.SetHexSideSize(((CBaseHexData)m_clPieceGen.GetDataType(EObjectTypes.GAME_PIECE)).m_fHexSideLength, true);

            m_clSetBoardHandler.m_clBoardHandler.SetDistFromBoard(m_clModeData.m_stInsertData.fDist);
            m_clSetBoardHandler.m_clBoardHandler.SetPushInTime(m_clModeData.m_stInsertData.fTime);
            // Client games check moves with MOVE_PAST_ALL rather than the standard rules.
            m_clSetBoardHandler.m_clBoardHandler.SetupMoveChecker(EGameTypeFlags.MOVE_PAST_ALL);

            for (int i = 0; i < m_clModeData.m_aPlayerSpawnMethodData.Length; i++)
                m_clSetBoardHandler.m_clBoardHandler.AddSpawnType(m_clModeData.m_aPlayerSpawnMethodData[i]);

            // Set the data for each slot
            m_clModeData.m_clBoardDisplayData.Set(m_clPieceGen, m_clObjM);
            m_clSetBoardHandler.m_clBoardHandler.SetDisplayBoardObj(m_clModeData.m_clBoardDisplayData);
            m_clSetBoardHandler.m_clBoardHandler.SetShowboard(true);
            m_clSetBoardHandler.m_clBoardHandler.StoreRemovalSetups(m_clModeData.m_clRemovalSetups);

            m_clSetBoardHandler.m_clBoardHandler.GSParticleMs = m_clParticleMs;
            m_clSetBoardHandler.m_clBoardHandler.GSPieceGenerator = m_clPieceGen;
            m_clSetBoardHandler.m_clBoardHandler.GSBoardInputVals = m_clModeData.m_stInputSetupVals;
            
            CSoundManager clNewSoundM = null;
            m_clSetBoardHandler.m_clBoardHandler.GSBoardSounds = LoadBoardSoundM("BoardSounds.txt", m_clSoundDeviceM, out clNewSoundM);            
            m_clSetBoardHandler.m_clBoardHandler.GSSoundM = clNewSoundM;
        }

        private void CreateClientMode(Device clD3D)
        {
            m_clRunGame = new CGameClient();
            // Calling the setter again now that m_clRunGame exists pushes the stored message
            // display object into the new client. The stored port and IP follow straight after.
            SetNetworkMessageDispObj(m_clNetworkMessageDisp);
            m_clRunGame.SetNetworkPortIP(m_iServerPort, m_clServerIP);

            m_clRunGame.SetWithSetObj(m_clSetBoardHandler);

            // The client sets up player spawning only.
            SetSpawning();
            m_clRunGame.SetWithSetObj(m_clSetDetSpawn);
            m_clRunGame.SetWithSetObj(m_clSetPieceGen);
            m_clRunGame.SetInitLayout(m_clModeData.m_clBoardData.m_clInits);

            m_clRunGame.GSMaxPiecesStore = m_clModeData.m_iNumStorePieces;
            m_clRunGame.SetForcePlacementTime((long)m_clModeData.m_fForcePlaceTime);

            m_clRunGame.GSStatsDisplayManager = m_clStats;
            m_clRunGame.GSSpriteManager = m_clSpriteM;

            m_clRunGame.StartGame();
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
        }

        public override void UpdateMode(Device clD3D, Size stSize)
        {
            m_stSize = stSize;
            // When the game asks for a load, the object manager is disposed, every manager and the
            // game are rebuilt through LoadMode, and the new game is resized to the current size.
            // The new game takes its sprite manager from m_clSpriteM in CreateClientMode.
            if (m_clRunGame.LoadRequired() == true)
            {
                m_clObjM.Dispose();
                m_clObjM = null;
                LoadMode(clD3D);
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
            m_clParticleMs.DeviceLost();
        }

        public override void DeviceDestroyed()
        {
            // The texture manager is disposed only if LoadMode has created one.
            if (m_clTexM != null)
                m_clTexM.Dispose();
        }

        public override void SetInputObj(CSetInputObj clSetInput)
        {
            m_clSetInput = clSetInput;
        }

        /// <summary>
        /// On device reset, the font, particle managers and game all re-create their device
        /// resources before the game is resized to the new size.
        /// </summary>
        public override void DeviceReset(Device clD3D, Size stSize)
        {
            m_clFont.OnResetDevice(clD3D);
            m_clParticleMs.DeviceReset(clD3D);
            m_clRunGame.DeviceReset(clD3D);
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
        /// Stores the display object so each game built later gets it. It is also forwarded to a
        /// game that already exists.
        /// </summary>
        public void SetNetworkMessageDispObj(CNetworkMessageDisps clDispObj)
        {
            m_clNetworkMessageDisp = clDispObj;
            if (m_clRunGame != null)
                m_clRunGame.SNetworkMessageDispObj = clDispObj;
        }

        /// <summary>
        /// The value is kept so that LoadMode can apply it to each new game. It is also forwarded
        /// straight away if a game is already running.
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


        private int m_iServerPort;

        /// <summary>
        /// Created once, with its font files, when this object is constructed. The same font is
        /// then used for every game LoadMode builds, with its strings cleared and its device setup
        /// redone each time.
        /// </summary>
        CImageFont m_clFont = new CImageFont("GameFont.fnt", "GameFont.tga");



        private CSetInputObj m_clSetInput = null;
        private CObjFiles m_clObjFiles = null;
        private CSpriteManager m_clSpriteM = null;
        private CBaseBoard m_clBoard = null;
        private CObjsToCreate m_clObjsToCreate = null;
        private CGameClient m_clRunGame = null;
        private CSetBoardHandler m_clSetBoardHandler = null;
        private CSetDetSpawn m_clSetDetSpawn = null;
        private CSetPieceGen m_clSetPieceGen = null;

        private string m_clServerIP = null;
        private CNetworkMessageDisps m_clNetworkMessageDisp = null;
    }
}
