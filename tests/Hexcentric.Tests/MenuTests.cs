using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Hexcentric.Menus;
using Hexcentric.MiscAppObjs;
using Hexcentric.Quad;
using Xunit;

namespace Hexcentric.Tests
{
	public class MenuTests : IDisposable
	{
		/// <summary>
		/// Each test runs on a new instance, so each gets its own folder. Dispose disposes the
		/// frame before the folder is deleted.
		/// </summary>
		private readonly GameFolder m_clFolder = new GameFolder();
		private GameRun m_clRun;

		public void Dispose()
		{
			// This is null when a test fails before StartMenu.
			if (null != m_clRun)
				m_clRun.m_clFrame.Dispose();
			m_clFolder.Dispose();
		}

		// The game as Main starts it, at its title screens; three keys pass them on to the main menu.
		private CMenu StartMenu(bool bAtTitle)
		{
			m_clRun = new GameRun();
			if (!bAtTitle)
				Press(Keys.Enter, Keys.Enter, Keys.Enter);
			return Menu();
		}

		private CMenu Menu()
		{
			return (CMenu)GameRun.Field(m_clRun.m_clApp, "m_clMenu");
		}

		// Each key as the window hands it to CGameApp (HandleMenuInput stores it), then a frame (UpdateMenu runs the menu).
		private void Press(params Keys[] aKeys)
		{
			foreach (Keys eKey in aKeys)
			{
				m_clRun.Press(eKey);
				m_clRun.Frame();
			}
		}

		private string[] Texts()
		{
			ArrayList clStrings = (ArrayList)GameRun.Field(GameRun.Field(Menu(), "m_clFont"), "m_clStrings");
			return Array.ConvertAll(clStrings.ToArray(), o => ((CStringBlock)o).m_clText);
		}

		private static int[] KeyFile(string clFile)
		{
			// The key code is the third space-separated field of each line, parsed as an int.
			return Array.ConvertAll(File.ReadAllLines("Options/" + clFile), clLine => int.Parse(clLine.Split(' ')[2]));
		}

		[Fact]
		public void TitleScreensGiveWayToTheMainMenuWithItsButtonsAndHighScores()
		{
			CMenu clMenu = StartMenu(true);
			CMenuScreen clMain = (CMenuScreen)GameRun.Field(clMenu, "m_clMainMenu");

			Press(Keys.Enter, Keys.Enter);
			// After two Enters the title screens are still showing.
			Assert.NotSame(clMain, GameRun.Field(clMenu, "m_clCurrMenu"));
			Press(Keys.Enter);
			Assert.Same(clMain, GameRun.Field(clMenu, "m_clCurrMenu"));

			string[] aActions = Array.ConvertAll(clMain.m_stSelections.aMenuSelections, clSel => ((Delegate)GameRun.Field(clSel, "m_dlAction")).Method.Name);
			Assert.Equal(new[] { "StartSinglePlayerMenu", "StartMultiplayerMenu", "StartOptionsMenu", "StartControlsMenu", "StartHowToPlayMenu", "StartCreditsMenu", "ExitGame" }, aActions);
			Assert.Equal(new[] { "Level Attack High Scores:", "5000", "4000", "3000", "2000", "1000", "500" }, Texts());

			// the selection stops at the last button, the exit button, which closes the window
			Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down);
			Assert.False((bool)GameRun.Field(m_clRun.m_clFrame, "m_bClosed"));
			Press(Keys.Enter);
			Assert.Equal(CRunGame.EGameType.None, clMenu.GModeToRun);
			Assert.True((bool)GameRun.Field(m_clRun.m_clFrame, "m_bClosed"));
		}

		[Fact]
		public void OptionsSavedThroughTheMenuAreReadBackAtTheNextStart()
		{
			StartMenu(false);

			Press(Keys.Down, Keys.Down, Keys.Enter);					// main menu: options
			Press(Keys.Enter);											// arrows on -> off
			Press(Keys.Down, Keys.Enter);								// windowed 800x600 -> 1024x768
			Press(Keys.Down, Keys.Enter, Keys.Enter, Keys.Enter);		// fullscreen 1024x768 -> ... -> 800x600 (wraps)
			Press(Keys.Down, Keys.Enter, Keys.Enter);					// difficulty normal -> hard -> easy (wraps)
			// StartApp reads Options afresh, so 1 here shows the changes live only in memory until
			// "save".
			Assert.Equal(1, GameRun.StartApp().m_iDifficultyLevel);				// nothing written before "save"
			Press(Keys.Down, Keys.Enter);								// save

			CAppValues clNext = GameRun.StartApp();
			Assert.Equal(new System.Drawing.Size(1024, 768), clNext.m_stWindowedRes);
			Assert.Equal(new System.Drawing.Size(800, 600), clNext.m_stFullScreenRes);
			Assert.False(clNext.m_bDisplayMovementArrows);
			Assert.Equal(0, clNext.m_iDifficultyLevel);
			// The fullscreen toggle was never pressed, so it keeps its value from InitValues.txt.
			Assert.False(clNext.m_bStartFullscreen);
		}

		[Fact]
		public void RebindingSwapsAKeyInUseAndDefaultKeysRestoreTheFactorySet()
		{
			int[] aBefore = KeyFile("Keys.txt");
			StartMenu(false);
			CAppValues clVals = m_clRun.m_clAppVals;

			Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);		// main menu: controls
			Press(Keys.Enter);											// set keys: Up, Left, Down, Right, RotLeft, RotRight, Set, Pause
			// The second W goes to Set, which takes W away from Up, and Up gets Set's old Space.
			Press(Keys.W, Keys.A, Keys.S, Keys.D, Keys.Q, Keys.E, Keys.W);	// Set takes W from Up, Up gets Set's Space
			Assert.Equal(aBefore, KeyFile("Keys.txt"));						// written after the last key only
			// The cursor string sits at index 7, after the seven keys already bound.
			Assert.Equal("|", Texts()[7]);								// the cursor waits beside the last slot
			Press(Keys.M);

			Keys[] aBound = { Keys.Space, Keys.A, Keys.S, Keys.D, Keys.Q, Keys.E, Keys.W, Keys.M };
			Assert.Equal(Array.ConvertAll(aBound, e => (int)e), KeyFile("Keys.txt"));
			Assert.Equal(aBound, GameRun.StartApp().m_clInput.m_aInputVals);

			Press(Keys.Down, Keys.Enter);								// back to the buttons: default keys
			Assert.Equal(KeyFile("FactoryKeys.txt"), KeyFile("Keys.txt"));
			Assert.Equal(clVals.m_clFactoryInput.m_aInputVals, clVals.m_clInput.m_aInputVals);
		}

		[Fact]
		public void ControlsScreenShowsTheBoundKeysNames()
		{
			StartMenu(false);
			Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
			Assert.Equal(new[] { "Up", "Left", "Down", "Right", "Z", "X", "Space", "P" }, Texts());
		}
	}
}
