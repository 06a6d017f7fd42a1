using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace Hexcentric
{
   /// <summary>
   /// Network-client game mode. Updates and rendering run through swapped delegates, and
   /// m_clUpdateStates holds update functions to return to after a temporary state.
   /// </summary>
   public class CGameClient : CRunGame
   {
      /// <summary>
      /// Carries no data; it is thrown only to unwind out of the game once the client connection
      /// has been closed.
      /// </summary>
      public class CClientGameEnd : System.Exception
      {
      }
      
      // Create board object and store important display parts
      private Board.CGenBoardSprite m_clGenBoard = null;
      /// <summary>
      /// Set when a new board description arrives or the device is reset; cleared once the sprite
      /// is regenerated.
      /// </summary>
      private bool m_bRenderMiniBoard;            
      private CBaseSprite m_clMiniBoard = null;
      private String m_clMiniBoardDesc = null;      
      private CRemovalEvents m_clStoreRemEvents = null;
      private CAttackItem.EAttackTypes m_eAttack;  // the attack read before m_clStoreRemEvents is reset
      
      // Start Values
      private float m_fForcePlaceTime;

      // Network Information
      private Networking.CGameClient m_clNetworkClient = null;
      /// <summary>
      /// Must be set through SNetworkMessageDispObj before the game starts; StartOnUpdate,
      /// AttemptReplay and StartHandleRestart use it without a null check.
      /// </summary>
      private Networking.CNetworkMessageDisps m_clNetworkMessageDisp = null;
      private delegate bool DHandleNetworkEvent( Networking.CBaseNetworkMessage clMessage );
      /// <summary>
      /// Switched between HandleGameNetworkEvent during play and
      /// HandleWaitingForRestartNetworkEvent while waiting for a replay.
      /// </summary>
      private DHandleNetworkEvent m_dlHandleNetworkEvent = null;

      // Set up the data needed for the variant reactions
      public Reactions.CCharacterReactions m_clReactions = null;

      // Data used to display the current attack types
      private Quad.CStringBlock m_clAttackTypeMessage;
      private CShowEndLevelStats.CAccumulatedStats m_clAccumulatedStats = null;

      // Construct the class
      public CGameClient()
      {
         // Created here so ResetScore and GStoreRemEvent work before the game has started.
         m_clStoreRemEvents = new CRemovalEvents();

         m_eMode = EGameType.NetworkClientMode;
         m_bAllowPause = false;

         m_clNetworkClient = new Networking.CGameClient();

         // -1 means not yet captured: the first StartGame stores the current placement time, and
         // later starts restore it. The cast to long drops any fraction.
         m_fForcePlaceTime = -1.0f;

         m_dlHandleNetworkEvent = new DHandleNetworkEvent( HandleGameNetworkEvent );
         m_bRenderMiniBoard = false;

         m_clAccumulatedStats = new CShowEndLevelStats.CAccumulatedStats();

         m_clAttackTypeMessage = new Quad.CStringBlock( "", new RectangleF( 135, 50, 1000, 1000 ),
            Quad.CImageFont.EAlign.Left, 42.0f, new ColorValue(0,0,0), true ); 
      }

      /// <summary>
      /// Takes effect when StartGame starts the client.
      /// </summary>
      public void SetNetworkPortIP( int iPort, String clIP )
      {
         m_clNetworkClient.SetPortIP( iPort, clIP );
      }

      // Start management of the game
      public override void StartGame()
      {
         // Set the current time rate
         if ( -1 == m_fForcePlaceTime )
            m_fForcePlaceTime = GetForcePlacementTime();
         else
            SetForcePlacementTime( (long)m_fForcePlaceTime );

         // The default don't show the flash
         m_clStatsDisplayM.GSShowFlash = false;
                  
         // Start by waiting for for the network client. 
         m_dlCurrUpdate = new DUpdateFunction( WaitForStartMessage );
         m_clNetworkClient.StartClient();
         SetToWaitingForConnectScreen();
      }

      // Restart the game
      private void RestartGame()
      {
         // Set the current time rate
         if ( -1 == m_fForcePlaceTime )
            m_fForcePlaceTime = GetForcePlacementTime();
         else
            SetForcePlacementTime( (long)m_fForcePlaceTime );

         // The default don't show the flash
         m_clStatsDisplayM.GSShowFlash = false;

         // Restart with the network information
         m_clNetworkClient.ClearStoredMessages();
         // AttemptReplay swapped in the restart handler; it must be put back here, or in-game
         // messages such as attacks and wins would be ignored.
         m_dlHandleNetworkEvent = new DHandleNetworkEvent( HandleGameNetworkEvent );

         // Start nwe information
         StartOnUpdate();
      }

      // Wait for starting the timers
      private void DisplayNetworkMessage( Device clD3D )
      {
         GSSpriteManager.Begin();
         GSSpriteManager.End();
      }

      // Wait for the connection
      private void SetToWaitingForConnectScreen()
      {
         // With no render delegate, Render draws nothing while connecting.
         m_dlRender = null;
         m_dlCurrUpdate = new DUpdateFunction( WaitForStartMessage );
      }

      // Wait for the timers to stop updating
      private void WaitForStartMessage()
      {
         HandleNetworkEvents();
      }
      
      // Don't do anything
      private void DoNothing() {}

      // Wait until both connected before starting game
      private void StartOnUpdate()
      {
         //Reset the messages
         m_clNetworkMessageDisp.Clear();

         // Setup for the update and render
         m_dlRender = new DRenderFunc( RenderGameRunning );            
         // Board removals are recorded in the shared store, which UpdateHandler polls to detect
         // attacks. Reset after the timer restart so removals from an earlier round don't fire an
         // attack.
         m_clBoardHandler.GSRemovalEvents = m_clStoreRemEvents;

         // Read the start state
         while ( 0 != m_clUpdateStates.Count ) m_clUpdateStates.Pop();
            
         // Start the timers
         m_clGameTimer.Restart();
         // Cleared here so leftover removals from the previous round don't trigger an attack at
         // the start.
         m_clStoreRemEvents.Reset();

         // Run the normal start
         RunStartState();
      }

      // WAit until input is pressed to start the levels
      private void StartOnInput()
      {
         // Wait until input is stored
         if ( !m_clInputObject.InputStored() ) return;

         // Setup for the update and render
         m_dlRender = new DRenderFunc( RenderGameRunning );            
         m_clBoardHandler.GSRemovalEvents = m_clStoreRemEvents;

         // Read the start state
         while ( 0 != m_clUpdateStates.Count ) m_clUpdateStates.Pop();
            
         // Start the timers
         m_clGameTimer.Restart();
         m_clStoreRemEvents.Reset();

         // Run the normal start
         RunStartState();
      }

      // Game ended loop
      private void StartLose()
      {            
         // Set the game over text
         m_dlRender = new DRenderFunc( RenderLose );
         m_clWinLoseDisplay.StartWinLose( false );

         // Start the ending state
         m_clBoardHandler.StartBoardEnd( CBaseBoard.ETraversalMethod.RowLRTB );
         m_dlCurrUpdate = new DUpdateFunction( UpdateLose );

         // Set the reactions
         m_clReactions.StartReaction( CReaction.EDataType.LOSE_GAME );
      }

      // Game ended loop
      private void StartWin()
      {            
         // Set the game over text
         m_dlRender = new DRenderFunc( RenderWin );
         m_clWinLoseDisplay.StartWinLose( true );
               
         // Start the ending state
         m_dlCurrUpdate = new DUpdateFunction( UpdateWin );
         m_clBoardHandler.StartBoardEnd( CBaseBoard.ETraversalMethod.ColLRTB);

         // Set the reactions
         m_clReactions.StartReaction( CReaction.EDataType.WIN_GAME );
      }

      // Wait for the collapse to finish
      private void UpdateLose()
      {
         // Handle Events
         HandleNetworkEvents();

         // Update the rendering
         m_clBoardHandler.Update();
         // A true result means the win/lose display has finished, which hands control to restart
         // handling.
         if ( m_clWinLoseDisplay.Update( m_clGameTimer.EllapsedTime() ) )
         {
            StartHandleRestart();
         }
      }

      // Wait for the collapse to finish
      private void UpdateWin()
      {
         // Handle Events
         HandleNetworkEvents();

         // Update the rendering
         m_clBoardHandler.Update();
         if ( m_clWinLoseDisplay.Update( m_clGameTimer.EllapsedTime() ) )
         {
            StartHandleRestart();
         }
      }

      // Restart the game.
      private void StartHandleRestart()
      {
         // Setup for the computer to enter the endstate.
         m_clUpdateStates.Clear();
         // Inputs stored during the win or lose animation are discarded; from now on only the
         // board animation and network events are updated.
         m_dlCurrUpdate = new DUpdateFunction( RunHandleRestart );         
         m_clInputObject.ClearStoredInputs();

         m_clNetworkMessageDisp.RunMessage( Networking.CNetworkMessageDisps.ENetworkMessageDispType.NetworkGameEnded);
      }

      // Handle the gameover state
      private void RunHandleRestart()
      {
         // Update the rendering
         m_clBoardHandler.Update();
         HandleNetworkEvents();
      }

      // Attempt the replay
      private void AttemptReplay()
      {
         // Set up to wait for the restart
         m_dlCurrUpdate = new DUpdateFunction( WaitForRestartMessage );
         // While waiting for a replay, only start, seed and disconnect messages act; everything
         // else is discarded.
         m_dlHandleNetworkEvent = new DHandleNetworkEvent( HandleWaitingForRestartNetworkEvent );

         // Set up the network client to restart when both are ready
         m_clNetworkClient.SendMessage( new Networking.CPlayerStartMessage() );
         m_clNetworkMessageDisp.Clear();
         m_clNetworkMessageDisp.RunMessage( Networking.CNetworkMessageDisps.ENetworkMessageDispType.WaitingForStart);
      }

      // Retrieve the function to attempt a replay
      public Menus.CBaseMenu.DMenuFunction GetAttemptReplay()
      {
         return new Menus.CBaseMenu.DMenuFunction( AttemptReplay );
      }

      // Close the network client
      private void EndClient()
      {
         // End the client connection and throw an exception
         m_clNetworkClient.EndClient();
         // Leaves through an exception rather than a return, so whoever invokes the delegate from
         // GetEndClient must catch CClientGameEnd.
         throw new CClientGameEnd();
      }

      // Retrieve the function to end the client
      public Menus.CBaseMenu.DMenuFunction GetEndClient()
      {
         return new Menus.CBaseMenu.DMenuFunction( EndClient );
      }

      // Start retrying the game
      private void WaitForRestartMessage()
      {
         // Handle Events
         HandleNetworkEvents();
      }
      
      // Reder the final gameover screens
      private void RenderWin( Device clD3D )
      {
         base.Render( clD3D );

         m_clSpriteM.Begin();
         m_clWinLoseDisplay.Render( m_clSpriteM.GSprite );
         m_clReactions.Render( m_clSpriteM.GSprite );
         m_clSpriteM.End();
      }

      // Reder the final gameover screens
      private void RenderLose( Device clD3D )
      {
         base.Render( clD3D );
         m_clStatsDisplayM.RenderScore( clD3D );

         m_clSpriteM.Begin();
         m_clWinLoseDisplay.Render( m_clSpriteM.GSprite );
         m_clReactions.Render( m_clSpriteM.GSprite );
         m_clSpriteM.End();
      }
     
      // Render the games
      private void RenderGameRunning( Device clD3D )
      {
         // If going to render the miniboard set it up
         if ( m_bRenderMiniBoard )
         {
            // Re-render the board
            m_clMiniBoard = m_clGenBoard.GenBoardSprite( 
               m_clBoardHandler.GetBoard(), 
               m_clMiniBoardDesc,
               clD3D,
               m_clBoardHandler.GSPieceGenerator,
               m_clBoardHandler.GetObjectManager() );

            // Clear the background
            clD3D.Clear( ClearFlags.ZBuffer | ClearFlags.Target, System.Drawing.Color.Black, 1.0f, 0 );
            // One-shot flag: the sprite is regenerated only after a new description arrives or
            // after a device reset. The clear happens after regeneration, so the frame is drawn
            // from a cleared target and depth buffer.
            m_bRenderMiniBoard = false;
         }

         // Updater with the base render call unless paused
         if ( !m_bPaused )
            base.Render( clD3D );
         else
            RenderSkybox(clD3D );
         
         // Render the stats display        
         if ( null != m_clStatsDisplayM ) 
         {
            m_clStatsDisplayM.Render( clD3D, m_clSpriteM );

            // The final values
            m_clStatsDisplayM.RenderScore( clD3D ); 
         }

         // Reation Render
         m_clSpriteM.Begin();
         m_clReactions.Render( m_clSpriteM.GSprite );
         m_clSpriteM.End();

         // Render the miniboard
         if ( null != m_clMiniBoard ) 
         {
            m_clSpriteM.Begin();
            m_clMiniBoard.Render( m_clSpriteM.GSprite  );
            m_clSpriteM.End();
         }
      }

      // Run the rendering function
      public override void Render( Device clD3D )
      {
         if ( null != m_dlRender ) m_dlRender( clD3D );
      }

      // Reset the score back to zero
      public void ResetScore()
      {
         m_clStoreRemEvents.Reset();
      }

      // Send the attacks on if available
      private void SendAttack()
      {
         // Remove the attack message
         m_clStatsDisplayM.m_clFont.ClearStrings();
         // A null text marks no attack message as active; Resize relies on this to decide whether
         // to add it back.
         m_clAttackTypeMessage.m_clText = null;

         // Send the attack
         m_clNetworkClient.SendMessage( new Networking.CPAttacksMessage( m_eAttack, 
            m_clAccumulatedStats.m_aAccumStats[(int)CShowEndLevelStats.EAccumType.BLOCKS] ) );
         // The opponent's miniboard is refreshed after each attack is sent.
         SendBoardDesc();
      }

      // Retrieve the removal events tracking class
      public CRemovalEvents GStoreRemEvent { get { return m_clStoreRemEvents; } }

      // Handle the network events
      private bool HandleNetworkEvents()
      {
         // Check if still waiting for connection
         if ( !m_clNetworkClient.GConnected )
         {
            // Proccess messages until disconnected
            if ( !m_clNetworkClient.GMessageHandler.ProcessMessages() &&
               m_clNetworkClient.GMessageHandler.ContainsMessageType( Networking.EMessageType.LostServer ) )
            {
               throw new Networking.NetworkException( Networking.ENetworkMessage.LostServer );
            }

            // Until the client is connected this reports true, so UpdateHandler never reaches
            // force placement or input while it is waiting.
            return true;
         }

         // The game is active
         if ( !m_clNetworkClient.GMessageHandler.ProcessMessages() ) 
            return false;

         // Handle messages with the network
         Networking.CBaseNetworkMessage clMessage;
         while ( null != (clMessage = m_clNetworkClient.GMessageHandler.GetNextMessage()) )
         {
            // A true return stops draining the queue for this update, because the handler has just
            // switched state; messages still queued are read next update by whichever handler is
            // then installed.
            if ( m_dlHandleNetworkEvent( clMessage ) )
               return true;
         }

         // Comepleted without coming into started or gameover
         return false;
      }
      
      // Handle the network events
      private bool HandleGameNetworkEvent( Networking.CBaseNetworkMessage clMessage )
      {
         // Handle message types
         switch ( clMessage.GType )
         {
            case Networking.EMessageType.PlayerStartGame:
               // Start the game.
               StartOnUpdate();

               return true;
            case Networking.EMessageType.PlayerDisconnected:
               throw new Networking.NetworkException( Networking.ENetworkMessage.LostOpponent );

            case Networking.EMessageType.PlayerWonGame:
               StartWin();
               return true;
            case Networking.EMessageType.PlayerLostGame:
               StartLose();
               return true;
            case Networking.EMessageType.LostServer:
               throw new Networking.NetworkException( Networking.ENetworkMessage.LostServer );
            case Networking.EMessageType.PlayerAttacked:
               StartBeingAttacked( (Networking.CPAttackedMessage)clMessage );
               return true;
            case Networking.EMessageType.ReactionData:
               m_clReactions.StartReaction( ((Networking.CReactionData)clMessage).GSData );
               break;

            case Networking.EMessageType.RandSeed:
               // The piece generator and GDetSpawn both take the same seed from the message.
               m_clBoardHandler.GSPieceGenerator.SRandSeed = ((Networking.CSeed)clMessage).GSSeed;
               GDetSpawn.SRandSeed = ((Networking.CSeed)clMessage).GSSeed;   
               break;

            case Networking.EMessageType.BoardDescrip:
               // Only marks the miniboard dirty; the sprite is rebuilt on the next
               // RenderGameRunning, where the device is available.
               m_bRenderMiniBoard = true;
               m_clMiniBoardDesc = ((Networking.CBoardDescrip)clMessage).GSBoardDesc;
               break;
            
            // Should never get here
            default:
               // During play every message type must be handled here; an unknown type ends the
               // game with an exception, unlike the restart handler, which ignores it.
               throw new System.Exception( "Unhandled message type " + clMessage.GType );
         }

         // Received a message to keep going.
         return false;
      }

      // Wait for both players to restart
      // Handle the network events
      private bool HandleWaitingForRestartNetworkEvent( Networking.CBaseNetworkMessage clMessage )
      {
         // Handle message types
         switch ( clMessage.GType )
         {
            case Networking.EMessageType.PlayerStartGame:
               // Start the game.
               RestartGame();

               return true;
            case Networking.EMessageType.PlayerDisconnected:
               throw new Networking.NetworkException( Networking.ENetworkMessage.LostOpponent );
            case Networking.EMessageType.LostServer:
               throw new Networking.NetworkException( Networking.ENetworkMessage.LostServer );
            case Networking.EMessageType.RandSeed:
               m_clBoardHandler.GSPieceGenerator.SRandSeed = ((Networking.CSeed)clMessage).GSSeed;
               GDetSpawn.SRandSeed = ((Networking.CSeed)clMessage).GSSeed;   
               break;
            
            // Ignore all other messages
            default:
               break;
         }

         // Received a message to keep going.
         return false;
      }
            
      // Handle the start attacked message
      private void StartBeingAttacked( Networking.CPAttackedMessage clAttack )
      {
         CSpawnLoc clSpawner = new CSpawnLoc();
         // Attack pieces spawn at random open locations rather than near the current piece.
         clSpawner.GSSpawnStartTypes = ESpawnStartTypes.COMPLETLY_RANDOM;
         
         // Hold the storage location
         SBoardLoc stLoc = new SBoardLoc();
         
         // Go through all attack types
         foreach( Networking.CPAttackedMessage.CEntry clEntry in clAttack.GValues )
         {
            // Switch based on the enum type
            switch ( clEntry.m_eType )
            {
               case EObjectTypes.PLACEMENT_REQ_PIECE:
                  for ( int k=0; k<clEntry.m_iCount; k++ )
                  {
                     // When the board has no open location left, the rest of this entry's count is
                     // dropped rather than deferred.
                     if ( !clSpawner.FindOpenLoc( m_clBoardHandler.GetBoard(), ref stLoc ) ) break;
                     StartNPPSpawn( clEntry.m_eType, EControlTransformType.ControlMove, ref stLoc, -1 );
                  }
                  break;

               case EObjectTypes.ACID_ITEM:
                  // Determine the center piece loc
                  SBoardLoc stCenter = m_clBoardHandler.GCurrPieceLoc;

                  for ( int k=0; k<clEntry.m_iCount; k++ )
                  {
                     if ( !clSpawner.FindTypeLoc( EObjectTypes.GAME_PIECE,m_clBoardHandler.GetBoard(), ref stLoc, ref stCenter ) ) break;
                     // The continue still uses up one of the count, so hitting the current piece
                     // means fewer conversions; a count of 3 with one hit on the current piece
                     // converts at most 2 pieces.
                     if ( stLoc.iC == stCenter.iC && stLoc.iR == stCenter.iR ) continue;
                        // Runs for every found location except the current piece's location.
                        m_clBoardHandler.SwapOutPiece( clEntry.m_eType, ref stLoc );
                  }
                  break;
               case EObjectTypes.MYSTERY_PIECE:
                  // Determine the center piece loc
                  SBoardLoc stInputPiece = m_clBoardHandler.GCurrPieceLoc;

                  for ( int k=0; k<clEntry.m_iCount; k++ )
                  {
                     if ( !clSpawner.FindTypeLoc( EObjectTypes.GAME_PIECE,m_clBoardHandler.GetBoard(), ref stLoc, ref stInputPiece ) ) break;
                     // As with acid, landing on the current piece uses up one of the count without
                     // converting anything.
                     if ( stLoc.iC == stInputPiece.iC && stLoc.iR == stInputPiece.iR ) continue;

                     // Convert the piece
                     m_clBoardHandler.SwapOutPiece( clEntry.m_eType, ref stLoc );
                  }
                  break;

               // Handle the steel pieces drops
               case EObjectTypes.STEEL_PIECE:
                  for ( int k=0; k<clEntry.m_iCount; k++ )
                  {
                     if ( !clSpawner.FindOpenLoc( m_clBoardHandler.GetBoard(), ref stLoc ) ) break;
                     StartNPPSpawn( clEntry.m_eType, EControlTransformType.ControlMove, ref stLoc, -1 );
                  }
                  break;

               default:
                  throw new System.Exception ( "Unhandled attack type" );
            }
         }

         // Send the new board state back & current board desc
         SendBoardFill();
         // The fill is sent before the description, both reflecting the board after all attack
         // entries are applied.
         SendBoardDesc();
      }

      // Send the board get
      private void SendBoardFill()
      {
         // The fill fraction is sent as a whole percentage and the cast truncates: a fill of 0.457
         // is sent as 45.
         m_clNetworkClient.SendMessage( new Networking.CReactionData( (int)( m_clBoardHandler.GetBoard().GFillPercent * 100.0f ) ) );
      }

      // Send the board get
      private void SendBoardDesc()
      {
         m_clNetworkClient.SendMessage( new Networking.CBoardDescrip( m_clBoardHandler.GenerateBasicBoardDesc() ) );
      }

      // Handles the normal update state
      private void UpdateHandler()
      {
         // Check for new attacks to send
         if ( m_clStoreRemEvents.IsSet() )
         {
            // First send the attacks and then wait for the blocking animation to end
            m_clUpdateStates.Push( m_dlCurrUpdate );
            // Pushed in this order so the stack pops SendAttack first and then the handler that
            // was running when the attack was found.
            m_clUpdateStates.Push( new DUpdateFunction( SendAttack ) );

            // Accumulate the attacks
            m_clAccumulatedStats.Reset();
            m_clAccumulatedStats.AddStats( m_clStoreRemEvents );
            // Capture the attack type now, because the Reset below clears the removal events,
            // while SendAttack runs later and reads only m_eAttack and the accumulated stats.
            m_eAttack = m_clStoreRemEvents.GAttack;
            m_clStoreRemEvents.Reset();

            // Start the attack type message string
            String clDesc;
            ColorValue stColor;
            switch ( m_eAttack )
            {
               case CAttackItem.EAttackTypes.BLOCKING_MULTIPLIER:
                  clDesc = "Double Blocking x ";
                  stColor = new ColorValue( 0, 0, 0 );
                  break;
               case CAttackItem.EAttackTypes.CONVERT_PIECES_TO_ACID:
                  clDesc = "Acid x ";
                  stColor = new ColorValue( 0, 128, 0 );
                  break;                  
               case CAttackItem.EAttackTypes.CONVERT_PIECES_TO_MYSTERY:
                  clDesc = "Mystery x ";
                  stColor = new ColorValue( 255, 0, 255 );
                  break;
               case CAttackItem.EAttackTypes.STEEL_DROP:
                  clDesc = "Steel x ";
                  stColor = new ColorValue( 80, 80, 80 );
                  break;
               default:
                  clDesc = "Blocking x ";
                  stColor = new ColorValue( 0, 0, 0 );
                  break;                  
            }

            // Start the reactions
            m_clReactions.StartReaction( CReaction.EDataType.ATTACK_ACTIVE );

            // Add the attack count to the message
            clDesc += m_clAccumulatedStats.m_aAccumStats[(int)CShowEndLevelStats.EAccumType.BLOCKS].ToString();
            m_clStatsDisplayM.m_clFont.ClearStrings();

            // Add to the font object
            m_clAttackTypeMessage.m_stColor = stColor;
            m_clAttackTypeMessage.m_clText = clDesc;            
            m_clStatsDisplayM.m_clFont.AddString( m_clAttackTypeMessage.GetAdjusted(
               m_clStatsDisplayM.GScale ), true );            

            // Wait until ready for spawn
            m_dlCurrUpdate = new DUpdateFunction( UpdateTillReadyForSpawn );
            // An attack takes over this update; spawning, board update and input resume only after
            // the pushed states run.
            return;
         }

         // Handels the spawining
         if ( CBoardHandler.EHandlerState.WAITING_FOR_SPAWN == m_clBoardHandler.GHandlerState )
         {
            // If unable to handle the spawn keep waiting
            if ( !StartSpawn() ) return;

            // Send the new board state over
            SendBoardDesc();
         }

         // Update the board handler
         m_clBoardHandler.Update();

         // Handle the update state
         CBoardHandler.EHandlerState eState = m_clBoardHandler.GHandlerState;
         // Network events and the force-placement timer are only checked while the handler is
         // idle. A true return from HandleNetworkEvents ends this update, because a start, win,
         // lose or attack message has already changed the update state.
         if ( CBoardHandler.EHandlerState.UPDATE_DEFAULT == eState )
         {
            // Handel the special network events
            if ( HandleNetworkEvents() ) return;

            // If out of time perform the force drop
            m_clForcePlace.Update( m_clGameTimer.EllapsedTime() );
            if ( m_clForcePlace.Finished() )
            {
               // The timeout places the piece as if the player had pressed the key, and input is
               // skipped for this update.
               m_clBoardHandler.PassInput( EInputTypes.SET_HEX_PIECE );
               return;
            }
         }

         // Handle the normal input on the game
         UpdateInput();
      }

      // Run start state of the game
      public void RunStartState()
      {
         // After the base start, the player's own board description is fed straight into
         // HandleGameNetworkEvent, so the miniboard is built from the local board until the
         // opponent sends theirs.
         m_dlCurrUpdate = new DUpdateFunction( UpdateHandler );
         base.StartGame();

         // send Message
         HandleGameNetworkEvent( new Networking.CBoardDescrip( m_clBoardHandler.GenerateBasicBoardDesc() ) );

         // Set the reactions
         m_clReactions.StartReaction( CReaction.EDataType.JUST_START_GAME );
      }

      // Spawn the next Piece
      private bool StartSpawn()
      {
         // Attempt the spawn; spawning only should happen as a result of input.
         if ( AttemptSpawn() )
         {
            // This will continue to run after spawning until done
            m_clUpdateStates.Push( m_dlCurrUpdate );
            // RunSpawning pops back to the pushed handler once the board handler returns to
            // UPDATE_DEFAULT.
            m_dlCurrUpdate = new DUpdateFunction( RunSpawning );
            
            // Restart the force drop
            m_clForcePlace.Restart();
            SendBoardFill();
            return true;
         }

         // Send failed at current portion
         StartAttemptToLose();
         // The fill is still reported when the spawn fails, just before waiting for the
         // end-of-game message.
         SendBoardFill();
         return false;
      }

      // Proccess the spawing until done
      private void RunSpawning()
      {
         // If done disable the state
         if ( CBoardHandler.EHandlerState.UPDATE_DEFAULT == m_clBoardHandler.GHandlerState )
         {
            m_dlCurrUpdate = (DUpdateFunction)m_clUpdateStates.Pop();
            // Inputs pressed while the spawn animated are dropped so they don't act on the new
            // piece.
            m_clInputObject.ClearStoredInputs();
            return;
         }

         // update the board otherwise
         m_clBoardHandler.Update();
      }

      // Start the game over
      private void StartGameOver()
      {
         // Start again (No longer possible)
         StartGame();
      }

      // Attempt to lose the game
      private void StartAttemptToLose()
      {
         // Try to lose the game
         m_clNetworkClient.SendMessage( new Networking.CPLostMessage() );
         // Only the server decides the result; until then no board or input updates run.
         m_dlCurrUpdate = new DUpdateFunction( WaitForEndMessage );
      }
   
      // Just wait for the end game message
      private void WaitForEndMessage()
      {

         // Proccess messages until disconnected
         if ( !m_clNetworkClient.GMessageHandler.ProcessMessages() ) 
            return;
         
         // Handle messages with the network
         Networking.CBaseNetworkMessage clMessage;
         while ( null != ( clMessage = m_clNetworkClient.GMessageHandler.GetNextMessage() ) )
         {
            // Message types not listed here are consumed and discarded.
            switch ( clMessage.GType )
            {
               case Networking.EMessageType.PlayerWonGame:
                  StartWin();
                  return;
               case Networking.EMessageType.PlayerLostGame:
                  StartLose();
                  return;
               case Networking.EMessageType.PlayerDisconnected:
                  throw new Networking.NetworkException( Networking.ENetworkMessage.LostOpponent );
               case Networking.EMessageType.LostServer:
                  throw new Networking.NetworkException( Networking.ENetworkMessage.LostServer );
            }
         }
      }
       
      // Set the network message display object
      public Networking.CNetworkMessageDisps SNetworkMessageDispObj { set { m_clNetworkMessageDisp = value; } }
      /// <summary>
      /// Must be set before Resize, DeviceReset or a miniboard render, which use m_clGenBoard
      /// without a null check.
      /// </summary>
      public Board.CGenBoardSprite SMiniBoard { set { m_clGenBoard = value; } }

      // Override the resize funtion to rescale win lose text
      public override void Resize( System.Drawing.Size stDim )
      {
         // Resize the win lose display and the miniboard
         m_clWinLoseDisplay.Resize( stDim );
         m_clGenBoard.Resize( stDim );

         // Update the reaction responses
         m_clReactions.Resize( new Vector2( stDim.Width, stDim.Height ) );

         // Resize all other items
         base.Resize( stDim );

         // IF the attack type message was called also update that one
         m_clStatsDisplayM.m_clFont.ClearStrings();
         // Re-added after base.Resize, so the adjusted block is built once everything else has
         // resized.
         if ( null != m_clAttackTypeMessage.m_clText )
         {
            m_clStatsDisplayM.m_clFont.AddString( m_clAttackTypeMessage.GetAdjusted(
               m_clStatsDisplayM.GScale), true );            
         }
      }

      // Pass the device reset back
      public void DeviceReset( Device clD3D )
      {
         // No miniboard has been generated yet, so there is nothing to rebuild.
         if ( null == m_clMiniBoard )
            return;

         // Fullscreen to window
         m_clGenBoard.DeviceReset( clD3D );

         // Re-render the sprite after device reset
         m_clMiniBoard = m_clGenBoard.GenBoardSprite( 
            m_clBoardHandler.GetBoard(), 
            m_clMiniBoardDesc, 
            clD3D,
            m_clBoardHandler.GSPieceGenerator,
            m_clBoardHandler.GetObjectManager() );         
         // The sprite was just rebuilt, but setting the flag also makes the next render rebuild it
         // again and clear the device.
         m_bRenderMiniBoard = true;
      }

      // Close the network client
      public void EndNetworkConnection()
      {
         // Closes the connection without throwing, unlike EndClient.
         m_clNetworkClient.EndClient();
      }
   }   
}
