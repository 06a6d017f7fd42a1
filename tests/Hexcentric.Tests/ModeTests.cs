using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Hexcentric;
using Hexcentric.MiscAppObjs;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace Hexcentric.Tests
{
	/// <summary>
	/// Score, challenge and progress mode on the shipped levels, set up as CGameApp.StartupGame sets them up and run frame by
	/// frame through UpdateMode/RenderMode on the game's own clock. Keys go in through the CInputObject as
	/// CGameApp.HandleGameInput passes them; pieces are laid with CBaseBoard.SetPiece, as the spawner lays them.
	/// </summary>
	public class ModeTests
	{
		// Rows 0 to 2 of a 7x7 board: with the current piece at (3,3) below them, a 22-piece link.
		private static readonly int[] s_aTopRows = Enumerable.Range(0, 21).SelectMany(i => new[] { i % 7, i / 7 }).ToArray();
		// Every slot of a 7x7 board: one link of 49 pieces.
		private static readonly int[] s_aWholeBoard = Enumerable.Range(0, 49).SelectMany(i => new[] { i % 7, i / 7 }).ToArray();

		private CAppValues m_clAppVals;
		private Device m_clD3D;
		private CInputObject m_clInput;
		private CBaseSetupRunMode m_clMode;

		[Fact]
		public void ScoreModeScoresEachLinkAsItsScoreObjCountsIt()
		{
			using (new GameFolder())
			{
				Start(CRunGame.EGameType.ScoreMode, -1);
				CScoreMode clGame = (CScoreMode)m_clMode.GetGame();
				Play();

				// ScoreDataSetup.txt: Link = 10, BaseLinkMulti = 3 0.5, so n linked pieces score n * 10 * (1 + (n - 3) * 0.5)
				Link(0, 4, 2, 4, 3);
				Assert.Equal(30, clGame.GSTotalScore);
				Link(1, 3, 2, 4, 2, 4, 3);
				Assert.Equal(30 + 60, clGame.GSTotalScore);
				Assert.Equal("UpdateHandler", Step());
			}
		}

		[Fact]
		public void ScoreModeWinsOnItsGoalAndTheNextLevelStartsWithTheScoreCarried()
		{
			using (new GameFolder())
			{
				Start(CRunGame.EGameType.ScoreMode, -1);
				CScoreMode clGame = (CScoreMode)m_clMode.GetGame();
				Play();

				// Level1 asks for 30 pieces: 22 leave the level running, 8 more (the current piece, its ring and (5,3)) reach the goal
				Link(2, s_aTopRows);
				Assert.Equal("UpdateHandler", Step());
				Link(0, 3, 2, 4, 2, 4, 3, 3, 4, 2, 3, 2, 2, 5, 3);
				Assert.Equal("UpdateWin", Step());
				Assert.Equal(2310 + 280, clGame.GSTotalScore);

				Assert.True(Until(() => m_clMode.GetGame() != clGame, () => m_clInput.AddInput(Keys.Space)));
				CScoreMode clNext = (CScoreMode)m_clMode.GetGame();
				Assert.Equal("StartOnInput", Step());
				Play();
				Assert.Equal(2590, clNext.GSTotalScore);
				Assert.False(Board().GetSeg(0, 0).m_bValid); // Level2's board has no corners
			}
		}

		[Fact]
		public void ScoreModeLossWritesTheScoreIntoItsPlaceInHighScoresAndRestartsTheLevelFromNothing()
		{
			using (new GameFolder())
			{
				Start(CRunGame.EGameType.ScoreMode, -1);
				CScoreMode clGame = (CScoreMode)m_clMode.GetGame();
				Play();
				Link(2, s_aTopRows);
				Assert.Equal(2310, clGame.GSTotalScore);

				FillBoardAndSet();
				Assert.Equal("UpdateLose", Step());
				Assert.Equal(new[] { "5000", "4000", "3000", "2310", "2000", "1000", "", "9000", "7000", "5000", "3000", "1000", "100" },
					File.ReadAllLines(m_clAppVals.m_clOptionPath + "HighScores.txt"));

				Assert.True(Until(() => "UpdateLose" != Step(), () => m_clInput.AddInput(Keys.Space)));
				Assert.Equal("StartOnInput", Step());
				Assert.Equal(0, clGame.GSTotalScore);
			}
		}

		[Fact]
		public void ProgressModeUnlocksWhatUnlockDataSaysAsTheTotalRemovedPassesEachThreshold()
		{
			using (new GameFolder())
			{
				Start(CRunGame.EGameType.ProgressMode, -1);
				CRunGame clGame = m_clMode.GetGame();
				Play();
				// NewColor -1 and NewArrainge -1 unlock at the start: three colours, the second arrangement
				Assert.Equal(new[] { 0, 1, 2, 9 }, HexData().m_aSegIDs);
				Assert.Equal(new[] { 0, 1, 0, 1, 0, 1 }, HexData().GArraingment);

				// 22 removed: past NewColor 20 only
				Link(1, s_aTopRows);
				Assert.Equal(new[] { 0, 1, 2, 3, 9 }, HexData().m_aSegIDs);
				Assert.Equal(new[] { 0, 1, 0, 1, 0, 1 }, HexData().GArraingment);
				Assert.Equal(30f, clGame.GSNPPSpawnTime);
				Assert.Equal(12f, clGame.GetForcePlacementTime());

				// 49 more, 71 in all: past NewColor 50, NewArrainge 30 and 70, SetNPPTime 40, NewForcePlaceTime 60
				Link(0, s_aWholeBoard);
				Assert.Equal(new[] { 0, 1, 2, 3, 4, 9 }, HexData().m_aSegIDs);
				Assert.Equal(new[] { 0, 1, 2, 0, 1, 2 }, HexData().GArraingment);
				Assert.Equal(20f, clGame.GSNPPSpawnTime);
				Assert.Equal(10f, clGame.GetForcePlacementTime());
			}
		}

		[Fact]
		public void ProgressModeLossWritesTheProgressModeHighScoreAndStartsOver()
		{
			using (new GameFolder())
			{
				Start(CRunGame.EGameType.ProgressMode, -1);
				CProgressMode clGame = (CProgressMode)m_clMode.GetGame();
				Play();
				Link(1, s_aTopRows);

				FillBoardAndSet();
				Assert.Equal("UpdateLose", Step());
				Assert.Equal(new[] { "5000", "4000", "3000", "2000", "1000", "500", "", "9000", "7000", "5000", "3000", "2310", "1000" },
					File.ReadAllLines(m_clAppVals.m_clOptionPath + "HighScores.txt"));

				Assert.True(Until(() => "UpdateLose" != Step(), () => m_clInput.AddInput(Keys.Space)));
				Play();
				Assert.Equal(0, clGame.GSTotalScore);
			}
		}

		[Fact]
		public void ProgressModeStartsOverWithTheUnlocksReset()
		{
			using (new GameFolder())
			{
				Start(CRunGame.EGameType.ProgressMode, -1);
				Play();
				Link(1, s_aTopRows);
				Assert.Equal(new[] { 0, 1, 2, 3, 9 }, HexData().m_aSegIDs);

				Press(Keys.Back);
				Play();
				Assert.Equal(new[] { 0, 1, 2, 9 }, HexData().m_aSegIDs);
			}
		}

		[Fact]
		public void ChallengeLevelIsWonWhenEveryChallengeIsCompleteEachCountingWhatItsNameSays()
		{
			using (new GameFolder())
			{
				Start(CRunGame.EGameType.ChallengeMode, 1);
				CRunGame clGame = m_clMode.GetGame();
				CChallangeManager clChallanges = (CChallangeManager)Field(clGame, "m_clChallangeM");
				CBaseChallange clLinkSize = clChallanges.GSLinkChallanges[0], clPieces = clChallanges.GSLinkChallanges[1];
				Play();

				// Level2: remove 3 links of 4 or more pieces, and 40 pieces
				Link(1, s_aWholeBoard);
				Assert.Equal("2", clLinkSize.GChallangeLeft);
				Assert.Equal(EChallangeStates.Completed, clPieces.GState);
				Assert.Equal("UpdateHandler", Step());

				Link(0, 4, 2, 4, 3);
				Assert.Equal("2", clLinkSize.GChallangeLeft);
				Link(0, 3, 2, 4, 2, 4, 3);
				Assert.Equal("1", clLinkSize.GChallangeLeft);
				Assert.Equal("UpdateHandler", Step());
				Link(0, 3, 2, 4, 2, 4, 3);
				Assert.Equal(EChallangeStates.Completed, clLinkSize.GState);
				Assert.Equal("UpdateWin", Step());

				// a key after the win display loads the next level (Level2 is the last: LevelOrders.txt starts over)
				Assert.True(Until(() => m_clMode.GetGame() != clGame, () => m_clInput.AddInput(Keys.Space)));
				Assert.Equal("StartOnInput", Step());
			}
		}

		[Fact]
		public void ChallengeLevelIsLostWhenItsTimedChallengeRunsOutAndCanBePlayedAgain()
		{
			using (new GameFolder())
			{
				Start(CRunGame.EGameType.ChallengeMode, -1);
				CChallangeManager clChallanges = (CChallangeManager)Field(m_clMode.GetGame(), "m_clChallangeM");
				CTimeChallange clTime = (CTimeChallange)clChallanges.GSChallanges[0];
				Assert.Equal("180", clTime.GChallangeLeft);
				clTime.SEndTime = 2; // the shipped 180 seconds cut short, through the setter its loader uses

				Stopwatch clClock = Stopwatch.StartNew();
				Play();
				Assert.Equal(EChallangeStates.Completed, clTime.GState); // a "must not" challenge holds until broken
				Assert.True(Until(() => "UpdateLose" == Step()));
				Assert.True(clClock.ElapsedMilliseconds >= 2000);
				Assert.Equal(EChallangeStates.Failed, clTime.GState);

				Assert.True(Until(() => "UpdateLose" != Step(), () => m_clInput.AddInput(Keys.Space)));
				Assert.Equal("StartOnInput", Step());
				Play();
				Assert.Equal(EChallangeStates.Completed, clTime.GState);
			}
		}

		[Fact]
		public void ChallengeTypeCountCountsOnlyThePiecesOfItsType()
		{
			using (new GameFolder())
			{
				Start(CRunGame.EGameType.ChallengeMode, -1);
				CBaseChallange clSteel = ((CChallangeManager)Field(m_clMode.GetGame(), "m_clChallangeM")).GSLinkChallanges[0];
				Play();

				// Level1: remove 4 steel pieces; a link beside the steel at (1,1) removes none, a burning one melts it
				Link(0, 2, 1, 1, 2);
				Assert.Equal("4", clSteel.GChallangeLeft);
				Board().SetPiece(2, 1, Handler().GSPieceGenerator.GenerateWithSegVal(EObjectTypes.FIRE_ITEM, 0, Handler().GetObjectManager()), true, true);
				Link(0, 1, 2);
				Assert.Equal("3", clSteel.GChallangeLeft);
			}
		}

		// CGameApp.StartupGame for an offline mode: app values from LoadAppVals, keys bound as CreateInputObj binds them.
		private void Start(CRunGame.EGameType eType, int iLevStart)
		{
			using (CFramework clFrame = new CFramework())
				m_clAppVals = (CAppValues)Field(new CGameApp(clFrame), "m_clAppVals");
			m_clD3D = new Device(0, DeviceType.Hardware, null, CreateFlags.SoftwareVertexProcessing, new PresentParameters());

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

			m_clInput = new CInputObject();
			m_clInput.AddKeysInputTypes(new ArrayList(m_clAppVals.m_clInput.m_aInputVals).GetRange(0, 7), new ArrayList {
				(int)CInputObject.EInputButtons.b0, (int)CInputObject.EInputButtons.b3, (int)CInputObject.EInputButtons.b2, (int)CInputObject.EInputButtons.b1,
				(int)CInputObject.EInputButtons.b4, (int)CInputObject.EInputButtons.b5, (int)CInputObject.EInputButtons.b6 });
			m_clInput.GSAcceptInput = true;
			CSetInputObj clSetInput = new CSetInputObj();
			clSetInput.m_clInputObj = m_clInput;
			m_clMode.SetInputObj(clSetInput);
			CSoundDeviceManager clSound = new CSoundDeviceManager();
			clSound.Initialize(null);
			m_clMode.SSoundDeviceManager = clSound;

			m_clMode.LoadMode(m_clD3D);
			CSpriteManager clSprites = new CSpriteManager();
			clSprites.CreateSprite(m_clD3D);
			m_clMode.SetSpriteM(clSprites);
			m_clMode.DeviceReset(m_clD3D, new Size(800, 600));
		}

		// A key through CGameApp.HandleGameInput: Backspace restarts the level.
		private void Press(Keys eKey)
		{
			if (Keys.Back == eKey)
				m_clMode.RestartMode();
			m_clInput.AddInput(eKey);
		}

		// Past the level description (any key) until the first piece waits for the player.
		private void Play()
		{
			if ("StartOnInput" == Step())
				Press(Keys.Space);
			Assert.True(Until(Settled));
		}

		// Lays pieces of one colour on the given (column, row) slots and as the current piece, then sets it.
		private void Link(int iColour, params int[] aColRow)
		{
			SBoardLoc stCurr = Handler().GCurrPieceLoc;
			for (int i = 0; i < aColRow.Length; i += 2)
				Lay(aColRow[i], aColRow[i + 1], iColour);
			Lay(stCurr.iC, stCurr.iR, iColour);
			SetCurrentPiece();
		}

		// Every other slot of another colour than the current piece: the set links nothing and leaves no place to spawn.
		private void FillBoardAndSet()
		{
			SBoardLoc stCurr = Handler().GCurrPieceLoc;
			for (int iR = 0; iR < Board().NumRows; iR++)
				for (int iC = 0; iC < Board().NumCols; iC++)
					if (Board().GetSeg(iC, iR).m_bValid)
						Lay(iC, iR, (iC == stCurr.iC && iR == stCurr.iR) ? 0 : 1);
			SetCurrentPiece();
		}

		private void Lay(int iC, int iR, int iColour)
		{
			Board().SetPiece(iC, iR, Handler().GSPieceGenerator.GenerateWithSegVal(EObjectTypes.GAME_PIECE, iColour, Handler().GetObjectManager()), true, true);
		}

		private void SetCurrentPiece()
		{
			Press(Keys.Space);
			Assert.True(Until(() => !Settled()));
			Assert.True(Until(Settled));
		}

		// The next piece waits for the player, or the level has ended.
		private bool Settled()
		{
			string clStep = Step();
			return ("UpdateHandler" == clStep && CBoardHandler.EHandlerState.UPDATE_DEFAULT == Handler().GHandlerState) ||
				"UpdateWin" == clStep || "UpdateLose" == clStep;
		}

		// Frames as CGameApp runs them until bDone holds (at most a minute), dlEachFrame before each one.
		private bool Until(Func<bool> bDone, Action dlEachFrame = null)
		{
			Stopwatch clClock = Stopwatch.StartNew();
			while (!bDone())
			{
				if (clClock.Elapsed.TotalSeconds > 60)
					return false;
				if (null != dlEachFrame)
					dlEachFrame();
				Thread.Sleep(2);
				m_clMode.UpdateMode(m_clD3D, new Size(800, 600));
				m_clMode.RenderMode(m_clD3D);
			}
			return true;
		}

		private string Step()
		{
			return ((Delegate)Field(m_clMode.GetGame(), "m_dlCurrUpdate")).Method.Name;
		}

		private CBoardHandler Handler()
		{
			return (CBoardHandler)Field(m_clMode.GetGame(), "m_clBoardHandler");
		}

		private CBaseBoard Board()
		{
			return Handler().GetBoard();
		}

		private CBaseHexData HexData()
		{
			return (CBaseHexData)Handler().GSPieceGenerator.GetDataType(EObjectTypes.GAME_PIECE);
		}

		private static object Field(object clObj, string clName)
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
