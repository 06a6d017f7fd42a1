using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Hexcentric.Board;

namespace Hexcentric
{

	/// <summary>
	/// Runs the update states of a single game board.
	/// </summary>
	public partial class CBoardHandler : IDisposable
	{
        /// <summary>Inner class of various values we'll need to update at any given point of the game.</summary>
        public enum EHandlerState
        {
            /// <summary>Nothing.</summary>
            NONE,

            /** There is no piece to be spawned.
             */
            WAITING_FOR_SPAWN,

            /** Piece is moving into place on the board.
             */
            SPAWNING_CURRENT_PIECE,

            /** State Currently being updated, but we don't know what.
             */
            UPDATING,

            /** Updating normally and not waiting to have a piece placed.
             */
            UPDATE_DEFAULT,

            /** Piece is being placed.  Also includes the spawning of piece.
             */
            PLACING_CURRENT_PIECE,

            /** Checking for links.
            */
            LINK_CHECKING,

            /** Updating the CURRENT user controlled movements.
            */
            UPDATE_CURRENT_PIECE_MOVE,

            /** Updating removal events on the segments.
            */
            UPDATE_REMOVALS,

            /** Updating the spawn of a non player piece.  May have multiple of these. */
            UPDATE_NONPLAYER_PIECE_SPAWN,

            /** State once we've set a boards up. */
            FINISHED_BOARD_INIT,

            /** Update the starting show of the board. */
            RUN_BOARD_STARTUP_DISP,

            /** Update board with display board functionality. */
            RUN_BOARD_DISP,
            
            /** Pushing pieces off the board. */
            UPDATE_BOARD_END,

            /** Finished with board update. */
            UPDATE_BOARD_FINISHED = EHandlerState.UPDATE_BOARD_END + 1,
        }

        /** Structure used to compute the states of the board. */
        private struct SUpdateState
        {
            /// <summary> Function identifier for the current state that we are in.</summary>
            public EHandlerState eFuncState;

            /// <summary> Function to update with for the given state, stored non static so it uses the state of the object instansiated.</summary>
            public DUpdateFunction dlUpdateFunc;

            /// <summary>
            /// This assigns both fields, so a reused state never keeps an old delegate paired with
            /// a new state id.
            /// </summary>
            public void Set( DUpdateFunction dlUpdate, EHandlerState eState )
            {
                dlUpdateFunc = dlUpdate;
                eFuncState = eState;
            }
        }

        /** State and method to use for setting up a spawnable object. */
        struct SSpawnHandler
        {
            /** Delegate for setting and spawning the piece. */
            public DHandleSpawning dlHandleSpawnFunc;

            /// <summary>
            /// This is the key that GetSpawnSetupMethod and GetSpawnUpdateMethod match on.
            /// </summary>
            public EControlTransformType eSpawnType;

            /** Values needed for the state, to remove magic numbers. */
            public void Set( DHandleSpawning dlFunc, EControlTransformType eType )
            {
                dlHandleSpawnFunc = dlFunc;
                eSpawnType = eType;
            }
        }

        private CBaseBoard m_clBoard;

        /// <summary> Removal events that happened on the board.</summary>
        private CRemovalEvents m_clStoreRemovals;
        private Hexcentric.EInputTypes m_eStoredInput;
        private CBaseHex m_clObjToSpawn;

        /// <summary>Whether open spots on the board are filled with display board pieces.</summary>
        private bool m_bShowBoard;
        public CDisplayBoard m_clDisplayBoardObj;
        
        /// <summary> Store the object manager for getting all of our ids and stuff.</summary>
        private CObjectManager m_clObjM;

        private CMoveChecker m_clMoveChecker;
        private CLinkFinder m_clLinkFinder;

        
        /// <summary>User controlled index of the last added piece.  This is the only
        /// piece that will reveal the puzzle.</summary>
        private SBoardLoc m_stCurrPiece;

        private CTimer m_clTimer;

        /// <summary>The current functioning state that the handler should be running.</summary>
        private SUpdateState m_stUpdate;
        /// <summary> Store original default update function if ever set over with other function. </summary>
        private DUpdateFunction m_dlDefaultUpdate;
        

        private CBaseBoard.DBoardTraverse m_dlBoardUpdateTraversal;
        

        private ArrayList m_clPieceSpawnings;

        private Random m_clRandGenerator;

        /// <summary>Store the old states so we can progress to returning back.</summary>
        private Stack m_clUpdateStates;

        /// <summary> Function to use for start up drawing in the level. </summary>
        private DRunStartupFunction m_dlRunStartup;

        private DSpawnPieceFunction m_dlSpawnPiece;
        private DHandleSpawning m_dlHandleSpawning;

        /// <summary> Method to use for handling when we are checking for links. </summary>
        private DUpdateFunction m_dlLinkChecking;


        /// <summary> Spawn setups to use for piece setup handling. </summary>
        private ArrayList m_clSpawnSetupFuncs;
        /// <summary> Spawn types use for handling a piece that is updating. </summary>
        private ArrayList m_clSpawnUpdateFuncs;

        /// <summary> Setup the showboard function. </summary>
        private DSetupShowboardFunction m_dlSetupShowboard;

        /// <summary> Distance from the board to use when spawning a new piece in if it is not a projection. </summary>
        private float m_fSelectedDistFromB;

        /// <summary> Transform type to use on pieces that are of CFallingSpawn.</summary>
        private CSetMove m_clFallingSpawn;
        /// <summary> Transform type to use on pieces that are of CScaleSpawn.</summary> 
        private CSetScale m_clScaleSpawn;

        /// <summary> Amount of time to use on the piece push-in.  0 for no push-in time.</summary>
        private float m_fPushInTime;

        private CParticleManagers m_clParticleMs;

        private CRemovalSetups m_clRemSetups;

        /// <summary> Piece creator. </summary>
        private CPieceGenerator m_clPieceGen;

        /// <summary> sound effects. </summary>
        private CBoardSounds m_clBoardSounds;
        /// <summary> Sound manager to play the sounds with. </summary>
        private CSoundManager m_clSoundM;

        /// <summary> rotation per second per input used for board rotations.</summary>
        private SInputSetupVals m_stBoardRotPerInput;

        /// <summary> update piece shading</summary>
        private CRunPieceRemShading m_clRunPieceRemShading;

        /// <summary> Particles coming off currently spawning piece. </summary>
        public CLightPiller m_clLightPiller;

        /// <summary> Object for handling a flashing show of which piece can go where. </summary>
        private CShowCanMove m_clDispPossibleMoves;
        
        /// <summary> Display the possible moves. </summary>
        private bool m_bDispPossibleMoves;

        /// <summary> 
        /// Start pushing all of the pieces off the board at the end of the board.
        /// </summary>
        /// <param name="eType"> Type of board traversal to use. </param>
        public void StartBoardEnd( CBaseBoard.ETraversalMethod eType )
        {
            // Set movements off gracefully
            m_dlBoardUpdateTraversal = m_clBoard.GetTraversalMethod( eType );

            SBoardLoc stLoc = new SBoardLoc( 0, 0 );
            CHexBoardSeg clSeg;
            do
            {
                clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );
                if ( null != clSeg && null != clSeg.m_clSegObj )
                {
                    // The movement and mesh modifier are cleared so that the shading and falling
                    // chain starts from a fresh transform on every piece.
                    clSeg.m_clSegObj.SetMovement( null );
                    clSeg.m_clSegObj.GSMeshMod = null;

                    // Every occupied segment is put at the start of the shading chain, so the
                    // whole board leaves through UpdateRemovals.
                    clSeg.m_eRem = ERemTypes.REM_START_SHADING;
                }
            } while ( m_clBoard.NextIndexStandard( ref stLoc ) );

            // UPDATE_BOARD_FINISHED is pushed so that the pop made by UpdateRemovals once every
            // piece is gone lands there. The current state is replaced and not saved.
            m_clUpdateStates.Push( this.GetUpdateState( EHandlerState.UPDATE_BOARD_FINISHED ) );
            m_stUpdate = this.GetUpdateState( EHandlerState.UPDATE_BOARD_END );
        }

        #region Update functions.

        /// <summary>
        /// Update the board that is being worked on.  Pushes pieces off the board in our traversal.
        /// </summary>
        private void UpdateBoardEnd()
        {
            // The show board is switched off during the end so that emptied slots are not refilled
            // with display pieces. The caller's setting is restored afterwards.
            bool bStoreShowSet = m_bShowBoard;
            m_bShowBoard = false;
            this.UpdateRemovals();
            m_bShowBoard = bStoreShowSet;
        }


        /// <summary>
        /// Update function once the board has ended.
        /// </summary>
        private void UpdateBoardFinished()
        {
        }
        #endregion

        /// <summary>
        /// Setup the board, because the objects are made for the board use.
        /// </summary>
        public virtual void StartBoard()
        {
            // Setup default traversal type or else we get start shading to never change
            //  off of this type traversal.
            m_dlBoardUpdateTraversal = m_clBoard.GetTraversalMethod( CBaseBoard.ETraversalMethod.RowLRTB );

            // The light pillar from any previous spawn is stopped before the board is cleared.
            m_clLightPiller.End();

			if ( null == m_clBoard )
			{
				throw new System.Exception("Attempted to start a null board." );
			}


			m_clBoard.ClearBoard();

            // Orientation is reset so that board rotations from the previous game do not carry
            // over.
            m_clBoard.GSOrient = new Vector3( 0, 0, 0 );

            if ( m_bShowBoard )
            {
				m_dlSetupShowboard.Invoke();
			}

            if ( null == m_dlRunStartup )
            {
                throw new System.Exception("null startup function used." );
            }

            // When the display board animates, startup is delayed until its pieces settle. Later
            // refills then use SetOpenToDisplayBoardAndState, which also pushes an animation
            // state.
            if ( m_clDisplayBoardObj.GUsesTranformMod )
            {
                m_stUpdate = this.GetUpdateState( EHandlerState.RUN_BOARD_STARTUP_DISP );

                // The plain fill above has already run. The swap affects only later refills.
                // SetShowboard puts the plain fill back, so calling it after StartBoard undoes
                // this swap.
                m_dlSetupShowboard = new DSetupShowboardFunction( this.SetOpenToDisplayBoardAndState );
            }
            else
            {
                m_dlRunStartup.Invoke();
            }
		}

        /// <summary> 
        /// Run the board to update the display board object and then at the point that transforms are finished
        /// run the base startup up function.
        /// </summary>
        private void RunBoardDispStartup()
        {
            // Startup runs once. StartupPlain replaces this state with FINISHED_BOARD_INIT, so the
            // check is not repeated.
            if ( this.UpdateStartupBoardDispTransMods( ) )
            {
                m_dlRunStartup.Invoke();
            }
        }

        /// <summary> Run the update function for handling when all of the pieces on the display board are moving. </summary>
        private void RunBoardDisp()
        {
            this.UpdateBoardDispTransMods();
        }

        /// <summary>
        /// Update the transform mods of all display board objects.  Return true if finished else false.
        /// </summary>
        /// <returns> false if not finished. </returns>
        virtual protected bool UpdateStartupBoardDispTransMods( )
        {
            bool bFinished = true;

            SBoardLoc stLoc = new SBoardLoc( 0, 0 );
            float fEllapsed = m_clTimer.EllapsedTime();
            do
            {
                CHexBoardSeg clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );
                // Only segments not holding a piece are updated. Display board pieces are placed
                // with that flag off, so game pieces are not advanced here.
                if ( null != clSeg && null != clSeg.m_clSegObj && !clSeg.m_bHoldsPiece )
                {
                    clSeg.m_clSegObj.Update( fEllapsed );
                    if( EHexMoveState.UPDATING == clSeg.m_clSegObj.GetMoveState() )
                    {
                        bFinished = false;
                    }
                }
            } while ( m_clBoard.NextIndexStandard( ref stLoc ) );

            return bFinished;
        }

        /// <summary>
        /// Update the transform mods off all of the display board pieces.
        /// </summary>
        virtual protected void UpdateBoardDispTransMods( )
        {
            bool bFinished = true;

            SBoardLoc stLoc = new SBoardLoc( 0, 0 );
            float fEllapsed = m_clTimer.EllapsedTime();
            do
            {
                CHexBoardSeg clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );
                if ( null != clSeg && null != clSeg.m_clSegObj && !clSeg.m_bHoldsPiece )
                {
                    clSeg.m_clSegObj.Update( fEllapsed );
                    if( EHexMoveState.UPDATING == clSeg.m_clSegObj.GetMoveState() )
                    {
                        bFinished = false;
                    }
                }
            } while ( m_clBoard.NextIndexStandard( ref stLoc ) );

            if ( bFinished )
            {
                // This pop pairs with the push made by StoreSetUpdate when the refill found an
                // open slot.
                this.PopState(); // use associated delegate to pop.
            }
        }

        /// <summary>
        /// Switchback to an earlier state.
        /// </summary>
        public void PopState()
        {
            // Stack.Pop throws InvalidOperationException on an empty stack, so every pop must
            // match an earlier push.
            m_stUpdate = (SUpdateState)m_clUpdateStates.Pop();
        }

        private void FinishedStartBoard()
        {
        }

		/// <summary>
		///  When updating the board, make sure to include rotations and shifts to the board idiot!
		/// </summary>
		public virtual void Update()
		{
            // Update particles regardless of who is calling the handler class
            m_clParticleMs.UpdateFlameM( m_clTimer.EllapsedTime() );
            m_clParticleMs.UpdateExplodeM( m_clTimer.EllapsedTime() );
            m_clParticleMs.UpdateSparkM( m_clTimer.EllapsedTime() );

            // update pillar of light coming off the hex.
            m_clLightPiller.Update( m_clTimer.EllapsedTime() );

			// Update transformations on the pieces on the board.
			this.UpdateBoardPieces();

            // Run all updates regardless of who is turning the cranks.
            m_stUpdate.dlUpdateFunc.Invoke();
		}

		/// <summary>
		/// Run plain functionality with the piece and input.
		/// </summary>
        protected void PlainUpdate()
		{
			// Update board state with rotates, and shifts.. and user controlled 
			// piece.
			this.UpdateInput();
		}
		
		/// <summary>
		/// Spawn method for a user controlled piece.  pushes the function 
		/// we should be using to update the current piece.
		/// Also don't spawn until we know there is a piece to be properly spawned.
		/// </summary>
		protected void RunHandleSpawn()
		{
			// SpawnPlain always finishes on the first call, so this state normally lasts one call.
			bool bFinished = m_dlSpawnPiece.Invoke();
			if ( bFinished )
			{
				if ( null != m_dlHandleSpawning )
				{
					// If no setup is registered for the spawn type, the piece is left with no
					// transform added.
					m_dlHandleSpawning.Invoke( ref m_stCurrPiece );
				}

                // Can't check for links no more... we need to be updating the hexes here.
                m_stUpdate = this.GetUpdateState( EHandlerState.UPDATE_CURRENT_PIECE_MOVE );
			}
		}

        /// <summary>
        /// Update the current piece moving function.
        /// </summary>
        protected void UpdateCurrPieceMove()
        {
            // The current location must hold a piece for the whole move. An empty segment throws
            // rather than leaving the state stuck.
            CBaseHex clHex = m_clBoard.GetSegContent( ref m_stCurrPiece );
            if( null == clHex )
            {
                throw new System.Exception("Attempted to update an invalid segment." );
            }

            clHex.Update( m_clTimer.EllapsedTime() );
            if( clHex.GetMoveState() == EHexMoveState.FINISHED )
            {
                this.PopState();
            }
        }

        /// <summary>
        /// For updating and user controlled piece the piece index that is passed.  Return true when finished.
        /// </summary>
        /// <param name="rPieceLoc"> Current place in board we are to update.</param>
        protected bool UpdatePieceMove( ref SBoardLoc rPieceLoc )
        {
            // The check is the same as in UpdateCurrPieceMove, but the caller learns about
            // completion from the return value instead of a pop, so this method can be stored as a
            // spawn update delegate.
            CBaseHex clHex = m_clBoard.GetSegContent( ref rPieceLoc );
            if( null == clHex )
            {
                throw new System.Exception("Attempted to update an invalid segment." );
            }

            clHex.Update( m_clTimer.EllapsedTime() );
            if( clHex.GetMoveState() == EHexMoveState.FINISHED )
            {
                return true;
            }

            return false;
        }
        #region Render

        /// <summary>
		/// All pieces need to be updated.
		/// </summary>
		/// <param name="clD3D"> Device to render to. </param>
        public virtual void Render( Device clD3D )
		{
            // The possible-move display is set just before the board renders and reset right
            // after, so it affects only this frame's draw and only in UPDATE_DEFAULT.
            if ( EHandlerState.UPDATE_DEFAULT == GHandlerState && m_bDispPossibleMoves )
            {
                m_clDispPossibleMoves.SetMoveToDisps( ref m_stCurrPiece, m_clMoveChecker, m_clBoard );
            }

			if ( null != m_clBoard )
			{
				m_clBoard.Render( clD3D );
			}

            if ( EHandlerState.UPDATE_DEFAULT == GHandlerState && m_bDispPossibleMoves )
            {
                m_clDispPossibleMoves.ResetMoveToDisps( m_clBoard );
            }

            // The light pillar is drawn only while the current location has an object. It is drawn
            // with the board's world matrix.
            CHexBoardSeg clSeg = m_clBoard.GetSeg( m_stCurrPiece.iC, m_stCurrPiece.iR );
            if ( null != clSeg && null != clSeg.m_clSegObj )
            {
                Matrix clWorld = m_clBoard.GSBoardTransformM.GMatrix;
                clSeg.m_clSegObj.GetBaseTransform().Translation.TransformCoordinate( clWorld );
                
                m_clLightPiller.Render( clD3D, clWorld );
            }

            // render what updateparticles stuff did.
            this.RenderParticles( clD3D );
		}


        /// <summary>
        /// Render the external particles.
        /// </summary>
        /// <param name="clD3D"> Device to render to. </param>
        private void RenderParticles( Device clD3D )
        {
            // Particle positions are in board space and are moved into world space with the board
            // transform.
            Matrix clTransform = m_clBoard.GetTransformMatrix();
            
            // run through the board and render the particles pieces that are there
            SBoardLoc stLoc = new SBoardLoc( 0, 0 );
            do
            {
                CHexBoardSeg clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );
                if ( null != clSeg && null != clSeg.m_clSegObj )
                {
                    if ( ERemTypes.REM_BURNING == clSeg.m_eRem )
                    {
                        Vector3 vTrans = clSeg.m_clSegObj.GetBaseTransform().Translation;
                        vTrans.TransformCoordinate( clTransform );
                        m_clParticleMs.RenderFlame( clSeg.m_clSegObj.GSParticleManagerID,
                                                    ref vTrans, clD3D );
                    }
                    else if ( ERemTypes.REM_EXPLODING == clSeg.m_eRem )
                    {
                        Vector3 vTrans = clSeg.m_clSegObj.GetBaseTransform().Translation;
                        vTrans.TransformCoordinate( clTransform );
                        m_clParticleMs.RenderExplosion( clSeg.m_clSegObj.GSParticleManagerID,
                                                        ref vTrans, clD3D, clSeg.m_clSegObj );
                    }
                    else
                    {
                        EObjectTypes eType = clSeg.m_clSegObj.Type;
                        if ( EObjectTypes.FIRE_ITEM == eType )
                        {
                            Vector3 vTrans = clSeg.m_clSegObj.GetBaseTransform().Translation;
                            vTrans.TransformCoordinate( clTransform );
                            // Fire items that are falling off the board stop drawing their flame.
                            if ( ERemTypes.REM_FALLING != clSeg.m_eRem )
                            {
                                m_clParticleMs.RenderFlame( clSeg.m_clSegObj.GSParticleManagerID,
                                                            ref vTrans, ((CFireItem)clSeg.m_clSegObj).GScaledDispP, clD3D );
                            }
                        }
                        else if ( EObjectTypes.BOMB_ITEM == eType )
                        {
                            if ( ERemTypes.REM_FALLING != clSeg.m_eRem )
                            {
                                Vector3 vTrans = clSeg.m_clSegObj.GetBaseTransform().Translation;
                                // The spark offset is added before the transform, so GSDistDraw is
                                // in board space.
                                vTrans += ((CBombItem)(clSeg.m_clSegObj)).GSDistDraw;
                                vTrans.TransformCoordinate( clTransform );
                                m_clParticleMs.RenderSpark( clSeg.m_clSegObj.GSParticleManagerID,
                                                            ref vTrans, ((CBombItem)(clSeg.m_clSegObj)).GScaledDispP, clD3D );
                            }
                        }// end else if Fuse spark particles
                    }// end else
                }// end valid checking
            } while ( m_clBoard.NextIndexStandard( ref stLoc ) );

            // Lighting is always left on after particles are drawn, whatever state the particle
            // renderers left behind.
            clD3D.RenderState.Lighting = true;
        }// RenderParticles.
        #endregion

        #region Input
        /// <summary>
		/// Pass Input.
		/// </summary>
		/// <param name="eInput"> Input to store until the next update. </param>
        public virtual void PassInput( Hexcentric.EInputTypes eInput )
		{
            // Only the first input between two updates is kept. Later inputs are dropped until
            // UpdateInput clears the slot.
            if ( EInputTypes.NO_INPUT == m_eStoredInput )
            {
				m_eStoredInput = eInput;
            }
		}
		#endregion

		#region Updating
        /// <summary>
        /// Store the board to work on, clearing the previous one.
        /// </summary>
        /// <param name="clBoard">Board to use in update functions.</param>
        /// <param name="clObjM">Manager with methods for creating piece. </param>
        public virtual void PassBoard( CBaseBoard clBoard, CObjectManager clObjM )
        {
			if ( null != m_clBoard )
			{
				m_clBoard.ClearBoard();
            }
	
			m_clBoard = clBoard;
    	
			m_clObjM = clObjM;
        }

        /// <summary>
        /// Get the board.
        /// </summary>
        /// <returns> Constant board reference. </returns>
        public CBaseBoard GetBoard()
        {
            return m_clBoard;
        }

        /// <summary>
        /// Get the object manager.
        /// </summary>
        /// <returns> board owner's object manager. </returns>
        public  CObjectManager GetObjectManager()
        {
            return m_clObjM;
		}

		/// <summary>
		/// Method for getting the amount of time to wait between inputs.
		/// </summary>
		/// <param name="eType"> Input type to get the time for. </param>
		/// <returns> Time to wait. </returns>		
		virtual protected double InputEventTime( EInputTypes eType )
		{
			return 0.0;
		}	


		/// <summary>
		/// Update the currently stored input.
		/// </summary>
		virtual protected void UpdateInput()
		{
			// The board rotation branches do not return. Those inputs fall through to
			// MoveCurrPiece and are cleared at the end like any other input.
			if ( EInputTypes.NO_INPUT == m_eStoredInput )
			{
				return;
			}

			// board rotation method calls.
			if ( EInputTypes.ROTATE_BOARD_LEFT == m_eStoredInput )
			{
                m_clBoard.GSOrient = m_clBoard.GSOrient + m_stBoardRotPerInput.stLRWorldRotS;
			}
			else if ( EInputTypes.ROTATE_BOARD_RIGHT == m_eStoredInput )
			{
                m_clBoard.GSOrient = m_clBoard.GSOrient - m_stBoardRotPerInput.stLRWorldRotS;
			}
			else if ( EInputTypes.ROTATE_BOARD_UP == m_eStoredInput )
			{
                m_clBoard.GSOrient = m_clBoard.GSOrient - m_stBoardRotPerInput.stUDWorldRotS;
			}
			else if ( EInputTypes.ROTATE_BOARD_DOWN == m_eStoredInput )
			{
                m_clBoard.GSOrient = m_clBoard.GSOrient + m_stBoardRotPerInput.stUDWorldRotS;
			}

			// Run method to set the piece if neccessary.			 
			if ( EInputTypes.SET_HEX_PIECE == m_eStoredInput )
			{
				// The input is cleared before the push because PushPieceIntoSlot changes the
				// update state.
				m_eStoredInput = EInputTypes.NO_INPUT;
                m_clBoardSounds.PlaySound( EInputTypes.SET_HEX_PIECE, m_clSoundM );
                this.PushPieceIntoSlot();
				return;
			}

			// Rotate piece if neccessary.
			if ( EInputTypes.ROT_HEX_LEFT == m_eStoredInput || 
				 EInputTypes.ROT_HEX_RIGHT == m_eStoredInput )
			{
                // Both rotation directions play the same sound.
                m_clBoardSounds.PlaySound( EInputTypes.ROT_HEX_RIGHT, m_clSoundM );
                this.RotateCurrPiece( m_eStoredInput );
				m_eStoredInput = EInputTypes.NO_INPUT;
				return;
			}
            
			// else test for moving the current piece
            if ( this.MoveCurrPiece( m_eStoredInput ) )
            {
                // The move sound plays only when the piece actually moved, so repeated blocked
                // moves stay silent.
                m_clBoardSounds.PlaySound( EInputTypes.MOVE_HEX_RIGHT, m_clSoundM );
            }

            // each input should only get tested once and ignored after that.
            m_eStoredInput = EInputTypes.NO_INPUT;
		}// end update input
        #endregion

		#region User Controlled Movement/Placement

		/// <summary>
		/// Rotate the current piece in the given direction.. either left or right.
		/// We're assuming that they are only inputted rot_left or rot_right. because
		/// they should be.  If not we just may get confuzled.
		/// </summary>
		/// <param name="eRot"> Direction to rotate. </param>
		private void RotateCurrPiece( Hexcentric.EInputTypes eRot )
		{
            // Any input other than ROT_HEX_LEFT rotates the same way as ROT_HEX_RIGHT.
            if ( EInputTypes.ROT_HEX_LEFT == eRot )
            {
                m_clBoard.RotateHex( m_stCurrPiece.iC, m_stCurrPiece.iR, false );
            }
            else
            {
                m_clBoard.RotateHex( m_stCurrPiece.iC, m_stCurrPiece.iR, true );
            }
		}// end rotate current piece

		/// <summary>
		/// t can be any of the legal move values.. .
		/// returns false if no move was available in the direction.
		/// </summary>
		/// <param name="eMoveDir"> Direction to move. </param>
		/// <returns> true if the piece was moved. </returns>
        private bool MoveCurrPiece( Hexcentric.EInputTypes eMoveDir )
		{
			// MovePossible fills in the target location, and it is used only when the move is
			// allowed.
			SBoardLoc stNewLoc = new SBoardLoc();

			// Ask if a movement is allowed and get the new index.
			// There is a constant input beeping sound if you try to spam movements.. this is to reduce it.
			if ( m_clMoveChecker.MovePossible( eMoveDir, ref m_stCurrPiece, ref stNewLoc ) )
			{
				// Swap segments if true.
				m_clBoard.SwapSegments( m_stCurrPiece.iC, m_stCurrPiece.iR, stNewLoc.iC, stNewLoc.iR );

				// Switch our reference of the current piece to the new index.
				m_stCurrPiece = stNewLoc;

				// Shift piece up on y because of the swap.
				CHexBoardSeg clSeg = m_clBoard.GetSeg( m_stCurrPiece.iC, m_stCurrPiece.iR );
				// The swapped-in piece is raised to the selection height at its new location.
				clSeg.m_clSegObj.GetBaseTransform().TransY = m_fSelectedDistFromB;
                return true;
			}
            return false;
		}
		#endregion// end movement con

		#region Static manipulation of user controlled piece.


		/// <summary>
		/// Push the current piece raised off the board into the board.
		/// </summary>
		private void PushPieceIntoSlot()
		{
            // The three pushes run in reverse: LINK_CHECKING runs first, then WAITING_FOR_SPAWN,
            // then the state that was current when the piece was set. Any path out of the push-in
            // must pop exactly once to reach LINK_CHECKING.
            m_clUpdateStates.Push( m_stUpdate );
            m_clUpdateStates.Push( this.GetUpdateState( EHandlerState.WAITING_FOR_SPAWN ) );
            m_clUpdateStates.Push( this.GetUpdateState( EHandlerState.LINK_CHECKING ) );


            CBaseHex clUserPiece = m_clBoard.GetSegContent( ref m_stCurrPiece );
            // Magic pieces are handled before the push-in starts, while the piece is still at the
            // current location.
            if ( EObjectTypes.MAGIC_PIECE == clUserPiece.Type )
            {
                this.SetMagicPiece( m_stCurrPiece, clUserPiece );
            }

            // The comparison is exact, so only a push-in time of 0 snaps the piece down.
            // SetPushInTime clamps negative times to 0 for this reason. In that case the pop moves
            // straight into LINK_CHECKING and no movement is run.
            if ( 0.0f == m_fPushInTime )
            {
                clUserPiece.GetBaseTransform().TransY = 0;
                this.PopState();
                return;
            }

            // Setup and transform to run not just assign the strait move.
            Vector3 vEnd = new Vector3( 0, -m_fSelectedDistFromB, 0 );
            // The end point is the current translation lowered by the selection distance. For
            // example, a translation of (2, 1.5, 4) with a distance of 1.5 gives an end of (2, 0,
            // 4).
            vEnd += clUserPiece.GetBaseTransform().Translation;
            CTransformMod clMod = new CTransformMod();
            clMod.SetType( ETransformModType.Translate );
            Vector3 vTrans = clUserPiece.GetBaseTransform().Translation;
            clMod.Set( ref vTrans, ref vEnd, m_fPushInTime );
            
            // UPDATE_CURRENT_PIECE_MOVE replaces the current state without a push. When this
            // movement reports FINISHED, its pop is the one that enters LINK_CHECKING.
            clUserPiece.SetMovement( clMod );

			// after we set the piece we also need to wait for there not to be links... (until we push in our piece).
            m_stUpdate = this.GetUpdateState( EHandlerState.UPDATE_CURRENT_PIECE_MOVE );
		}
		#endregion // end User controlled piece 2

		#region Checking links
		/// <summary>
		/// Check for setting up the removals.
		/// </summary>
		private void CheckForSetupRemovals()
		{
            // Linked segments are marked during the search, so ResetSegLinks runs last, after both
            // SetupRemovalPieces and DecPlacementReqPieces have read them.
            if ( m_clLinkFinder.SearchForLinks( ref m_stCurrPiece, m_clBoard ) )
            {
                this.SetupRemovalPieces();
            }
            else
            {
                this.PopState();
            }
            
            // Placement requirements count down once for every piece set, whether or not links
            // were found.
            this.DecPlacementReqPieces();
            m_clBoard.ResetSegLinks();
		}// end CheckForSetupRemovals

        /// <summary>
        /// Decrement any current placement requirements on pieces along with 
        /// signaling when their is no reqs.
        /// </summary>
        private void DecPlacementReqPieces()
        {
            // This uses a full standard-order sweep, and only placement-requirement pieces are
            // affected.
            SBoardLoc stLoc = new SBoardLoc( 0, 0 );

            CHexBoardSeg clSeg;
            do
            {
                clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );
                if ( null != clSeg && null != clSeg.m_clSegObj &&
                     EObjectTypes.PLACEMENT_REQ_PIECE == clSeg.m_clSegObj.Type )
                {
                    ((CPlacementReqPiece)(clSeg.m_clSegObj)).DecReq();
                }
            } while ( m_clBoard.NextIndexStandard( ref stLoc ) );


        }// DecPlacementReqPieces.

		#endregion

		#region Store Spawnning objects
		/// <summary>
		/// Add a moving spawn handler to the collection of types we can handle.
		/// </summary>
		/// <param name="clFalling">Object to store.</param>
		private void AddMovingSpawnHandler( CSetMove clFalling )
		{
            // The setup delegate reads this field when it runs, so the latest object of this type
            // is the one used.
            m_clFallingSpawn = clFalling;

            SSpawnHandler stHandler = new SSpawnHandler();
            // The setup and the per-frame update are registered as a pair under the same transform
            // type, in separate lists.
            stHandler.Set( new DHandleSpawning( this.SpawnMoving ), EControlTransformType.ControlMove );
            m_clSpawnSetupFuncs.Add( stHandler );

            SSpawnHandler stUpdate = new SSpawnHandler();
            stUpdate.eSpawnType = EControlTransformType.ControlMove;
            stUpdate.dlHandleSpawnFunc = new DHandleSpawning( this.UpdatePieceMove );
            m_clSpawnUpdateFuncs.Add( stUpdate );
		}// AddMovingSpawnHandler.


		/// <summary>
		/// Add a scaling spawn handler to the collection of types we can handle.
		/// </summary>
		/// <param name="clScaling">Object to store.</param>
		private void AddScalingSpawnHandler( CSetScale clScaling )
		{
            m_clScaleSpawn = clScaling;
			
            SSpawnHandler stHandler = new SSpawnHandler();
			stHandler.Set( new DHandleSpawning( this.SetSpawnScaling ),
					       EControlTransformType.ControlScale );
			m_clSpawnSetupFuncs.Add( stHandler );

			SSpawnHandler stUpdate = new SSpawnHandler();
			stUpdate.eSpawnType = EControlTransformType.ControlScale;
			stUpdate.dlHandleSpawnFunc = new DHandleSpawning( this.UpdatePieceMove );
			m_clSpawnUpdateFuncs.Add( stUpdate );
		}
        #endregion

        #region Spawn Setups

		/// <summary>
		/// Method for adding a handler for what type we should use when spawning in a new piece.
		/// </summary>
		/// <param name="clSpawnObj">Identifies the type to use.</param>
		public void AddSpawnType( CCreateTransformMod clSpawnObj )
		{
			// Transform types other than ControlScale and ControlMove are ignored.
			if ( EControlTransformType.ControlScale == clSpawnObj.GType )
			{
				this.AddScalingSpawnHandler( (CSetScale)clSpawnObj );
			}
			else if ( EControlTransformType.ControlMove == clSpawnObj.GType )
			{
				this.AddMovingSpawnHandler( (CSetMove)clSpawnObj );
			}
		}// AddSpawnType.

		/// <summary>
		/// Reference to teh removal setup objects.  This is set by the levels.
		/// </summary>
		/// <param name="clStore">Objects to store.</param>
		public void StoreRemovalSetups( CRemovalSetups clStore )
		{
			m_clRemSetups = clStore;
		}// StoreRemovalSetups.

		/// <summary>
		/// This does nothing. The handler idles here until SpawnPiece is called.
		/// </summary>
		virtual protected void WaitingForSpawn()
		{
		}
		#endregion

		#region Update NonPlayerPieceSpawnings
        /// <summary>
        /// Method to tell if the NPP board state is currently running.
        /// </summary>
        /// <returns> State </returns>
        public bool IsRunningNPPSpawn()
        {
            return ( m_clPieceSpawnings.Count > 0 );
        }

        /// <summary>
        /// Update the non player piece spawning management.
        /// </summary>
        virtual protected void UpdateNPPSpawns()
        {
            if ( 0 == m_clPieceSpawnings.Count )
            {
                return;
            }
            
            for( int i = 0; i < m_clPieceSpawnings.Count; i++ )
            {
                SSRunSpawn stTemp = (SSRunSpawn)m_clPieceSpawnings[i];
                // An entry with no update delegate is dropped at once. Otherwise it stays queued
                // until its delegate returns true.
                if ( null == stTemp.dlSpawnMethod || stTemp.dlSpawnMethod.Invoke( ref stTemp.stLoc ) )
                {
                    // RemoveAt shifts later entries down, so the index is decreased to visit the
                    // entry that moved into this slot.
                    m_clPieceSpawnings.RemoveAt(i);
                    
                    // Set index back one so we don't skip the next element.
                    i--;
                }
            }// end for

            if ( 0 == m_clPieceSpawnings.Count )
            {
                // The pop pairs with the single push made by SpawnNewPiece when the first spawn
                // was queued.
                this.PopState();
            }
        }// end UpdateNPPSpawns.
        #endregion

        /// <summary>
        /// Removal events of the board.
        /// </summary>
        public CRemovalEvents GSRemovalEvents
        {
            get { return m_clStoreRemovals; } 
            set { m_clStoreRemovals = value; }
        }


        /// <summary>
        /// Sound effects of the board.
        /// </summary>
        public CBoardSounds GSBoardSounds
        {
            get { return m_clBoardSounds; } 
            set { m_clBoardSounds = value; }
        }

		/// <summary>
		/// Method for handling when a piece should be spawned onto the board.
		/// Presumes that we want to spawn at the current piece location.
		/// </summary>
		/// <param name="clObjToSpawn"> Object to spawn into board. </param>
		/// <param name="rBoardLoc"> index to be placed at. </param>
		/// <param name="eSpawnType"> Method by which the piece should be spawned in. </param>
        private void SpawnNewCurrPiece( CBaseHex clObjToSpawn, ref SBoardLoc rBoardLoc,
                                        EControlTransformType eSpawnType )
        {
            // A null setup, when no handler is registered for the type, is allowed. RunHandleSpawn
            // skips it.
            m_dlHandleSpawning = this.GetSpawnSetupMethod( eSpawnType );

            m_clObjToSpawn = clObjToSpawn;
            m_stCurrPiece = rBoardLoc;

            // The spawn runs immediately rather than through SPAWNING_CURRENT_PIECE. It replaces
            // the current state with UPDATE_CURRENT_PIECE_MOVE, and its pop resumes the state
            // below.
            this.RunHandleSpawn();
        }

		/// <summary>
		/// Method for handling when a piece should be spawned onto the board.
		/// Presumes that this piece object is a new player controlled object.
		/// </summary>
		/// <param name="clObjToSpawn">Object to spawn into board.</param>
		/// <param name="rBoardLoc">index to be placed at.</param>
        /// <param name="eSpawnType"> Transform type to use.. just use NONE for normal instant appearances.</param>
        public void SpawnNewPiece( CBaseHex clObjToSpawn, ref SBoardLoc rBoardLoc,
                                   EControlTransformType eSpawnType )
        {
            m_clBoard.GetSeg( rBoardLoc.iC, rBoardLoc.iR );

            // assume it's valid because we should be checking ... always...
            // wait until runstuff is finished to break apart trans and non_trans pieces.
            m_clBoard.SetPiece( rBoardLoc.iC, rBoardLoc.iR, clObjToSpawn, true, true );

            SSRunSpawn stHolder = new SSRunSpawn();
            stHolder.stLoc = rBoardLoc;
            DHandleSpawning dlSetup = this.GetSpawnSetupMethod( eSpawnType );
            if ( null != dlSetup )
            {
                dlSetup.Invoke( ref rBoardLoc );
            }
            // The update delegate may be null for an unregistered type. UpdateNPPSpawns then drops
            // the entry on its first pass.
            stHolder.dlSpawnMethod = this.GetSpawnUpdateMethod( eSpawnType );

            // store so we can start after shading.
            if ( EHandlerState.UPDATE_NONPLAYER_PIECE_SPAWN != m_stUpdate.eFuncState )
            {
                // The state is pushed only for the first queued spawn. Later spawns join the list,
                // so one pop ends them all.
                this.StoreSetUpdate( EHandlerState.UPDATE_NONPLAYER_PIECE_SPAWN );
            }

            m_clPieceSpawnings.Add( stHolder );
        } // end SpawnNewPiece.

        /// <summary>
        /// Method for handling when a piece should be spawned onto the board.
        /// </summary>
        /// <param name="clObjToSpawn">Object to spawn into board.</param>
        /// <param name="rBoardLoc">index to be placed at.</param>
        /// <param name="eSpawnType"> Method to use to spawn in a piece.</param>
        /// <param name="bAsCurrentPiece">TRUE -> current player piece; FALSE -> other object.</param>
        public void SpawnPiece( CBaseHex clObjToSpawn, ref SBoardLoc rBoardLoc, EControlTransformType eSpawnType,
                                bool bAsCurrentPiece )
        {
            if ( bAsCurrentPiece )
            {
                this.SpawnNewCurrPiece( clObjToSpawn, ref rBoardLoc, eSpawnType );
                    

                // The pillar waits as long as the spawn transform takes. That time is 0 for types
                // with no registered transform.
                m_clLightPiller.GSTimeWait.GSTimeWait = this.GetSpawnTime( eSpawnType );
                m_clLightPiller.Start();
                Vector3 vPos = m_clBoard.GetWorldPos( rBoardLoc.iC, rBoardLoc.iR );
                m_clLightPiller.m_clDisp.Transform.AbsTrans( vPos.X, vPos.Y, vPos.Z );
            }
            else
            {
                this.SpawnNewPiece( clObjToSpawn, ref rBoardLoc, eSpawnType );
            }
        }// end SpawnPiece.

        /// <summary>
        /// Get the spawn time of the given type from a created spawn obj.
        /// </summary>
        /// <param name="eType"> Type to look for. </param>
        /// <returns> time </returns>
        private float GetSpawnTime( EControlTransformType eType )
        {
            if ( EControlTransformType.ControlMove == eType )
            {
                return m_clFallingSpawn.GTime;
            }
            else if ( EControlTransformType.ControlScale == eType )
            {
                return m_clScaleSpawn.GTime;
            }

            // Any other transform type has no spawn time.
            return 0.0f;
        }

        #region Removal Updates
        /// <summary>
        /// Update the removal setups.
        /// </summary>
        protected virtual void UpdateRemovals()
        {
            bool bMoreRemovals = false;
            bool bDirtyBoard = false;
            SBoardLoc stLoc = new SBoardLoc( 0, 0 );
            // Segments are visited in the order given by m_dlBoardUpdateTraversal rather than the
            // standard index order. StartBoard and StartBoardEnd set that order.
            do
            {
                CHexBoardSeg clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );
                if ( null != clSeg && null != clSeg.m_clSegObj )
                {
                    CBaseHex clObj = clSeg.m_clSegObj;

                    // Each call advances a segment by at most one step through its chain. For
                    // example, shading goes START_SHADING, then UPDATE_SHADING, then
                    // START_FALLING, then FALLING, then REMOVE. The other chains go through
                    // START_EXPLODE, START_BURNING or START_MELTING, then the matching running
                    // state, then REMOVE.
                    if ( ERemTypes.REM_START_SHADING == clSeg.m_eRem )
                    {
                        m_clRunPieceRemShading.SetHex( clObj );

                        clSeg.m_eRem = ERemTypes.REM_UPDATE_SHADING;

                        bMoreRemovals = true;
                    }
                    else if ( ERemTypes.REM_UPDATE_SHADING == clSeg.m_eRem )
                    {
                        clObj.Update( m_clTimer.EllapsedTime() );
                        if ( clObj.GMeshModFinished )
                        {
                            clSeg.m_eRem = ERemTypes.REM_START_FALLING;
                        }

                        bMoreRemovals = true;
                    }
                    else if ( ERemTypes.REM_START_FALLING == clSeg.m_eRem )
                    {
                        this.SetMovingRemoval( clSeg.m_clSegObj );
                        clSeg.m_eRem = ERemTypes.REM_FALLING;

                        m_clBoardSounds.PlaySound( ERemTypes.REM_START_FALLING, m_clSoundM, false );


                        bMoreRemovals = true;
                    }
                    else if ( ERemTypes.REM_FALLING == clSeg.m_eRem )
                    {
                        if ( EHexMoveState.FINISHED == clObj.GetMoveState() )
                        {
                            clSeg.m_eRem = ERemTypes.REM_REMOVE;
                        }
                        else
                        {
                            clObj.Update( m_clTimer.EllapsedTime() );
                            bMoreRemovals = true;
                        }
                    }
                    else if ( ERemTypes.REM_START_EXPLODE == clSeg.m_eRem )
                    {
                        this.SetExplodingRemoval( clSeg.m_clSegObj );
                        clSeg.m_eRem = ERemTypes.REM_EXPLODING;

                        m_clBoardSounds.PlaySound( ERemTypes.REM_START_EXPLODE, m_clSoundM );
                        

                        // Find an explosion manager and shoot it!
                        clObj.GSParticleManagerID = m_clParticleMs.GetManagerID(CBaseParticles.EParticleTypes.ExplosionParticles );
                        m_clParticleMs.Start( CBaseParticles.EParticleTypes.ExplosionParticles,
                                              clObj.GSParticleManagerID );
                        
                        bMoreRemovals = true;
                    }
                    else if ( ERemTypes.REM_EXPLODING == clSeg.m_eRem )
                    {
                        if ( EHexMoveState.FINISHED == clObj.GetMoveState() )
                        {
                            clSeg.m_eRem = ERemTypes.REM_REMOVE;
                        }
                        else
                        {
                            clObj.Update( m_clTimer.EllapsedTime() );
                            bMoreRemovals = true;
                        }
                    }
                    else if ( ERemTypes.REM_START_BURNING == clSeg.m_eRem )
                    {
                        this.SetBurningRemoval( clSeg.m_clSegObj );
                        clSeg.m_eRem = ERemTypes.REM_BURNING;

                        bMoreRemovals = true;

                        // Start up the flame particles off the object.
                        clObj.GSParticleManagerID = m_clParticleMs.GetManagerID( CBaseParticles.EParticleTypes.FlameParticles );

                        m_clBoardSounds.PlaySound( ERemTypes.REM_START_BURNING, m_clSoundM );
                    }
                    else if ( ERemTypes.REM_BURNING == clSeg.m_eRem )
                    {
                        if ( EHexMoveState.FINISHED == clObj.GetMoveState() )
                        {
                            clSeg.m_eRem = ERemTypes.REM_REMOVE;
                        }
                        else
                        {
                            clObj.Update( m_clTimer.EllapsedTime() );
                            bMoreRemovals = true;
                        }
                    }
                    else if ( ERemTypes.REM_START_MELTING == clSeg.m_eRem )
                    {
                        this.SetMeltingRemoval( clSeg.m_clSegObj );
                        clSeg.m_eRem = ERemTypes.REM_MELTING;

                        bMoreRemovals = true;
                    }
                    else if ( ERemTypes.REM_MELTING == clSeg.m_eRem )
                    {
                        if ( EHexMoveState.FINISHED == clObj.GetMoveState() )
                        {
                            clSeg.m_eRem = ERemTypes.REM_REMOVE;
                        }
                        else
                        {
                            clObj.Update( m_clTimer.EllapsedTime() );
                            bMoreRemovals = true;
                        }
                    }
                    
                    // This check is separate from the chain above, so a segment that reaches
                    // REM_REMOVE during this pass is cleared in the same pass.
                    if ( ERemTypes.REM_REMOVE == clSeg.m_eRem )
                    {
                        // We only want to remove the beginning steel hex when we've reached
                        // the final melting part.
                        if ( EObjectTypes.ACID_ITEM == clSeg.m_clSegObj.Type &&
                             ((CAcidItem)clSeg.m_clSegObj).ReadyToMelt() )
                        {
                            // Only an acid item that reports ReadyToMelt invalidates its segment.
                            // Every other removal leaves the slot valid for new pieces.
                            clSeg.m_bValid = false;
                        }
                        
                        // The holds-piece flag is passed as false here, and the segment's removal
                        // state is reset to REM_NONE so that it can start a new chain later.
                        m_clBoard.SetPiece( stLoc.iC, stLoc.iR, null, false, true );
                        clSeg.m_eRem = ERemTypes.REM_NONE;


                        bDirtyBoard = true;
                    }
                }// end if valid segment and valid content
            } while ( m_dlBoardUpdateTraversal.Invoke( ref stLoc ) );

            // Restart is called once per pass, after every segment that started shading in this
            // pass has been handed over with SetHex.
            m_clRunPieceRemShading.Restart();

            // The pop happens only on a pass in which no segment is still progressing. Until then
            // UpdateRemovals stays the current state.
            if ( !bMoreRemovals )
            {
                this.PopState();
            }
            

            // Run showboard after everything is setup.
            if ( !bMoreRemovals && bDirtyBoard && m_bShowBoard )
            {
                // The refill runs only on the final pass, and only if that same pass removed
                // something. It runs after the pop, so a RUN_BOARD_DISP state pushed by the refill
                // sits on top of the state that was just resumed.
                m_dlSetupShowboard.Invoke();
            }
        }// end UpdateRemovals.
        #endregion

        #region Check For Link

        /// <summary>
        /// Search the board for the removal pieces.
        /// </summary>
        virtual protected void SetupRemovalPieces()
        {
            bool bMoreRemovals = false;
            

            CLinkedEffects clLinkEffects = new CLinkedEffects();
            m_clLinkFinder.CheckForLinkEffects( clLinkEffects, m_clBoard );
            
            
            // Store the number of pieces we've removed this round for any link requirements.
            m_clStoreRemovals.m_iNumPiecesRemovedByLinks = clLinkEffects.m_iNumPieces;

            // Store the piece effects for attacking another player (or other bless curse ...)
            m_clStoreRemovals.StoreAttackEvents( clLinkEffects.m_aAttackEventCounts );

            
            // Fire links are handled first so that burning pieces already carry a removal state.
            // The marking loop below touches only REM_NONE segments and would otherwise switch
            // them to shading.
            if ( clLinkEffects.ContainsFireEvent() )
            {
                if ( this.SetBurningLinks( clLinkEffects ) )
                {
                    bMoreRemovals = true;
                }
                // Steel melting runs after the burn marking because HandleSteelMelt counts
                // neighbors in REM_BURNING or REM_START_BURNING.
                if ( this.SetMeltingSteels() )
                {
                    bMoreRemovals = true;
                }
            }
            

            SBoardLoc stLoc = new SBoardLoc( 0, 0 );
            do
            {
                // Only linked segments still in REM_NONE are marked, so pieces already set to burn
                // keep that state. A link-requirement piece that falls short is left in place and
                // flags m_bLinkRegNotMet instead.
                CHexBoardSeg clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );

                if ( null != clSeg && null != clSeg.m_clSegObj && clSeg.m_clSegObj.HasAnyLink() && 
                     ERemTypes.REM_NONE == clSeg.m_eRem )
                {
                    if ( EObjectTypes.LINK_REQ_PIECE == clSeg.m_clSegObj.Type )
                    {
                        if ( ((CLinkReqPiece)clSeg.m_clSegObj).MeetsReq( m_clStoreRemovals.m_iNumPiecesRemovedByLinks ) )
                        {
                            clSeg.m_eRem = ERemTypes.REM_START_SHADING;
                            bMoreRemovals = true;
                        }
                        else
                        {
                            m_clStoreRemovals.m_bLinkRegNotMet = true;
                        }
                    }
                    else
                    {
                        clSeg.m_eRem = ERemTypes.REM_START_SHADING;
                        bMoreRemovals = true;
                    }
                }
            } while ( m_clBoard.NextIndexStandard( ref stLoc ) );

            if ( bMoreRemovals )
            {
                // UPDATE_REMOVALS replaces LINK_CHECKING without a push. When UpdateRemovals finds
                // nothing left, its pop resumes the state below LINK_CHECKING, which after a
                // placement is WAITING_FOR_SPAWN.
                m_stUpdate = this.GetUpdateState( EHandlerState.UPDATE_REMOVALS );
                // One link is counted per round that starts removals, however many pieces the
                // round removes.
                m_clStoreRemovals.m_iNumLinks++;
                // This count runs right after marking, while every affected segment is still in a
                // REM_START_* state, which is the only kind of state CheckForEventRemovals counts.
                this.CheckForEventRemovals();
            }
            else
            {
                // With no removals the link check state is popped here. CheckForSetupRemovals pops
                // only when no links were found, so every path leaves exactly one pop.
                this.PopState();
            }
            
            // Mystery checks run after every neighbor has its removal state for this round. They
            // run even when no removal was started.
            this.CheckMysteryPieces();
        }// end SetupRemovalPieces.

        /// <summary>
        /// Search for pieces in burning links.
        /// </summary>
        /// <param name="clEffects"> Already created link effects object. </param>
        /// <returns> TRUE -> found burning pieces. FALSE -> no pieces to burn. </returns>
        public bool SetBurningLinks( CLinkedEffects clEffects )
        {
            bool bFoundBurnings = false;
            
            SBoardLoc stLoc = new SBoardLoc( 0, 0 );
            do
            {
                CHexBoardSeg clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );

                if ( null != clSeg && null != clSeg.m_clSegObj &&
                     clSeg.m_clSegObj.HasAnyLink() && this.HandlePieceInBurnLink( clEffects, ref stLoc, clSeg ) )
                {
                    bFoundBurnings = true;
                }
            } while ( m_clBoard.NextIndexStandard( ref stLoc ) );

            return bFoundBurnings;
        }// end SetBurningLinks

        /// <summary>
        /// Setup all of the steel pieces which have eligable links.
        /// </summary>
        /// <returns> TRUE -> found steel pieces to melt. </returns>
        private bool SetMeltingSteels()
        {
            bool bFoundMelts = false;

			SBoardLoc stLoc = new SBoardLoc( 0, 0 );
			do
			{
                CHexBoardSeg clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );

                // Only valid steel segments are checked, against neighbors already marked as
                // burning.
                if ( null != clSeg && clSeg.m_bValid && null != clSeg.m_clSegObj &&
                     EObjectTypes.STEEL_PIECE == clSeg.m_clSegObj.Type &&
                     this.HandleSteelMelt( ref stLoc, clSeg ) )
				{
					bFoundMelts = true;
				}// end if valid seg test
			} while ( m_clBoard.NextIndexStandard( ref stLoc ) );

            return bFoundMelts;
        }// end SetMeltingSteels

		/// <summary>
		/// Run the check for the red Mystery Pieces next to segments which are being removed.
		/// </summary>
		private void CheckMysteryPieces()
		{
			SBoardLoc stLoc = new SBoardLoc( 0, 0 );
			do
			{
				CHexBoardSeg clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );
                
                // A mystery piece is checked only while its segment is valid.
                if ( null != clSeg && clSeg.m_bValid && null != clSeg.m_clSegObj &&
                     EObjectTypes.MYSTERY_PIECE == clSeg.m_clSegObj.Type )
				{
                    this.HandleMysteryPieceCheck( ref stLoc, clSeg );
				}
			} while ( m_clBoard.NextIndexStandard( ref stLoc ) );
		}// end CheckMysteryPieces.

        #endregion
        #region Spawning
		/// <summary>
		/// Spawn a plain piece up to a given height.
		/// </summary>
		/// <returns>Returns true once the piece is finished.</returns>
		virtual protected bool SpawnPlain()
		{
			CHexBoardSeg clSeg;

			clSeg = m_clBoard.GetSeg( m_stCurrPiece.iC, m_stCurrPiece.iR );

			// The piece is placed at the current location and raised to the selection height in
			// one step, so this spawn always finishes at once.
			m_clBoard.SetPiece( m_stCurrPiece.iC, m_stCurrPiece.iR, m_clObjToSpawn, true, true );
			clSeg.m_clSegObj.GetBaseTransform().TransY = m_fSelectedDistFromB;

			return true;
        }// end SpawnPlain

        /// <summary>
        /// Method for swapping out a piece that currently exists... if it exists we be setting
        /// the new hex to not have have collidable.
        /// </summary>
        /// <param name="eType">Type of piece to make</param>
        /// <param name="rLoc">location of piece to swap out.</param>
        public virtual void SwapOutPiece( EObjectTypes eType, ref SBoardLoc rLoc )
        {
            // Either spawn new piece with original setting or start sliding again.
            CBaseHex clObj = m_clPieceGen.GenerateType( eType, m_clObjM );
            CHexBoardSeg clSeg = m_clBoard.GetSeg( rLoc.iC, rLoc.iR );

            // The existing piece's base values are copied before it is replaced, so the location
            // must already hold a piece.
            clObj.CopyBaseVals( clSeg.m_clSegObj );

            m_clBoard.SetPiece( rLoc.iC, rLoc.iR, clObj, true, true ); 
        }

		/// <summary>
		/// Spawn a piece as a falling piece.
		/// </summary>
		/// <param name="rPieceLoc"> Location of the piece to spawn. </param>
		/// <returns> true once set. </returns>
		virtual protected bool SpawnMoving( ref SBoardLoc rPieceLoc )
		{
			CBaseHex clHex = m_clBoard.GetSegContent( ref rPieceLoc );

			m_clFallingSpawn.SetHex( clHex, true );
			
			return true;
		}
        #endregion

        /// <summary>
        /// Location of the current user controlled piece.
        /// </summary>
        public virtual SBoardLoc GCurrPieceLoc
        {
            get { return m_stCurrPiece; }
        }

        #region portions of spawn scaling

		/// <summary>
		/// Setup a scaling change on a object so that it comes into normal scaling size.
		/// </summary>
		/// <param name="rPieceLoc"> Location of the piece to scale in. </param>
		/// <returns> true once set. </returns>
		virtual protected bool SetSpawnScaling( ref SBoardLoc rPieceLoc )
		{
			CBaseHex clHex = m_clBoard.GetSegContent( ref rPieceLoc );
			
			m_clScaleSpawn.SetHex( clHex, true );
	
			return true;
        }// SetSpawnScaling.
        #endregion

		#region Show Board


		/// <summary>
		/// Use to set whether or not the board view should
		/// be shown.
		/// </summary>
		/// <param name="bShow"> true -> to show board; false -> no board.</param>
		virtual public void SetShowboard( bool bShow )
		{
            // This always restores the plain fill, which pushes no state, and overrides the
            // animated fill chosen in StartBoard.
            m_dlSetupShowboard = new DSetupShowboardFunction( this.SetOpenToDisplayBoard );
			m_bShowBoard = bShow;
		}

		/// <summary>
		/// Set the object to pull from for viewing of the minis in the board area behind
		/// the player avatar.
		/// </summary>
        /// <param name="clObj"> Object that has a display board object. </param>
        virtual public void SetDisplayBoardObj( CDisplayBoard clObj )
		{
			// The display board object can be set only once per handler.
			if ( null != m_clDisplayBoardObj )
			{
	            throw new System.Exception("Display board object already exists." );
			}

			m_clDisplayBoardObj = clObj;
		}

        /// <summary>
		/// Set the open spots on the board to board view pieces.
		/// </summary>
		protected void SetOpenToDisplayBoard()
		{
            for ( int iRow = 0; iRow < m_clBoard.NumRows; iRow++ )
            {
                for ( int iCol = 0; iCol < m_clBoard.NumCols; iCol++ )
                {
                    CHexBoardSeg clSeg = m_clBoard.GetSeg( iCol, iRow );
                    // Only valid, empty slots are filled. Display pieces are placed with the
                    // holds-piece flag off, so game logic that checks m_bHoldsPiece ignores them.
                    if ( clSeg.m_bValid && !clSeg.m_bHoldsPiece && null == clSeg.m_clSegObj )
                    {
                        CBaseHex clBaseHex = m_clDisplayBoardObj.GetObj();
                        if ( null != clBaseHex )
                        {
                            m_clBoard.SetPiece( iCol, iRow, clBaseHex, false, false );
                        }
                    }
                }// end for each row piece.
            }// end for each column piece.
		}

        /// <summary>
		/// Set the open spots on the board to board view pieces, includes
        /// transforms being put on the piece to have them move into the board.
		/// </summary>
		protected void SetOpenToDisplayBoardAndState()
		{
            bool bSetState = false;

            for ( int iRow = 0; iRow < m_clBoard.NumRows; iRow++ )
            {
                for ( int iCol = 0; iCol < m_clBoard.NumCols; iCol++ )
                {
                    CHexBoardSeg clSeg = m_clBoard.GetSeg( iCol, iRow );
                    if ( clSeg.m_bValid && !clSeg.m_bHoldsPiece && null == clSeg.m_clSegObj )
                    {
                        // The state is pushed when an open slot is found, even if GetObj returns
                        // no object for it. A full board causes no state change.
                        bSetState = true;

                        
                        CBaseHex clBaseHex = m_clDisplayBoardObj.GetObj();
                        if ( null != clBaseHex )
                        {
                            m_clBoard.SetPiece( iCol, iRow, clBaseHex, false, false );
                        }
                    }
                }// end for each row piece.
            }// end for each column piece.

            // Setup a board update state.
            if ( bSetState )
            {
                // RunBoardDisp pops this state once every display piece has stopped updating.
                this.StoreSetUpdate( EHandlerState.RUN_BOARD_DISP );
            }
		}// end SetOpenToDisplayBoardAndState.
		#endregion

        /// <summary>
        /// Setup the move checker.
        /// We're assuming that the maximum row and column values are being provided,
        /// until we decide to allow custom boards.
        /// </summary>
        /// <param name="eGameTypeFlags"> Flags of game types to setup rules. </param>
        public void SetupMoveChecker( EGameTypeFlags eGameTypeFlags )
        {
            m_clMoveChecker.SetBoardToCheck( m_clBoard );
            m_clMoveChecker.SetMoveRules( (uint)eGameTypeFlags );
        }

		virtual protected void StartupPlain()
		{
			// Would be nice to move this into a common place like setup or something
			// instead of just dumping it wherever.  we should only need to set it up once.
            m_dlLinkChecking = new DUpdateFunction( this.CheckForSetupRemovals );
			m_dlSpawnPiece = new DSpawnPieceFunction( this.SpawnPlain );
			m_dlDefaultUpdate = new DUpdateFunction( this.PlainUpdate );

            // GetUpdateState wraps m_dlDefaultUpdate.Invoke for UPDATE_DEFAULT and
            // m_dlLinkChecking.Invoke for LINK_CHECKING, so both delegates must be assigned before
            // either state is built. Creating a delegate from a method of a null instance throws.
            // The state also keeps the delegate instance it was built from, so reassigning the
            // field later does not change states that are already built or stacked.
            m_stUpdate = this.GetUpdateState( EHandlerState.UPDATE_DEFAULT );

            // The stack is last-in, first-out: the first PopState after FINISHED_BOARD_INIT enters
            // WAITING_FOR_SPAWN, and the next one returns to UPDATE_DEFAULT. UPDATE_DEFAULT is
            // pushed first so that it sits at the bottom.
            m_clUpdateStates.Push( m_stUpdate );
            m_clUpdateStates.Push( this.GetUpdateState( EHandlerState.WAITING_FOR_SPAWN ) );

            m_stUpdate = this.GetUpdateState( EHandlerState.FINISHED_BOARD_INIT );
		}
		#region IDisposable Members

		public void Dispose()
		{
			// The references are dropped only after ResetHandler has run with them still set.
			this.ResetHandler();
			m_clBoard = null;
			m_clLinkFinder = null;
			m_clMoveChecker = null;
			m_clObjM = null;
		}

		#endregion
        
        #region Setting values...

        /// <summary>
        /// Set the distance to move the piece off the board on spawn... when we aren't using projected motions.
        /// </summary>
        /// <param name="fDist"> Distance to travel when spawning a user controlled piece. </param>
        public void SetDistFromBoard( float fDist )
        {
            // The distance changes only while the current location is (-1, -1).
            if ( -1 == m_stCurrPiece.iC && -1 == m_stCurrPiece.iR )
            {
                m_fSelectedDistFromB = fDist;
            }
        }

        /// <summary>
        /// Set the length of time it takes to push a piece into the board.
        /// </summary>
        /// <param name="fTime"> how many seconds to take. </param>
        public void SetPushInTime( float fTime )
        {
            // Negative times become 0, which PushPieceIntoSlot treats as an instant push-in.
            if ( 0.0f > fTime )
            {
                m_fPushInTime = 0.0f;
                return;
            }

            m_fPushInTime = fTime;
        }
        #endregion // end set values
        #region Test methods

        /// <summary>
        /// Setup for running a standard playable set up with the objects that are stored.
        /// </summary>
        public void TestSetup()
        {
            m_dlRunStartup = new DRunStartupFunction( this.StartupPlain );
        }
        #endregion // end testing..

        #region Removal Setups

        private void SetMovingRemoval( CBaseHex clHex )
        {
            m_clRemSetups.GetRemObj( ERemovalEventTypes.Falling ).SetHex( clHex, false );
        }

        private void SetBurningRemoval( CBaseHex clHex )
        {
            m_clRemSetups.GetRemObj( ERemovalEventTypes.Burning ).SetHex( clHex, false );
        }

        private void SetExplodingRemoval( CBaseHex clHex )
        {
            // Make it so we can't see it when it's supposed to be spawning..
            clHex.GetBaseTransform().AbsScale( 0, 0, 0 );

            m_clRemSetups.GetRemObj( ERemovalEventTypes.Burning ).SetHex( clHex, false );
        }

        private void SetMeltingRemoval( CBaseHex clHex )
        {
            m_clRemSetups.GetRemObj( ERemovalEventTypes.Melting ).SetHex( clHex, false );
        }
        #endregion


        #region State checking methods

        /// <summary>
        /// Run through all of the hexes and update the pieces on the board.
        /// </summary>
        private void UpdateBoardPieces()
        {
            bool bStartNew = false;

            // The current piece's segment is marked as not holding a piece during this pass, so
            // neighbor checks made by the item handlers ignore it. The flag is restored after the
            // loop.
            CHexBoardSeg clPuzzleSeg = m_clBoard.GetSeg( m_stCurrPiece.iC, m_stCurrPiece.iR );
            bool bStoreCurrHoldsPiece = false;
            if ( null != clPuzzleSeg )
            {
                bStoreCurrHoldsPiece = clPuzzleSeg.m_bHoldsPiece;
                clPuzzleSeg.m_bHoldsPiece = false;
            }



            SBoardLoc stLoc = new SBoardLoc( 0, 0 );

            CHexBoardSeg clSeg;
            do
            {
                clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );
                if ( null != clSeg && null != clSeg.m_clSegObj && ERemTypes.REM_NONE == clSeg.m_eRem )
                {
                    // Items at the current piece location are skipped, so the piece the player is
                    // moving never triggers its own effect.
                    if ( EObjectTypes.BOMB_ITEM == clSeg.m_clSegObj.Type && !m_stCurrPiece.Equals( stLoc ) )
                    {
                        if ( this.HandleBombItemUpdate( ref stLoc, clSeg ) )
                        {
                            bStartNew = true;
                        }
                    }
                    else if ( EObjectTypes.FIRE_ITEM == clSeg.m_clSegObj.Type && !m_stCurrPiece.Equals( stLoc ) )
                    {
                        if ( this.HandleFireItemUpdate( ref stLoc, clSeg ) )
                        {
                            bStartNew = true;
                        }
                    }
                    else if ( EObjectTypes.ACID_ITEM == clSeg.m_clSegObj.Type && !m_stCurrPiece.Equals( stLoc ) )
                    {
                        if ( this.HandleAcidItemUpdate( ref stLoc, clSeg ) )
                        {
                            bStartNew = true;
                        }
                    }
                    else if ( EObjectTypes.PLACEMENT_REQ_PIECE == clSeg.m_clSegObj.Type &&
                              !( m_stCurrPiece.Equals( stLoc ) ) &&
                              this.PlacementReqPieceCheck( ref stLoc, clSeg ) )
                    {
                        bStartNew = true;
                    }

                }// end if valid and contains

            } while ( m_clBoard.NextIndexStandard( ref stLoc ) );

            if ( null != clPuzzleSeg )
            {
                clPuzzleSeg.m_bHoldsPiece = bStoreCurrHoldsPiece;
            }

            // When we find a new fuse item.
            if ( bStartNew )
            {
                // Set the new state to start new removals.
                // We use this construct so we don't just override ALL update state updates.
                this.StoreSetUpdate( EHandlerState.UPDATE_REMOVALS );
            }
        }// end find active items

        /// <summary>
        /// Set the state with the appropriate state data references.  
        /// </summary>
        /// <param name="eState">State to use for update references.</param>
        /// <returns> Finished state update object. </returns>
        private SUpdateState GetUpdateState( EHandlerState eState )
        {
            // Each call builds a new state with its own delegate. States are compared by
            // eFuncState only.
            if ( EHandlerState.SPAWNING_CURRENT_PIECE == eState )
            {
                // Setup the state to spawn the current piece.
                return new SUpdateState() 
                    { eFuncState = EHandlerState.SPAWNING_CURRENT_PIECE,
                      dlUpdateFunc = new DUpdateFunction( this.RunHandleSpawn ) };
            }
            else if ( EHandlerState.LINK_CHECKING == eState )
            {
                // Setup the state to link check.  Just for readability.
                return new SUpdateState() 
                    { eFuncState = EHandlerState.LINK_CHECKING,
                      dlUpdateFunc = new DUpdateFunction( m_dlLinkChecking.Invoke ) };
            }
            else if ( EHandlerState.UPDATE_CURRENT_PIECE_MOVE == eState )
            {
                return new SUpdateState() 
                    { eFuncState = EHandlerState.UPDATE_CURRENT_PIECE_MOVE,
                      dlUpdateFunc = new DUpdateFunction( this.UpdateCurrPieceMove ) };
            }
            else if ( EHandlerState.UPDATE_REMOVALS == eState )
            {
                return new SUpdateState() 
                    { eFuncState = EHandlerState.UPDATE_REMOVALS,
                      dlUpdateFunc = new DUpdateFunction( this.UpdateRemovals ) };
            }
            else if ( EHandlerState.UPDATE_DEFAULT == eState )
            {
                return new SUpdateState() 
                    { eFuncState = EHandlerState.UPDATE_DEFAULT,
                      dlUpdateFunc = new DUpdateFunction( m_dlDefaultUpdate.Invoke ) };
            }
            else if ( EHandlerState.WAITING_FOR_SPAWN == eState )
            {
                return new SUpdateState() 
                    { eFuncState = EHandlerState.WAITING_FOR_SPAWN,
                      dlUpdateFunc = new DUpdateFunction( this.WaitingForSpawn ) };
            }
            else if ( EHandlerState.UPDATE_NONPLAYER_PIECE_SPAWN == eState )
            {
                return new SUpdateState() 
                    { eFuncState = EHandlerState.UPDATE_NONPLAYER_PIECE_SPAWN,
                      dlUpdateFunc = new DUpdateFunction( this.UpdateNPPSpawns ) };
            }
            else if ( EHandlerState.FINISHED_BOARD_INIT == eState )
            {
                return new SUpdateState() 
                    { eFuncState = EHandlerState.FINISHED_BOARD_INIT,
                      dlUpdateFunc = new DUpdateFunction( this.FinishedStartBoard ) };
            }
            else if ( EHandlerState.RUN_BOARD_STARTUP_DISP == eState )
            {
                return new SUpdateState() 
                    { eFuncState = EHandlerState.RUN_BOARD_STARTUP_DISP,
                      dlUpdateFunc = new DUpdateFunction( this.RunBoardDispStartup ) };
            }
            else if ( EHandlerState.RUN_BOARD_DISP == eState )
            {
                return new SUpdateState() 
                    { eFuncState = EHandlerState.RUN_BOARD_DISP,
                      dlUpdateFunc = new DUpdateFunction( this.RunBoardDisp ) };
            }
            else if ( EHandlerState.UPDATE_BOARD_END == eState )
            {
                return new SUpdateState() 
                    { eFuncState = EHandlerState.UPDATE_BOARD_END,
                      dlUpdateFunc = new DUpdateFunction( this.UpdateBoardEnd ) };
            }
            else if ( EHandlerState.UPDATE_BOARD_FINISHED == eState )
            {
                return new SUpdateState() 
                    { eFuncState = EHandlerState.UPDATE_BOARD_FINISHED,
                      dlUpdateFunc = new DUpdateFunction( this.UpdateBoardFinished ) };
            }

            // NONE, UPDATING and PLACING_CURRENT_PIECE have no update function and land here.
            throw new System.Exception("Invalid state type.  No matching state function exists." );
    
        }// end GetUpdateState

		/// <summary>
		/// This reports the id of the current update state only, not the states waiting on the
		/// stack.
		/// </summary>
		public EHandlerState GHandlerState
		{
			get { return m_stUpdate.eFuncState; }
		}
        #endregion // end update setup funcs

		#region Spawn Setups

		/// <summary>
		/// Return the curr set spawn method for the given spawn type.
		/// </summary>
		/// <param name="eType"> Spawn type to look for. </param>
		/// <returns> Matching setup method or null. </returns>
		private DHandleSpawning GetSpawnSetupMethod( EControlTransformType eType )
		{
            IEnumerator clIter = m_clSpawnSetupFuncs.GetEnumerator();
            while ( clIter.MoveNext() )
            {
                // The first entry registered for a type wins. A later entry for the same type is
                // never returned.
                if ( ((SSpawnHandler)clIter.Current).eSpawnType == eType )
                {
                    return ((SSpawnHandler)clIter.Current).dlHandleSpawnFunc;
                }
            }
			
			return null;
		}

		/// <summary>
		/// Return the curr set update method for the given spawn type.
		/// </summary>
		/// <param name="eType"> Spawn type to look for. </param>
		/// <returns> Matching update method or null. </returns>
		private DHandleSpawning GetSpawnUpdateMethod( EControlTransformType eType )
		{
            IEnumerator clIter = m_clSpawnUpdateFuncs.GetEnumerator();
            while ( clIter.MoveNext() )
            {
                if ( ((SSpawnHandler)clIter.Current).eSpawnType == eType )
                {
                    return ((SSpawnHandler)clIter.Current).dlHandleSpawnFunc;
                }
            }
			
			return null;

		}// end GetSpawnUpdateMethod.
        #endregion

        #region More State checking methods

        /// <summary>
        /// Update the bomb item. Reset the fusing fuze if we've got a piece nearby, and send an explode message
        /// if the fuze runs out.
        /// </summary>
        /// <param name="rCurrInd"> Location of the bomb. </param>
        /// <param name="clSeg"> Segment which is fuzing. </param>
        /// <returns> TRUE -> found more removalEvents.. FALSE -> not finished.</returns>
        private bool HandleBombItemUpdate( ref SBoardLoc rCurrInd, CHexBoardSeg clSeg )
        {
            // only update it when it's not scaling down and being removed or something weird.
            if ( ( EHandlerState.UPDATE_DEFAULT != m_stUpdate.eFuncState ) &&
                 ( EHandlerState.UPDATE_CURRENT_PIECE_MOVE != m_stUpdate.eFuncState ) )
            {
                // Item timers advance only in UPDATE_DEFAULT and UPDATE_CURRENT_PIECE_MOVE, so
                // they pause during spawns, link checks and removals. Once a handler pushes
                // UPDATE_REMOVALS, the remaining items in the same pass are skipped by this check.
                return false;
            }

            CBombItem clBomb = (CBombItem)(clSeg.m_clSegObj);
            clBomb.Update( m_clTimer.EllapsedTime() );

            if ( clBomb.ReadyToExplode() )
            {
                // This push switches the current state to UPDATE_REMOVALS immediately, so the gate
                // at the top of each handler stops later items in this pass.
                if ( clBomb.SetRemExplode( m_clBoard, ref rCurrInd) )
                {
                    this.StoreSetUpdate( EHandlerState.UPDATE_REMOVALS );
                }


                // The return is true whenever the bomb is ready to explode, even when
                // SetRemExplode returns false.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Push the current update state and set the update 
        /// to the given state.
        /// </summary>
        /// <param name="eStateSetWith"> State to start running. </param>
        private void StoreSetUpdate( EHandlerState eStateSetWith )
        {
            m_clUpdateStates.Push( m_stUpdate );
            m_stUpdate = this.GetUpdateState( eStateSetWith );
        }

        /// <summary>
        /// Update a fire item.
        /// </summary>
        /// <param name="rCurrInd"> Location of the item. </param>
        /// <param name="clSeg">the piece to update.</param>
        /// <returns> TRUE -> found more removalEvents.. FALSE -> not finished.</returns>
        private bool HandleFireItemUpdate( ref SBoardLoc rCurrInd, CHexBoardSeg clSeg )
        {
            // only update it when it's not scaling down and being removed or something weird.
            if ( ( EHandlerState.UPDATE_DEFAULT != m_stUpdate.eFuncState ) &&
                 ( EHandlerState.UPDATE_CURRENT_PIECE_MOVE != m_stUpdate.eFuncState ) )
            {
                return false;
            }
            CFireItem clFire = (CFireItem)(clSeg.m_clSegObj);
            
            clFire.Update( m_clTimer.EllapsedTime() );
            if ( clFire.BurnedOut( ) )
            {
                clSeg.m_eRem = ERemTypes.REM_START_BURNING;
                return true;
            }


            return false;
        }// end HandleFireItemUpdate


        /// <summary>
        /// Update an acid item.
        /// </summary>
        /// <param name="rCurrInd"> Location of the item. </param>
        /// <param name="clSeg">the piece to update.</param>
        /// <returns> TRUE -> found more removalEvents.. FALSE -> not finished.</returns>
        private bool HandleAcidItemUpdate( ref SBoardLoc rCurrInd, CHexBoardSeg clSeg )
        {
            // only update it when it's not scaling down and being removed or something weird.
            if ( ( EHandlerState.UPDATE_DEFAULT != m_stUpdate.eFuncState ) &&
                 ( EHandlerState.UPDATE_CURRENT_PIECE_MOVE != m_stUpdate.eFuncState ) )
            {
                return false;
            }
            CAcidItem clAcidEffect = (CAcidItem)(clSeg.m_clSegObj);
            
            clAcidEffect.Update( m_clTimer.EllapsedTime() );
            if ( clAcidEffect.ReadyToMelt( ) )
            {
                clSeg.m_eRem = ERemTypes.REM_START_MELTING;
                return true;
            }


            return false;
        }// end HandleAcidItemUpdate

        /// <summary>
        /// Check the environment for a placement requirement.
        /// </summary>
        /// <param name="rCurrInd"> Location of the piece. </param>
        /// <param name="clSeg">the piece to update.</param>
        /// <returns> TRUE -> found more removalEvents.. FALSE -> not finished.</returns>
        private bool PlacementReqPieceCheck( ref SBoardLoc rCurrInd, CHexBoardSeg clSeg )
        {
            // only check if we're done shading
            if ( ( EHandlerState.UPDATE_DEFAULT != m_stUpdate.eFuncState ) &&
                 ( EHandlerState.UPDATE_CURRENT_PIECE_MOVE != m_stUpdate.eFuncState ) )
            {
                return false;
            }

            if ( ((CPlacementReqPiece)(clSeg.m_clSegObj)).ReqMet() )
            {
                clSeg.m_eRem = ERemTypes.REM_START_BURNING;
                return true;
            }


            return false;
        }// end PlacementReqPieceCheck

        /// <summary>
        /// Check the surrounding pieces for a red mystery piece and reveal it
        /// when a neighbor is being removed.
        /// </summary>
        /// <param name="rCurrInd"> Location of the mystery piece. </param>
        /// <param name="clSeg">the piece to read.</param>
        private void HandleMysteryPieceCheck( ref SBoardLoc rCurrInd, CHexBoardSeg clSeg )
        {
            for ( int i = 0; i < CHexcentricConstants.C_FULL_AROUND_HEX; i++ )
            {
                CHexBoardSeg clTouch = m_clBoard.GetSegTouching( i, ref rCurrInd );
                // A reveal needs a hidden mystery piece that is not being removed itself, and a
                // valid, piece-holding neighbor in falling or shading.
                if ( null != clTouch && clTouch.m_bValid && clTouch.m_bHoldsPiece &&
                     ((CMysteryPiece)(clSeg.m_clSegObj)).GIsMystery && ERemTypes.REM_NONE == clSeg.m_eRem )
                {
                    if ( ERemTypes.REM_FALLING == clTouch.m_eRem || ERemTypes.REM_START_FALLING == clTouch.m_eRem ||
                         ERemTypes.REM_START_SHADING == clTouch.m_eRem || ERemTypes.REM_START_SHADING == clTouch.m_eRem )
                    {
                        ((CMysteryPiece)(clSeg.m_clSegObj)).Reveal();
                    }
                }
            }
                  
        }// end HandleMysteryPiece

		/// <summary>
		/// Check to see if the given steel hex can be melted with hot burning events around
		/// it.  Return true if the hex will be melting.
		/// </summary>
        private bool HandleSteelMelt( ref SBoardLoc rCurrInd, CHexBoardSeg clSeg )
        {
            int iNumRemovals = 0;

			for ( int i = 0; i < CHexcentricConstants.C_FULL_AROUND_HEX; i++ )
			{
                CHexBoardSeg clTouch = m_clBoard.GetSegTouching( i, ref rCurrInd );
                if ( null != clTouch && clTouch.m_bValid && clTouch.m_bHoldsPiece&&
                     ( ERemTypes.REM_BURNING == clTouch.m_eRem || ERemTypes.REM_START_BURNING == clTouch.m_eRem ) )
				{
					// Melt if we've got their reqs.
					if ( EObjectTypes.FIRE_ITEM == clTouch.m_clSegObj.Type )
					{
						// A burning fire item counts as three removals and any other burning
						// neighbor as one. For example, with GSMeltNeeded at 4, one burning fire
						// item plus one burning plain piece melts the steel.
						iNumRemovals += 3;
					}
					else
					{
						iNumRemovals++;
					}

					// The check is made after each neighbor, so the steel is marked as soon as the
					// threshold is reached and the remaining neighbors are not counted.
					if ( iNumRemovals >= ((CSteelHex)(clSeg.m_clSegObj)).GSMeltNeeded )
					{
						clSeg.m_eRem = ERemTypes.REM_START_MELTING;
						return true;
					}
				}// end if valid hex touch
			}// end for

			return false;
        }


        /// <summary>
        /// Takes care of setting up a piece and all its surronding neighbors into burning mode.
        /// </summary>
        /// <param name="clEffects"> Effects we're storing across the link. </param>
        /// <param name="rCurrInd"> Index where link was found. </param>
        /// <param name="clSeg"> Segment the link was found at. </param>
        private bool HandlePieceInBurnLink( CLinkedEffects clEffects, ref SBoardLoc rCurrInd, CHexBoardSeg clSeg )
        {
            bool bStartNew = false;

            // An acid item in a burning link has its melt finished, and it is also set to burn
            // below.
            if ( EObjectTypes.ACID_ITEM == clSeg.m_clSegObj.Type )
            {
                ((CAcidItem)(clSeg.m_clSegObj)).SetToMeltFinshed();
            }

            // The linked piece itself always burns, so this method always returns true.
            clSeg.m_eRem = ERemTypes.REM_START_BURNING;
            bStartNew = true;


            for ( int i = 0; i < CHexcentricConstants.C_FULL_AROUND_HEX; i++ )
            {
                CHexBoardSeg clNeighbor = m_clBoard.GetSegTouching( i, ref rCurrInd );
                if ( null != clNeighbor && clNeighbor.m_bValid && 
                     m_clLinkFinder.CheckPiecesForMatch( i, ref rCurrInd, m_clBoard ) &&
                     clNeighbor.m_bHoldsPiece && !clNeighbor.m_clSegObj.HasAnyLink() )
                {
                    // A neighbor is taken only if it is unlinked, holds a piece and matches
                    // according to CheckPiecesForMatch. It is burned only from REM_NONE or
                    // REM_START_FALLING, so a burn can override a fall that has not started.
                    if ( ERemTypes.REM_NONE == clNeighbor.m_eRem || ERemTypes.REM_START_FALLING == clNeighbor.m_eRem )
                    {
                        // Bomb and acid neighbors keep their removal state and have their fuse or
                        // melt finished instead, so they go off through their own item updates.
                        if ( EObjectTypes.BOMB_ITEM == clNeighbor.m_clSegObj.Type )
                        {
                            ((CBombItem)(clNeighbor.m_clSegObj)).SetFuseToFinished();
                        }
                        else if ( EObjectTypes.ACID_ITEM == clNeighbor.m_clSegObj.Type )
                        {
                            ((CAcidItem)(clNeighbor.m_clSegObj)).SetToMeltFinshed();
                        }
                        else
                        {
                            clNeighbor.m_eRem = ERemTypes.REM_START_BURNING;
                            bStartNew = true;
                        }
                    }
                }
            }

            return bStartNew;
        }// end HandlePieceInBurnLink
        #endregion

		/// <summary>
		/// Run through the current board segments and store the removal events that were 
		/// done, on the attached object.
		/// </summary>
		private void CheckForEventRemovals()
		{
			SBoardLoc stLoc = new SBoardLoc( 0, 0 );
			do
			{
				CHexBoardSeg clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );
                if ( null != clSeg && null != clSeg.m_clSegObj )
				{
					// Fire and explosion removals also have their own counters. Every started
					// removal counts toward its object type.
					if ( ERemTypes.REM_START_FALLING == clSeg.m_eRem )
					{
                        m_clStoreRemovals.IncRemovedTypeCount( clSeg.m_clSegObj.Type );
					}
                    else if ( ERemTypes.REM_START_EXPLODE == clSeg.m_eRem )
                    {
                        m_clStoreRemovals.m_iNumPiecesRemovedByExplosion++;
                        m_clStoreRemovals.IncRemovedTypeCount( clSeg.m_clSegObj.Type );
                    }
					else if ( ERemTypes.REM_START_BURNING == clSeg.m_eRem )
					{
                        m_clStoreRemovals.m_iNumPiecesRemovedByFire++;
                        m_clStoreRemovals.IncRemovedTypeCount( clSeg.m_clSegObj.Type );
					}
					else if ( ERemTypes.REM_START_MELTING == clSeg.m_eRem )
					{
                        m_clStoreRemovals.IncRemovedTypeCount( clSeg.m_clSegObj.Type );
					}
                    else if ( ERemTypes.REM_START_SHADING == clSeg.m_eRem )
                    {
                        m_clStoreRemovals.IncRemovedTypeCount( clSeg.m_clSegObj.Type );
                    }
				}
			} while ( m_clBoard.NextIndexStandard( ref stLoc ) );
		}
        #region Board Layout Creations
		/// <summary>
		/// Create the layout of the board by passing an array of SSegmentSetup type values.
		/// </summary>
		/// <param name="clInits">values used to setup the board.</param>
		/// <param name="clPieceGen">Generator for the pieces to place.</param>
		/// <param name="clObjM">Object owner that can make our slot objects.</param>
		/// <param name="bSetWithObjs">Whether pieces are created on the board.</param>
		public void SetBoardLayout( CBoardInitObjects clInits, CPieceGenerator clPieceGen, CObjectManager clObjM, bool bSetWithObjs )
		{
			SBoardLoc stLoc = new SBoardLoc( 0, 0 );

			m_clTimer.EllapsedTime();
			CHexBoardSeg clSeg;
			do
			{
				clSeg = m_clBoard.GetSeg( stLoc.iC, stLoc.iR );
				if ( null != clSeg )
				{
					// Every existing segment is first made valid, with its links and removal state
					// cleared. With no inits the board stays that way.
					clSeg.m_bValid = true;
					clSeg.ResetLinkStarts();

					clSeg.m_eRem = ERemTypes.REM_NONE;
				}
			} while ( m_clBoard.NextIndexStandard( ref stLoc ) );

			// Set the objects from the valid/nonvalid BOOL setups.
			if ( null == clInits )
			{
                return;
			}

			CBaseHex clObj = null;
			CHexBoardSeg clHold;
			foreach ( CSegmentSetup clSetup in clInits.GSetupValues )
			{
				clHold = m_clBoard.GetSeg( clSetup.m_stLoc.iC, clSetup.m_stLoc.iR );
				// Setups may only name existing segments, since the result of GetSeg is used
				// without a null check.
				clHold.m_bValid = clSetup.m_bValid;

				if ( bSetWithObjs )
				{
					if ( EObjectTypes.STEEL_PIECE == clSetup.m_clHexSetup.m_eHexTypeID )
					{			
						clObj = clPieceGen.GenerateSteelHex( clObjM );
					}
					else
					{
						// When pieces are created, steel is the only type this layout supports.
						// Any other type stops the setup.
						throw new System.Exception( "Unhandled create type." );
					}

					// The holds-piece flag is set only when an object exists and the slot is
					// valid.
					m_clBoard.SetPiece( clSetup.m_stLoc.iC, clSetup.m_stLoc.iR, clObj, ( null != clObj && clSetup.m_bValid ), true );
					clObj = null;
				}// if create with pieces
				else if ( EObjectTypes.NONE_OBJECT == clSetup.m_clHexSetup.m_eHexTypeID )
				{
					// We guarantee this because we've set the world setup positions to 
					// NONE as a default setup.
					m_clBoard.SetPiece( clSetup.m_stLoc.iC, clSetup.m_stLoc.iR, null, false, true );
				}
			}// end for each piece
		}// end SetBoardLayout.
		#endregion


		/// <summary>
		/// Generate one basic board setup description from the index/current piece?
		/// </summary>
		/// <returns> Description of the board setup. </returns>
		public string GenerateBasicBoardDesc()
		{
			return m_clBoard.GenerateBasicBoardDesc( ref m_stCurrPiece );
		}


        #region GS

        public CParticleManagers GSParticleMs
        {
            get { return m_clParticleMs; }
            set { m_clParticleMs = value; }
        }

        /// <summary>
        /// Timer used for elapsed time.
        /// </summary>
        public CTimer STimer
        {
            set { m_clTimer = value; }
        }


        /// <summary>
        /// Piece generator.
        /// </summary>
        public CPieceGenerator GSPieceGenerator
        {
            get { return m_clPieceGen; }
            set { m_clPieceGen = value; }
        }


		/// <summary>
		///  ref to the sound manager to use for playing sounds.
		/// </summary>
		public CSoundManager GSSoundM
        {
            get { return m_clSoundM; }
            set { m_clSoundM = value; }
        }


        /// <summary>
        /// Transform matrix of the board.
        /// </summary>
        public Matrix GBoardMatrix
        {
            get { return m_clBoard.GSBoardTransformM.GMatrix; }
        }

        /// <summary>
        /// Board rotation per input.
        /// </summary>
        public SInputSetupVals GSBoardInputVals
        {
            get { return m_stBoardRotPerInput; }
            set { m_stBoardRotPerInput = value; }
        }

        /// <summary>
        /// Object showing which piece can go where.
        /// </summary>
        public CShowCanMove GSDispMove
        {
            get { return m_clDispPossibleMoves; }
            set { m_clDispPossibleMoves = value; }
        }

        /// <summary>
        /// Whether the possible moves are displayed.
        /// </summary>
        public bool GSDispPossibleMoves
        {
            get { return m_bDispPossibleMoves; }
            set { m_bDispPossibleMoves = value; }
        }
        #endregion

		#region Delegates
		/// <summary>
        /// Delegate for setting up or updating a spawning piece.
		/// </summary>
        /// <param name="rPieceLoc"> BoardIndex that the object that is being setup. </param>
        private delegate bool DHandleSpawning( ref SBoardLoc rPieceLoc );

		/// <summary>
        /// Delegate for determining what type of spawning updates we should be doing.
		/// </summary>
		private delegate bool DSpawnPieceFunction();
		private delegate void DRunStartupFunction();
		private delegate void DUpdateFunction();
        private delegate void DSetupShowboardFunction();
		#endregion


        /// <summary>Definition of a piece spawn for the non player piece module.</summary>
        private struct SSRunSpawn
        {
            /// <summary>
            /// This is the location handed to the update delegate on every pass until the delegate
            /// returns true.
            /// </summary>
            public SBoardLoc stLoc;
            public DHandleSpawning dlSpawnMethod;
        }
    }
}
