using System;
using System.Collections;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using Hexcentric.Stats;
using Hexcentric.MiscAppObjs;

namespace Hexcentric
{
    /// <summary>
    /// Base run loop. Update calls m_dlCurrUpdate every frame. Temporary states push the current
    /// delegate onto m_clUpdateStates and pop it back when done, so every push needs exactly one
    /// matching pop.
    /// </summary>
    public class CRunGame
    {
        protected delegate void DRenderFunc(Device clD3D);
        protected delegate void DUpdateFunction();

        public enum EGameType : int
        {
            ScoreMode,
            ChallengeMode,
            ProgressMode,
            NetworkClientMode,
            NetworkServerMode,
            None
        };

        // Share of the timed spawn left at which the display starts flashing.
        private const float DETERMINATE_TIMED_SPAWN_COLOR_THRESHOLD = 0.2f;

        // Time tracking.
        protected CTimer m_clGameTimer = new CTimer();

        // Pieces statistics.
        protected CRunGame.EGameType    m_eMode;
        protected Queue                 m_clGamePieces = null;
        private int                     m_iMaxPieceStore;


        // Pausing stuff.
        protected bool                  m_bPaused;
        protected bool                  m_bLoadRequired;
        protected bool                  m_bAllowPause;


        protected CBoardInitObjects     m_clInitLayout = null;
        protected Stack                 m_clUpdateStates = null;

        protected CRunGame.DUpdateFunction      m_dlCurrUpdate = null;
        protected CBoardHandler         m_clBoardHandler = null;
        protected CInputObject          m_clInputObject = null;

        // Objects for spawning.
        protected CTimeWait             m_clForcePlace = null;

        // Board information.
        private CBaseBoard              m_clBoard = null;

        // Stat descriptions information.
        protected CStatsDisplayManager  m_clStatsDisplayM = null;
        protected CLevelDesc            m_clLevelDesc = null;

        // Objects for generating game pieces.
        private CPieceGenerator         m_clPieceGen = null;
        private CObjectManager          m_clObjM = null;
        private CDetSpawn               m_clDetSpawn = null;
        private CDetTimedSpawn          m_clDetTimedSpawn = null;

        // Visual items, skybox, sprites, etc.
        protected CSkybox               m_clSkybox = null;
        protected CWinLoseDisplay       m_clWinLoseDisplay = null;
        protected CRunGame.DRenderFunc          m_dlRender = null;
        protected CSpriteManager m_clSpriteM = null;

        // KLUDGE some extra application values.
        protected CAppValues            m_clAppVals = null;

        public CRunGame()
        {
            m_clGamePieces = new Queue();
            // No pieces are queued until GSMaxPiecesStore is set.
            m_iMaxPieceStore = 0;

            m_clUpdateStates = new Stack();

            m_clForcePlace = new CTimeWait();

            // With the cap on, one long frame counts as at most 1/30 (0.0333) of elapsed time.
            m_clGameTimer.GSEllapsedCap = (float) 0.033333333333;
            m_clGameTimer.GSUseEllapseCap = true;

            m_bLoadRequired = false;
        }

        public virtual void Render( Device clD3D )
        {
            RenderSkybox( clD3D );
            m_clBoardHandler.Render( clD3D );
        }

        protected virtual void RenderSkybox( Device clD3D )
        {
            if ( null != m_clSkybox )
                m_clSkybox.Render( m_clBoardHandler.GBoardMatrix, clD3D );
        }

        protected void UpdateInput()
        {
            // check if input is stored.
                // if not, nothing to do, don't call the handler.
                // if input is stored, call the board handler to deal with and handle it.
            if ( ( true == m_clInputObject.InputStored() ) &&
                 ( CBoardHandler.EHandlerState.UPDATE_DEFAULT == m_clBoardHandler.GHandlerState ) )
            {
                m_clBoardHandler.PassInput( (EInputTypes) m_clInputObject.GetCurrInputAssocVal() );
            }
            else
            {
                // Input arriving while the handler is busy is discarded, not kept for later.
                m_clInputObject.ClearStoredInputs();
            }
        }

        /// <summary>
        /// Starts a spawn of a game piece, and returns whether or not
        /// that attempt was a success.  If it is not, probably end the game.
        /// </summary>
        /// <returns></returns>
        protected bool AttemptSpawn()
        {
            EControlTransformType eType;
            SBoardLoc stLoc;
            // Queue.Dequeue throws on an empty queue, so GSMaxPiecesStore must be at least 1
            // before the first spawn.
            CBaseHex clNext = (CBaseHex)m_clGamePieces.Dequeue();
            // A replacement is queued before the spawn check, which keeps the queue at
            // m_iMaxPieceStore on success.
            AddPieceToSpawnStored();

            if ( null == clNext )
                return false;

            if ( m_clDetSpawn.GetValsForSpawn( m_clBoardHandler, clNext.Type, out eType, out stLoc ) )
            {
                m_clBoardHandler.SpawnPiece( clNext, ref stLoc, eType, true );
                return true;
            }
            else
            {
                // The piece goes back to the end of the queue, which now holds one more than
                // m_iMaxPieceStore.
                m_clGamePieces.Enqueue( clNext );
                return false;
            }
        }

        // Updates the gam status, time, pieces, etc.
        public void Update()
        {
            // update the game timer object.
            m_clGameTimer.Update();

            // update stats of object to display
            m_clStatsDisplayM.Update( m_clGameTimer.EllapsedTime() );
            
            // This runs after the timer and stats updates, so whichever state is current sees this
            // frame's elapsed time.
            m_dlCurrUpdate.Invoke();

            // update the skybox.
            if ( ( null != m_clSkybox ) && ( null != m_clGameTimer ) )
                m_clSkybox.Update( m_clGameTimer.EllapsedTime() );

            // Set the forced placement time left.
            m_clStatsDisplayM.SetPlaceTime( (int)( m_clForcePlace.GSTimeLeft + 0.5 ),
                                            m_clForcePlace.GSTimeLeft / m_clForcePlace.GSTimeWait );
        }

        private void UpdatePause()
        {
            // Only the timer advances while paused, so the board, challenges and spawns stand
            // still.
            m_clGameTimer.Update();
        }



        protected void NPPSpawnInitObjs()
        {
            // Generate non-player piece objects that were specified for setup.
            if ( null == m_clInitLayout )
                return;

            IEnumerator clIter = m_clInitLayout.GSetupValues.GetEnumerator();
            CSegmentSetup clCurr;
            while ( true == clIter.MoveNext() )
            {
                clCurr = (CSegmentSetup)clIter.Current;

                // Linkable pieces take their segments from the setup. None gives a random colour,
                // one uses the int overload, and several use the array overload. DEATH entries are
                // skipped, and other types spawn with -1 as their segment value.
                if ( CBaseHex.IsLinkable( clCurr.m_clHexSetup.m_eHexTypeID ) )
                {
                    // checking to see if segment values were set.
                    if ( null == clCurr.m_clHexSetup.m_aSegments )
                    {
                        // pieces are random.
                        StartNPPSpawn( clCurr.m_clHexSetup.m_eHexTypeID, EControlTransformType.ControlScale, ref clCurr.m_stLoc, m_clPieceGen.GRandomColorVal );
                    }
                    else if ( 1 == clCurr.m_clHexSetup.m_aSegments.Length )
                    {
                        StartNPPSpawn( clCurr.m_clHexSetup.m_eHexTypeID, EControlTransformType.ControlScale, ref clCurr.m_stLoc, clCurr.m_clHexSetup.m_aSegments[ 0 ] );
                    }
                    else
                    {
                        StartNPPSpawn( clCurr.m_clHexSetup.m_eHexTypeID, EControlTransformType.ControlScale, ref clCurr.m_stLoc, clCurr.m_clHexSetup.m_aSegments );
                    }
                }
                else if ( EObjectTypes.DEATH != clCurr.m_clHexSetup.m_eHexTypeID )
                {
                    StartNPPSpawn( clCurr.m_clHexSetup.m_eHexTypeID, EControlTransformType.ControlScale, ref clCurr.m_stLoc, -1 );
                }
            }
        }


        /// <summary>
        /// If there is a generator assigned, will generate a non-player piece to spawn in inside
        /// the underlying board handler.
        /// </summary>
        /// <returns>Returns TRUE if a state change was necessary due to the event, otherwise returns FALSE.</returns>
        protected bool StartNPPSpawn( EObjectTypes eObjType, EControlTransformType eSpawnType, ref SBoardLoc stLoc, int iSegVal )
        {
            CBaseHex clGen = null;

            // Steel and placement-requirement pieces ignore iSegVal.
            if ( EObjectTypes.STEEL_PIECE == eObjType )
            {
                clGen = m_clPieceGen.GenerateSteelHex( m_clObjM );
            }
            else if ( EObjectTypes.PLACEMENT_REQ_PIECE == eObjType )
            {
                clGen = m_clPieceGen.GeneratePlacementReqPiece( m_clObjM );
            }
            else
            {
                clGen = m_clPieceGen.GenerateWithSegVal( eObjType, iSegVal, m_clObjM );
            }

            if ( null != clGen )
            {
                // Each successful spawn pushes the current update, so several spawns in a row, as
                // in NPPSpawnInitObjs, stack copies of WaitWhileNPPSpawns. For example, three
                // set-up pieces leave the prior update plus two copies, unwound one per idle
                // check.
                m_clUpdateStates.Push( m_dlCurrUpdate );
                m_dlCurrUpdate = WaitWhileNPPSpawns;
                m_clBoardHandler.SpawnPiece( clGen, ref stLoc, eSpawnType, false );

                return true;
            }
            else
            {
                // A null piece leaves the update state untouched.
                return false;
            }
        }


        /// <summary>
        /// If there is a generator assigned, will generate a non-player piece to spawn in inside
        /// the underlying board handler using the specified segment values.
        /// </summary>
        /// <returns>Returns TRUE if a state change was necessary due to the event, otherwise returns FALSE.</returns>
        private bool StartNPPSpawn( EObjectTypes eObjType, EControlTransformType eSpawnType, ref SBoardLoc stLoc, int[] aSegVals )
        {
            CBaseHex clGen = null;

            clGen = m_clPieceGen.GenerateWithSegVal( eObjType, aSegVals, m_clObjM );

            if ( null != clGen )
            {
                m_clUpdateStates.Push( m_dlCurrUpdate );
                m_dlCurrUpdate = WaitWhileNPPSpawns;
                m_clBoardHandler.SpawnPiece( clGen, ref stLoc, eSpawnType, false );

                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Will be assigned as the current update method if it is time to spawn in another
        /// non-player piece.
        /// </summary>
        protected bool UpdateNPPSpawn()
        {
            if ( null == m_clDetTimedSpawn )
                return false;

            // Flashing starts once GPercentTimeLeft is 0.2 or lower, for example 2 left of 10.
            if ( DETERMINATE_TIMED_SPAWN_COLOR_THRESHOLD >= m_clDetTimedSpawn.GPercentTimeLeft && false == m_clStatsDisplayM.GSShowFlash )
                m_clStatsDisplayM.GSShowFlash = true;

            if ( true == m_clDetTimedSpawn.Update() )
            {   // time to generate a new non-player piece.
                // The flash is switched off as the spawn fires, so it can start again for the next
                // countdown.
                m_clStatsDisplayM.GSShowFlash = false;
                EObjectTypes eObjType;
                EControlTransformType eSpawnType;
                SBoardLoc stLoc;
                int iSegVal;

                m_clDetTimedSpawn.GetValsForSpawn( m_clBoardHandler, out eObjType, out eSpawnType, out stLoc, out iSegVal );
                return StartNPPSpawn( eObjType, eSpawnType, ref stLoc, iSegVal );
            }
            else
            {
                return false;
            }
        }



        /// <summary>
        /// Will be assigned as the current update method if it is waiting for a 
        /// generator to finish spawning in non-player pieces.
        /// </summary>
        protected void WaitWhileNPPSpawns()
        {
            try
            {
                m_clBoardHandler.Update();

                if ( false == m_clBoardHandler.IsRunningNPPSpawn() )
                {
                    // Restores whatever StartNPPSpawn pushed and restarts the timed-spawn
                    // countdown from now.
                    m_dlCurrUpdate = (CRunGame.DUpdateFunction) m_clUpdateStates.Pop();

                    // Start the timer for the next time pieces are spawned in.
                    m_clDetTimedSpawn.Restart();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Begins the game in this mode.
        /// </summary>
        public virtual void StartGame()
        {
            // clear the pieces queue, and recycle them appropriately.
            while ( 0 != m_clGamePieces.Count )
            {
                ((CBaseHex)m_clGamePieces.Dequeue()).Reinsert( m_clObjM );
            }

            // Allow one to pause the game.
            m_bAllowPause = true;
            m_bPaused = false;
            
            // Reset some timing events.
            if ( null != m_clDetTimedSpawn )
                m_clDetTimedSpawn.Restart();
            m_clGameTimer.Restart();

            // Pass in the timer to keep track of.
            m_clBoardHandler.STimer = m_clGameTimer;

            // Set the statistics display.
            m_clStatsDisplayM.SetPiecesToDisplay( m_clGamePieces );

            // Set up the board with handler.
            m_clBoardHandler.SetBoardLayout( m_clInitLayout, m_clPieceGen, m_clObjM, false );
            m_clBoardHandler.TestSetup();
            m_clBoardHandler.StartBoard();

            // Callers set m_dlCurrUpdate first. It is parked here and popped once the board
            // reports FINISHED_BOARD_INIT.
            m_clUpdateStates.Push( m_dlCurrUpdate );
            m_dlCurrUpdate = WaitWhileBoardInit;
        }

        private void WaitWhileBoardInit()
        {
            m_clBoardHandler.Update();

            if ( CBoardHandler.EHandlerState.FINISHED_BOARD_INIT == m_clBoardHandler.GHandlerState )
            {
                // The pop must come before RunInitStuff, because its set-up spawns push
                // m_dlCurrUpdate, which must be the restored update rather than
                // WaitWhileBoardInit.
                m_dlCurrUpdate = (CRunGame.DUpdateFunction)m_clUpdateStates.Pop();
                RunInitStuff();
            }
        }

        private void RunInitStuff()
        {
            m_clBoardHandler.PopState();

            // Refill the stack of pieces.
            while ( 0 != m_clGamePieces.Count )
            {
                ((CBaseHex)m_clGamePieces.Dequeue()).Reinsert( m_clObjM );
            }

            // Fills the queue to m_iMaxPieceStore. It is the same queue object handed to
            // SetPiecesToDisplay, so the display sees the refill.
            for ( int i = 0; i < m_iMaxPieceStore; ++i )
            {
                AddPieceToSpawnStored();
            }


            NPPSpawnInitObjs();
        }

        /// <summary>
        /// Should only be invoked on initialization, in order to pass the necessary
        /// objects to the run game object.
        /// </summary>
        /// <param name="clSet">A set of objects wrapped in a game, to extract the necessary objects from.</param>
        public void SetWithSetObj( CBaseSet clSet )
        {
            // Dispatches on set type, and other set types are ignored. The board handler set also
            // supplies the board and the object manager used for generating and recycling pieces.
            if ( CBaseSet.ESetType.BoardHandlerSet == clSet.GetObjType() )
            {
                m_clBoardHandler = ((CSetBoardHandler) clSet).m_clBoardHandler;
                m_clBoard = m_clBoardHandler.GetBoard();
                m_clObjM = m_clBoardHandler.GetObjectManager();
            }
            else if ( CBaseSet.ESetType.DetSpawnSet == clSet.GetObjType() )
            {
                m_clDetSpawn = ((CSetDetSpawn)clSet).m_clDetSpawn;
            }
            else if ( CBaseSet.ESetType.PieceGenSet == clSet.GetObjType() )
            {
                m_clPieceGen = ((CSetPieceGen)clSet).m_clPieceGen;
            }
            else if ( CBaseSet.ESetType.InputSet == clSet.GetObjType() )
            {
                m_clInputObject = ((CSetInputObj) clSet).m_clInputObj;
                m_clInputObject.ClearStoredInputs();
            }
        }

        // Spawns a random piece, and adds it to the queue of pieces to display eventually.
        protected void AddPieceToSpawnStored()
        {
            EObjectTypes eType = m_clDetSpawn.DetObjType();
            CBaseHex clGen = null;

            if ( EObjectTypes.GAME_PIECE == eType )
            {
                clGen = m_clPieceGen.GenerateRandomHex( m_clObjM );
            }
            else if ( EObjectTypes.BOMB_ITEM == eType )
            {
                clGen = m_clPieceGen.GenerateRandomBombHex( m_clObjM );
            }
            else if ( EObjectTypes.ACID_ITEM == eType )
            {
                clGen = m_clPieceGen.GenerateRandomAcidHex( m_clObjM );
            }
            else if ( EObjectTypes.FIRE_ITEM == eType )
            {
                clGen = m_clPieceGen.GenerateRandomFireHex( m_clObjM );
            }
            else if ( EObjectTypes.MYSTERY_PIECE == eType )
            {
                clGen = m_clPieceGen.GenerateMysteryPiece( m_clObjM );
            }
            else if ( EObjectTypes.MAGIC_PIECE == eType )
            {
                clGen = m_clPieceGen.GenerateMagicPiece( m_clObjM );
            }
            else if ( EObjectTypes.LINK_REQ_PIECE == eType )
            {
                clGen = m_clPieceGen.GenerateRandomLinkReqPiece( m_clObjM );
            }
            else if ( EObjectTypes.ATTACK_ITEM == eType )
            {
                clGen = m_clPieceGen.GenerateAttackItem( m_clObjM );
            }

            // Types without a branch above, or a generator returning null, end in this exception.
            if ( null == clGen )
                throw( new Exception( "Object type requested not available." ) );

            m_clGamePieces.Enqueue( clGen );
        }

        public int GSMaxPiecesStore
        {
            get { return m_iMaxPieceStore; }
            set { m_iMaxPieceStore = value; }
        }

        public void SetInitLayout( CBoardInitObjects clLayout )
        {
            m_clInitLayout = clLayout;
        }

        public CStatsDisplayManager GSStatsDisplayManager
        {
            get { return m_clStatsDisplayM; }
            set { m_clStatsDisplayM = value; }
        }

        public void SetForcePlacementTime( long lTime )
        {
            m_clForcePlace.GSTimeWait = lTime;
        }

        public float GetForcePlacementTime()
        {
            return m_clForcePlace.GSTimeWait;
        }



        public float GSNPPSpawnTime
        {
            get 
            {
                if ( null != m_clDetTimedSpawn )
                    return m_clDetTimedSpawn.GetEventTime();

                // Returns -1 when no timed spawner is set, and the setter then does nothing.
                return -1.0f; 
            }
            set 
            {
                if ( null != m_clDetTimedSpawn )
                    m_clDetTimedSpawn.SetEventTime( value );
            }
        }

        public void SetTimedSpawn( CDetTimedSpawn clObj )
        {
            m_clDetTimedSpawn = clObj;
        }

        public bool LoadRequired()
        {
            return m_bLoadRequired;
        }

        public void SetToLoadNext()
        {
            m_bLoadRequired = true;
        }

        // Methods for pausing.
        public void Pause()
        {
            // Pausing is refused until base StartGame sets m_bAllowPause, and again after a win or
            // loss.
            if ( false == m_bAllowPause )
                return;

            if ( false == m_bPaused )
            {
                StartPause();
            }
        }

        public void SwitchPauseState()
        {
            if ( true == m_bPaused )
            {
                Unpause();
            }
            else
            {
                Pause();
            }
        }

        public void Unpause()
        {
            if ( true == m_bPaused )
            {
                EndPause();
            }
        }

        private void StartPause()
        {
            m_bPaused = true;
            // UpdatePause replaces the current update, and EndPause pops it back.
            m_clUpdateStates.Push( m_dlCurrUpdate );
            m_dlCurrUpdate = UpdatePause;
        }

        private void EndPause()
        {
            m_bPaused = false;
            m_dlCurrUpdate = (CRunGame.DUpdateFunction) m_clUpdateStates.Pop();
            // Inputs pressed during the pause are dropped.
            m_clInputObject.ClearStoredInputs();
        }

        public CRunGame.EGameType GGameType
        {
            get { return m_eMode; }
        }

        public CSkybox GSSkybox
        {
            get { return m_clSkybox; }
            set { m_clSkybox = value; }
        }

        public CWinLoseDisplay GSWinLoseDisplay
        {
            get { return m_clWinLoseDisplay; }
            set { m_clWinLoseDisplay = value; }
        }

        public CLevelDesc GSLevelDesc
        {
            get { return m_clLevelDesc; }
            set { m_clLevelDesc = value; }
        }

        public CSpriteManager GSSpriteManager
        {
            get { return m_clSpriteM; }
            set { m_clSpriteM = value; }
        }

        public bool SUseMoveArrows
        {
            set { m_clBoardHandler.GSDispPossibleMoves = value; }
        }

        protected void UpdateTillReadyForSpawn()
        {
            m_clBoardHandler.Update();

            // At least two delegates must be on the stack here, as pushed by UpdateHandler.
            if ( CBoardHandler.EHandlerState.WAITING_FOR_SPAWN == m_clBoardHandler.GHandlerState )
            {
                // The challenge update is popped first and the update beneath it is restored
                // before calling it. This way StartWin or StartLose inside it can replace
                // m_dlCurrUpdate without being overwritten.
                CRunGame.DUpdateFunction dlUpdate = ( CRunGame.DUpdateFunction ) m_clUpdateStates.Pop();
                m_dlCurrUpdate = ( CRunGame.DUpdateFunction ) m_clUpdateStates.Pop();
                dlUpdate();
            }
        }

        protected void StartLevelDesc()
        {
            m_dlRender = RenderLevelDesc;
        }

        protected void RenderLevelDesc( Device clD3D )
        {
            // Draws the description sprites, then its 3D part, then the skybox.
            m_clSpriteM.Begin();
            m_clLevelDesc.Render( m_clSpriteM.GSprite );
            m_clSpriteM.End();

            m_clLevelDesc.Render( clD3D );
            RenderSkybox( clD3D );
        }

        public CAppValues GSAppVals
        {
            get { return m_clAppVals; }
            set { m_clAppVals = value; }
        }

        public virtual void Resize( Size stDim )
        {
            if ( null != m_clStatsDisplayM )
                m_clStatsDisplayM.Resize( stDim, true );
            if ( null != m_clLevelDesc )
                m_clLevelDesc.Resize( stDim );
            if ( null != m_clLevelDesc )
                m_clLevelDesc.Resize( stDim );
        }

        // Setting things up so they can be accessed easily.
        protected CDetSpawn GDetSpawn
        {
            get { return m_clDetSpawn; }
        }
    };
};
