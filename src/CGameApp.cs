/*
 * Runs a DirectX game's top-level state machine, switching between a menu, single-player run modes
 * and networked host or client games. Each state installs handlers in five delegate slots (update,
 * render, device reset, device lost, key input), and the framework events that Main wires up
 * forward to whatever those slots hold. A network message overlay sits outside the slots:
 * UpdateFrame updates it first, RenderFrame draws it last, and OnKeyDown gives it every key. The
 * overlay's buttons call back through ButtonInterfaces. Network failures and CClientGameEnd
 * exceptions raised during updates are turned into overlay screens or a return to the menu.
 */
using System;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Hexcentric;
using Hexcentric.Menus;
using Hexcentric.MiscAppObjs;
using Hexcentric.Networking;



namespace Hexcentric {
	public partial class CGameApp
	{
		delegate void DFunction( Device clD3D );
		delegate void DFunc( );
		delegate void DInputFunc( KeyEventArgs clEvent );
        public delegate object DInterfaceFunc(string clFunName);

		/// <summary>
		/// Handlers for the current state. StartupMenu and StartupGame replace them, and the
		/// failure handlers null some of them. A null slot makes the matching framework event do
		/// only its fixed work.
		/// </summary>
		DFunction m_dlUpdateFrame = null;
		DFunction m_dlRenderFrame = null;
		DFunction m_dlDeviceReset = null;
		DInputFunc m_dlInput = null;
		DFunc m_dlDeviceLost = null;

		CFramework m_clFramework;

		/// <summary>
		/// Set from the menu's choice in UpdateMenu. It picks the run mode StartupGame builds and
		/// decides whether Escape and teardown also stop a hosted server.
		/// </summary>
		CRunGame.EGameType m_eGameType = CRunGame.EGameType.ChallengeMode;

		CTrackLevels m_clTrackLevels = null;

		CBaseSetupRunMode m_clRunMode = null;
		CMenu m_clMenu = null;

		CLightManager m_clLightManager = null;
		CAppValues m_clAppVals;
		
		CInputObject m_clInput = null;
		/// <summary>
		/// Created once and shared by the menu, the run mode and the overlay. Its sprite is
		/// recreated on every device reset in OnResetDevice.
		/// </summary>
		CSpriteManager m_clSpriteM = new CSpriteManager( );
		CSetInputObj m_clSetInput = null;

		/// <summary>
		/// Non-null only while hosting. StartupGame uses its presence to pick UpdateServerGame over
		/// UpdateClientGame.
		/// </summary>
		CSetupRunServer m_clServer = null;
        /// <summary>
        /// Overlay for network and exit prompts, created by LoadNetworkMessages. Teardown paths
        /// differ on whether they only Clear it or also set it to null.
        /// </summary>
        CNetworkMessageDisps m_clNetworkMessageDisp = null;



		/// <summary>
		/// Runs before the framework has a device. An exception, such as from a missing or
		/// malformed ServerIPData.txt, is shown in a message box and swallowed, so construction
		/// finishes with whatever fields were already set.
		/// </summary>
		public CGameApp( CFramework clFramework ) {
			try {
				m_clFramework = clFramework;
				LoadAppVals( );
				// The configured resolutions must reach the framework before frame.Initialize in
				// Main uses them.
				m_clFramework.SFullscreenSize = m_clAppVals.m_stFullScreenRes;
				m_clFramework.SWindowedscreenSize = m_clAppVals.m_stWindowedRes;

				m_clTrackLevels = new CTrackLevels( );

				LoadServerIP( );
			}	catch( Exception ex ) {
				System.Windows.Forms.MessageBox.Show( ex.ToString( ) , "Error" );
			}	catch {
				System.Windows.Forms.MessageBox.Show( "Unknown error." , "Error" );
			}
		}

		/// <summary>
		/// Reads only the first line and keeps its third space-separated token, which matches what
		/// SaveServerIP writes: "ServerIP = host" splits into "ServerIP", "=" and "host". A line
		/// with fewer than three tokens throws, and the constructor catches that.
		/// </summary>
		private void LoadServerIP( ) {
			StreamReader clFile = new StreamReader( m_clAppVals.m_clOptionPath + "ServerIPData.txt" );
			m_clAppVals.m_clServerIP = clFile.ReadLine( ).Split( new char[ ] {' '} )[ 2 ];
			clFile.Close( );
		}

		/// <summary>
		/// Overwrites the file with a single line. It is called only after a client game's LoadMode
		/// succeeds in StartupGame, so a connection that throws NetworkException leaves the stored
		/// address unchanged.
		/// </summary>
		private void SaveServerIP( ) {
			StreamWriter clFile = new StreamWriter( m_clAppVals.m_clOptionPath + "ServerIPData.txt" );
			clFile.WriteLine( "ServerIP = " + m_clAppVals.m_clServerIP );
			clFile.Close( );
		}

		public System.Drawing.Size GWindowedRes{
			get{
				return m_clAppVals.m_stWindowedRes;
			}
		}

		public System.Drawing.Size GFullscreenRes{
			get{
				return m_clAppVals.m_stFullScreenRes;
			}
		}


		/// <summary>
		/// Builds a new input object from the seven configured game keys. The two lists go in side
		/// by side, so position i pairs key i with the button value at position i: key 0 with b0,
		/// key 1 with b3, key 2 with b2, key 3 with b1, and keys 4 to 6 with b4 to b6. Each call
		/// replaces m_clInput and m_clSetInput.
		/// </summary>
		private void CreateInputObj( ) {
			m_clInput = new CInputObject( );
			ArrayList aKeys = new ArrayList( );
			aKeys.Add( m_clAppVals.m_clInput.m_aInputVals[ 0 ] );
			aKeys.Add( m_clAppVals.m_clInput.m_aInputVals[ 1 ] );
			aKeys.Add( m_clAppVals.m_clInput.m_aInputVals[ 2 ] );
			aKeys.Add( m_clAppVals.m_clInput.m_aInputVals[ 3 ] );
			aKeys.Add( m_clAppVals.m_clInput.m_aInputVals[ 4 ] );
			aKeys.Add( m_clAppVals.m_clInput.m_aInputVals[ 5 ] );
			aKeys.Add( m_clAppVals.m_clInput.m_aInputVals[ 6 ] );

			ArrayList aInputConvert = new ArrayList( );
			aInputConvert.Add( ( int )CInputObject.EInputButtons.b0 );
			aInputConvert.Add( ( int )CInputObject.EInputButtons.b3 );
			aInputConvert.Add( ( int )CInputObject.EInputButtons.b2 );
			aInputConvert.Add( ( int )CInputObject.EInputButtons.b1 );
			aInputConvert.Add( ( int )CInputObject.EInputButtons.b4 );
			aInputConvert.Add( ( int )CInputObject.EInputButtons.b5 );
			aInputConvert.Add( ( int )CInputObject.EInputButtons.b6 );

			m_clInput.AddKeysInputTypes( aKeys , aInputConvert );
			m_clInput.GSAcceptInput = true;

			m_clSetInput = new CSetInputObj( );
			m_clSetInput.m_clInputObj = m_clInput;
		}


		/// <summary>
		/// Creates the light manager that SetupLighting relies on on every device reset. It returns
		/// true, so Main always goes on to frame.Initialize.
		/// </summary>
		bool Initialize( ) {
			m_clLightManager = new CLightManager( );

			return true;
		}
        
		void OnCreateDevice( Device clD3D ) {
			StartupMenu( clD3D , true );
		}

		/// <summary>
		/// The view looks from (-40,-160,0) toward the origin with +X as up. The projection uses a
		/// 60 degree field of view (PI/3) and the aspect ratio of the current display, so 800x600
		/// gives 1.333. Because it reads DisplaySize, it is rerun on each reset.
		/// </summary>
		void SetupCamera( Device clD3D ) {
			Vector3 vEye = new Vector3( -40.00f , -160.0f , 0.0f );
			Vector3 vLookatPt = new Vector3( 0.0f , 0.0f , 0.0f );
			Vector3 vUpVec = new Vector3( 1.0f , 0.0f , 0.0f );
			Matrix matView = Matrix.LookAtLH( vEye , vLookatPt , vUpVec );
			clD3D.Transform.View = matView;
			System.Drawing.Size stSize = m_clFramework.DisplaySize;
			clD3D.Transform.Projection = Matrix.PerspectiveFovLH( ( float ) ( Math.PI / 3 ) , stSize.Width / ( float ) stSize.Height , 0.1f , 10000f ); 

			

		}	

		/// <summary>
		/// Rebuilds the lights after each reset. When the light manager reports zero available
		/// lights, ambient is a strong grey of 240; otherwise it is a dim 40, and the directional
		/// light supplies most of the shading.
		/// </summary>
		void SetupLighting( Device clD3D ) {
			Vector3 vLightDir = new Vector3( 0.0f , 10.5f , 5.0f );
			Vector3 vLightPos = new Vector3( -40.0f , -10.0f , 0.0f );
			m_clLightManager.CalcMaxLights( );
			m_clLightManager.Clear( );
			Vector3 vAmbientColor;
			if( 0 == m_clLightManager.GMaxNumLights ) {
				vAmbientColor = new Vector3( 240.0f , 240.0f , 240.0f );
			} else {
				vAmbientColor = new Vector3( 40.0f , 40.0f , 40.0f );
			}
			m_clLightManager.AddDirectionalLight( ref vLightPos , ref vLightDir , System.Drawing.Color.White , 1.0f , 1000f  );
			m_clLightManager.SetLights( clD3D );
			clD3D.RenderState.Lighting = true;
			// The float components are 40 or 240, so the casts give valid 0 to 255 channel values
			// for an opaque color.
			clD3D.RenderState.Ambient = System.Drawing.Color.FromArgb( ( int ) vAmbientColor.X , ( int ) vAmbientColor.Y , ( int ) vAmbientColor.Z );
		}	

		/// <summary>
		/// The sprite is recreated first so the state's reset handler and the overlay can use it.
		/// NetworkErrorResetDevice then runs on every reset, whatever the state, and redoes camera,
		/// lighting and fill mode after GameResetDevice or MenuDeviceReset.
		/// </summary>
		void OnResetDevice( Device clD3D ) {
			m_clSpriteM.CreateSprite( clD3D );
			if( m_dlDeviceReset != null ) {
				m_dlDeviceReset( clD3D );
			}
            NetworkErrorResetDevice(clD3D);
		}

		void OnLostDevice( ) {
			if( m_dlDeviceLost != null ) {
				m_dlDeviceLost( );
			}
		}

		/// <summary>
		/// Only the run mode is told. The menu is not disposed here.
		/// </summary>
		void OnDestroyDevice( ) {
			if( m_clRunMode != null ){
				m_clRunMode.DeviceDestroyed( );
			}
		}

		/// <summary>
		/// A CClientGameEnd thrown while the overlay updates tears down the run mode, restarts the
		/// menu and stops a hosted server. It also skips this frame's state update; the newly
		/// installed UpdateMenu first runs next frame. This path needs m_clRunMode to be set.
		/// </summary>
		public void UpdateFrame( Device clD3D ) {
			try{
				UpdateMessageBox( clD3D );
			}	catch( CGameClient.CClientGameEnd ) {
				m_clRunMode.DeviceDestroyed( );
				m_clRunMode = null;
				StartupMenu( m_clFramework.GDevice , false );
				if( CRunGame.EGameType.NetworkServerMode == m_eGameType ) {
					m_clServer.EndServer( );
					m_clServer = null;
				}
				// The overlay is cleared but kept, whereas Escape in HandleGameInput drops it.
				m_clNetworkMessageDisp.Clear( );
                return;
			}
			if( m_dlUpdateFrame != null ) {
				m_dlUpdateFrame( clD3D );
			}
		}

		/// <summary>
		/// Clears to black with depth 1.0, then draws the state's scene and the overlay on top,
		/// both in one BeginScene/EndScene pair before Present.
		/// </summary>
		void RenderFrame( Device clD3D ) {
			clD3D.Clear( ClearFlags.Target | ClearFlags.ZBuffer , System.Drawing.Color.Black , 1.0f , 0 );
			clD3D.BeginScene( );
			if( m_dlRenderFrame != null ) {
				m_dlRenderFrame( clD3D );
			}
            RenderNetworkError(clD3D);
			clD3D.EndScene( );
			clD3D.Present( );
		}


		//When game is running
		void HandleGameInput( KeyEventArgs clEvent ) {
			// Network modes disable restart, pause and skip-level. Escape leaves the game: in
			// server mode the client connection ends before the server stops, and in client mode
			// the overlay is cleared before the connection ends. Either way the run mode is
			// destroyed and the menu is rebuilt.
			bool bNetworkMode = ( CRunGame.EGameType.NetworkServerMode == m_eGameType || CRunGame.EGameType.NetworkClientMode == m_eGameType );
			if( Keys.Escape == clEvent.KeyCode ) {
				// When an overlay exists but reports it is not running, Escape is ignored
				// entirely.
				if( ( m_clNetworkMessageDisp != null ) && ( false == m_clNetworkMessageDisp.GRunning ) ) {
					return;
				}
				if( CRunGame.EGameType.NetworkServerMode == m_eGameType ) {
					( ( CGameClient )m_clRunMode.GetGame( ) ).EndNetworkConnection( );
					m_clNetworkMessageDisp.Clear( );
					m_clNetworkMessageDisp = null;
					m_clServer.EndServer( );
					m_clServer = null;
				}	else if ( CRunGame.EGameType.NetworkClientMode == m_eGameType ) {
 					m_clNetworkMessageDisp.Clear( );
					m_clNetworkMessageDisp = null;
                    ( ( CGameClient )m_clRunMode.GetGame( ) ).EndNetworkConnection( );
				}
				m_clRunMode.DeviceDestroyed( );
				m_clRunMode = null;
				StartupMenu( m_clFramework.GDevice , false );
				return;
			}
			// Back restarts, the configured Pause key toggles pause, and OemPipe makes the game
			// load the next level. Each works only outside network modes.
			if( Keys.Back == clEvent.KeyCode && ( false == bNetworkMode ) ) {
				m_clRunMode.RestartMode( );
			}	else if( clEvent.KeyCode == m_clAppVals.m_clInput.m_aInputVals[ ( int )CInputValues.EAction.Pause ] && ( false == bNetworkMode ) ) {
				m_clRunMode.SwitchPauseMode( );
			}	else if( Keys.OemPipe == clEvent.KeyCode && ( false == bNetworkMode ) ) {
				m_clRunMode.GetGame( ).SetToLoadNext( );
			}
			// Every key except Escape reaches here, including the ones just handled.
			m_clInput.AddInput( clEvent.KeyCode );
		}
		
		//When the menu is running
		void HandleMenuInput( KeyEventArgs clEvent ) {
			// Escape opens the Exit prompt, creating the overlay on first use. It also clears
			// m_dlInput so the menu gets no keys until ContinueMenu restores HandleMenuInput.
			if( clEvent.KeyCode == Keys.Escape ) {
				if( null == m_clNetworkMessageDisp ) {
					LoadNetworkMessages( );
				}
				m_clNetworkMessageDisp.SResizeSize = m_clFramework.DisplaySize;
				m_clNetworkMessageDisp.RunMessage( CNetworkMessageDisps.ENetworkMessageDispType.Exit );
				m_dlInput = null;
			}	else {
				m_clInput.AddInput( clEvent.KeyCode );
			}
		}

		//When the message box is running
		void HandleMessageBoxInput( KeyEventArgs clEvent ) {
            // OnKeyDown calls this before the state's handler, so the overlay still gets keys
            // while m_dlInput is null.
            if (m_clNetworkMessageDisp != null) {
                m_clNetworkMessageDisp.StoreInput(clEvent.KeyCode);
            }
		}

		/// <summary>
		/// Registered as the overlay's SInterface to turn a button action name into a callback.
		/// Menu actions return a DMenuFunction bound to this object. EndClient and AttemptReplay
		/// return what the current CGameClient provides, so they need a running network game.
		/// Unknown names return null.
		/// </summary>
		object ButtonInterfaces( string clAction ) {
			CBaseMenu.DMenuFunction dlFunc = null;
			if( "StartMainMenu" == clAction ) {
				dlFunc = this.GetStartMainMenuOnUpdate();
			}	else if( "ExitMenu" == clAction ) {
				dlFunc = this.GetExitMenu( );
			}	else if( "ContinueMenu" == clAction ) {
				dlFunc = this.GetContinueMenu( );
			}	else {
				if( "EndClient" == clAction ) {
					return( ( CGameClient )m_clRunMode.GetGame( ) ).GetEndClient( );
				}	else if( "AttemptReplay" == clAction ) {
					return( ( CGameClient )m_clRunMode.GetGame( ) ).GetAttemptReplay( );
				}	else if( "EndNetworkGame" == clAction ) {
					dlFunc = this.GetEndNetworkGame();
				}
			}

			return dlFunc;
		}

		void OnKeyDown( object sender , KeyEventArgs clEvent ) {
			// F1 toggles fullscreen, and the key still goes on to the overlay and the state
			// handler.
			if( clEvent.KeyCode == Keys.F1 ) {
				m_clFramework.ToggleFullscreen( );
			}
			HandleMessageBoxInput( clEvent );
			if( m_dlInput != null ) {
				m_dlInput( clEvent );
			}
		}


		

		
		void RenderGame( Device clD3D ) {
			m_clRunMode.RenderMode( clD3D );
		}
		

		void UpdateGame( Device clD3D ) {
			m_clRunMode.UpdateMode( clD3D , m_clFramework.DisplaySize );
		}

		/// <summary>
		/// The host runs one server step and then its own client update, with the same error
		/// handling a remote client gets.
		/// </summary>
		void UpdateServerGame( Device clD3D ) {
			m_clServer.Update( );
			this.UpdateClientGame( clD3D );
		}

		/// <summary>
		/// A NetworkException becomes an overlay screen through HandleNetworkMessage. A
		/// CClientGameEnd returns to the menu and stops a hosted server but, unlike UpdateFrame,
		/// leaves the overlay as it is.
		/// </summary>
		void UpdateClientGame( Device clD3D ) {
			try{
				m_clRunMode.UpdateMode( clD3D , m_clFramework.DisplaySize );
			}	catch( Hexcentric.Networking.NetworkException clError ) {
				this.HandleNetworkMessage( clError.m_eErrorType );
			}	catch( CGameClient.CClientGameEnd ) {
				m_clRunMode.DeviceDestroyed( );
				m_clRunMode = null;
				StartupMenu( m_clFramework.GDevice , false );
				if( CRunGame.EGameType.NetworkServerMode == m_eGameType ) {
					m_clServer.EndServer( );
					m_clServer = null;
				}
			}
		}

		void UpdateMenu( Device clD3D ) {
			// A true result means the menu is done. Its chosen mode and level are read before
			// Dispose, and all five slots are cleared so StartupGame fills them from nothing.
			if( m_clMenu.Update( ) ) {
				m_eGameType = m_clMenu.GModeToRun;
				int iLevToStart = m_clMenu.GLevelToStart;
				m_clMenu.Dispose( );
				m_clMenu = null;
				m_dlDeviceReset = null;
				m_dlDeviceLost = null;
				m_dlInput = null;
				m_dlUpdateFrame = null;
				m_dlRenderFrame = null;

				StartupGame( iLevToStart );
			}	else {
                // While the menu runs, the configured resolutions are handed to the framework
                // every frame.
                m_clFramework.SFullScreenSizeR = m_clAppVals.m_stFullScreenRes;
                m_clFramework.SWindowedScreenSizeR = m_clAppVals.m_stWindowedRes;
			}
		}


		void UpdateMessageBox( Device clD3D ) {
            if (m_clNetworkMessageDisp != null) {
                m_clNetworkMessageDisp.Update( );
            }
		}


		void RenderMenu( Device clD3D ) {
			// Begins the shared sprite batch that the menu then draws with.
			m_clSpriteM.Begin( );
			m_clMenu.Render( m_clSpriteM , clD3D );
		}

		/// <summary>
		/// Builds and configures the run mode for m_eGameType, loads it, then installs the game
		/// handlers and runs one reset and one update at once. A host shows WaitingForStart, starts
		/// the server and connects its own client to m_clMachineIP on port 8000. A client connects
		/// to the stored server IP. None closes the framework and returns before m_clRunMode is
		/// used.
		/// </summary>
		void StartupGame( int iLevStart ) {
			CreateInputObj( );
			m_clTrackLevels.Reset( );
			if( CRunGame.EGameType.ScoreMode == m_eGameType ) {
				m_clTrackLevels.SPath = m_clAppVals.m_clScoreModePath;
				m_clRunMode = new CSetupRunScoreMode( );
				m_clRunMode.GSModePath = m_clAppVals.m_clScoreModePath;
				m_clRunMode.GSAppVals = m_clAppVals;
			}	else if( CRunGame.EGameType.ChallengeMode == m_eGameType ) {
				m_clTrackLevels.SPath = m_clAppVals.m_clChallengeModePath;
				m_clRunMode = new CSetupRunChallangeMode( );
				m_clRunMode.GSModePath = m_clAppVals.m_clChallengeModePath;
			}	else if( CRunGame.EGameType.ProgressMode == m_eGameType ) {
				m_clTrackLevels.SPath = m_clAppVals.m_clProgressModePath;
				m_clRunMode = new CSetupRunProgressMode( );
				m_clRunMode.GSModePath = m_clAppVals.m_clProgressModePath;
				m_clRunMode.GSAppVals = m_clAppVals;
			}	else if( CRunGame.EGameType.NetworkServerMode == m_eGameType ) {
				LoadNetworkMessages( );
				RunWaitForStart( );
				m_clServer = new CSetupRunServer( );
				m_clServer.StartServer( );

				m_clTrackLevels.SPath = m_clAppVals.m_clNetworkModePath;

				m_clRunMode = new CSetupRunClient( );
				m_clRunMode.GSModePath = m_clAppVals.m_clNetworkModePath;

				m_clRunMode.GSAppVals = m_clAppVals;
				( ( CSetupRunClient ) m_clRunMode ).SetIPAndPort( 8000 , m_clAppVals.m_clMachineIP );
			}	else if( CRunGame.EGameType.NetworkClientMode == m_eGameType ) {
				LoadNetworkMessages( );

				m_clRunMode = new CSetupRunClient( );
				m_clTrackLevels.SPath = m_clAppVals.m_clNetworkModePath;
				m_clRunMode.GSModePath = m_clAppVals.m_clNetworkModePath;

				m_clRunMode.GSAppVals = m_clAppVals;
				( ( CSetupRunClient ) m_clRunMode ).SetIPAndPort( 8000 , m_clAppVals.m_clServerIP );
			}	else if( CRunGame.EGameType.None == m_eGameType ) {
				m_clFramework.Close( );
				return;
			}

			// -1 means no level was chosen, so the tracker keeps what Reset left. Otherwise the
			// next level is one past the choice: iLevStart 4 gives SNextLev 5.
			if( -1 != iLevStart ) {
				m_clTrackLevels.SNextLev = iLevStart + 1;
			}
			m_clRunMode.SLevelTracker = m_clTrackLevels;
			m_clRunMode.SUseMoveArrows = m_clAppVals.m_bDisplayMovementArrows;

			// 0 gives 0.6 and 1 gives 1.0. Every other value, including negatives, gives 1.4.
			if( m_clAppVals.m_iDifficultyLevel == 0 ) {
				m_clRunMode.GSDifficultyScale = 0.6f;
			}	else if( m_clAppVals.m_iDifficultyLevel == 1 ) {
				m_clRunMode.GSDifficultyScale = 1.0f;
			}	else {
				m_clRunMode.GSDifficultyScale = 1.4f;
			}

			// Replaces the input object made at the top of this method, and the run mode receives
			// this second one.
			CreateInputObj( );
			m_clRunMode.SetInputObj( m_clSetInput );
			m_clRunMode.SSoundDeviceManager = m_clFramework.GSoundDeviceM;

			// If LoadMode throws NetworkException, the overlay shows the error and the method
			// returns before any game handler is installed. The slots stay null as UpdateMenu left
			// them, so only the overlay updates, draws and takes keys.
			if( CRunGame.EGameType.NetworkClientMode == m_eGameType || CRunGame.EGameType.NetworkServerMode == m_eGameType ) {
				try{
					( ( CSetupRunClient )m_clRunMode ).SetNetworkMessageDispObj( m_clNetworkMessageDisp );
					m_clRunMode.LoadMode( m_clFramework.GDevice );
					if( CRunGame.EGameType.NetworkClientMode == m_eGameType ) {
						SaveServerIP( );
					}
				}	catch( NetworkException ex ) {
					this.HandleNetworkMessage( ex.m_eErrorType );
					return;
				}
			}	else {
				m_clRunMode.LoadMode( m_clFramework.GDevice );
				m_dlDeviceReset = null;
				m_dlDeviceLost = null;
				m_dlInput = null;
				m_dlUpdateFrame = null;
				m_dlRenderFrame = null;
			}

            m_clRunMode.SetSpriteM(m_clSpriteM);

			// RenderGame goes ahead of any existing render handler, while the other slots append
			// the game handler after existing ones. Coming from UpdateMenu, every slot is null
			// here.
			if( null == m_dlRenderFrame ) {
				m_dlRenderFrame = new DFunction( this.RenderGame );
			}	else {
				m_dlRenderFrame = new DFunction( this.RenderGame ) + m_dlRenderFrame;
			}

			if( null != m_clServer ) {
				if( null == m_dlUpdateFrame ) {
					m_dlUpdateFrame = new DFunction( this.UpdateServerGame ); 
				}	else {
					m_dlUpdateFrame += new DFunction( this.UpdateServerGame ); 
				}
			}	else {
				if( null == m_dlUpdateFrame ) {
					m_dlUpdateFrame = new DFunction( this.UpdateClientGame ); 
				}	else {
					m_dlUpdateFrame += new DFunction( this.UpdateClientGame ); 
				}
			}

			if( null == m_dlDeviceReset ) {
				m_dlDeviceReset = new DFunction( this.GameResetDevice );
			}	else {
				m_dlDeviceReset += new DFunction( this.GameResetDevice );
			}

			if( null == m_dlDeviceLost ) {
				m_dlDeviceLost = new DFunc( this.GameLostDevice );
			}	else {
				m_dlDeviceLost += new DFunc( this.GameLostDevice );
			}

			if( null == m_dlInput ) {
				m_dlInput = new DInputFunc( this.HandleGameInput );
			}	else {
				m_dlInput += new DInputFunc( this.HandleGameInput );
			}

			// Runs one reset and one update now, so the run mode's size, camera and lighting are
			// set before the first rendered frame.
			m_dlDeviceReset( m_clFramework.GDevice );
			m_dlUpdateFrame( m_clFramework.GDevice );
		}

		/// <summary>
		/// Replaces any existing overlay with a new one sized to the display. It gets its own
		/// texture and sound managers, the m_clInput current at this moment, and ButtonInterfaces
		/// for its button actions.
		/// </summary>
		private void LoadNetworkMessages( ) {
			m_clNetworkMessageDisp = new CNetworkMessageDisps( );
			m_clNetworkMessageDisp.SResizeSize = m_clFramework.DisplaySize;

			CTextureManager clTexMan = new CTextureManager( );
			clTexMan.GSTexturePath = m_clAppVals.m_clMenuTexturePath;

			CSoundManager clSoundM = new CSoundManager( );
			clSoundM.GSFilePath = ( String )( m_clAppVals.m_clSoundPath.Clone( ) );
			clSoundM.SSoundDeviceManager = m_clFramework.GSoundDeviceM;
			m_clNetworkMessageDisp.Set( clTexMan , m_clAppVals , clSoundM , m_clInput );
			m_clNetworkMessageDisp.SInterface = new DInterfaceFunc( this.ButtonInterfaces );
		}

		private void HandleNetworkMessage( ENetworkMessage eType ) {
			// Error types with no case here do nothing.
			switch( eType ) {
				case ENetworkMessage.NoServerFound :
					RunConnectToServerFailed( );
					break;
				case ENetworkMessage.LostOpponent :
					RunOpponentDropped( );
					break;
				case ENetworkMessage.LostServer :
					RunLostServer( );
					break;
				case ENetworkMessage.WaitingForConnection :
					RunWaitForStart( );
					break;
                case ENetworkMessage.NetworkGameEnded:
                    RunHandleRematch();
                    break;
			}
		}

		/// <summary>
		/// Only shows a screen; the game's slots keep running.
		/// </summary>
		private void RunWaitForStart( ) {
			m_clNetworkMessageDisp.SResizeSize = m_clFramework.DisplaySize;
            m_clNetworkMessageDisp.RunMessage( CNetworkMessageDisps.ENetworkMessageDispType.WaitingForStart );
		}

		private void RunHandleRematch( ) {
			m_clNetworkMessageDisp.SResizeSize = m_clFramework.DisplaySize;
            m_clNetworkMessageDisp.RunMessage( CNetworkMessageDisps.ENetworkMessageDispType.NetworkGameEnded );
		}

		/// <summary>
		/// Stops a hosted server and nulls the update and render slots so the game halts. The
		/// overlay keeps updating and drawing because UpdateFrame and RenderFrame call it outside
		/// the slots.
		/// </summary>
		private void RunLostServer( ) {
			if( CRunGame.EGameType.NetworkServerMode == m_eGameType ) {
				m_clServer.EndServer( );
			}
			m_dlUpdateFrame = null;
			m_dlRenderFrame = null;

			m_clNetworkMessageDisp.SResizeSize = m_clFramework.DisplaySize;
			m_clNetworkMessageDisp.RunMessage( CNetworkMessageDisps.ENetworkMessageDispType.ServerConnectionLost );
		}

		/// <summary>
		/// Same teardown as RunLostServer, with the ServerNotFound screen.
		/// </summary>
		private void RunConnectToServerFailed( ) {
			if( CRunGame.EGameType.NetworkServerMode == m_eGameType ) {
				m_clServer.EndServer( );
			}
			m_dlUpdateFrame = null;
			m_dlRenderFrame = null;

			m_clNetworkMessageDisp.SResizeSize = m_clFramework.DisplaySize;
			m_clNetworkMessageDisp.RunMessage( CNetworkMessageDisps.ENetworkMessageDispType.ServerNotFound );
		}

		/// <summary>
		/// Same teardown as RunLostServer, with the OpponentDropped screen.
		/// </summary>
		private void RunOpponentDropped( ) {
			if( CRunGame.EGameType.NetworkServerMode == m_eGameType ) {
				m_clServer.EndServer( );
			}
			m_dlUpdateFrame = null;
			m_dlRenderFrame = null;

			m_clNetworkMessageDisp.SResizeSize = m_clFramework.DisplaySize;
			m_clNetworkMessageDisp.RunMessage( CNetworkMessageDisps.ENetworkMessageDispType.OpponentDropped );
		}

		void DoNothing( Device clD3D ) {

		}

		private void RenderNetworkError( Device clD3D ) {
			if( m_clNetworkMessageDisp != null ) {
				m_clNetworkMessageDisp.DisplayMessage( m_clSpriteM );
			}
		}

		/// <summary>
		/// Called on every device reset from OnResetDevice in any state. It resizes the overlay and
		/// restores world, camera, lighting and fill mode.
		/// </summary>
		private void NetworkErrorResetDevice( Device clD3D ) {
			if( m_clNetworkMessageDisp != null ) {
				m_clNetworkMessageDisp.Resize( m_clFramework.DisplaySize );
			}
			clD3D.Transform.World = Matrix.Identity;
			SetupCamera( clD3D );
			SetupLighting( clD3D );
			clD3D.RenderState.FillMode = m_clFramework.FillMode;
		}

		private void NetworkErrorLostDevice( ) {
		}

		//Functions for starting, ending, or resetting the menus
		void StartMenuOnInput( KeyEventArgs clEvent ) {
			// Escape or the Action7 game key destroys the run mode and rebuilds the menu.
			if( Keys.Escape == clEvent.KeyCode || clEvent.KeyCode == m_clAppVals.m_clInput.m_aInputVals[ ( int )CInputValues.EAction.Action7 ] ) {
				m_clRunMode.DeviceDestroyed( );
				m_clRunMode = null;
				StartupMenu( m_clFramework.GDevice , false );
			}
		}

		/// <summary>
		/// Defers the return to the menu: StartMainMenu replaces the update slot and runs on the
		/// next UpdateFrame, not at the moment the button fires.
		/// </summary>
		public void StartMainMenuOnUpdate( ) {
			m_dlUpdateFrame = new DFunction( this.StartMainMenu );
		}

		
		/// <summary>
		/// Ends the connection in the same order as Escape in HandleGameInput, but keeps the
		/// overlay object. The menu is restarted on the next update.
		/// </summary>
		public void EndNetworkGame( ) {
			if( CRunGame.EGameType.NetworkServerMode == m_eGameType ) {
				( ( CGameClient )m_clRunMode.GetGame( ) ).EndNetworkConnection( );
				m_clNetworkMessageDisp.Clear( );
				m_clServer.EndServer( );
				m_clServer = null;
			}	else if( CRunGame.EGameType.NetworkClientMode == m_eGameType ) {
				m_clNetworkMessageDisp.Clear( );
				( ( CGameClient )m_clRunMode.GetGame( ) ).EndNetworkConnection( );
			}
			m_dlUpdateFrame = new DFunction( this.StartMainMenu );
		}

		public CBaseMenu.DMenuFunction GetStartMainMenuOnUpdate() {
			return( new CBaseMenu.DMenuFunction( this.StartMainMenuOnUpdate ) );
		}

		/// <summary>
		/// Stops any server, destroys the run mode and clears the overlay, so the overlay must
		/// exist whenever a run mode does. StartupMenu then overwrites all five slots, including
		/// the one that called this.
		/// </summary>
		void StartMainMenu( Device clD3D ) {
			if( m_clServer != null ) {
				m_clServer.EndServer( );
				m_clServer = null;
			}
			if (m_clRunMode != null) {
				m_clRunMode.DeviceDestroyed( );
				m_clRunMode = null;
				m_clNetworkMessageDisp.Clear();
			}
			StartupMenu( m_clFramework.GDevice , false );
		}

		/// <summary>
		/// Any key destroys the run mode and returns to the menu.
		/// </summary>
		void StartMenuOnAnyInput ( KeyEventArgs clEvent ) {
			m_clRunMode.DeviceDestroyed( );
				m_clRunMode = null;
			StartupMenu( m_clFramework.GDevice , false );
		}

		void StartupMenu( Device clD3D , bool bAtTitle ) {
			// Builds a new menu each time, with fresh sound and texture managers, sized to the
			// display.
			m_clMenu = new CMenu( );
			m_clMenu.SAppValues = m_clAppVals;
			m_clMenu.SetMenuPath( ( string ) m_clAppVals.m_clMenuPath.Clone( ) );

			CSoundManager clSoundM = new CSoundManager( );
			clSoundM.GSFilePath = ( String )( m_clAppVals.m_clSoundPath.Clone( ) );
			clSoundM.SSoundDeviceManager = m_clFramework.GSoundDeviceM;
			m_clMenu.GSSoundM = clSoundM;

			CTextureManager clTManager = new CTextureManager( );
			clTManager.GSTexturePath = ( String )( m_clAppVals.m_clMenuTexturePath.Clone( ) );
			m_clMenu.LoadMenu( clD3D , clTManager );
			m_clMenu.Resize( new Vector2( m_clFramework.DisplaySize.Width , m_clFramework.DisplaySize.Height ) );

			// Makes a new input object, then rebinds its buttons to the menu key set: Action1 to
			// b0, Action3 to b2, Action2 to b3, Action4 to b1, and Action5 to Action7 to b4 to b6.
			CreateInputObj( );
			m_clMenu.GSInput = m_clSetInput.m_clInputObj;
			m_clInput.SetKeyForAssoc( ( int ) CInputObject.EInputButtons.b0 , m_clAppVals.m_clMenuInput.m_aInputVals[ ( int )CInputValues.EAction.Action1 ] );
			m_clInput.SetKeyForAssoc( ( int ) CInputObject.EInputButtons.b2 , m_clAppVals.m_clMenuInput.m_aInputVals[ ( int )CInputValues.EAction.Action3 ] );
			m_clInput.SetKeyForAssoc( ( int ) CInputObject.EInputButtons.b3 , m_clAppVals.m_clMenuInput.m_aInputVals[ ( int )CInputValues.EAction.Action2 ] );
			m_clInput.SetKeyForAssoc( ( int ) CInputObject.EInputButtons.b1 , m_clAppVals.m_clMenuInput.m_aInputVals[ ( int )CInputValues.EAction.Action4 ] );
			m_clInput.SetKeyForAssoc( ( int ) CInputObject.EInputButtons.b4 , m_clAppVals.m_clMenuInput.m_aInputVals[ ( int )CInputValues.EAction.Action5 ] );
			m_clInput.SetKeyForAssoc( ( int ) CInputObject.EInputButtons.b5 , m_clAppVals.m_clMenuInput.m_aInputVals[ ( int )CInputValues.EAction.Action6 ] );
			m_clInput.SetKeyForAssoc( ( int ) CInputObject.EInputButtons.b6 , m_clAppVals.m_clMenuInput.m_aInputVals[ ( int )CInputValues.EAction.Action7 ] );

			m_dlRenderFrame = new DFunction( this.RenderMenu );
			m_dlUpdateFrame = new DFunction( this.UpdateMenu );
			m_dlInput = new DInputFunc( this.HandleMenuInput );
			m_dlDeviceLost = new DFunc( this.MenuLostDevice );
			m_dlDeviceReset = new DFunction( this.MenuDeviceReset );

			// bAtTitle is true only from OnCreateDevice, at the first device creation.
			m_clMenu.Start( bAtTitle );
		}

		//Device functions for the menus
		void GameResetDevice( Device clD3D ) {
			// The run mode resizes to the new display size first, then the shared world, camera,
			// lighting and fill mode are restored.
			m_clRunMode.DeviceReset( clD3D , m_clFramework.DisplaySize );
			clD3D.Transform.World = Matrix.Identity;
			SetupCamera( clD3D );
			SetupLighting( clD3D );
			clD3D.RenderState.FillMode = m_clFramework.FillMode;
		}

		void MenuDeviceReset( Device clD3D ) {
			clD3D.Transform.World = Matrix.Identity;
			SetupCamera( clD3D );
			SetupLighting( clD3D );
			clD3D.RenderState.FillMode = m_clFramework.FillMode;

			// Skips the resize when no menu exists.
			if( null != m_clMenu ) {
				m_clMenu.Resize( new Vector2( m_clFramework.DisplaySize.Width , m_clFramework.DisplaySize.Height ) );	
			}
		}

		void GameLostDevice( ) {
			if( null != m_clRunMode ) {
				m_clRunMode.DeviceLost( );
			}
		}

		

		//Functions for the menu buttons
		public CBaseMenu.DMenuFunction GetExitMenu( ) {
			return( new CBaseMenu.DMenuFunction( this.ExitMenu ) );
		}

		void ExitMenu( ) {
			m_clFramework.Close( );
		}


		public CBaseMenu.DMenuFunction GetContinueMenu() {
			return( new CBaseMenu.DMenuFunction( this.ContinueMenu ) );
		}

		public CBaseMenu.DMenuFunction GetEndNetworkGame( ) {
			return( new CBaseMenu.DMenuFunction( this.EndNetworkGame ) );
		}

		/// <summary>
		/// Dismisses the Exit prompt and restores the menu key routing that HandleMenuInput
		/// cleared. It needs the overlay to exist.
		/// </summary>
		void ContinueMenu( ) {
			m_clNetworkMessageDisp.Clear( );
			m_dlInput = new DInputFunc( this.HandleMenuInput );
		}

		void MenuLostDevice( ) {
		}

		/// <summary>
		/// Returns the string form of the first address listed for this host's name, or an empty
		/// string when the list is empty.
		/// </summary>
		private string GetIP( ) {
			string hostname = Dns.GetHostName( );//Getting host name
			IPHostEntry host=Dns.GetHostByName(hostname);//Getting IP host entry using host name 
			string clIP = "";

			foreach (IPAddress ip  in host.AddressList) //For each IP address  
			{ 
				clIP  = ip.ToString();//Writing IP values 
				return clIP;

			}
			return clIP;
		}

		Device GetDevice( ) {
			return( m_clFramework.GDevice );
		}

		/// <summary>
		/// STAThread is needed for Windows Forms. The app is constructed first so its resolutions
		/// reach the framework, then every framework event is wired before Initialize so the first
		/// device creation reaches OnCreateDevice. Exceptions during setup or Run are shown in a
		/// message box, and the using block disposes the framework.
		/// </summary>
		[STAThread]
		static void Main( ) {
			using( CFramework frame = new CFramework( ) ) {
				CGameApp app = new CGameApp( frame );
				frame.DeviceCreated += new CFramework.DeviceDelegate( app.OnCreateDevice );
				frame.DeviceReset += new CFramework.DeviceDelegate( app.OnResetDevice );
				frame.DeviceLost += new CFramework.EmptyDelegate( app.OnLostDevice );
				frame.DeviceDestroyed += new CFramework.EmptyDelegate( app.OnDestroyDevice );
				frame.UpdateFrame += new CFramework.DeviceDelegate( app.UpdateFrame );
				frame.RenderFrame += new CFramework.DeviceDelegate( app.RenderFrame );
				frame.KeyDown += new KeyEventHandler( app.OnKeyDown );

				try{
					if( !app.Initialize( ) ) {
						return;
					}
					// The first argument is the inverse of StartFullscreen, and the initial size
					// is always the windowed resolution.
					frame.Initialize( !app.m_clAppVals.m_bStartFullscreen , app.GWindowedRes.Width , app.GWindowedRes.Height );
					frame.Run( );
				}	catch( Exception ex ) {
					System.Windows.Forms.MessageBox.Show( ex.ToString( ) , "Error" );
				}
			}
		}
	}
}
