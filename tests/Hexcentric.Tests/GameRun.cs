using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Hexcentric.MiscAppObjs;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace Hexcentric.Tests
{
	/// <summary>
	/// An offline mode set up as CGameApp.StartupGame sets it up, on the app values LoadAppVals reads from the shipped Options,
	/// and run frame by frame as CGameApp runs it: UpdateMode and RenderMode in the window's size, keys as HandleGameInput passes them.
	/// </summary>
	internal sealed class GameRun
	{
		public readonly CAppValues m_clAppVals = StartApp();
		public readonly CBaseSetupRunMode m_clMode;
		public readonly CInputObject m_clInput = new CInputObject();
		private readonly Device m_clD3D = new Device(0, DeviceType.Hardware, null, CreateFlags.SoftwareVertexProcessing, new PresentParameters());

		/// <summary> Starts the mode at the menu's level index iLevStart (-1: the mode's first level). </summary>
		public GameRun(CRunGame.EGameType eType, int iLevStart)
		{
			string clPath;
			if (CRunGame.EGameType.ScoreMode == eType)
			{
				clPath = m_clAppVals.m_clScoreModePath;
				m_clMode = new CSetupRunScoreMode();
				m_clMode.GSAppVals = m_clAppVals;
			}
			else if (CRunGame.EGameType.ChallengeMode == eType)
			{
				clPath = m_clAppVals.m_clChallengeModePath;
				m_clMode = new CSetupRunChallangeMode();
			}
			else
			{
				clPath = m_clAppVals.m_clProgressModePath;
				m_clMode = new CSetupRunProgressMode();
				m_clMode.GSAppVals = m_clAppVals;
			}
			m_clMode.GSModePath = clPath;

			CTrackLevels clTrack = new CTrackLevels();
			clTrack.SPath = clPath;
			if (-1 != iLevStart)
				clTrack.SNextLev = iLevStart + 1;
			m_clMode.SLevelTracker = clTrack;
			m_clMode.SUseMoveArrows = m_clAppVals.m_bDisplayMovementArrows;
			m_clMode.GSDifficultyScale = new[] { 0.6f, 1.0f, 1.4f }[Math.Min(m_clAppVals.m_iDifficultyLevel, 2)];

			// CreateInputObj: the first seven keys, bound to buttons 0 3 2 1 4 5 6
			m_clInput.AddKeysInputTypes(new ArrayList(m_clAppVals.m_clInput.m_aInputVals).GetRange(0, 7), new ArrayList {
				(int)CInputObject.EInputButtons.b0, (int)CInputObject.EInputButtons.b3, (int)CInputObject.EInputButtons.b2, (int)CInputObject.EInputButtons.b1,
				(int)CInputObject.EInputButtons.b4, (int)CInputObject.EInputButtons.b5, (int)CInputObject.EInputButtons.b6 });
			m_clInput.GSAcceptInput = true;
			m_clMode.SetInputObj(new CSetInputObj { m_clInputObj = m_clInput });
			CSoundDeviceManager clSound = new CSoundDeviceManager();
			clSound.Initialize(null);
			m_clMode.SSoundDeviceManager = clSound;

			m_clMode.LoadMode(m_clD3D);
			CSpriteManager clSprites = new CSpriteManager();
			clSprites.CreateSprite(m_clD3D);
			m_clMode.SetSpriteM(clSprites);
			m_clMode.DeviceReset(m_clD3D, m_clAppVals.m_stWindowedRes);
		}

		/// <summary>
		/// new CGameApp(frame) as Main makes it, and the CAppValues its LoadAppVals built. The constructor shows a modal
		/// error box when loading fails, so it runs on its own thread and a box is reported as a failure, not a hang.
		/// </summary>
		public static CAppValues StartApp()
		{
			CAppValues clVals = null;
			Thread clStart = new Thread(() =>
			{
				using (CFramework clFrame = new CFramework())
					clVals = (CAppValues)Field(new CGameApp(clFrame), "m_clAppVals");
			});
			clStart.IsBackground = true;
			clStart.SetApartmentState(ApartmentState.STA);
			clStart.Start();
			Assert.True(clStart.Join(30000), "new CGameApp(frame) showed its error box");
			return clVals;
		}

		/// <summary> A key through CGameApp.HandleGameInput: Backspace restarts the level, the pause key pauses, | loads the next. </summary>
		public void Press(Keys eKey)
		{
			if (Keys.Back == eKey)
				m_clMode.RestartMode();
			else if (m_clAppVals.m_clInput.m_aInputVals[(int)CInputValues.EAction.Pause] == eKey)
				m_clMode.SwitchPauseMode();
			else if (Keys.OemPipe == eKey)
				Game().SetToLoadNext();
			m_clInput.AddInput(eKey);
		}

		public void Frame()
		{
			m_clMode.UpdateMode(m_clD3D, m_clAppVals.m_stWindowedRes);
			m_clMode.RenderMode(m_clD3D);
		}

		/// <summary> Frames until bDone holds (true) or iSeconds have passed (false), dlEachFrame before each one. </summary>
		public bool Until(Func<bool> bDone, Action dlEachFrame = null, int iSeconds = 60)
		{
			Stopwatch clClock = Stopwatch.StartNew();
			while (!bDone())
			{
				if (clClock.Elapsed.TotalSeconds > iSeconds)
					return false;
				if (null != dlEachFrame)
					dlEachFrame();
				Thread.Sleep(2);
				Frame();
			}
			return true;
		}

		public CRunGame Game()
		{
			return m_clMode.GetGame();
		}

		/// <summary> The name of the game's current update step (StartOnInput, UpdateHandler, UpdateWin, UpdateLose...). </summary>
		public string Step()
		{
			return ((Delegate)Field(Game(), "m_dlCurrUpdate")).Method.Name;
		}

		public CBoardHandler Handler()
		{
			return (CBoardHandler)Field(Game(), "m_clBoardHandler");
		}

		public CBaseBoard Board()
		{
			return Handler().GetBoard();
		}

		public static object Field(object clObj, string clName)
		{
			for (Type clType = clObj.GetType(); null != clType; clType = clType.BaseType)
			{
				FieldInfo clField = clType.GetField(clName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (null != clField)
					return clField.GetValue(clObj);
			}
			throw new MissingFieldException(clObj.GetType().Name, clName);
		}
	}
}
