using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Hexcentric;
using Hexcentric.Menus;
using Hexcentric.MiscAppObjs;
using Hexcentric.Quad;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace Hexcentric.Tests
{
	public class MenuTests : IDisposable
	{
		private readonly GameFolder m_clFolder = new GameFolder();
		private readonly CFramework m_clFrame = new CFramework();
		private CInputObject m_clInput = null;

		public void Dispose()
		{
			m_clFrame.Dispose();
			m_clFolder.Dispose();
		}

		// The menu as CGameApp.StartupMenu sets it up, with the input object CreateInputObj and the menu keys make.
		private CMenu StartMenu(CAppValues clVals, bool bAtTitle)
		{
			CMenu clMenu = new CMenu();
			clMenu.SAppValues = clVals;
			clMenu.SetMenuPath(clVals.m_clMenuPath);

			CSoundDeviceManager clSoundDevM = new CSoundDeviceManager();
			clSoundDevM.Initialize(m_clFrame);
			CSoundManager clSoundM = new CSoundManager();
			clSoundM.GSFilePath = clVals.m_clSoundPath;
			clSoundM.SSoundDeviceManager = clSoundDevM;
			clMenu.GSSoundM = clSoundM;

			CTextureManager clTexM = new CTextureManager();
			clTexM.GSTexturePath = clVals.m_clMenuTexturePath;
			clMenu.LoadMenu(new Device(0, DeviceType.Hardware, m_clFrame, CreateFlags.SoftwareVertexProcessing, new PresentParameters()), clTexM);
			clMenu.Resize(new Vector2(clVals.m_stWindowedRes.Width, clVals.m_stWindowedRes.Height));

			m_clInput = new CInputObject();
			m_clInput.AddKeysInputTypes(new ArrayList(clVals.m_clMenuInput.m_aInputVals).GetRange(0, 7), new ArrayList { 0, 3, 2, 1, 4, 5, 6 });
			m_clInput.GSAcceptInput = true;
			clMenu.GSInput = m_clInput;
			clMenu.Start(bAtTitle);
			return clMenu;
		}

		// Each key as CGameApp hands it on: HandleMenuInput stores it, the next frame's UpdateMenu runs the menu.
		private bool Press(CMenu clMenu, params Keys[] aKeys)
		{
			bool bFinished = false;
			foreach (Keys eKey in aKeys)
			{
				m_clInput.AddInput(eKey);
				bFinished = clMenu.Update();
			}
			return bFinished;
		}

		private static string[] Texts(CMenu clMenu)
		{
			ArrayList clStrings = (ArrayList)GameRun.Field(GameRun.Field(clMenu, "m_clFont"), "m_clStrings");
			return Array.ConvertAll(clStrings.ToArray(), o => ((CStringBlock)o).m_clText);
		}

		private static int[] KeyFile(string clFile)
		{
			return Array.ConvertAll(File.ReadAllLines("Options/" + clFile), clLine => int.Parse(clLine.Split(' ')[2]));
		}

		[Fact]
		public void TitleScreensGiveWayToTheMainMenuWithItsButtonsAndHighScores()
		{
			CMenu clMenu = StartMenu(GameRun.StartApp(), true);
			CMenuScreen clMain = (CMenuScreen)GameRun.Field(clMenu, "m_clMainMenu");

			Press(clMenu, Keys.Enter, Keys.Enter);
			Assert.NotSame(clMain, GameRun.Field(clMenu, "m_clCurrMenu"));
			Press(clMenu, Keys.Enter);
			Assert.Same(clMain, GameRun.Field(clMenu, "m_clCurrMenu"));

			string[] aActions = Array.ConvertAll(clMain.m_stSelections.aMenuSelections, clSel => ((Delegate)GameRun.Field(clSel, "m_dlAction")).Method.Name);
			Assert.Equal(new[] { "StartSinglePlayerMenu", "StartMultiplayerMenu", "StartOptionsMenu", "StartControlsMenu", "StartHowToPlayMenu", "StartCreditsMenu", "ExitGame" }, aActions);
			Assert.Equal(new[] { "Level Attack High Scores:", "5000", "4000", "3000", "2000", "1000", "500" }, Texts(clMenu));

			// the selection stops at the last button, the exit button
			Assert.False(Press(clMenu, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down));
			Assert.True(Press(clMenu, Keys.Enter));
			Assert.Equal(CRunGame.EGameType.None, clMenu.GModeToRun);
		}

		[Fact]
		public void OptionsSavedThroughTheMenuAreReadBackAtTheNextStart()
		{
			CMenu clMenu = StartMenu(GameRun.StartApp(), false);

			Press(clMenu, Keys.Down, Keys.Down, Keys.Enter);					// main menu: options
			Press(clMenu, Keys.Enter);											// arrows on -> off
			Press(clMenu, Keys.Down, Keys.Enter);								// windowed 800x600 -> 1024x768
			Press(clMenu, Keys.Down, Keys.Enter, Keys.Enter, Keys.Enter);		// fullscreen 1024x768 -> ... -> 800x600 (wraps)
			Press(clMenu, Keys.Down, Keys.Enter, Keys.Enter);					// difficulty normal -> hard -> easy (wraps)
			Assert.Equal(1, GameRun.StartApp().m_iDifficultyLevel);				// nothing written before "save"
			Press(clMenu, Keys.Down, Keys.Enter);								// save

			CAppValues clNext = GameRun.StartApp();
			Assert.Equal(new System.Drawing.Size(1024, 768), clNext.m_stWindowedRes);
			Assert.Equal(new System.Drawing.Size(800, 600), clNext.m_stFullScreenRes);
			Assert.False(clNext.m_bDisplayMovementArrows);
			Assert.Equal(0, clNext.m_iDifficultyLevel);
			Assert.False(clNext.m_bStartFullscreen);
		}

		[Fact]
		public void RebindingSwapsAKeyInUseAndDefaultKeysRestoreTheFactorySet()
		{
			CAppValues clVals = GameRun.StartApp();
			int[] aBefore = KeyFile("Keys.txt");
			CMenu clMenu = StartMenu(clVals, false);

			Press(clMenu, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);		// main menu: controls
			Press(clMenu, Keys.Enter);											// set keys: Up, Left, Down, Right, RotLeft, RotRight, Set, Pause
			Press(clMenu, Keys.W, Keys.A, Keys.S, Keys.D, Keys.Q, Keys.E, Keys.W);	// Set takes W from Up, Up gets Set's Space
			Assert.Equal(aBefore, KeyFile("Keys.txt"));						// written after the last key only
			Assert.Equal("|", Texts(clMenu)[7]);								// the cursor waits beside the last slot
			Press(clMenu, Keys.M);

			Keys[] aBound = { Keys.Space, Keys.A, Keys.S, Keys.D, Keys.Q, Keys.E, Keys.W, Keys.M };
			Assert.Equal(Array.ConvertAll(aBound, e => (int)e), KeyFile("Keys.txt"));
			Assert.Equal(aBound, GameRun.StartApp().m_clInput.m_aInputVals);

			Press(clMenu, Keys.Down, Keys.Enter);								// back to the buttons: default keys
			Assert.Equal(KeyFile("FactoryKeys.txt"), KeyFile("Keys.txt"));
			Assert.Equal(clVals.m_clFactoryInput.m_aInputVals, clVals.m_clInput.m_aInputVals);
		}

		[Fact]
		public void ControlsScreenShowsTheBoundKeysNames()
		{
			CMenu clMenu = StartMenu(GameRun.StartApp(), false);
			Press(clMenu, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
			Assert.Equal(new[] { "Up", "Left", "Down", "Right", "Z", "X", "Space", "P" }, Texts(clMenu));
		}
	}
}
