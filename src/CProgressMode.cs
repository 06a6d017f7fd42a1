using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Collections;

namespace Hexcentric
{
    /// <summary>
    /// Flow is driven by swapping m_dlCurrUpdate and m_dlRender. States to resume later are pushed
    /// on m_clUpdateStates and popped when a sub-state ends.
    /// </summary>
    public class CProgressMode : CRunGame
    {
        float m_fStoreNPPSpawnTime;
        float m_fForcePlaceTime;
        CRemovalEvents m_clStoreRemEvents = null;
        CScoreObj m_clScoreObj = null;
        CDetUnlocking m_clHandleUnlocking = null;
        CShowEndLevelStats.CAccumulatedStats m_clAccumulatedStats = null;

        public CProgressMode()
        {
            m_clStoreRemEvents = new CRemovalEvents();
            m_clAccumulatedStats = new CShowEndLevelStats.CAccumulatedStats();
            m_eMode = Hexcentric.CRunGame.EGameType.ProgressMode;
            // -1 means not captured yet. The first StartGame records the level's starting times.
            m_fStoreNPPSpawnTime = -1.0f;
            m_fForcePlaceTime = -1.0f;
        }

        public override void StartGame()
        {
            // Later restarts restore the recorded spawn time, undoing any speed-ups that unlocks
            // applied.
            if (-1.0f == m_fStoreNPPSpawnTime)
                m_fStoreNPPSpawnTime = GSNPPSpawnTime;
            else
                GSNPPSpawnTime = m_fStoreNPPSpawnTime;

            if (-1.0f == m_fForcePlaceTime)
                m_fForcePlaceTime = GetForcePlacementTime();
            else
                SetForcePlacementTime((long)m_fForcePlaceTime);

            m_clStatsDisplayM.GSShowFlash = false;
            // The reset runs on the next update rather than at once.
            m_dlCurrUpdate              = new DUpdateFunction(StartOnUpdate);
            m_clScoreObj.ResetStoredScore();
            m_clStatsDisplayM.SetScore(m_clScoreObj.GSCurrentScore);
            m_clStatsDisplayM.SCompleteness = 0;

            // Unlocks are cleared, then re-checked with a total of 0 so anything unlocked from the
            // start applies again.
            m_clHandleUnlocking.Reset();
            CheckForUnlocks(0);
        }

        private void StartOnUpdate()
        {           
            //state if not compressed      
            m_dlRender             = new DRenderFunc(RenderGameRunning);
            m_clBoardHandler.GSRemovalEvents = m_clStoreRemEvents;
            m_clAccumulatedStats.Reset();

            //reset the stack holding all the update states
            while(0 != m_clUpdateStates.Count)
                m_clUpdateStates.Pop();

            m_clGameTimer.Restart();
            m_clStoreRemEvents.Reset();

            RunStartState();
            return;
        }

        private void StartOnInput()
        {
            if(!m_clInputObject.InputStored())
                return;

            m_clAccumulatedStats.Reset();
            //state if not compressed      
            m_dlRender             = new DRenderFunc(RenderGameRunning);
            m_clBoardHandler.GSRemovalEvents = m_clStoreRemEvents;

            //reset the stack holding all the update states
            while(0 != m_clUpdateStates.Count)
                m_clUpdateStates.Pop();

            m_clGameTimer.Restart();
            m_clStoreRemEvents.Reset();

            RunStartState();
        }

        private void StartLose()
        {
            m_dlRender             = new DRenderFunc(this.RenderLose);
            m_clWinLoseDisplay.StartWinLose(false);
            m_clBoardHandler.StartBoardEnd(CBaseBoard.ETraversalMethod.RowLRTB); 
            m_dlCurrUpdate         = new DUpdateFunction(this.UpdateLose);
            m_bAllowPause          = false;
            // Only a loss stores the score. A win instead sets m_bLoadRequired once the display is
            // done and input arrives.
            m_clAppVals.StoreScore(m_clScoreObj.GSCurrentScore, m_eMode);
        }

        private void StartWin()
        {
            m_dlRender            = new DRenderFunc(this.RenderWin);
            m_clWinLoseDisplay.StartWinLose(true);
            m_dlCurrUpdate        = new DUpdateFunction(this.UpdateWin);
            m_bAllowPause         = false;
            m_clBoardHandler.StartBoardEnd(CBaseBoard.ETraversalMethod.ColLRTB);       
        }

        private void UpdateLose()
        {
            m_clBoardHandler.Update();
            // Both the finished display and a stored input are needed. Inputs are cleared every
            // frame, so presses during the animation never carry over.
            if(m_clWinLoseDisplay.Update(m_clGameTimer.EllapsedTime()) && m_clInputObject.InputStored())
            {
                StartGame();
            }

            m_clInputObject.ClearStoredInputs();
        }

        private void UpdateWin()
        {
            m_clBoardHandler.Update();

            if(m_clWinLoseDisplay.Update(m_clGameTimer.EllapsedTime()) && m_clInputObject.InputStored())
            {
                m_bLoadRequired = true;
            }

            m_clInputObject.ClearStoredInputs();
        }

        private void RenderWin(Device clD3D)
        {
            base.Render(clD3D);
            m_clStatsDisplayM.RenderScore(clD3D);

            m_clSpriteM.Begin();
            // A win stops drawing its display once finished, while a loss keeps drawing it.
            if(!m_clWinLoseDisplay.GFinished)
                m_clWinLoseDisplay.Render(m_clSpriteM.GSprite);
            m_clSpriteM.End();
        }

        private void RenderLose(Device clD3D)
        {
            base.Render(clD3D);
            m_clStatsDisplayM.RenderScore(clD3D);

            m_clSpriteM.Begin();
            m_clWinLoseDisplay.Render(m_clSpriteM.GSprite);
            m_clSpriteM.End();
        }

        private void RenderGameRunning(Device clD3D)
        {
            // While paused, only the skybox is drawn in place of the board.
            if(!m_bPaused)
                base.Render(clD3D);
            else
                RenderSkybox(clD3D);

            if(m_clStatsDisplayM != null)
            {
                m_clStatsDisplayM.Render(clD3D, m_clSpriteM);
                m_clStatsDisplayM.RenderScore(clD3D);
            }

            return;
        }

        public override void Render(Device clD3D)
        {
            m_dlRender.Invoke(clD3D);
        }

        public CScoreObj GSScoreObj
        {
            get
            {return m_clScoreObj;}
            set
            {m_clScoreObj = value;}
        }

        public int GSTotalScore
        {
            set
            {
                m_clScoreObj.GSCurrentScore = value;
                m_clStatsDisplayM.SetScore(m_clScoreObj.GSCurrentScore);
            }
            get
            {
                return m_clScoreObj.GSCurrentScore;
            }
        }

        //called by the gameover state to prepare the game for the next level
        public void ResetScore()
        {
            m_clScoreObj.ResetStoredScore();
            m_clStoreRemEvents.Reset();
        }

        private void StartUpdateScore()
        {
            // Stats are accumulated before the unlock check so this event's removals count toward
            // the unlock total.
            m_clAccumulatedStats.AddStats(m_clStoreRemEvents);

            CheckForUnlocks(m_clAccumulatedStats.m_aAccumStats[
                (int)CShowEndLevelStats.ETypeToDraw.TotalRemoved]);

            //get the score change
            CScoreVals clScoreGained = m_clScoreObj.CalcValue(
                                                        m_clStoreRemEvents);
            m_clScoreObj.IncScore(clScoreGained);

            clScoreGained.Reset();

            //call the appropriate display extension and pass the
            //  event data and the score value
            m_clStatsDisplayM.SetScore(m_clScoreObj.GSCurrentScore);

            // The events are cleared only after the score has been calculated from them.
            m_clStoreRemEvents.Reset();
        }

        private void CheckForUnlocks(int iTotRemoved)
        {
            float fNewSpawn = m_clHandleUnlocking.CheckForNewNPPTimeUnlocks(
                iTotRemoved);

            // -1 from a time check and null from the hex check mean no unlock at this total.
            if(-1.0f != fNewSpawn)
                GSNPPSpawnTime = fNewSpawn;

            float fNewForce = 
                m_clHandleUnlocking.CheckForForcePlaceTimeUnlocks(
                    iTotRemoved);
            if(-1.0f != fNewForce)
                SetForcePlacementTime((long)fNewForce);

            CBaseHexData clNewHex = 
                m_clHandleUnlocking.CheckForBaseHexUnlocks(
                    iTotRemoved);
            if(null != clNewHex)
                m_clBoardHandler.GSPieceGenerator.StoreObjectData(clNewHex);
        }

        public CRemovalEvents GStoreRemEvent
        {get{return m_clStoreRemEvents;}}

        //this function avoids updating the board and taking inputs until all
        //  the necessary calcualtions have been performed. This avoids problmes
        //  like take an input to a recently deleted spot before it till spawns
        private void UpdateHandler()
        {
            //check if a change has occured that requires the update call
            if(m_clStoreRemEvents.IsSet())
            {
                // LIFO order: StartUpdateScore is pushed last so it is popped before the saved
                // state.
                m_clUpdateStates.Push(m_dlCurrUpdate);   
                m_clUpdateStates.Push(new DUpdateFunction(this.StartUpdateScore));

                m_dlCurrUpdate = new DUpdateFunction(this.UpdateTillReadyForSpawn);

                //return since no update or inputs should happen until
                //  UpdateScore is called and finished
                return;
            }

            //we can only take the new spawn if the chance to nullify the 
            //  rotation effect is over which is signaled by this handler state
            if(CBoardHandler.EHandlerState.WAITING_FOR_SPAWN == 
                        m_clBoardHandler.GHandlerState)
            {
                // On false, StartLose has already switched states, so the rest of this frame is
                // skipped.
                if(!StartSpawn())  //for if a spawn is not possible
                    return;
            }

            //update the game where there are no changes 
            m_clBoardHandler.Update();
            CBoardHandler.EHandlerState eState = 
                m_clBoardHandler.GHandlerState;
            if(CBoardHandler.EHandlerState.UPDATE_DEFAULT == eState)
            {
                // A true result ends this frame before the force-placement timer and input are
                // handled.
                if(UpdateNPPSpawn())
                    return;

                //check for the forceplacement
                m_clForcePlace.Update(m_clGameTimer.EllapsedTime());
                if(m_clForcePlace.Finished())
                {
                    // When the timer runs out, the current piece is placed as if the player had
                    // pressed place.
                    m_clBoardHandler.PassInput(EInputTypes.SET_HEX_PIECE);
                    return;
                }
            }

            UpdateInput();

        }

        public void RunStartState()
        {
            m_dlCurrUpdate = new DUpdateFunction(this.UpdateHandler);
            base.StartGame();
        }

        //start the new spawn check if it can occur and push the states
        //  to return to after the spawn check has finish
        private bool StartSpawn()
        {
            if(AttemptSpawn())
            {
                // The current state is saved so the spawn check can return to it. Each spawn
                // restarts the force-placement timer.
                m_clUpdateStates.Push(m_dlCurrUpdate);                
                m_dlCurrUpdate = new DUpdateFunction(this.RunSpawning);
                m_clForcePlace.Restart();
                return true;
            }
            else
                StartLose();

            return false;

        }

        private void RunSpawning()
        {
            //wait for spawn check to pass or fail and then continue with the game
            if(CBoardHandler.EHandlerState.UPDATE_DEFAULT == 
                                m_clBoardHandler.GHandlerState)
            {
                // Resumes the saved state. Inputs made during spawning are discarded.
                m_dlCurrUpdate = (DUpdateFunction)m_clUpdateStates.Pop();
                m_clInputObject.ClearStoredInputs();
                return;
            }
            //we do not want to take inputs after the spawn since it will
            //  have been called on a removal
            m_clBoardHandler.Update();
        }

        private void StartGameOver()
        {
            StartGame();
        }

        /// <summary>
        /// Parameters are added in GObjReqs order, one per requirement. A requirement with no
        /// matching object throws.
        /// </summary>
        private void UpdateChallange(CBaseChallange clChallange)
        {
            ArrayList clUpdateParams = new ArrayList();
            EObjReqs[] aReqs = clChallange.GObjReqs;
            clUpdateParams.Capacity = clChallange.GObjReqs.Length;

            for(int u = 0; u < clChallange.GObjReqs.Length; u++)
            {
                
                //check if the needed data can be used
                if(aReqs[u] == EObjReqs.LinkRemEvents)
                    clUpdateParams.Add(m_clStoreRemEvents);
                else if(EObjReqs.TimeEllapsed == aReqs[u])
                    clUpdateParams.Add(m_clGameTimer.EllapsedTime());
                else
                    throw new Exception(
                        "The EObjReqs value did not have a matching object.");
            }

            clChallange.Update(clUpdateParams);
        }

        public CDetUnlocking SHandleUnlocking
        {
            set
            {
                m_clHandleUnlocking = value;
            }
        }

        public override void Resize(Size stDim)
        {
            m_clWinLoseDisplay.Resize(stDim);
            base.Resize(stDim);

            //resize the score
            m_clStatsDisplayM.SetScore(m_clScoreObj.GSCurrentScore);
        }
    }
}
