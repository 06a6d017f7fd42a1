using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Hexcentric.Quad;
using Xunit;

namespace Hexcentric.Tests
{
	/// <summary>
	/// Score, challenge, progress and network mode on the shipped levels, started by CGameApp.StartupGame and run frame by
	/// frame through the app's UpdateFrame/RenderFrame on the game's own clock. Keys go in through the app's OnKeyDown
	/// (HandleGameInput); pieces are laid with CBaseBoard.SetPiece, as the spawner lays them.
	/// </summary>
	public class ModeTests
	{
		// Rows 0 to 2 of a 7x7 board: with the current piece at (3,3) below them, a 22-piece link.
		private static readonly int[] s_aTopRows = Enumerable.Range(0, 21).SelectMany(i => new[] { i % 7, i / 7 }).ToArray();
		// Every slot of a 7x7 board: one link of 49 pieces.
		private static readonly int[] s_aWholeBoard = Enumerable.Range(0, 49).SelectMany(i => new[] { i % 7, i / 7 }).ToArray();

		/// <summary>
		/// Set at the start of every test and read by all the helpers below. xUnit builds a new
		/// ModeTests for each test, so no run is shared between tests.
		/// </summary>
		private GameRun m_clRun;

		[Fact]
		public void ScoreModeScoresEachLinkAsItsScoreObjCountsIt()
		{
			using (new GameFolder())
			{
				m_clRun = new GameRun(CRunGame.EGameType.ScoreMode, -1);
				CScoreMode clGame = (CScoreMode)m_clRun.Game();
				Play();

				// Skybox.txt turns the sky about Y while the level runs
				CDisplayObj clSky = (CDisplayObj)GameRun.Field(clGame.GSSkybox, "m_clDispObj");
				float fSkyTurn = clSky.Transform.Rotation.Y;
				Assert.True(m_clRun.Until(() => fSkyTurn != clSky.Transform.Rotation.Y, null, 5));

				// ScoreDataSetup.txt: Link = 10, BaseLinkMulti = 3 0.5, so n linked pieces score n * 10 * (1 + (n - 3) * 0.5)
				Link(0, 4, 2, 4, 3);
				// Three pieces: the two laid and the current one. 3 * 10 * (1 + 0 * 0.5) = 30.
				Assert.Equal(30, clGame.GSTotalScore);
				// Four pieces: 4 * 10 * (1 + 1 * 0.5) = 60.
				Link(1, 3, 2, 4, 2, 4, 3);
				Assert.Equal(30 + 60, clGame.GSTotalScore);
				// Seven pieces in all is short of the level's goal of 30, so play goes on.
				Assert.Equal("UpdateHandler", m_clRun.Step());

				// \ skips to the next level
				m_clRun.Press(Keys.OemPipe);
				// Until polls frames until a new game object takes the place of this one.
				Assert.True(m_clRun.Until(() => m_clRun.Game() != clGame));
			}
		}

		[Fact]
		public void ScoreModeWinsOnItsGoalAndTheNextLevelStartsWithTheScoreCarried()
		{
			using (new GameFolder())
			{
				m_clRun = new GameRun(CRunGame.EGameType.ScoreMode, -1);
				CScoreMode clGame = (CScoreMode)m_clRun.Game();
				Play();

				// Level1 asks for 30 pieces: 22 leave the level running, 8 more (the current piece, its ring and (5,3)) reach the goal
				Link(2, s_aTopRows);
				Assert.Equal("UpdateHandler", m_clRun.Step());
				// Seven slots plus the current piece make 8 pieces: 8 * 10 * (1 + 5 * 0.5) = 280.
				// Then 22 + 8 = 30 meets the goal.
				Link(0, 3, 2, 4, 2, 4, 3, 3, 4, 2, 3, 2, 2, 5, 3);
				Assert.Equal("UpdateWin", m_clRun.Step());
				Assert.Equal(2310 + 280, clGame.GSTotalScore);

				// Space is pressed on every poll until the next level replaces this game.
				Assert.True(m_clRun.Until(() => m_clRun.Game() != clGame, () => m_clRun.Press(Keys.Space)));
				CScoreMode clNext = (CScoreMode)m_clRun.Game();
				Assert.Equal("StartOnInput", m_clRun.Step());
				Play();
				// This is the 2310 + 280 carried over from the won level.
				Assert.Equal(2590, clNext.GSTotalScore);
				Assert.False(m_clRun.Board().GetSeg(0, 0).m_bValid); // Level2's board has no corners
			}
		}

		[Fact]
		public void ScoreModeLossWritesTheScoreIntoItsPlaceInHighScoresAndRestartsTheLevelFromNothing()
		{
			using (new GameFolder())
			{
				// the lose sprite half the win sprite's size
				string clWinLose = "ScoreMode/Level1/WinLoseData.txt";
				// The text must match exactly, "\n" line endings included. Otherwise Replace
				// changes nothing and the scale check below fails.
				File.WriteAllText(clWinLose, File.ReadAllText(clWinLose).Replace("Lose.bmp\nRect = 0 0 0 0\nPosition = 312 284\nScale = 1 1", "Lose.bmp\nRect = 0 0 0 0\nPosition = 312 284\nScale = 0.5 0.5"));
				m_clRun = new GameRun(CRunGame.EGameType.ScoreMode, -1);
				CScoreMode clGame = (CScoreMode)m_clRun.Game();
				Play();
				Link(2, s_aTopRows);
				Assert.Equal(2310, clGame.GSTotalScore);

				// With no link and no free slot to spawn into, the level is lost.
				FillBoardAndSet();
				Assert.Equal("UpdateLose", m_clRun.Step());
				m_clRun.Frame();
				CBaseSprite clLose = (CBaseSprite)GameRun.Field(clGame.GSWinLoseDisplay, "m_clLoseSprite");
				Microsoft.DirectX.Vector3 stWinScale = (Microsoft.DirectX.Vector3)GameRun.Field(clGame.GSWinLoseDisplay, "m_stStoreWinScale");
				// The scales are floats, so they are compared to 3 decimal places.
				Assert.Equal(stWinScale.X / 2, clLose.GSTransform.Scaling.X, 3);
				// The first six lines are score mode's list, then a blank line, then progress
				// mode's. 2310 goes between 3000 and 2000, and 500, the lowest, drops out to keep
				// six.
				Assert.Equal(new[] { "5000", "4000", "3000", "2310", "2000", "1000", "", "9000", "7000", "5000", "3000", "1000", "100" },
					File.ReadAllLines(m_clRun.m_clAppVals.m_clOptionPath + "HighScores.txt"));

				// Space is pressed on each poll until the lose step ends. The level then waits at
				// its description with the score back at 0.
				Assert.True(m_clRun.Until(() => "UpdateLose" != m_clRun.Step(), () => m_clRun.Press(Keys.Space)));
				Assert.Equal("StartOnInput", m_clRun.Step());
				Assert.Equal(0, clGame.GSTotalScore);
			}
		}

		[Fact]
		public void ProgressModeUnlocksWhatUnlockDataSaysAsTheTotalRemovedPassesEachThreshold()
		{
			using (new GameFolder())
			{
				m_clRun = new GameRun(CRunGame.EGameType.ProgressMode, -1);
				CRunGame clGame = m_clRun.Game();
				Play();
				// NewColor -1 unlocks at the start: three colours, the first arrangement
				Assert.Equal(new[] { 0, 1, 2, 9 }, HexData().m_aSegIDs);
				Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, HexData().GArraingment);

				// 22 removed: past NewColor 20 only
				Link(1, s_aTopRows);
				Assert.Equal(new[] { 0, 1, 2, 3, 9 }, HexData().m_aSegIDs);
				Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, HexData().GArraingment);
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
				m_clRun = new GameRun(CRunGame.EGameType.ProgressMode, -1);
				CProgressMode clGame = (CProgressMode)m_clRun.Game();
				Play();
				Link(1, s_aTopRows);

				FillBoardAndSet();
				Assert.Equal("UpdateLose", m_clRun.Step());
				// Progress mode's list is the second one. 2310 goes between 3000 and 1000 and 100
				// drops out, while score mode's list is unchanged.
				Assert.Equal(new[] { "5000", "4000", "3000", "2000", "1000", "500", "", "9000", "7000", "5000", "3000", "2310", "1000" },
					File.ReadAllLines(m_clRun.m_clAppVals.m_clOptionPath + "HighScores.txt"));

				Assert.True(m_clRun.Until(() => "UpdateLose" != m_clRun.Step(), () => m_clRun.Press(Keys.Space)));
				Play();
				Assert.Equal(0, clGame.GSTotalScore);
			}
		}

		[Fact]
		public void ProgressModeStartsOverWithTheUnlocksReset()
		{
			using (new GameFolder())
			{
				m_clRun = new GameRun(CRunGame.EGameType.ProgressMode, -1);
				Play();
				// 49 is short of NewColor 50 and NewArrainge 70, so colour 4 and the 0,1,2
				// arrangement stay locked.
				Link(0, s_aWholeBoard); // 49 removed: past NewColor 20 and NewArrainge 30
				Assert.Equal(new[] { 0, 1, 2, 3, 9 }, HexData().m_aSegIDs);
				Assert.Equal(new[] { 0, 1, 0, 1, 0, 1 }, HexData().GArraingment);

				// Backspace restarts the level, and Play passes its description again.
				m_clRun.Press(Keys.Back);
				Play();
				// These are back to what NewColor -1 unlocks at the start.
				Assert.Equal(new[] { 0, 1, 2, 9 }, HexData().m_aSegIDs);
				Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, HexData().GArraingment);
			}
		}

		[Fact]
		public void ChallengeLevelIsWonWhenEveryChallengeIsCompleteEachCountingWhatItsNameSays()
		{
			using (new GameFolder())
			{
				m_clRun = new GameRun(CRunGame.EGameType.ChallengeMode, 1);
				CRunGame clGame = m_clRun.Game();
				CChallangeManager clChallanges = (CChallangeManager)GameRun.Field(clGame, "m_clChallangeM");
				// The indexes follow the order of the level's link challenges. Reordering them in
				// the level data breaks these names.
				CBaseChallange clLinkSize = clChallanges.GSLinkChallanges[0], clPieces = clChallanges.GSLinkChallanges[1], clLinks = clChallanges.GSLinkChallanges[2];
				Play();

				// Level2: remove 3 links of 4 or more pieces, 40 pieces, and 5 links
				Link(1, s_aWholeBoard);
				Assert.Equal("2", clLinkSize.GChallangeLeft);
				Assert.Equal(EChallangeStates.Completed, clPieces.GState);
				Assert.Equal("4", clLinks.GChallangeLeft);
				Assert.Equal("UpdateHandler", m_clRun.Step());

				// the pause key shows what is left of each challenge, and again resumes
				m_clRun.Press(Keys.P);
				m_clRun.Frame();
				Assert.True((bool)GameRun.Field(clGame, "m_bPaused"));
				// The third line shows the links challenge.
				Assert.Equal("Links to make: 4", ((CStringBlock[])GameRun.Field(GameRun.Field(clGame, "m_clDisplayCs"), "m_aLines"))[2].m_clText);
				m_clRun.Press(Keys.P);
				Assert.False((bool)GameRun.Field(clGame, "m_bPaused"));

				// Three pieces is under 4, so only the links count drops.
				Link(0, 4, 2, 4, 3);
				Assert.Equal("2", clLinkSize.GChallangeLeft);
				Assert.Equal("3", clLinks.GChallangeLeft);
				// Four pieces counts toward both link size and links.
				Link(0, 3, 2, 4, 2, 4, 3);
				Assert.Equal("1", clLinkSize.GChallangeLeft);
				Link(0, 3, 2, 4, 2, 4, 3);
				Assert.Equal(EChallangeStates.Completed, clLinkSize.GState);
				Assert.Equal("1", clLinks.GChallangeLeft);
				Assert.Equal("UpdateHandler", m_clRun.Step());
				// The fifth link completes the last open challenge, which wins the level.
				Link(0, 4, 2, 4, 3);
				Assert.Equal(EChallangeStates.Completed, clLinks.GState);
				Assert.Equal("UpdateWin", m_clRun.Step());

				// a key after the win display loads the next level (Level2 is the last: LevelOrders.txt starts over)
				Assert.True(m_clRun.Until(() => m_clRun.Game() != clGame, () => m_clRun.Press(Keys.Space)));
				Assert.Equal("StartOnInput", m_clRun.Step());
			}
		}

		[Fact]
		public void ChallengeLevelIsLostWhenItsTimedChallengeRunsOutAndCanBePlayedAgain()
		{
			using (new GameFolder())
			{
				m_clRun = new GameRun(CRunGame.EGameType.ChallengeMode, -1);
				CChallangeManager clChallanges = (CChallangeManager)GameRun.Field(m_clRun.Game(), "m_clChallangeM");
				CTimeChallange clTime = (CTimeChallange)clChallanges.GSChallanges[0];
				Assert.Equal("180", clTime.GChallangeLeft);
				clTime.SEndTime = 2; // the shipped 180 seconds cut short, through the setter its loader uses

				Stopwatch clClock = Stopwatch.StartNew();
				Play();
				Assert.Equal(EChallangeStates.Completed, clTime.GState); // a "must not" challenge holds until broken
				Assert.True(m_clRun.Until(() => "UpdateLose" == m_clRun.Step()));
				// The stopwatch starts before Play, so the wait must cover at least the
				// challenge's 2 seconds of real time.
				Assert.True(clClock.ElapsedMilliseconds >= 2000);
				Assert.Equal(EChallangeStates.Failed, clTime.GState);

				Assert.True(m_clRun.Until(() => "UpdateLose" != m_clRun.Step(), () => m_clRun.Press(Keys.Space)));
				Assert.Equal("StartOnInput", m_clRun.Step());
				Play();
				// Playing again restores the timed challenge to its unbroken state.
				Assert.Equal(EChallangeStates.Completed, clTime.GState);
			}
		}

		[Fact]
		public void ChallengeLevelPlayedAgainAfterALossCountsItsLinksFromTheStart()
		{
			using (new GameFolder())
			{
				m_clRun = new GameRun(CRunGame.EGameType.ChallengeMode, 1);
				CBaseChallange clLinks = ((CChallangeManager)GameRun.Field(m_clRun.Game(), "m_clChallangeM")).GSLinkChallanges[2];
				Play();
				// Five three-piece links complete the links challenge but neither of the other
				// two, so the level goes on.
				for (int i = 0; i < 5; i++)
					Link(0, 4, 2, 4, 3);
				Assert.Equal(EChallangeStates.Completed, clLinks.GState);

				FillBoardAndSet();
				Assert.Equal("UpdateLose", m_clRun.Step());
				Assert.True(m_clRun.Until(() => "UpdateLose" != m_clRun.Step(), () => m_clRun.Press(Keys.Space)));
				Play();
				// The count restarts with all 5 links to go.
				Assert.Equal(EChallangeStates.InProgress, clLinks.GState);
				Assert.Equal("5", clLinks.GChallangeLeft);
			}
		}

		[Fact]
		public void ChallengeTypeCountCountsOnlyThePiecesOfItsType()
		{
			using (new GameFolder())
			{
				m_clRun = new GameRun(CRunGame.EGameType.ChallengeMode, -1);
				CBaseChallange clSteel = ((CChallangeManager)GameRun.Field(m_clRun.Game(), "m_clChallangeM")).GSLinkChallanges[0];
				Play();

				// Level1: remove 4 steel pieces; a link beside the steel at (1,1) removes none, a burning one melts it
				Link(0, 2, 1, 1, 2);
				Assert.Equal("4", clSteel.GChallangeLeft);
				// The fire item is laid with colour 0, so it joins the next colour-0 link.
				m_clRun.Board().SetPiece(2, 1, m_clRun.Handler().GSPieceGenerator.GenerateWithSegVal(EObjectTypes.FIRE_ITEM, 0, m_clRun.Handler().GetObjectManager()), true, true);
				Link(0, 1, 2);
				Assert.Equal("3", clSteel.GChallangeLeft);
			}
		}

		[Fact]
		public void NetworkGameLaysTheOpponentsAttackOnThisPlayersBoard()
		{
			using (new GameFolder())
			{
				// this player hosts on loopback; the opponent joins the server on port 8000
				m_clRun = new GameRun(CRunGame.EGameType.NetworkServerMode, -1, "127.0.0.1");
				Networking.CGameClient clOpponent = new Networking.CGameClient();
				try
				{
					clOpponent.SetPortIP(8000, "127.0.0.1");
					clOpponent.StartClient();
					Assert.True(m_clRun.Until(Settled, null, 10));

					clOpponent.SendMessage(new Networking.CPAttacksMessage(CAttackItem.EAttackTypes.STEEL_DROP, 3));
					// The server's determiner turns a steel drop of 3 into 3 steel pieces and no
					// blocks, as NetworkGameTests checks.
					Assert.True(m_clRun.Until(() => 3 == Count(EObjectTypes.STEEL_PIECE), null, 10));
				}
				finally
				{
					// the players close first, then the server, so that no closed socket waits on the port
					clOpponent.EndClient();
					// This runs in finally, so the server ends on a failed assert too and port
					// 8000 is free for the next test.
					m_clRun.Press(Keys.Escape); // leaves the game and ends the server
				}
			}
		}

		// Past the level description (any key) until the first piece waits for the player.
		private void Play()
		{
			// Only the level description waits for a key. Any other step needs none.
			if ("StartOnInput" == m_clRun.Step())
				m_clRun.Press(Keys.Space);
			Assert.True(m_clRun.Until(Settled));
		}

		// Lays pieces of one colour on the given (column, row) slots and as the current piece, then sets it.
		private void Link(int iColour, params int[] aColRow)
		{
			// The current slot is read first and painted last, so it takes part in the link when
			// set.
			SBoardLoc stCurr = m_clRun.Handler().GCurrPieceLoc;
			// The arguments are (column, row) pairs. An odd count throws IndexOutOfRangeException
			// on the last column.
			for (int i = 0; i < aColRow.Length; i += 2)
				Lay(aColRow[i], aColRow[i + 1], iColour);
			Lay(stCurr.iC, stCurr.iR, iColour);
			SetCurrentPiece();
		}

		// Every other slot of another colour than the current piece: the set links nothing and leaves no place to spawn.
		private void FillBoardAndSet()
		{
			// The current piece gets colour 0 and every other piece colour 1, so it links with no
			// neighbour.
			SBoardLoc stCurr = m_clRun.Handler().GCurrPieceLoc;
			for (int iR = 0; iR < m_clRun.Board().NumRows; iR++)
				for (int iC = 0; iC < m_clRun.Board().NumCols; iC++)
					if (m_clRun.Board().GetSeg(iC, iR).m_bValid)
						Lay(iC, iR, (iC == stCurr.iC && iR == stCurr.iR) ? 0 : 1);
			SetCurrentPiece();
		}

		private void Lay(int iC, int iR, int iColour)
		{
			m_clRun.Board().SetPiece(iC, iR, m_clRun.Handler().GSPieceGenerator.GenerateWithSegVal(EObjectTypes.GAME_PIECE, iColour, m_clRun.Handler().GetObjectManager()), true, true);
		}

		private void SetCurrentPiece()
		{
			m_clRun.Press(Keys.Space);
			// This first waits for Settled to turn false. Otherwise the second wait could pass on
			// the state from before the Space took effect.
			Assert.True(m_clRun.Until(() => !Settled()));
			Assert.True(m_clRun.Until(Settled));
		}

		// The next piece waits for the player, or the level has ended.
		private bool Settled()
		{
			string clStep = m_clRun.Step();
			// UPDATE_DEFAULT counts only inside the update step. A win or loss also counts as
			// settled, so waits end when the level does.
			return ("UpdateHandler" == clStep && CBoardHandler.EHandlerState.UPDATE_DEFAULT == m_clRun.Handler().GHandlerState) ||
				"UpdateWin" == clStep || "UpdateLose" == clStep;
		}

		private int Count(EObjectTypes eType)
		{
			int iCount = 0;
			CBaseBoard clBoard = m_clRun.Board();
			for (int iR = 0; iR < clBoard.NumRows; iR++)
				for (int iC = 0; iC < clBoard.NumCols; iC++)
					if (clBoard.GetSeg(iC, iR).m_bHoldsPiece && eType == clBoard.GetSeg(iC, iR).m_clSegObj.Type)
						iCount++;
			return iCount;
		}

		private CBaseHexData HexData()
		{
			return (CBaseHexData)m_clRun.Handler().GSPieceGenerator.GetDataType(EObjectTypes.GAME_PIECE);
		}
	}
}
