using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Hexcentric.MiscAppObjs;
using Xunit;

namespace Hexcentric.Tests
{
	/// <summary>
	/// The game as Main starts it: new CGameApp(frame), its Initialize, then the frame's device, whose creation starts the
	/// title menu and whose reset makes the app's sprite. A mode is started by the app's own StartupGame, as UpdateMenu starts it; keys go in through the app's
	/// OnKeyDown (HandleGameInput, HandleMenuInput), frames through its UpdateFrame and RenderFrame.
	/// </summary>
	internal sealed class GameRun
	{
		public readonly CFramework m_clFrame = new CFramework();
		public readonly CGameApp m_clApp;
		public readonly CAppValues m_clAppVals;

		public GameRun() : this(true)
		{
		}

		private GameRun(bool bTitleMenu)
		{
			m_clApp = NewApp(m_clFrame);
			m_clAppVals = (CAppValues)Field(m_clApp, "m_clAppVals");
			// Only the title-menu run hooks OnCreateDevice, so a mode run builds no menu.
			if (bTitleMenu)
				m_clFrame.DeviceCreated += (CFramework.DeviceDelegate)Delegate.CreateDelegate(typeof(CFramework.DeviceDelegate), m_clApp, Method("OnCreateDevice"));
			// Both handlers are attached before m_clFrame.Initialize, because that call creates
			// the device and raises these events.
			m_clFrame.DeviceReset += (CFramework.DeviceDelegate)Delegate.CreateDelegate(typeof(CFramework.DeviceDelegate), m_clApp, Method("OnResetDevice"));
			Assert.True((bool)Call("Initialize"));
			// The window size comes from the values the app constructor read from Options.
			Assert.True(m_clFrame.Initialize(!m_clAppVals.m_bStartFullscreen, m_clAppVals.m_stWindowedRes.Width, m_clAppVals.m_stWindowedRes.Height));
		}

		/// <summary>
		/// Starts the mode at the menu's level index iLevStart (-1: the mode's first level) as UpdateMenu starts it,
		/// on an app with no menu and no frame, key or device handlers left, as UpdateMenu leaves it.
		/// </summary>
		public GameRun(CRunGame.EGameType eType, int iLevStart, string clMachineIP = null) : this(false)
		{
			// With null, the IP read from the options stays.
			if (null != clMachineIP)
				m_clAppVals.m_clMachineIP = clMachineIP;
			Field(m_clApp, "m_eGameType", eType);
			Call("StartupGame", iLevStart);
		}

		/// <summary>
		/// new CGameApp(frame) as Main makes it. The constructor shows a modal error box when loading fails,
		/// so it runs on its own thread and a box is reported as a failure, not a hang.
		/// </summary>
		private static CGameApp NewApp(CFramework clFrame)
		{
			CGameApp clApp = null;
			// The thread is STA because the constructor can show a Windows Forms box. It is a
			// background thread, so one left blocked by the box does not keep the test process
			// alive.
			Thread clStart = new Thread(() => clApp = new CGameApp(clFrame));
			clStart.IsBackground = true;
			clStart.SetApartmentState(ApartmentState.STA);
			clStart.Start();
			Assert.True(clStart.Join(30000), "new CGameApp(frame) showed its error box");
			// clApp is read only after Join has returned true, so the constructor has finished.
			return clApp;
		}

		/// <summary> The CAppValues that a new start of the game reads from the Options folder. </summary>
		public static CAppValues StartApp()
		{
			// Only the values are kept; the frame is disposed with this using block.
			using (CFramework clFrame = new CFramework())
				return (CAppValues)Field(NewApp(clFrame), "m_clAppVals");
		}

		/// <summary> A key as the window hands it to CGameApp.OnKeyDown. </summary>
		public void Press(Keys eKey)
		{
			Call("OnKeyDown", m_clFrame, new KeyEventArgs(eKey));
		}

		public void Frame()
		{
			m_clApp.UpdateFrame(m_clFrame.GDevice);
			Call("RenderFrame", m_clFrame.GDevice);
		}

		/// <summary> Frames until bDone holds (true) or iSeconds have passed (false), dlEachFrame before each one. </summary>
		public bool Until(Func<bool> bDone, Action dlEachFrame = null, int iSeconds = 60)
		{
			System.Diagnostics.Stopwatch clClock = System.Diagnostics.Stopwatch.StartNew();
			// The condition is checked before each frame, so a condition already true runs no
			// frames. The time limit is checked before dlEachFrame and the frame.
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

		public CBaseSetupRunMode Mode()
		{
			return (CBaseSetupRunMode)Field(m_clApp, "m_clRunMode");
		}

		public CRunGame Game()
		{
			return Mode().GetGame();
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

		private static MethodInfo Method(string clName)
		{
			// Both binding flags are needed because the handlers and steps reached by name are not
			// public.
			return typeof(CGameApp).GetMethod(clName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		}

		/// <summary> Calls a method of the app; what it throws comes out as it was thrown. </summary>
		public object Call(string clName, params object[] aArgs)
		{
			try
			{
				return Method(clName).Invoke(m_clApp, aArgs);
			}
			catch (TargetInvocationException clError)
			{
				// Rethrowing the inner exception keeps its own type and stack, so asserts like
				// Assert.Throws<FileNotFoundException> see the game's exception.
				ExceptionDispatchInfo.Capture(clError.InnerException).Throw();
				// This line is never reached; it exists only so every code path ends in a return
				// or a throw.
				throw;
			}
		}

		private static FieldInfo FieldOf(object clObj, string clName)
		{
			// GetField does not return private fields declared on a base type, so each base class
			// is searched in turn.
			for (Type clType = clObj.GetType(); null != clType; clType = clType.BaseType)
			{
				FieldInfo clField = clType.GetField(clName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (null != clField)
					return clField;
			}
			// If a field is renamed, the test fails here with the field's name instead of a null
			// further on.
			throw new MissingFieldException(clObj.GetType().Name, clName);
		}

		public static object Field(object clObj, string clName)
		{
			return FieldOf(clObj, clName).GetValue(clObj);
		}

		public static void Field(object clObj, string clName, object clValue)
		{
			FieldOf(clObj, clName).SetValue(clObj, clValue);
		}
	}
}
