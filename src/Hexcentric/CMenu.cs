/*
 * Drives the game's front-end menus. LoadMenu reads a text setup file into sprite strips, a font,
 * two sounds, the title screen data and every named menu screen, and hands GetButtonAction and
 * GetFontSetup to the screen loader as lookups from names to this class's methods. Each frame,
 * Update advances a timer and calls the current update delegate, and Render calls the current
 * render delegate. The Start... methods swap those delegates and set m_clCurrMenu, so the object
 * works as a state machine, and each screen's font-setup method clears and refills the one shared
 * font string list. When an action sets m_bMenuFinished, Update returns true and the caller reads
 * GModeToRun and GLevelToStart; SetMenuPath, SAppValues and GSInput must be set before LoadMenu
 * and Start.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;
using Device = Microsoft.DirectX.Direct3D.Device;
using Microsoft.DirectX;
using System.Drawing;
using Hexcentric.Quad;
using Hexcentric.MiscAppObjs;
using Hexcentric.Menus;

namespace Hexcentric
{	
	/// <summary>
	/// Base menu class for any type of game menu.
	/// </summary>
	public class CMenu : CBaseMenu, IDisposable
	{
		#region Definitions and Constructors

		/// <summary>
		/// Pairs a menu name with its loaded screen.
		/// </summary>
		protected class CMenuEntry
		{
			public String m_clMenuName = null;
			public CMenuScreen m_clMenu = null;
		}

        /// <summary>
        /// Base for extra per-button behaviours; each subclass constructor fixes m_eType, so GType
        /// tells which subclass an instance is before it is cast.
        /// </summary>
        public abstract class CExtraButtonFunctionallity
		{
			public enum EExtraFunctionallityType { ShowExtraSprite, ShowNotSelectedSprite }
			protected EExtraFunctionallityType m_eType;


			public EExtraFunctionallityType GType { get { return m_eType; } }
		}
		
		/// <summary>
		/// Carries a sprite index that stays -1 from the default constructor until set through
		/// GSSpriteInd.
		/// </summary>
		public class CShowExtraSprite : CExtraButtonFunctionallity
		{
			public CShowExtraSprite()
			{
				m_eType = EExtraFunctionallityType.ShowExtraSprite;
				m_iSpriteInd = -1;
			}

			public CShowExtraSprite(Int32 iSpriteInd)
			{
				m_eType = EExtraFunctionallityType.ShowExtraSprite;
				m_iSpriteInd = iSpriteInd;
			}

			public Int32 GSSpriteInd
			{
				get { return m_iSpriteInd; }
				set { m_iSpriteInd = value; }
			}


			private Int32 m_iSpriteInd;
		}
		
		/// <summary>
		/// Same shape as CShowExtraSprite, tagged ShowNotSelectedSprite; the index starts at -1
		/// unless passed in.
		/// </summary>
		public class CShowNotSelectedSprite : CExtraButtonFunctionallity
		{
			public CShowNotSelectedSprite()
			{
				m_eType = EExtraFunctionallityType.ShowNotSelectedSprite;
				m_iSpriteInd = -1;
			}

			public CShowNotSelectedSprite(Int32 iSpriteInd)
			{
				m_eType = EExtraFunctionallityType.ShowNotSelectedSprite;
				m_iSpriteInd = iSpriteInd;
			}

			public Int32 GSSpriteInd
			{
				get { return m_iSpriteInd; }
				set { m_iSpriteInd = value; }
			}


			private Int32 m_iSpriteInd;
		}
		#endregion

#region Public Methods

		/// <summary>
		/// Allocates six instruction slots and two piece-type slots, which LoadMenu fills from the
		/// InstructionMenu0 to InstructionMenu5 and PieceTypesMenu1/2 sections; a slot whose
		/// section is absent from the file stays null.
		/// </summary>
		public CMenu()
		{
			m_clScoreDispWait = new CTimeWait();
			m_clTimer = new CTimer();
			m_bMenuFinished = false;
			m_aInstructionMenu = new CMenuScreen[6];
            m_aPieceMenus = new CMenuScreen[2];
			m_iLevToLoad = -1;
			m_eShowScoreFor = CRunGame.EGameType.ScoreMode;

		}


		/// <summary>
		/// Restarts the timer and clears the finished flag so a finish from the previous run is not
		/// reported again; StartTitleScreen only swaps the update delegate and resets no title
		/// timers or stage index.
		/// </summary>
		public void Start(Boolean bAtTitle)
		{
			m_clTimer.Start();
			m_bMenuFinished = false;
			if(true == bAtTitle)
			{	
				StartTitleScreen();
			}
			else
			{
				StartMainMenu();
			}
		}

		
		/// <summary>
		/// Returns true if the menu is finished, otherwise returns false.
		/// </summary>
		public Boolean Update()
		{
			// The timer is updated first so the score-toggle wait and the title timers below all
			// use this frame's elapsed time.
			m_clTimer.Update();

			// Only while the main menu is showing, the high-score block alternates between score
			// and progress mode each time m_clScoreDispWait runs out (period 9, set in LoadMenu);
			// e.g. ScoreMode shown, wait finishes, ProgressMode chosen, SetupScoreDisp rebuilds
			// the strings.
			if(m_clMainMenu == m_clCurrMenu)
			{
				m_clScoreDispWait.Update(m_clTimer.EllapsedTime());

				if(true == m_clScoreDispWait.Finished())
				{
					//Toggle between score modes
					if(CRunGame.EGameType.ScoreMode == m_eShowScoreFor)
					{
						m_eShowScoreFor = CRunGame.EGameType.ProgressMode;
					}
					else if(CRunGame.EGameType.ProgressMode == m_eShowScoreFor)
					{
						m_eShowScoreFor = CRunGame.EGameType.ScoreMode;
					}

					SetupScoreDisp();
					// Restarted after the swap so the next toggle waits a full period.
					m_clScoreDispWait.Restart();
				}
			}

			// Runs whatever state delegate is current; it may replace m_dlUpdate itself (e.g.
			// through StartMainMenu), and the new delegate takes effect on the next frame.
			m_dlUpdate();
			return m_bMenuFinished;
		}


		/// <summary>
		/// Loads the menus and sets up the menu using the passed in values.
		/// </summary>
		public void LoadMenu(Device clD3D, CTextureManager clTexM)
		{
			#region Setup
			// Header lines in the setup file are split on single spaces and the value is taken
			// from index 2, so any header with fewer than three tokens throws
			// IndexOutOfRangeException.
			String clSoundName = null;

			// Period for the main-menu high-score toggle in Update.
			m_clScoreDispWait.GSTimeWait = 9;
			m_clTexM = clTexM;
			// The path is joined by plain concatenation, so m_clPath must already end with a
			// directory separator.
			StreamReader clFile = new StreamReader( m_clPath + "MenuSetup.txt" );

			#region Load and Setup Sprite Strips
			String[] clSplitString = clFile.ReadLine().Split(' ');
			// The first header gives the number of sprite strips and sizes the array.
			m_clStrips = new CSpriteStripData[Int32.Parse(clSplitString[2])];

			for(Int32 i = 0; i < m_clStrips.Length; i++)
			{
				m_clStrips[i] = new CSpriteStripData();
				
				// Each strip section is a name line, then lines that CSpriteStrip reads itself
				// from the same reader, then one separator line; every loader must consume exactly
				// its own lines or all later sections misparse.
				clSplitString = clFile.ReadLine().Split(' ');
				m_clStrips[i].m_clName = clSplitString[2];

				m_clStrips[i].m_clStrip = new CSpriteStrip();
				m_clStrips[i].m_clStrip.LoadFromFile(clFile, clTexM,  clD3D);

				// Recreated on each pass, so after the loop it holds the last strip's dimensions,
				// which Resize later rescales from.
				m_clScaleDims = new CScaleDim();
				m_clScaleDims.m_stDim = m_clStrips[i].m_clStrip.GDims;
				
				clFile.ReadLine();
			}
			#endregion
			
			#region Load Font
			clSplitString = clFile.ReadLine().Split(' '); //Setup font section
			// The font takes two values from consecutive lines: the strip name from this header
			// and the font data file name from the next line.
			m_clFont = new CImageFont(clSplitString[2], clFile.ReadLine().Split(' ')[2]); //Sets up with the strip name and font data file name strings
			m_clFont.OnCreateDevice(clD3D, clTexM);
			#endregion

			#endregion

			clFile.ReadLine(); //Skip dashed line
			
			#region Load Sound
			// Two sound lines follow in fixed order; each sound is registered by name, then its ID
			// is looked up by the same name for later playback.
			clSoundName = clFile.ReadLine().Split(' ')[2]; //Hopefully setup sound section
			m_clSoundM.AddSound(clSoundName);
			m_iSelectChangeSoundID = m_clSoundM.GetSoundID(clSoundName);

			clSoundName = clFile.ReadLine().Split(' ')[2]; //Hopefully setup moo sound section
			m_clSoundM.AddSound(clSoundName);
			// This ID is played when the title sequence leaves its first stage.
			m_iMooSoundID = m_clSoundM.GetSoundID(clSoundName);

			#endregion
			
			clFile.ReadLine(); //Skip dashed line

			String clLine = null;
			// The rest of the file is repeated sections: a line whose index-2 token names the
			// screen, the screen's own data, then a separator line, until end of file.
			while( ( clLine = clFile.ReadLine() ) != null )
			{
				clSplitString = clLine.Split(' ');			
				
				if("TitleScreen" == clSplitString[2])
				{
					// The title screen section is read by LoadTitleScreen, not by the generic
					// screen loader.
					LoadTitleScreen(clD3D, clFile);	
				}
				else if("MainMenu" == clSplitString[2])
				{
					m_clMainMenu = new CMenuScreen();
					// GetButtonAction and GetFontSetup are passed as name-to-delegate lookups, so
					// names read for this screen bind to private methods of this class; an unknown
					// name throws from those lookups during loading.
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_clMainMenu, clFile);
					}
				else if("ControlsMenu" == clSplitString[2])
				{
					m_clControlsMenu = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_clControlsMenu, clFile);
				}
				else if("CreditsMenu" == clSplitString[2])
				{
					m_clCreditsMenu = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_clCreditsMenu, clFile);
				}
				else if("InstructionMenu0" == clSplitString[2])
				{
					// Instruction sections go to fixed slots by the digit in their name; each
					// later Start...Menu method reads its slot directly.
					m_aInstructionMenu[0] = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_aInstructionMenu[0], clFile);
				}
				else if("InstructionMenu1" == clSplitString[2])
				{
					m_aInstructionMenu[1] = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_aInstructionMenu[1], clFile);
				}
				else if("InstructionMenu2" == clSplitString[2])
				{
					m_aInstructionMenu[2] = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_aInstructionMenu[2], clFile);
				}
				else if("InstructionMenu3" == clSplitString[2])
				{
					m_aInstructionMenu[3] = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_aInstructionMenu[3], clFile);
				}
				else if("InstructionMenu4" == clSplitString[2])
				{
					m_aInstructionMenu[4] = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_aInstructionMenu[4], clFile);
				}
				else if("InstructionMenu5" == clSplitString[2])
				{
					m_aInstructionMenu[5] = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_aInstructionMenu[5], clFile);
				}
				else if("OptionsMenu" == clSplitString[2])
				{
					m_clOptionsMenu = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_clOptionsMenu, clFile);
				}
				else if("LevelSelectMenu" == clSplitString[2])
				{
					m_clLevSelectMenu = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_clLevSelectMenu, clFile);
				}
				else if("ProgressModeMenu" == clSplitString[2])
				{
					m_clLevSelectProgressModeMenu = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_clLevSelectProgressModeMenu, clFile);
				}
				else if("SinglePlayerMenu" == clSplitString[2])
				{
					m_clSinglePlayerMenu = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_clSinglePlayerMenu, clFile);
				}
				else if("MultiPlayerMenu" == clSplitString[2])
				{
					m_clMultiplayerMenu = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_clMultiplayerMenu, clFile);
				}
                else if ("PieceTypesMenu1" == clSplitString[2])
				{
					// PieceTypesMenu1 fills slot 0 and PieceTypesMenu2 fills slot 1;
					// StartPieceTypesMenu opens slot 0 and NextPieceMenu moves to slot 1.
					m_aPieceMenus[0] = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_aPieceMenus[0], clFile);
				}
                else if ("PieceTypesMenu2" == clSplitString[2])
				{
					m_aPieceMenus[1] = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_aPieceMenus[1], clFile);
				}
				else if("HowToPlayMenu" == clSplitString[2])
				{
					m_clHowToPlayMenu = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_clHowToPlayMenu, clFile);
				}
				else if("MultiPlayerHud" == clSplitString[2])
				{
					m_clMultiPlayerHudMenu = new CMenuScreen();
					this.LoadMenu(clD3D,  new CGameApp.DInterfaceFunc(GetButtonAction), new CGameApp.DInterfaceFunc(GetFontSetup), m_clMultiPlayerHudMenu, clFile);
				}
				else
				{
					// Any section name not listed above stops loading with an exception.
					throw new Exception("Invalid menu type " + clSplitString[2] );
				}

				// Skips the separator that closes every section.
				clFile.ReadLine(); //Skip dashed line
			}

			clFile.Close();

			// After loading, play begins with the title sequence; the render delegate is set on
			// the first RunTitleScreens call.
			m_dlUpdate = new DUpdateFunction(RunTitleScreens);
		}


		public void LoadTitleScreen(Device clD3D, StreamReader clFile)
		{
			// Reads three timed stages in fixed order: each has a label line, a display time,
			// another label line and a sprite read by CSpriteLoader from the same reader.
			m_clTitleScreenData = new CTitleScreen();
			clFile.ReadLine(); //Title Screens:

			m_clTitleScreenData.clDPLogoTime = new CTimeWait();
			// Convert.ToInt32 throws FormatException if the line is not an integer and returns 0
			// for a null line at end of file.
			m_clTitleScreenData.clDPLogoTime.GSTimeWait = Convert.ToInt32(clFile.ReadLine()); //First logo display time
			clFile.ReadLine(); //First logo positions:
			m_clTitleScreenData.clDPLogo = CSpriteLoader.LoadSprite(clFile, m_clTexM, clD3D );
			clFile.ReadLine(); //Second logo time:
			m_clTitleScreenData.clBovineLogoTime = new CTimeWait();
			m_clTitleScreenData.clBovineLogoTime.GSTimeWait = Convert.ToInt32(clFile.ReadLine()); //Second logo display time
			clFile.ReadLine(); //Second logo positions:
			m_clTitleScreenData.clBovineLogo = CSpriteLoader.LoadSprite(clFile, m_clTexM, clD3D );
			clFile.ReadLine(); //Title screen time:
			m_clTitleScreenData.clTitleScreenTime = new CTimeWait();
			m_clTitleScreenData.clTitleScreenTime.GSTimeWait = Convert.ToInt32(clFile.ReadLine()); //Title screen display time
			clFile.ReadLine(); //Title screen position:
			m_clTitleScreenData.clTitleScreen = CSpriteLoader.LoadSprite(clFile, m_clTexM, clD3D );
		}


		public void LoadControlsMenu(Device clD3D, StreamReader clFile)
		{
			// Creates an empty screen and reads nothing from the reader.
			m_clControlsMenu = new CMenuScreen();
		}

		
		/// <summary>
		/// Renders the current screen and, if it uses one, its font.
		/// </summary>
		public void Render(CSpriteManager clSpriteM, Device clD3D )
		{
			// Sprites are drawn through the current render delegate and the sprite manager is
			// ended before the font renders, so text is drawn after the sprites.
			m_dlRender(clSpriteM.GSprite);
			clSpriteM.End();

			// The font is drawn only for screens flagged m_bUsesFont, and it shows whatever
			// strings the last font-setup method added.
			if(null != m_clCurrMenu && true == m_clCurrMenu.m_bUsesFont)
			{
				m_clFont.Render(clD3D);
			}
		}
		

		/// <summary>
		/// Sets the menu path.
		/// </summary>
		public void SetMenuPath(String clPath) { m_clPath = clPath; }


		/// <summary>
		/// Changes the internal scale given the new screen resolution.
		/// </summary>
		public void Resize( Vector2 stDims )
		{
			// The float dimensions are truncated to a whole-pixel Size before the scale is
			// recomputed.
			Size stSize = new Size((Int32)stDims.X, (Int32)stDims.Y);

			// The scale is recomputed first so that the font setup below rebuilds the current
			// screen's strings with the new m_fScale.
			m_clScaleDims.CalcNewScale(ref stSize);			
            
			//Resize each sprite in each menu.
			if((null != m_clCurrMenu) && (true == m_clCurrMenu.m_bUsesFont))
			{
				// Only the current screen's text is rebuilt; other screens rebuild theirs through
				// their font setup when they are next opened.
				m_clCurrMenu.m_dlFontSetup();
			}

			if(null != m_clControlsMenu)
			{
				m_clControlsMenu.Resize(stDims);
			}

			if(null != m_clCreditsMenu)
			{
				m_clCreditsMenu.Resize(stDims);
			}

			if(null != m_aInstructionMenu)
			{
				foreach(CMenuScreen clMenu in m_aInstructionMenu)
				{
					clMenu.Resize(stDims);
				}
			}

			if(null != m_clOptionsMenu)
			{
				m_clOptionsMenu.Resize(stDims);
			}	

			if(null != m_clHowToPlayMenu)
			{
				m_clHowToPlayMenu.Resize(stDims);
			}	

			if(null != m_clMultiPlayerHudMenu)
			{
				m_clMultiPlayerHudMenu.Resize(stDims);
			}	
			
			if(null != m_clMainMenu)
			{
				m_clMainMenu.Resize(stDims);
			}
		
			if(null != m_clTitleScreenData)
			{
				m_clTitleScreenData.Resize(stDims);
			}
			
			if(null != m_clLevSelectMenu)
			{
				m_clLevSelectMenu.Resize(stDims);
			}

			if(null != m_clLevSelectProgressModeMenu)
			{
				m_clLevSelectProgressModeMenu.Resize(stDims);
			}

			if(null != m_clMultiplayerMenu)
			{
				m_clMultiplayerMenu.Resize(stDims);
			}

			if(null != m_clSinglePlayerMenu)
			{
				m_clSinglePlayerMenu.Resize(stDims);
			}

            // Each piece slot is checked for null on its own because a section may be absent from
            // the setup file.
            if (null != m_aPieceMenus)
            {
                foreach (CMenuScreen clMenu in m_aPieceMenus)
                {
                    if (null != clMenu) { clMenu.Resize(stDims); }
                }
            }
		}

		
		/// <summary>
		/// Disposes all of the used objects.
		/// </summary>
		public void Dispose()
		{
			// The delegates, timer and input are released here, so Update and Render cannot run on
			// this object afterwards.
			m_clTimer = null;
			m_dlUpdate = null;
			m_dlRender = null;
			m_clPath = null;
			m_clInput = null;
			
			// The title data and the main menu are used without null checks, so LoadMenu must have
			// run before Dispose.
			m_clTitleScreenData.Dispose();
			m_clTitleScreenData = null;
			m_clMainMenu.Dispose();
			
			if(null != m_clTexM) { m_clTexM.Dispose(); }
			m_clTexM = null;
			if(null != m_clSoundM) { m_clSoundM.Dispose(); }
			m_clSoundM = null;
			m_clStrips = null;
		}


		
		/// <summary>
		/// Called to run the title screens each frame when they are onscreen. Updates the timers, potentially changing screens.
		/// </summary>
		private void RunTitleScreens()
		{
			// Re-created every frame, so whenever this update runs the title screen is what
			// renders.
			m_dlRender = new DRenderFunction(RenderTitleScreen);

			// Stage 0 ends when its time runs out or any input is stored; leaving it stops all
			// sounds and plays the m_iMooSoundID sound.
			if(0 == m_clTitleScreenData.iCurrScreen)
			{
				m_clTitleScreenData.clDPLogoTime.Update(m_clTimer.EllapsedTime());

				if(true == m_clTitleScreenData.clDPLogoTime.Finished() || true == m_clInput.InputStored())
				{
					m_clSoundM.EndAll();
					m_clSoundM.PlaySound(m_iMooSoundID, true);
					m_clTitleScreenData.iCurrScreen++;
				}
			}
			else if(1 == m_clTitleScreenData.iCurrScreen)
			{
				m_clTitleScreenData.clBovineLogoTime.Update(m_clTimer.EllapsedTime());

				// Stage 1 ends the same way and stops all sounds.
				if(true == m_clTitleScreenData.clBovineLogoTime.Finished() || true == m_clInput.InputStored())
				{
					m_clSoundM.EndAll();
					m_clTitleScreenData.iCurrScreen++;
				}
			}
			else
			{
				m_clTitleScreenData.clTitleScreenTime.Update(m_clTimer.EllapsedTime());

				// The final stage hands over to StartMainMenu, which replaces both delegates, so
				// this method stops running from the next frame.
				if(true == m_clTitleScreenData.clTitleScreenTime.Finished() || true == m_clInput.InputStored())
				{				
					StartMainMenu();
				}
			}

			// Stored input is cleared every frame, so one key press advances at most one stage.
			m_clInput.ClearStoredInputs();
		}


		#region Should be Menu Actions

		/// <summary>
		/// Frames without stored input leave the current screen untouched; otherwise the screen
		/// handles the input and may play sounds through the manager it is given.
		/// </summary>
		private void RunCurrentMenu()
		{
			if(true == m_clInput.InputStored())
			{
				m_clCurrMenu.HandleInput(m_clInput, m_clSoundM);
			}
		}


		private void StartOptionsMenu()
		{
			// Resolution indices are looked up before anything else, so a saved resolution missing
			// from m_aResolutions throws before the screen changes.
			StoreResolutionInds();
			
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_clOptionsMenu;
			// Difficulty and arrow settings are copied into working fields; the Next... and
			// Toggle... actions edit only these copies until SaveOptions writes them back.
			m_iDifficulty = m_clAppVals.m_iDifficultyLevel;
			m_bShowArrows = m_clAppVals.m_bDisplayMovementArrows;
			// Selection is reset to the first entry, and the font setup then draws the option
			// values for the copied settings.
			m_clOptionsMenu.m_stSelections.SSelected = 0;
			m_clCurrMenu.m_dlFontSetup();
		}


		private void NextDifficulty()
		{
			m_iDifficulty++;

			// Cycles 0, 1, 2 and wraps: 2 becomes 3, which is reset to 0; SetupResDisps shows
			// these as Easy, Normal and Hard.
			if(3 <= m_iDifficulty) { m_iDifficulty = 0; }

			SetupResDisps();
		}


		private void ToggleArrowDisplay()
		{
			// Flips the working copy only; the saved value changes in SaveOptions.
			m_bShowArrows = !m_bShowArrows;
			SetupResDisps();
		}


		private void NextWindowedRes()
		{
			m_iWinResSelected++;
			// Wraps over the four listed sizes: index 3 becomes 4, which is reset to 0.
			if(m_aResolutions.Length <= m_iWinResSelected ) { m_iWinResSelected = 0; }

			SetupResDisps();
		}

		private void UpdateFontDisps()
		{
			// Re-runs the current screen's font setup, e.g. after key values change.
			m_clCurrMenu.m_dlFontSetup();
		}


		private void NextFullscreenRes()
		{
			m_iFullscreenResSelected++;
			// Same wrap as the windowed index, kept separately for fullscreen.
			if(m_aResolutions.Length <= m_iFullscreenResSelected ) { m_iFullscreenResSelected = 0; }

			SetupResDisps();
		}


		private void StoreResolutionInds()
		{
			// Turns the saved sizes into indices so the Next...Res actions can step through
			// m_aResolutions.
			m_iFullscreenResSelected = GetResInd(ref m_clAppVals.m_stFullScreenRes);
			m_iWinResSelected = GetResInd(ref m_clAppVals.m_stWindowedRes);
		}


		/// <summary>
		/// Linear search for an exact width and height match; e.g. 1024x768 gives 1, while an
		/// unlisted size such as 1600x1200 throws.
		/// </summary>
		private Int32 GetResInd(ref Size rRes)
		{
			for(Int32 i = 0; i < m_aResolutions.Length; i++)
			{
				if(m_aResolutions[i].Width == rRes.Width && m_aResolutions[i].Height == rRes.Height)
				{
					return i;
				}
			}

			throw new Exception("Unhandled resolution: " + rRes.Width + "," + rRes.Height);
		}

		
		private void SaveOptions()
		{
			// Copies every working option back, then persists them; until this runs, cycling in
			// the options screen leaves m_clAppVals unchanged.
			m_clAppVals.m_bDisplayMovementArrows = m_bShowArrows;
			m_clAppVals.m_stWindowedRes = m_aResolutions[m_iWinResSelected];
			m_clAppVals.m_stFullScreenRes = m_aResolutions[m_iFullscreenResSelected];
			m_clAppVals.m_iDifficultyLevel = m_iDifficulty;

			m_clAppVals.SaveOptions();
		}
			


		private void StartMainMenu()
		{
			// Stops any sound still playing from the title sequence, then switches both delegates
			// to the generic menu handlers.
			m_clSoundM.EndAll();
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_clMainMenu;
			// Font setup runs before the selection reset and input clear, so the main menu opens
			// with its text already built and no pending presses.
			m_clCurrMenu.m_dlFontSetup();
			m_clCurrMenu.m_stSelections.SSelected = 0;
			m_clInput.ClearStoredInputs();
		}


		private void SetupResDisps()
		{
			// Rebuilds the options text from scratch: windowed size at extra position 1,
			// fullscreen at 2, difficulty at 3 and arrows at 0, so the options screen needs at
			// least four extra positions.
			m_clFont.ClearStrings();
			CStringBlock clTemp = null;
			
			// Each value sits in a 900x900 box anchored at its extra position and is then scaled
			// by m_fScale; e.g. windowed index 1 shows "1024,768".
			clTemp = new CStringBlock(m_aResolutions[m_iWinResSelected].Width + "," + m_aResolutions[m_iWinResSelected].Height,
										new RectangleF(m_clOptionsMenu.m_aExtraPos[1].X, m_clOptionsMenu.m_aExtraPos[1].Y, 900, 900), CImageFont.EAlign.Left, 32, new ColorValue(1,1,1),true);
			clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
			m_clFont.AddString(clTemp, true);

			clTemp = new CStringBlock(m_aResolutions[m_iFullscreenResSelected].Width + "," + m_aResolutions[m_iFullscreenResSelected].Height,
										new RectangleF(m_clOptionsMenu.m_aExtraPos[2].X, m_clOptionsMenu.m_aExtraPos[2].Y, 900, 900), CImageFont.EAlign.Left, 32, new ColorValue(1,1,1),true);
			clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
			m_clFont.AddString(clTemp, true);

			String clDifficulty = null;
			
			// Any value other than 0 or 1 shows as Hard.
			if(0 == m_iDifficulty)
			{
				clDifficulty = "Easy";
			}
			else if(1 == m_iDifficulty)
			{
				clDifficulty = "Normal";
			}
			else
			{
				clDifficulty = "Hard";
			}
			
			clTemp = new CStringBlock(clDifficulty, 
										new RectangleF(m_clOptionsMenu.m_aExtraPos[3].X, m_clOptionsMenu.m_aExtraPos[3].Y, 900, 900), CImageFont.EAlign.Left, 32, new ColorValue(1,1,1),true);
			clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
			m_clFont.AddString(clTemp, true);

			clTemp = new CStringBlock(((true == m_bShowArrows) ? "On" : "Off"), 
											   new RectangleF(m_clOptionsMenu.m_aExtraPos[0].X, m_clOptionsMenu.m_aExtraPos[0].Y, 900, 900), CImageFont.EAlign.Left, 32, new ColorValue(1,1,1),true);
			clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
			m_clFont.AddString(clTemp, true);
		}
		


		private void SetToDefaultKeys()
		{
			// Overwrites the current key array with the factory values from index 0, refreshes the
			// display, then persists the keys.
			m_clAppVals.m_clFactoryInput.m_aInputVals.CopyTo(m_clAppVals.m_clInput.m_aInputVals, 0);
			UpdateFontDisps();
			m_clAppVals.SaveInputVals();
		}
		

		private void SetupMultiPlayerDisps()
		{
			// Rebuilds three red lines at extra positions 0 to 2; while the address is being
			// edited the server IP includes its trailing "|" cursor.
			m_clFont.ClearStrings();
			CStringBlock clTemp = null;
			
			clTemp = new CStringBlock("Machine IP: " + m_clAppVals.m_clMachineIP,
										new RectangleF(m_clMultiplayerMenu.m_aExtraPos[0].X, m_clMultiplayerMenu.m_aExtraPos[0].Y, 900, 900), CImageFont.EAlign.Left, 28, new ColorValue(1,0,0),true);
			clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
			m_clFont.AddString(clTemp, true);

			clTemp = new CStringBlock("Number of colors: " + m_clAppVals.m_iMultiPlayerPieceHandycap.ToString(),
										new RectangleF(m_clMultiplayerMenu.m_aExtraPos[1].X, m_clMultiplayerMenu.m_aExtraPos[1].Y, 900, 900), CImageFont.EAlign.Left, 28, new ColorValue(1,0,0),true);
			clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
			m_clFont.AddString(clTemp, true);
			
			clTemp = new CStringBlock("Server IP: " + m_clAppVals.m_clServerIP,
										new RectangleF(m_clMultiplayerMenu.m_aExtraPos[2].X, m_clMultiplayerMenu.m_aExtraPos[2].Y, 900, 900), CImageFont.EAlign.Left, 28, new ColorValue(1,0,0),true);
			clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
			m_clFont.AddString(clTemp, true);
		}
		

		private void SetupScoreDisp()
		{
			CStringBlock clTempStr = null;
			Int32[] aHighScores = null;

			// The heading goes to extra position 0 and score i to position i + 1, so the main menu
			// needs one more extra position than there are scores.
			m_clFont.ClearStrings();

			if(CRunGame.EGameType.ScoreMode == m_eShowScoreFor)
			{
				clTempStr = new CStringBlock("Level Attack High Scores:", new RectangleF(m_clMainMenu.m_aExtraPos[0].X, m_clMainMenu.m_aExtraPos[0].Y, 900, 900), CImageFont.EAlign.Left, 32, new ColorValue(1,1,1),true);
				clTempStr = clTempStr.GetAdjusted(m_clScaleDims.m_fScale);
				aHighScores = m_clAppVals.m_aScoreModeHighScores;
			}
			else if(CRunGame.EGameType.ProgressMode == m_eShowScoreFor)
			{
				clTempStr = new CStringBlock("Classic Mode High Scores:", new RectangleF(m_clMainMenu.m_aExtraPos[0].X, m_clMainMenu.m_aExtraPos[0].Y, 900, 900), CImageFont.EAlign.Left, 32, new ColorValue(1,1,1),true);
				clTempStr = clTempStr.GetAdjusted(m_clScaleDims.m_fScale);
				aHighScores = m_clAppVals.m_aProgressModeHighScores;
			}

			m_clFont.AddString(clTempStr, true);

			// The loop bound comes from the score-mode array even when progress-mode scores are
			// shown, so that array must be at least as long.
			for(Int32 i = 0; i < m_clAppVals.m_aScoreModeHighScores.Length; i++)
			{
				clTempStr = new CStringBlock(aHighScores[i].ToString(), new RectangleF(m_clMainMenu.m_aExtraPos[i + 1].X, m_clMainMenu.m_aExtraPos[i + 1].Y, 900, 900), CImageFont.EAlign.Left, 32, new ColorValue(1,1,1),true);
				clTempStr = clTempStr.GetAdjusted(m_clScaleDims.m_fScale);
				m_clFont.AddString(clTempStr, true);
			}
		}
		

		public void AcceptIPAddress(Keys eInput, CSoundManager clSoundM)
		{
			// While editing, m_clServerIP always ends with a "|" cursor (StartSetIPAddress sets it
			// to "|"); each edit removes the cursor, changes the text and appends it again.
			// Keys.D0 to Keys.D9 are 48 to 57, the same codes as '0' to '9', so the cast yields
			// the digit: "19|" plus D2 gives "192|".
			if((Keys.D0 <= eInput && Keys.D9 >= eInput))
			{
				//Remove the ending | on the server IP
				m_clAppVals.m_clServerIP = m_clAppVals.m_clServerIP.Remove(m_clAppVals.m_clServerIP.Length - 1, 1);
				m_clAppVals.m_clServerIP += (char)eInput;
				m_clAppVals.m_clServerIP += "|";
			}
			else if(Keys.OemPeriod == eInput)
			{
				//Remove the ending | on the server IP
				m_clAppVals.m_clServerIP = m_clAppVals.m_clServerIP.Remove(m_clAppVals.m_clServerIP.Length - 1, 1);
				m_clAppVals.m_clServerIP += '.';
				m_clAppVals.m_clServerIP += "|";
			}
			else if(Keys.Back == eInput)
			{
				// Backspace needs at least one character before the cursor: "192|" becomes "19|",
				// while "|" alone is left as is.
				if( 1 < m_clAppVals.m_clServerIP.Length)
				{
					//Remove the ending | and the previous char on the server IP
					m_clAppVals.m_clServerIP = m_clAppVals.m_clServerIP.Remove(m_clAppVals.m_clServerIP.Length - 2, 2);
					m_clAppVals.m_clServerIP += "|";
				}

			}
			else if(Keys.Enter == eInput)
			{
				// Enter ends editing: the screen's custom handler is removed, normal input
				// filtering resumes and the cursor is stripped, leaving e.g. "192".
				m_clCurrMenu.m_dlInputHandler = null;
				m_clInput.GSAcceptAllInput = false;

				//Remove the ending | on the server IP
				m_clAppVals.m_clServerIP = m_clAppVals.m_clServerIP.Remove(m_clAppVals.m_clServerIP.Length - 1, 1);
			}

			// Every key, including ignored ones, ends with the multiplayer text rebuilt.
			SetupMultiPlayerDisps();
		}

		public void SetControl(Keys eInput, CSoundManager clSoundM)
		{
			// m_iUpToControlDisp is the index of the key type being bound, cast to EKeyTypes.
			m_clAppVals.m_clInput.SetKey((CInputValues.EKeyTypes)m_iUpToControlDisp, eInput);
			SetControl(eInput);

			// Binding the Menu key type ends key entry: the custom handler is removed, all keys
			// are saved and normal input filtering resumes.
			if(CInputValues.EKeyTypes.Menu == ((CInputValues.EKeyTypes)m_iUpToControlDisp))
			{
				m_clCurrMenu.m_dlInputHandler = null;
				
				m_clAppVals.SaveInputVals();
				m_clInput.GSAcceptAllInput = false;
			}
			else
			{
				m_clAppVals.m_clInput.SetKey((CInputValues.EKeyTypes)m_iUpToControlDisp, eInput);
			}
			
			// Advancing the index before the font rebuild moves the red cursor to the next slot;
			// e.g. after binding index 0 the display shows one key and the cursor at position 1.
			m_iUpToControlDisp++;
			
			m_clCurrMenu.m_dlFontSetup();
		}


		private void SetControl(Keys eKey)
		{
			new CStringBlock(((CInputValues.EKeyTypes)m_clAppVals.m_clInput.m_aInputVals[m_iUpToControlDisp]).ToString(), new RectangleF(m_clControlsMenu.m_aExtraPos[0].X, m_clControlsMenu.m_aExtraPos[0].Y, 900, 900), CImageFont.EAlign.Left, 32, new ColorValue(1,1,1),true);
		}


		private void NextLevSelect()
		{			
			// Exactly one level string is displayed at a time; this finds it, hides it, shows the
			// next one and records its index, e.g. shown 2 of 0..4 becomes 3. When the last string
			// is shown, no later string matches and nothing changes.
			for (Int32 i = 0; i < m_clFont.GStringCount; i++)
			{
				if(true == m_clFont.GetStringDisp(i) && m_clFont.GStringCount > (i + 1)) 
				{ 
					m_clFont.SetStringDisp(i, false);
					m_clFont.SetStringDisp(i + 1, true);
					m_iLevToLoad = (i + 1);

					break; 
				}
			}
		}


		private void PrevLevSelect()
		{			
			// Mirror of NextLevSelect; when string 0 is shown, the 0 < i test fails and nothing
			// changes.
			for (Int32 i = 0; i < m_clFont.GStringCount; i++)
			{
				if(true == m_clFont.GetStringDisp(i) && 0 < i) 
				{ 
					m_clFont.SetStringDisp(i, false);
					m_clFont.SetStringDisp(i - 1, true);
					m_iLevToLoad = (i - 1);

					break; 
				}
			}
		}


		private void StartSelected()
		{
			// Finishes the menu with the mode and level index set when the level select screen was
			// entered and browsed.
			m_bMenuFinished = true;
		}


		private void StartLevelSelectMenu()
		{
			m_clCurrMenu = m_clLevSelectMenu;
			// The mode and level 0 are set before the font setup so the level list it builds shows
			// the first level; the selection is set to the same index.
			m_eModeToRun = CRunGame.EGameType.ScoreMode;
			m_iLevToLoad = 0;
			
			m_clCurrMenu.m_dlFontSetup();
			
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu.m_stSelections.SSelected = m_iLevToLoad;
			m_clInput.ClearStoredInputs();
		}


		private void StartProgressModeMenu()
		{
			m_clCurrMenu = m_clLevSelectProgressModeMenu;
			// Same as StartLevelSelectMenu but for progress mode and its own screen.
			m_eModeToRun = CRunGame.EGameType.ProgressMode;
			m_iLevToLoad = 0;
			
			m_clCurrMenu.m_dlFontSetup();
			
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu.m_stSelections.SSelected = m_iLevToLoad;
			m_clInput.ClearStoredInputs();
		}


		private void StartSinglePlayerMenu()
		{
			// Plain screen switch: delegates, current screen, first entry selected and pending
			// input cleared.
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_clSinglePlayerMenu;
			m_clCurrMenu.m_stSelections.SSelected = 0;
			m_clInput.ClearStoredInputs();
		}
		

		private void StartMultiplayerMenu()
		{
			// The handicap file is re-read every time this screen opens, so the current handicap
			// returns to InitHandycap on each entry.
			StreamReader clFile = new StreamReader(m_clAppVals.m_clNetworkModePath + "Handycap.txt");

			String clLine = null;
			while((clLine = clFile.ReadLine()) != null)
			{
				// Lines are split on spaces with the name at index 0 and the value at index 2;
				// Int32.Parse throws on a non-number.
				String[] aStrs = clLine.Split(' ');

				if("MaxHandycap" == aStrs[0])
				{
					m_clAppVals.m_iMaxHandycap = Int32.Parse(aStrs[2]);
				}
				else if("InitHandycap" == aStrs[0])
				{
					m_clAppVals.m_iMultiPlayerPieceHandycap = Int32.Parse(aStrs[2]);
				}
				else
				{
					// Any other name throws; a blank line also throws, since its split has no
					// index 2 to read.
					throw new Exception("Invalid hacked handycap data " + aStrs[2]);
				}
			}

			clFile.Close();

			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_clMultiplayerMenu;
			m_clCurrMenu.m_stSelections.SSelected = 0;
			m_clCurrMenu.m_dlFontSetup();
			m_clInput.ClearStoredInputs();
		}
		
		
		private void SetupFontProgressModeLevelDisp()
		{
			// Adds one hidden string per file line, labelled from 1 (the first line becomes "Level
			// 1: " plus that line), all at extra position 0, so only the one shown string is
			// visible.
			StreamReader clFile = new StreamReader(m_clAppVals.m_clProgressModePath + "LevelOrders.txt");

			String clLine = null;
			Int32 iCount = 1;
			m_clFont.ClearStrings();
			while((clLine = clFile.ReadLine()) != null)
			{
				CStringBlock clTemp = new CStringBlock("Level " + iCount + ": " + clLine, new RectangleF(m_clLevSelectProgressModeMenu.m_aExtraPos[0].X, m_clLevSelectProgressModeMenu.m_aExtraPos[0].Y, 900, 900), CImageFont.EAlign.Left, 28, new ColorValue(1,1,1),true);
				clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
				m_clFont.AddString(clTemp, false);

				iCount++;
			}

			clFile.Close();

			// Shows the string at m_iLevToLoad, which the Start...Menu methods set to 0 before
			// calling this.
			m_clFont.SetStringDisp(m_iLevToLoad, true);
		}

        private void SetupFontScoreModeLevelDisp()
        {
            // Builds the same hidden level list as above, from LevelOrders.txt under
            // m_clScoreModePath.
            StreamReader clFile = new StreamReader(m_clAppVals.m_clScoreModePath + "LevelOrders.txt");

            String clLine = null;
            Int32 iCount = 1;
            m_clFont.ClearStrings();
            while ((clLine = clFile.ReadLine()) != null)
            {
                CStringBlock clTemp = new CStringBlock("Level " + iCount + ": " + clLine, new RectangleF(m_clLevSelectProgressModeMenu.m_aExtraPos[0].X, m_clLevSelectProgressModeMenu.m_aExtraPos[0].Y, 900, 900), CImageFont.EAlign.Left, 28, new ColorValue(1, 1, 1), true);
                clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
                m_clFont.AddString(clTemp, false);

                iCount++;
            }

            clFile.Close();

            m_clFont.SetStringDisp(m_iLevToLoad, true);
        }

        private void SetupFontChallengeModeLevelDisp()
        {
            // Builds the same hidden level list, from LevelOrders.txt under m_clProgressModePath.
            StreamReader clFile = new StreamReader(m_clAppVals.m_clProgressModePath + "LevelOrders.txt");

            String clLine = null;
            Int32 iCount = 1;
            m_clFont.ClearStrings();
            while ((clLine = clFile.ReadLine()) != null)
            {
                CStringBlock clTemp = new CStringBlock("Level " + iCount + ": " + clLine, new RectangleF(m_clLevSelectProgressModeMenu.m_aExtraPos[0].X, m_clLevSelectProgressModeMenu.m_aExtraPos[0].Y, 900, 900), CImageFont.EAlign.Left, 28, new ColorValue(1, 1, 1), true);
                clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
                m_clFont.AddString(clTemp, false);

                iCount++;
            }

            clFile.Close();

            m_clFont.SetStringDisp(m_iLevToLoad, true);
        }

		private void SetupFontLevelDisp()
		{
			// Same list built from the score-mode level file, positioned at the level select
			// screen's first extra position.
			StreamReader clFile = new StreamReader(m_clAppVals.m_clScoreModePath + "LevelOrders.txt");

			String clLine = null;
			Int32 iCount = 1;
			m_clFont.ClearStrings();
			while((clLine = clFile.ReadLine()) != null)
			{
				CStringBlock clTemp = new CStringBlock("Level " + iCount + ": " + clLine, new RectangleF(m_clLevSelectMenu.m_aExtraPos[0].X, m_clLevSelectMenu.m_aExtraPos[0].Y, 900, 900), CImageFont.EAlign.Left, 28, new ColorValue(1,1,1),true);
				clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
				m_clFont.AddString(clTemp, false);

				iCount++;
			}

			clFile.Close();

			m_clFont.SetStringDisp(m_iLevToLoad, true);
		}
		

		private void SetupFontControlsDisp()
		{
			// Shows the stored value of each key bound so far, in black, at the matching extra
			// position.
			m_clFont.ClearStrings();
			
			for(Int32 i = 0; i < m_iUpToControlDisp; i++)
			{
				CStringBlock clTemp = new CStringBlock(m_clAppVals.m_clInput.m_aInputVals[i].ToString(), new RectangleF(m_clControlsMenu.m_aExtraPos[i].X, m_clControlsMenu.m_aExtraPos[i].Y, 900, 900),  
																							CImageFont.EAlign.Left, 32, new ColorValue(0,0,0),true);
				clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
				m_clFont.AddString(clTemp, true);
			}

			// While the index has not passed the Menu key type, a red "|" marks the slot for the
			// next key to bind.
			if(CInputValues.EKeyTypes.Menu >= (CInputValues.EKeyTypes)m_iUpToControlDisp)
			{
				CStringBlock clTemp = new CStringBlock("|", new RectangleF(m_clControlsMenu.m_aExtraPos[m_iUpToControlDisp].X, m_clControlsMenu.m_aExtraPos[m_iUpToControlDisp].Y, 900, 900), CImageFont.EAlign.Left, 32, new ColorValue(1,0,0),true);
				clTemp = clTemp.GetAdjusted(m_clScaleDims.m_fScale);
				m_clFont.AddString(clTemp, true);
			}
		}
		

		private void StartSetInput()
		{
			m_clFont.ClearStrings();
			// Installs SetControl as the controls screen's input handler and turns on accept-all
			// input so any key reaches it.
			m_clControlsMenu.m_dlInputHandler = new DInputFunction(SetControl);
			m_clInput.GSAcceptAllInput = true;
			// Starting from index 0 means the first rebuild shows only the cursor.
			m_iUpToControlDisp = 0;
			SetupFontControlsDisp();
		}
		

		private void StartSetIPAddress()
		{
			m_clFont.ClearStrings();
			// Resets the server IP to the bare cursor before AcceptIPAddress takes over input.
			m_clAppVals.m_clServerIP = "|";
			m_clMultiplayerMenu.m_dlInputHandler = new DInputFunction(AcceptIPAddress);
			m_clInput.GSAcceptAllInput = true;
			SetupMultiPlayerDisps();
		}
		

		private void StartControlsMenu()
		{
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_clControlsMenu;
			m_clCurrMenu.m_stSelections.SSelected = 0;
			// Setting the index to 8 makes SetupFontControlsDisp list the first eight stored keys
			// instead of an entry in progress.
			m_iUpToControlDisp = 8;
			m_clCurrMenu.m_dlFontSetup();
			m_clInput.ClearStoredInputs();
		}
		

		private void StartCreditsMenu()
		{
			// Plain screen switch like StartSinglePlayerMenu; no font setup runs here.
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_clCreditsMenu;
			m_clCurrMenu.m_stSelections.SSelected = 0;
			m_clInput.ClearStoredInputs();
		}
		

		private void StartMultiPlayerHudMenu()
		{
			// Plain screen switch to the multiplayer HUD screen.
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_clMultiPlayerHudMenu;
			m_clCurrMenu.m_stSelections.SSelected = 0;
			m_clInput.ClearStoredInputs();
		}


        private void StartPieceTypesMenu()
        {
            m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
            m_dlRender = new DRenderFunction(RenderCurrentMenu);
            // Always opens the first piece-type screen.
            m_clCurrMenu = m_aPieceMenus[0];
            m_clCurrMenu.m_stSelections.SSelected = 0;
            m_clInput.ClearStoredInputs();
        }


		private void StartHowToPlayMenu()
		{
			// Plain screen switch to the how-to-play screen.
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_clHowToPlayMenu;
			m_clCurrMenu.m_stSelections.SSelected = 0;
			m_clInput.ClearStoredInputs();
		}


		private void StartInstructions0Menu()
		{
			// Instruction slot 0 is opened by the StartInstructions action; slots 1 to 5 by
			// StartInstructions1 to StartInstructions5.
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_aInstructionMenu[0];
			m_clCurrMenu.m_stSelections.SSelected = 0;
			m_clInput.ClearStoredInputs();
		}
		
		
		private void StartInstructions1Menu()
		{
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_aInstructionMenu[1];
			m_clCurrMenu.m_stSelections.SSelected = 0;
			m_clInput.ClearStoredInputs();
		}
		
		
		private void StartInstructions2Menu()
		{
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_aInstructionMenu[2];
			m_clCurrMenu.m_stSelections.SSelected = 0;
			m_clInput.ClearStoredInputs();
		}
		
		
		private void StartInstructions3Menu()
		{
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_aInstructionMenu[3];
			m_clCurrMenu.m_stSelections.SSelected = 0;
			m_clInput.ClearStoredInputs();
		}
		
		
		private void StartInstructions4Menu()
		{
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_aInstructionMenu[4];
			m_clCurrMenu.m_stSelections.SSelected = 0;
			m_clInput.ClearStoredInputs();
		}
		

		private void StartInstructions5Menu()
		{
			m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
			m_dlRender = new DRenderFunction(RenderCurrentMenu);
			m_clCurrMenu = m_aInstructionMenu[5];
			m_clCurrMenu.m_stSelections.SSelected = 0;
			m_clInput.ClearStoredInputs();
		}


		private void StartChallengeMode()
		{
			// Each direct mode start finishes the menu with m_iLevToLoad at -1 rather than a
			// chosen index, unlike StartSelected.
			m_eModeToRun = CRunGame.EGameType.ChallengeMode;
			m_bMenuFinished = true;
			m_iLevToLoad = -1;
		}

		
		private void StartScoreMode()
		{
			// Same pattern for score mode.
			m_eModeToRun = CRunGame.EGameType.ScoreMode;
			m_bMenuFinished = true;
			m_iLevToLoad = -1;
		}
		
		
		private void StartClientMode()
		{
			// Same pattern for the network client.
			m_eModeToRun = CRunGame.EGameType.NetworkClientMode;
			m_bMenuFinished = true;
			m_iLevToLoad = -1;
		}


		private void StartServerMode()
		{
			// Same pattern for the network server.
			m_eModeToRun = CRunGame.EGameType.NetworkServerMode;
			m_bMenuFinished = true;
			m_iLevToLoad = -1;
		}
		
		
		private void StartProgressMode()
		{
			// Same pattern for progress mode.
			m_eModeToRun = CRunGame.EGameType.ProgressMode;
			m_bMenuFinished = true;
			m_iLevToLoad = -1;
		}
		

		private void ExitGame()
		{
			// Finishes with mode None and leaves m_iLevToLoad as it was.
			m_eModeToRun = CRunGame.EGameType.None;
			m_bMenuFinished = true;
		}
		#endregion
		#endregion

		#region Private Methods

		private CSpriteStrip GetStrip(String clStripName)
		{
			// Linear search by exact, case-sensitive name; returns null when no strip matches.
			foreach(CSpriteStripData clData in m_clStrips)
			{
				if(clStripName == clData.m_clName)
				{
					return clData.m_clStrip;
				}
			}

			return null;
		}

		private object GetButtonAction(String clAction)
		{
			// Maps action names from the setup file to DMenuFunction delegates, returned as object
			// to fit DInterfaceFunc; matching is exact and case-sensitive, so a misspelled name
			// fails while LoadMenu runs rather than when the button is used.
			if("StartScoreMode" == clAction)
			{
				return new DMenuFunction(StartScoreMode);
			}
			else if("StartChallengeMode" == clAction)
			{
				return new DMenuFunction(StartChallengeMode);
			}
			else if("StartClientMode" == clAction)
			{
				return new DMenuFunction(StartClientMode);
			}
			else if("StartServerMode" == clAction)
			{
				return new DMenuFunction(StartServerMode);
			}
			else if("ExitGame" == clAction)
			{
				return new DMenuFunction(ExitGame);
			}
			else if("StartInstructions" == clAction)
			{
				return new DMenuFunction(StartInstructions0Menu);
			}
			else if("StartControls" == clAction)
			{
				return new DMenuFunction(StartControlsMenu);
			}
			else if("StartMainMenu" == clAction)
			{
				return new DMenuFunction(StartMainMenu);
			}
			else if("StartCreditsMenu" == clAction)
			{
				return new DMenuFunction(StartCreditsMenu);
			}
			else if("StartInstructions1" == clAction)
			{
				return new DMenuFunction(StartInstructions1Menu);
			}
			else if("StartInstructions2" == clAction)
			{
				return new DMenuFunction(StartInstructions2Menu);
			}
			else if("StartInstructions3" == clAction)
			{
				return new DMenuFunction(StartInstructions3Menu);
			}
			else if("StartInstructions4" == clAction)
			{
				return new DMenuFunction(StartInstructions4Menu);
			}
			else if("StartInstructions5" == clAction)
			{
				return new DMenuFunction(StartInstructions5Menu);
			}
			else if("StartSetInput" == clAction)
			{
				return new DMenuFunction(StartSetInput);
			}
			else if("StartOptionsMenu" == clAction)
			{
				return new DMenuFunction(StartOptionsMenu);
			}
			else if("SaveOptions" == clAction)
			{
				return new DMenuFunction(SaveOptions);
			}
            
			else if("NextLevSelect" == clAction)
			{
				return new DMenuFunction(NextLevSelect);
			}
			else if("PrevLevSelect" == clAction)
			{
				return new DMenuFunction(PrevLevSelect);
			}
			else if("StartLevelSelectMenu" == clAction)
			{
				return new DMenuFunction(StartLevelSelectMenu);
			}
			else if("StartSelected" == clAction)
			{
				return new DMenuFunction(StartSelected);
			}
			else if("StartProgressMode" == clAction)
			{
				return new DMenuFunction(StartProgressMode);
			}
			else if("StartProgressModeMenu" == clAction)
			{
				return new DMenuFunction(StartProgressModeMenu);
			}
			else if("NextWindowedRes" == clAction)
			{
				return new DMenuFunction(NextWindowedRes);
			}
			else if("NextFullscreenRes" == clAction)
			{
				return new DMenuFunction(NextFullscreenRes);
			}

			//  New multiplayer stuff
			else if("StartSinglePlayerMenu" == clAction)
			{
				return new DMenuFunction(StartSinglePlayerMenu);
			}
			else if("StartMultiplayerMenu" == clAction)
			{
				return new DMenuFunction(StartMultiplayerMenu);
			}
			else if("NextMultiplayerHandycap" == clAction)
			{
				return new DMenuFunction(NextMultiplayerHandycap);
			}
			else if("StartSetIPAddress" == clAction)
			{
				return new DMenuFunction(StartSetIPAddress);
			}
			else if("UpdateFontDisps" == clAction)
			{
				return new DMenuFunction(UpdateFontDisps);
			}
			else if("ToggleArrowDisplay" == clAction)
			{
				return new DMenuFunction(ToggleArrowDisplay);
			}
			else if("NextDifficulty" == clAction)
			{
				return new DMenuFunction(NextDifficulty);
			}
			else if("SetToDefaultKeys" == clAction)
			{
				return new DMenuFunction(SetToDefaultKeys);
			}
			else if("StartPieceTypesMenu" == clAction)
			{
				return new DMenuFunction(StartPieceTypesMenu);
			}
			else if("StartHowToPlayMenu" == clAction)
			{
				return new DMenuFunction(StartHowToPlayMenu);
			}
			else if("StartMultiPlayerHudMenu" == clAction)
			{
				return new DMenuFunction(StartMultiPlayerHudMenu);
			}
            else if ("NextPieceMenu" == clAction)
            {
                return new DMenuFunction(NextPieceMenu);
            }
			else
			{
				throw new Exception("Invalid action type: " + clAction);
			}
		}


		private object GetFontSetup(String clFuncName)
		{
			// Same name-to-delegate mapping for font setup methods, returning DFontSetupFunction
			// delegates; unknown names throw during loading.
			if("SetupFontControlsDisp" == clFuncName)
			{
				return new DFontSetupFunction(SetupFontControlsDisp);
			}
			else if("SetupFontProgressModeLevelDisp" == clFuncName)
			{
				return new DFontSetupFunction(SetupFontProgressModeLevelDisp);
			}
            else if("SetupFontScoreModeLevelDisp" == clFuncName)
            {
                return new DFontSetupFunction(SetupFontScoreModeLevelDisp);
            }
            else if ("SetupFontChallengeModeLevelDisp" == clFuncName)
            {
                return new DFontSetupFunction(SetupFontChallengeModeLevelDisp);
            }
			else if("SetupResDisps" == clFuncName)
			{
				return new DFontSetupFunction(SetupResDisps);
			}

			//New Multiplayer stuff
			else if("SetupMultiPlayerDisps" == clFuncName)
			{
				return new DFontSetupFunction(SetupMultiPlayerDisps);
			}
			else if("SetupScoreDisp" == clFuncName)
			{
				return new DFontSetupFunction(SetupScoreDisp);
			}
			else
			{
				throw new Exception("Invalid font setup type: " + clFuncName);
			}
		}


		private void RenderTitleScreen(Sprite clD3DSprite)
		{
			// Render delegate used while the title sequence runs.
			m_clTitleScreenData.Render(clD3DSprite);
		}
		
		
		private void RenderCurrentMenu(Sprite clD3DSprite)
		{
			// Render delegate used by every other screen.
			m_clCurrMenu.Render(clD3DSprite);
		}

		#endregion

		private void StartTitleScreen()
		{
			// Only swaps the update delegate; RunTitleScreens sets the matching render delegate on
			// its first call.
			m_dlUpdate = new DUpdateFunction(RunTitleScreens);
		}


		private void NextMultiplayerHandycap()
		{
			// Steps the colour count up and wraps past the maximum back to 2; e.g. with a maximum
			// of 5, 5 becomes 6, which resets to 2.
			m_clAppVals.m_iMultiPlayerPieceHandycap++;

			if(m_clAppVals.m_iMultiPlayerPieceHandycap > m_clAppVals.m_iMaxHandycap)
			{
				m_clAppVals.m_iMultiPlayerPieceHandycap = 2;	// the network generator deals no colour twice: 2 colours at least
			}

			// Rebuilds the current screen's text so the new count is shown.
			m_clCurrMenu.m_dlFontSetup();
		}


		/// <summary>
		/// The input object must be set before Start, since the title sequence and every menu
		/// screen read and clear its stored input.
		/// </summary>
		public CInputObject GSInput
		{
			get { return m_clInput; }
			set { m_clInput = value; }
		}

		/// <summary>
		/// Meaningful once Update has returned true.
		/// </summary>
		public CRunGame.EGameType GModeToRun
		{
			get { return m_eModeToRun; }
		}


		/// <summary>
		/// Holds the browsed level index after StartSelected, or -1 after a direct mode start.
		/// </summary>
		public Int32 GLevelToStart
		{
			get { return m_iLevToLoad; }
		}

		public static CMenu LoadMenu(StreamReader clFile, CGameApp.DInterfaceFunc dlInterfaceFunc, Device clD3D, CTextureManager clTexM)
		{
			return null;
		}

		/// <summary>
		/// Write-only; the options, scores, keys, IP and handicap values are all read and written
		/// through this shared object.
		/// </summary>
		public CAppValues SAppValues
		{
            set { m_clAppVals = value; }
		}

        private void NextPieceMenu()
        {
            // Acts only from the first piece-type screen; on any other screen nothing happens.
            if (m_clCurrMenu == m_aPieceMenus[0])
            {
                m_dlUpdate = new DUpdateFunction(RunCurrentMenu);
                m_dlRender = new DRenderFunction(RenderCurrentMenu);
                m_clCurrMenu = m_aPieceMenus[1];
                m_clCurrMenu.m_stSelections.SSelected = 0;
                m_clInput.ClearStoredInputs();
            }
        }


		/// <summary>
		/// Frame timer whose elapsed time feeds every wait in this class.
		/// </summary>
		CTimer m_clTimer = null;
		//Data for the title screen of the menus.
		CTitleScreen m_clTitleScreenData = null;
		//All of the main menu objects and class wide variables.
		CMenuScreen m_clMainMenu = null;
		CMenuScreen m_clControlsMenu = null;
		CMenuScreen m_clLevSelectMenu = null;
		CMenuScreen m_clLevSelectProgressModeMenu = null;
		CMenuScreen m_clSinglePlayerMenu = null;
		CMenuScreen m_clMultiplayerMenu = null;
		CMenuScreen m_clCreditsMenu = null;
		CMenuScreen m_clOptionsMenu = null;
        /// <summary>
        /// Two piece-type screens, filled by the PieceTypesMenu1/2 sections.
        /// </summary>
        CMenuScreen[] m_aPieceMenus = null;
		CMenuScreen m_clHowToPlayMenu = null;
		CMenuScreen m_clMultiPlayerHudMenu = null;
		/// <summary>
		/// Six instruction screens, filled by InstructionMenu0 to InstructionMenu5.
		/// </summary>
		CMenuScreen[] m_aInstructionMenu = null;

		CAppValues m_clAppVals = null;

		//Used to toggle between score and progress mode high scores on the main menu.
		CTimeWait m_clScoreDispWait = null;
		/// <summary>
		/// Game mode reported to the caller through GModeToRun after the menu finishes.
		/// </summary>
		CRunGame.EGameType m_eModeToRun = CRunGame.EGameType.ScoreMode;
		/// <summary>
		/// Which high-score list the main menu currently shows; Update alternates it.
		/// </summary>
		CRunGame.EGameType m_eShowScoreFor = CRunGame.EGameType.ScoreMode;

		//Used to get the size of the window, the size used to change the size of menu sprites, and the size used to load the appropiate assets for the resolution.
		Size[] m_aResolutions = 
		{
			new Size(800,600),
			new Size(1024,768),
			new Size(1152,864),
			new Size(1280,1024)
		};

		/// <summary>
		/// Working index into m_aResolutions for windowed mode, valid range 0 to 3.
		/// </summary>
		int m_iWinResSelected = 0;
		/// <summary>
		/// Working difficulty, cycled 0 to 2 and saved by SaveOptions.
		/// </summary>
		int m_iDifficulty = 0;
		/// <summary>
		/// Working copy of the movement-arrow setting.
		/// </summary>
		Boolean m_bShowArrows = false;
		/// <summary>
		/// Working index into m_aResolutions for fullscreen mode, valid range 0 to 3.
		/// </summary>
		int m_iFullscreenResSelected = 0;
		/// <summary>
		/// Level index for the game to start: the browsed level, or -1 after a direct mode start.
		/// </summary>
		int m_iLevToLoad = -1;
		/// <summary>
		/// Index of the next key type to bind, also the count of keys SetupFontControlsDisp lists.
		/// </summary>
		int m_iUpToControlDisp = 0;
		/// <summary>
		/// Sound ID looked up in LoadMenu and played when the title sequence leaves its first
		/// stage.
		/// </summary>
		int m_iMooSoundID = 0;
	}
}
