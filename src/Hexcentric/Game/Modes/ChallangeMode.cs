using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;

namespace Hexcentric
{
    /// <summary>
    /// Challenge game mode. A run is lost when any challenge fails or no piece can spawn, and won
    /// once the challenge manager reports all challenges complete. Board removal events drive the
    /// link challenges, and the other challenges are polled on every default-state update.
    /// </summary>
    public class CChallangeMode : CRunGame
    {
        // board events information, used for when challanges need to know what happened on an update.
        private CRemovalEvents              m_clStoreRemEvents = null;

        private CChallangeDisplaySetups     m_clDisplayCs = null;
        private CChallangeManager           m_clChallangeM = null;

        public CChallangeMode()
        {
            // The same instance is handed to the board handler in StartOnInput and exposed through
            // GStoreRemEvent, so it must not be replaced once play has started.
            m_clStoreRemEvents = new CRemovalEvents();
        }

        public override void StartGame()
        {
            m_clStatsDisplayM.SCompleteness = 0.0f;
            m_clStatsDisplayM.GSShowFlash = false;

            if ( null != m_clInputObject )
                m_clInputObject.ClearStoredInputs();

            // Nothing is reset yet. The level description stays up and StartOnInput waits for a
            // stored input before setting up the run.
            m_dlCurrUpdate = StartOnInput;
            StartLevelDesc();
        }

        private void StartOnInput()
        {
            if ( false == m_clInputObject.InputStored() )
                return;

            // Set up render method first! Issues with other setup if not.
            m_dlRender = RenderGameRunning;
            // Challenges must be restarted before their GChallangeLeft values are copied into the
            // display below.
            m_clChallangeM.RestartAll();
            m_clBoardHandler.GSRemovalEvents = m_clStoreRemEvents;

            // Drop delegates left on the state stack by a run that ended mid-spawn, mid-pause or
            // mid-challenge update, or they would later be popped into the new run.
            while ( 0 != m_clUpdateStates.Count )
            {
                m_clUpdateStates.Pop();
            }

            m_clGameTimer.Restart();

            if ( null != m_clDisplayCs )
                m_clDisplayCs.Reset();

            // Set up the display of challanges, one for each link challange and one for all others.
            if ( null != m_clChallangeM )
            {
                if ( null != m_clChallangeM.GSLinkChallanges )
                {
                    for ( int i = 0; i < m_clChallangeM.GSLinkChallanges.Length; ++i )
                    {
                        m_clDisplayCs.SetChangeable( m_clChallangeM.GSLinkChallanges[ i ].GSOrder,
                                                     m_clChallangeM.GSLinkChallanges[ i ].GChallangeLeft );
                    }
                }

                if ( null != m_clChallangeM.GSChallanges )
                {
                    for ( int i = 0; i < m_clChallangeM.GSChallanges.Length; ++i )
                    {
                        m_clDisplayCs.SetChangeable( m_clChallangeM.GSChallanges[ i ].GSOrder,
                                                     m_clChallangeM.GSChallanges[ i ].GChallangeLeft );
                    }
                }
            }

            // Pass temp store to handler.
            m_bLoadRequired = false;

            // Clear removal events left from the previous run, which a win or loss does not clear,
            // so the first update does not feed them to the link challenges.
            m_clStoreRemEvents.Reset();

            // This must stay last. It sets UpdateHandler as the update that base StartGame parks
            // beneath the board-init wait.
            RunStartState();
        }

        private void RenderWinLose( Device clD3D )
        {
            base.Render( clD3D );
            m_clSpriteM.Begin();
            m_clWinLoseDisplay.Render( m_clSpriteM.GSprite );
            m_clSpriteM.End();
        }

        private void RenderGameRunning( Device clD3D )
        {
            // While paused the board is hidden and the challenge list is drawn over the skybox
            // instead, sprite part first.
            if ( true == m_bPaused )
            {
                RenderSkybox( clD3D );
                m_clSpriteM.Begin();
                m_clDisplayCs.Render( m_clSpriteM.GSprite );
                m_clSpriteM.End();
                m_clDisplayCs.Render( clD3D );
            }
            else
            {
                base.Render( clD3D );
                if ( null != m_clStatsDisplayM && false == m_bPaused )
                    m_clStatsDisplayM.Render( clD3D, m_clSpriteM );
            }
        }

        public override void Render( Device clD3D )
        {
            m_dlRender( clD3D );
        }

        public override void Resize( Size stDim )
        {
            m_clWinLoseDisplay.Resize( stDim );
            
            m_clDisplayCs.Resize( stDim );

            base.Resize( stDim );
        }

        public void RestartChallanges()
        {
            m_clDisplayCs.Reset();
            m_clStoreRemEvents.Reset();
            m_clChallangeM.RestartAll();
        }

        /// <summary>
        /// Reached through UpdateTillReadyForSpawn once the board waits for a spawn after a
        /// removal. Only link challenges receive the stored removal events here.
        /// </summary>
        private void StartUpdateChallanges()
        {
            if ( null != m_clChallangeM )
            {
                // update link first, then remaining since they have priority.
                CBaseChallange[] aLinkChallanges = m_clChallangeM.GSLinkChallanges;
                if ( null != aLinkChallanges )
                {
                    for ( int i = 0; i < aLinkChallanges.Length; ++i )
                    {
                        UpdateChallange( aLinkChallanges[ i ] );

                        if ( EChallangeStates.Failed == aLinkChallanges[ i ].GState )
                        {
                            // A failed link challenge ends the run at once. Later link challenges
                            // are skipped this round, and the removal events stay set until the
                            // next start resets them.
                            StartLose();
                            return;
                        }
                        else if ( EChallangeStates.Completed == m_clChallangeM.GSLinkChallanges[ i ].GState )
                        {
                            // set the challange to done status, update ChallangesLeft as well.
                            m_clDisplayCs.SetChangeable( m_clChallangeM.GSLinkChallanges[ i ].GSOrder,
                                                         m_clChallangeM.GSLinkChallanges[ i ].GChallangeLeft );

                            // set the challange to stop editing as well, if it is a success type.
                            if ( true == aLinkChallanges[ i ].GSSuccessType )
                                m_clDisplayCs.SetCompleted( aLinkChallanges[ i ].GSOrder, true );
                        }
                        else
                        {
                            // Need to update the challanges left, if it displays that.
                            m_clDisplayCs.SetChangeable( m_clChallangeM.GSLinkChallanges[ i ].GSOrder,
                                                         m_clChallangeM.GSLinkChallanges[ i ].GChallangeLeft );

                            // mark it as incomplete in display.
                            m_clDisplayCs.SetCompleted( aLinkChallanges[ i ].GSOrder, false );
                        }
                    }

                    // Victory condition has priority.
                    if ( true == m_clChallangeM.AllComplete() )
                    {
                        // Win is only checked on this path when link challenges exist.
                        // UpdateNonEventChallanges checks it as well.
                        StartWin();
                        return;
                    }
                }
            }

            // Reset here instead of starting the process again, since that would just wast time.
            m_clStoreRemEvents.Reset();
        }

        private void StartLose()
        {
            // Pausing is blocked for the end display, and the board handler keeps updating to play
            // its end traversal under the win/lose overlay.
            m_dlRender = RenderWinLose;
            m_clWinLoseDisplay.StartWinLose( false );
            m_clBoardHandler.StartBoardEnd( CBaseBoard.ETraversalMethod.RowLRTB );
            m_dlCurrUpdate = UpdateLose;
            m_bAllowPause = false;
        }

        private void StartWin()
        {
            m_dlRender = RenderWinLose;
            m_clWinLoseDisplay.StartWinLose( true );
            m_clBoardHandler.StartBoardEnd( CBaseBoard.ETraversalMethod.ColLRTB );
            m_dlCurrUpdate = UpdateWin;
            m_bAllowPause = false;
        }

        private void UpdateLose()
        {
            m_clBoardHandler.Update();

            // A restart needs both the end display to report it is done and a stored input.
            if ( ( true == m_clWinLoseDisplay.Update( m_clGameTimer.EllapsedTime() ) ) && ( true == m_clInputObject.InputStored() ) )
            {
                StartGame();
            }
        }

        private void UpdateWin()
        {
            m_clBoardHandler.Update();

            if ( ( true == m_clWinLoseDisplay.Update( m_clGameTimer.EllapsedTime() ) ) && ( true == m_clInputObject.InputStored() ) )
            {
                // A win does not restart the mode. It flags LoadRequired for the caller to load
                // the next level.
                m_bLoadRequired = true;
            }
        }


        public CRemovalEvents GStoreRemEvent
        {
            get { return m_clStoreRemEvents; }
        }

        public CChallangeManager SChallangeM
        {
            set { m_clChallangeM = value; }
        }

        private void UpdateHandler()
        {
            if ( true == m_clStoreRemEvents.IsSet() )
            {
                // The stack is LIFO. The current update goes under StartUpdateChallanges, so
                // UpdateTillReadyForSpawn pops the challenge update first and then restores this
                // one.
                m_clUpdateStates.Push( m_dlCurrUpdate );
                m_clUpdateStates.Push( new CRunGame.DUpdateFunction( StartUpdateChallanges ) );
                m_dlCurrUpdate = UpdateTillReadyForSpawn;
            }
            else
            {
                if ( CBoardHandler.EHandlerState.WAITING_FOR_SPAWN == m_clBoardHandler.GHandlerState )
                {
                    // A failed spawn has already switched to the lose state, so nothing more runs
                    // in this update.
                    if ( false == StartSpawn() )
                        return;
                }

                m_clBoardHandler.Update();
                CBoardHandler.EHandlerState eState = m_clBoardHandler.GHandlerState;

                // check current status of the piece handler to see what to do.
                if ( CBoardHandler.EHandlerState.UPDATE_DEFAULT == eState )
                {
                    // Check spawn only pieces.
                    if ( true == UpdateNPPSpawn() )
                        return;

                    // Check for forced placement.
                    m_clForcePlace.Update( m_clGameTimer.EllapsedTime() );
                    // When the placement wait runs out, the handler sets the current piece as if
                    // the player had chosen to.
                    if ( true == m_clForcePlace.Finished() )
                    {   // time waiting for placement has elapsed, chosed an action.
                        m_clBoardHandler.PassInput( EInputTypes.SET_HEX_PIECE );
                        return;
                    }

                    // check challanges that don't have events as input.
                    if ( true == UpdateNonEventChallanges() )
                        return;
                }

                // Reached in every handler state. UpdateInput itself discards input outside
                // UPDATE_DEFAULT.
                UpdateInput();
            }
        }

        public void RunStartState()
        {
            // This must be set before base.StartGame, which pushes the current update and restores
            // it after board init.
            m_dlCurrUpdate = UpdateHandler;
            base.StartGame();
        }


        /// <summary>
        /// Attempts to spawn the next game piece in the queue, and resets the force place timer.
        /// </summary>
        /// <returns>Returns TRUE if a set state has been placed, otherwise FALSE.</returns>
        private bool StartSpawn()
        {
            if ( true == AttemptSpawn() )
            {
                // UpdateHandler is parked while RunSpawning waits for the spawn to settle, and the
                // placement countdown starts from the spawn.
                m_clUpdateStates.Push( m_dlCurrUpdate );
                m_dlCurrUpdate = RunSpawning;
                m_clForcePlace.Restart();

                return true;
            }
            else
            {
                StartLose();
                return false;
            }
        }

        private void RunSpawning()
        {
            if ( CBoardHandler.EHandlerState.UPDATE_DEFAULT == m_clBoardHandler.GHandlerState )
            {
                // Being back in UPDATE_DEFAULT means the spawn is finished, so the update pushed
                // by StartSpawn is restored.
                m_dlCurrUpdate = (CRunGame.DUpdateFunction)m_clUpdateStates.Pop();
                
                // Resetting before any possible input happens
                m_clInputObject.ClearStoredInputs();
            }
            else
            {
                m_clBoardHandler.Update();
            }
        }

        private void StartGameOver()
        {
            StartGame();
        }

        private void UpdateChallange( CBaseChallange clChallange )
        {
            // One parameter is added per GObjReqs entry, in the same order, so a challenge reads
            // them by position. An unknown requirement throws rather than passing a short list.
            ArrayList clParams = new ArrayList();
            EObjReqs[] aReqs = clChallange.GObjReqs;

            clParams.Capacity = clChallange.GObjReqs.Length;

            for ( int i = 0; i < clChallange.GObjReqs.Length; ++i )
            {
                if ( EObjReqs.LinkRemEvents == aReqs[ i ] )
                {   // adding a remove event to the list
                    clParams.Add( m_clStoreRemEvents );
                }
                else if ( EObjReqs.TimeEllapsed == aReqs[ i ] )
                {   // add total amount of time to list
                    clParams.Add( m_clGameTimer.EllapsedTime() );
                }
                else
                {
                    throw( new Exception( "The EObjReqs value did not have a matching object." ) );
                }
            }

            clChallange.Update( clParams );
        }

        /// <summary>
        /// Updates all challanges that don't depend on an event from remove sets to pass in.
        /// </summary>
        /// <returns>Returns TRUE if a lose event happens, otherwise FALSE.</returns>
        private bool UpdateNonEventChallanges()
        {
            CBaseChallange[] aChallanges = m_clChallangeM.GSChallanges;
            
            if ( null == aChallanges )
                return false;

            for ( int i = 0; i < aChallanges.Length; ++i )
            {
                UpdateChallange( aChallanges[ i ] );

                // The first failure ends the run and skips the remaining challenges for this
                // update.
                if ( EChallangeStates.Failed == aChallanges[ i ].GState )
                {
                    StartLose();
                    return true;
                }
                else if ( EChallangeStates.Completed == aChallanges[ i ].GState )
                {
                    // set the challange to done status, update ChallangesLeft as well.
                    m_clDisplayCs.SetChangeable( aChallanges[ i ].GSOrder,
                                                 aChallanges[ i ].GChallangeLeft );

                    // set the challange to stop editing as well, if it is a success type.
                    if ( true == aChallanges[ i ].GSSuccessType )
                        m_clDisplayCs.SetCompleted( aChallanges[ i ].GSOrder, true );
                }
                else
                {
                    // Update how many are left available to be cleared
                    m_clDisplayCs.SetChangeable( aChallanges[ i ].GSOrder,
                                                 aChallanges[ i ].GChallangeLeft );

                    // mark it as incomplete in display, in case it was completed earlier and failed later.
                    m_clDisplayCs.SetCompleted( aChallanges[ i ].GSOrder, false );
                }
            }

            // Victory condition has priority.
            if ( true == m_clChallangeM.AllComplete() )
            {
                StartWin();
                // Returning true stops UpdateHandler from forcing placement or reading input after
                // the state change.
                return true;
            }

            return false;
        }

        public CChallangeDisplaySetups SChallangeDisplayManager
        {
            set { m_clDisplayCs = value; }
        }
    };
};
