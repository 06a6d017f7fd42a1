/*
 * Checks the board rules on real level files: each test starts a mode through GameRun inside a
 * GameFolder, stages a layout of chosen pieces, then pumps frames until the board handler reaches
 * an expected state. Play sets the four shared fields and empties the board, so every test that
 * reads those fields calls it first. Piece, Put and SetCurrent stage the layout, Press and
 * RunUntil drive play, and Holds and IsCurrent read the result. Dump renders the board as the
 * failure message of most assertions. The last test builds its objects directly and needs no game
 * folder.
 */
using System;
using Hexcentric.MiscAppObjs;
using Xunit;
using EState = Hexcentric.CBoardHandler.EHandlerState;

namespace Hexcentric.Tests
{
	/// <summary>
	/// The rules of play, run on shipped levels: a mode started by CGameApp.StartupGame, driven frame by frame
	/// through the app's UpdateFrame/RenderFrame with the bound keys handed to its OnKeyDown.
	/// </summary>
	public class BoardRulesTests
	{
		/// <summary>
		/// Set by Play and read by every helper, so none of the helpers works before Play has run.
		/// </summary>
		private GameRun m_clRun;
		private CRunGame m_clGame;
		private CBoardHandler m_clHandler;
		private CBaseBoard m_clBoard;

		[Fact]
		public void LinkOfOneColourIsRemovedAndCounted()
		{
			// Disposing restores the former working folder, which matters because the current
			// directory is shared by the whole process.
			using (new GameFolder())
			{
				Play(CRunGame.EGameType.ScoreMode, 0);
				// Held as a reference, so the counts read after the frames below come from this
				// same object.
				CRemovalEvents clEvents = ((CScoreMode)m_clGame).GStoreRemEvent;
				// the current piece at (3,3) closes a red triangle with (4,2) and (4,3); (5,5) is out of it
				SetCurrent(Piece(EObjectTypes.GAME_PIECE, 0));
				Put(4, 2, Piece(EObjectTypes.GAME_PIECE, 0));
				Put(4, 3, Piece(EObjectTypes.GAME_PIECE, 0));
				Put(5, 5, Piece(EObjectTypes.GAME_PIECE, 0));

				// The test expects Action7 to put the current piece into play, so that its link is
				// found.
				Press(CInputValues.EAction.Action7);
				// The counts are read while the handler sits in UPDATE_REMOVALS. Once it is back
				// in UPDATE_DEFAULT, IsSet is expected to be false, so the counts are not kept
				// past the removal.
				Assert.True(RunUntil(() => EState.UPDATE_REMOVALS == m_clHandler.GHandlerState), Dump());
				Assert.Equal(3, clEvents.GetRemovedTypeCount(EObjectTypes.GAME_PIECE));
				Assert.Equal(3, clEvents.m_iNumPiecesRemovedByLinks);
				Assert.Equal(1, clEvents.m_iNumLinks);

				Assert.True(RunUntil(() => EState.UPDATE_DEFAULT == m_clHandler.GHandlerState), Dump());
				Assert.False(Holds(4, 2) || Holds(4, 3), Dump());
				Assert.True(Holds(5, 5), Dump());
				Assert.True(((CScoreMode)m_clGame).GSTotalScore > 0);
				Assert.False(clEvents.IsSet());
			}
		}

		[Fact]
		public void MoveCheckerRefusesAFilledSlotAndAllowsAnOpenOne()
		{
			using (new GameFolder())
			{
				Play(CRunGame.EGameType.ScoreMode, 0);
				CBaseHex clCurrent = Piece(EObjectTypes.GAME_PIECE, 0);
				SetCurrent(clCurrent);
				CBaseHex clAbove = Piece(EObjectTypes.GAME_PIECE, 1);
				Put(3, 2, clAbove);

				// Action1 would move the piece onto (3,2), which holds clAbove, so the move is
				// refused and both objects stay where they were.
				Press(CInputValues.EAction.Action1);
				Assert.True(IsCurrent(3, 3), Dump());
				Assert.Same(clCurrent, m_clBoard.GetSeg(3, 3).m_clSegObj);
				Assert.Same(clAbove, m_clBoard.GetSeg(3, 2).m_clSegObj);

				// (3,4) is empty, so the same object moves there and leaves (3,3) empty.
				Press(CInputValues.EAction.Action3);
				Assert.True(IsCurrent(3, 4), Dump());
				Assert.Same(clCurrent, m_clBoard.GetSeg(3, 4).m_clSegObj);
				Assert.False(Holds(3, 3), Dump());
			}
		}

		[Fact]
		public void BombBlastTakesItsNeighboursAndNextBombButSparesSteel()
		{
			using (new GameFolder())
			{
				Play(CRunGame.EGameType.ScoreMode, 0);
				SetCurrent(Piece(EObjectTypes.GAME_PIECE, 0));
				// bomb at (1,1): pieces at (1,0) and (2,1), steel at (0,1), a long-fused bomb at (1,2) with a piece at (1,3) beyond it
				Put(1, 1, Piece(EObjectTypes.BOMB_ITEM, 0));
				Put(1, 0, Piece(EObjectTypes.GAME_PIECE, 1));
				Put(2, 1, Piece(EObjectTypes.GAME_PIECE, 2));
				Put(0, 1, m_clHandler.GSPieceGenerator.GenerateSteelHex(m_clHandler.GetObjectManager()));
				CBombItem clNextBomb = (CBombItem)Piece(EObjectTypes.BOMB_ITEM, 0);
				clNextBomb.GSFuseTime = 100.0f;
				Put(1, 2, clNextBomb);
				Put(1, 3, Piece(EObjectTypes.GAME_PIECE, 1));
				Put(5, 5, Piece(EObjectTypes.GAME_PIECE, 1));

				// No key is pressed. The bomb at (1,1) keeps its default fuse and must go off
				// within RunUntil's limit. The bomb at (1,2) has a fuse of 100, so (1,3) ending
				// empty shows that the first blast set off the second.
				Assert.True(RunUntil(() => EState.UPDATE_REMOVALS == m_clHandler.GHandlerState), Dump());
				Assert.True(RunUntil(() => EState.UPDATE_DEFAULT == m_clHandler.GHandlerState), Dump());
				Assert.False(Holds(1, 1) || Holds(1, 0) || Holds(2, 1) || Holds(1, 2) || Holds(1, 3), Dump());
				// The steel at (0,1) is next to the first bomb yet is expected to stay; (5,5) and
				// the current piece at (3,3) are out of reach.
				Assert.True(Holds(0, 1) && Holds(5, 5) && Holds(3, 3), Dump());
			}
		}

		[Fact]
		public void FireInALinkBurnsItAndNeighboursOfItsColourOnly()
		{
			using (new GameFolder())
			{
				Play(CRunGame.EGameType.ScoreMode, 0);
				CRemovalEvents clEvents = ((CScoreMode)m_clGame).GStoreRemEvent;
				SetCurrent(Piece(EObjectTypes.GAME_PIECE, 0));
				CFireItem clFire = (CFireItem)Piece(EObjectTypes.FIRE_ITEM, 0);
				clFire.GSBurnTime = 100.0f;
				Put(4, 2, clFire);
				Put(4, 3, Piece(EObjectTypes.GAME_PIECE, 0));
				// beside (4,3): (5,3) faces it with red, (5,4) with green
				Put(5, 3, Piece(EObjectTypes.GAME_PIECE, new[] { 1, 1, 1, 1, 0, 1 }));
				Put(5, 4, Piece(EObjectTypes.GAME_PIECE, 1));

				Press(CInputValues.EAction.Action7);
				Assert.True(RunUntil(() => EState.UPDATE_REMOVALS == m_clHandler.GHandlerState), Dump());
				// Four pieces burn: the link of the fire at (4,2), (4,3) and the current piece at
				// (3,3), plus (5,3), whose segment 4 alone carries colour 0. (5,4) is colour 1 on
				// every segment, so it stays.
				Assert.Equal(4, clEvents.m_iNumPiecesRemovedByFire);
				Assert.True(RunUntil(() => EState.UPDATE_DEFAULT == m_clHandler.GHandlerState), Dump());
				Assert.False(Holds(4, 2) || Holds(4, 3) || Holds(5, 3), Dump());
				Assert.True(Holds(5, 4), Dump());
			}
		}

		[Fact]
		public void AcidThatMeltsLeavesAHole()
		{
			using (new GameFolder())
			{
				// Level index 1 of the score mode. No current piece is set, and the acid goes off
				// without a key.
				Play(CRunGame.EGameType.ScoreMode, 1);
				Put(1, 1, Piece(EObjectTypes.ACID_ITEM, 0));

				Assert.True(RunUntil(() => EState.UPDATE_REMOVALS == m_clHandler.GHandlerState), Dump());
				Assert.True(RunUntil(() => EState.UPDATE_DEFAULT == m_clHandler.GHandlerState), Dump());
				// A melted segment is expected to become invalid as well as empty.
				Assert.False(m_clBoard.GetSeg(1, 1).m_bValid, Dump());
				Assert.Null(m_clBoard.GetSeg(1, 1).m_clSegObj);
			}
		}

		[Fact]
		public void LinkRequirementPieceStaysInAShortLink()
		{
			using (new GameFolder())
			{
				Play(CRunGame.EGameType.ChallengeMode, 1);
				CRemovalEvents clEvents = ((CChallangeMode)m_clGame).GStoreRemEvent;
				SetCurrent(Piece(EObjectTypes.GAME_PIECE, 0));
				CLinkReqPiece clReq = (CLinkReqPiece)Piece(EObjectTypes.LINK_REQ_PIECE, 0);
				// The link formed below has three pieces (the current one, this one and the one at
				// (4,3)), one short of 4. So m_bLinkRegNotMet is expected, and this piece stays
				// while (4,3) goes.
				clReq.GSLinkReq = 4;
				Put(4, 2, clReq);
				Put(4, 3, Piece(EObjectTypes.GAME_PIECE, 0));

				Press(CInputValues.EAction.Action7);
				Assert.True(RunUntil(() => EState.UPDATE_REMOVALS == m_clHandler.GHandlerState), Dump());
				Assert.True(clEvents.m_bLinkRegNotMet);
				Assert.True(RunUntil(() => EState.UPDATE_DEFAULT == m_clHandler.GHandlerState), Dump());
				Assert.Same(clReq, m_clBoard.GetSeg(4, 2).m_clSegObj);
				Assert.True(Holds(4, 2), Dump());
				Assert.False(Holds(4, 3), Dump());
			}
		}

		[Fact]
		public void GameIsLostWhenNoSpawnPlaceIsLeft()
		{
			using (new GameFolder())
			{
				Play(CRunGame.EGameType.ScoreMode, 0);
				// the level spawns at (3,3), (3,2) or (3,4): the current piece holds one, fill the others
				SetCurrent(Piece(EObjectTypes.GAME_PIECE, 0));
				Put(3, 2, Piece(EObjectTypes.GAME_PIECE, 1));
				Put(3, 4, Piece(EObjectTypes.GAME_PIECE, 2));

				// Once the current piece is set, no free spawn place is left, so the handler
				// should pass through UPDATE_BOARD_END to UPDATE_BOARD_FINISHED and empty all
				// three places.
				Press(CInputValues.EAction.Action7);
				Assert.True(RunUntil(() => EState.UPDATE_BOARD_END == m_clHandler.GHandlerState), Dump());
				Assert.True(RunUntil(() => EState.UPDATE_BOARD_FINISHED == m_clHandler.GHandlerState), Dump());
				Assert.False(Holds(3, 2) || Holds(3, 3) || Holds(3, 4), Dump());
			}
		}

		[Fact]
		public void PieceSpawnedWithNoTransformAppearsAtOnce()
		{
			using (new GameFolder())
			{
				Play(CRunGame.EGameType.ScoreMode, 0);
				SBoardLoc stLoc = new SBoardLoc(5, 5);
				m_clHandler.SpawnPiece(Piece(EObjectTypes.GAME_PIECE, 1), ref stLoc, EControlTransformType.None, false);

				// This is checked before any frame runs, so with no transform the piece must
				// already be on the board when SpawnPiece returns; the run afterwards only waits
				// for the spawn to end.
				Assert.True(Holds(5, 5), Dump());
				Assert.True(RunUntil(() => !m_clHandler.IsRunningNPPSpawn() && EState.UPDATE_DEFAULT == m_clHandler.GHandlerState), Dump());
			}
		}

		[Fact]
		public void GeneratorKeepsSteelSegmentsAndDealsFromASingleColour()
		{
			using (new GameFolder())
			{
				Play(CRunGame.EGameType.ScoreMode, 0);
				CPieceGenerator clGen = m_clHandler.GSPieceGenerator;
				CBaseHex clSteel = Piece(EObjectTypes.STEEL_PIECE, 0);
				// A generated steel piece is expected to carry the seg id from the generator's
				// steel data.
				Assert.Equal(((CSteelHexData)clGen.GetDataType(EObjectTypes.STEEL_PIECE)).m_iSegID, clSteel.GetSegType(0));

				// no colour twice, as the network game deals, with one colour to deal from
				clGen.SReuseColorAllowed = false;
				clGen.SNumColorsToUse = 1;
				// Dealing runs on a task with a 5-second wait, so a deal that never finds a colour
				// fails the test instead of blocking it.
				System.Threading.Tasks.Task<CBaseHex> clDeal = System.Threading.Tasks.Task.Run(() => clGen.GenerateRandomHex(m_clHandler.GetObjectManager()));
				Assert.True(clDeal.Wait(5000), "dealing from one colour hangs");
				// Segments 1 to 5 are compared with segment 0, so all six must share the one
				// colour.
				for (int iSeg = 1; iSeg < 6; iSeg++)
					Assert.Equal(clDeal.Result.GetSegType(0), clDeal.Result.GetSegType(iSeg));
			}
		}

		[Fact]
		public void BoardIsMadeAnewAndThePoolHandsOutItsLastObject()
		{
			CBaseBoard clBoard = new CBaseBoard();
			clBoard.CreateBoard(3, 4);
			// The second call's 2 rows and 5 columns replace the first call's 3 by 4.
			clBoard.CreateBoard(2, 5);
			Assert.Equal(2, clBoard.NumRows);
			Assert.Equal(5, clBoard.NumCols);

			CObjectManager clObjM = new CObjectManager();
			clObjM.AddObjectType(EObjectTypes.PIECE_SEGMENT);
			clObjM.CreateObjects(EObjectTypes.PIECE_SEGMENT, 1);
			Assert.NotNull(clObjM.GetPieceSegment());
			// A pool made with one segment hands out that segment once, then null.
			Assert.Null(clObjM.GetPieceSegment());
		}

		/// <summary> Starts level iLevStart (the menu's index) of a mode through GameRun, starts play with a key and empties the board but for the current piece. </summary>
		private void Play(CRunGame.EGameType eType, int iLevStart)
		{
			m_clRun = new GameRun(eType, iLevStart);
			m_clGame = m_clRun.Game();
			m_clHandler = m_clRun.Handler();
			m_clBoard = m_clHandler.GetBoard();

			// One frame runs before the key; Action7 then starts play, and the wait lasts until
			// the handler is in UPDATE_DEFAULT.
			m_clRun.Frame();
			Press(CInputValues.EAction.Action7);
			Assert.True(RunUntil(() => EState.UPDATE_DEFAULT == m_clHandler.GHandlerState), Dump());
			m_clRun.Frame(); // the game leaves its spawn wait (dropping keys pressed during the spawn)
			// Empties every held segment except the current piece's, so each test starts from its
			// own layout. The loops run rows outer and columns inner, while Holds and SetPiece
			// take the column first.
			for (int iR = 0; iR < m_clBoard.NumRows; iR++)
				for (int iC = 0; iC < m_clBoard.NumCols; iC++)
					if (Holds(iC, iR) && !IsCurrent(iC, iR))
						m_clBoard.SetPiece(iC, iR, null, false, true);
		}

		private CBaseHex Piece(EObjectTypes eType, int iColour)
		{
			// The piece comes from the handler's own generator and object manager, with one
			// segment value for the whole piece; the overload below takes one value per segment.
			return m_clHandler.GSPieceGenerator.GenerateWithSegVal(eType, iColour, m_clHandler.GetObjectManager());
		}

		private CBaseHex Piece(EObjectTypes eType, int[] aColours)
		{
			return m_clHandler.GSPieceGenerator.GenerateWithSegVal(eType, aColours, m_clHandler.GetObjectManager());
		}

		private void Put(int iC, int iR, CBaseHex clPiece)
		{
			m_clBoard.SetPiece(iC, iR, clPiece, true, true);
		}

		private void SetCurrent(CBaseHex clPiece)
		{
			// Overwrites whatever sits at the current location, so the test chooses the current
			// piece's colours.
			Put(m_clHandler.GCurrPieceLoc.iC, m_clHandler.GCurrPieceLoc.iR, clPiece);
		}

		private bool Holds(int iC, int iR)
		{
			CHexBoardSeg clSeg = m_clBoard.GetSeg(iC, iR);
			// A segment holds a piece only when it is valid, is flagged as holding one and has an
			// object.
			return clSeg.m_bValid && clSeg.m_bHoldsPiece && null != clSeg.m_clSegObj;
		}

		private bool IsCurrent(int iC, int iR)
		{
			return m_clHandler.GCurrPieceLoc.iC == iC && m_clHandler.GCurrPieceLoc.iR == iR;
		}

		private void Press(CInputValues.EAction eAction)
		{
			// m_aInputVals is indexed by action and gives the key bound to that action in the
			// loaded input values.
			m_clRun.Press(m_clRun.m_clAppVals.m_clInput.m_aInputVals[ (int)eAction ]);
			m_clRun.Frame(); // the game passes the key to the board handler
			m_clRun.Frame(); // the board handler acts on it
		}

		/// <summary> Runs frames until the condition holds (true) or 8 seconds of play have passed (false). </summary>
		private bool RunUntil(Func<bool> dlDone)
		{
			// The limit is real time, measured by GameRun.Until's stopwatch, with a 2 ms sleep
			// before each frame.
			return m_clRun.Until(dlDone, null, 8);
		}

		private string Dump()
		{
			System.Text.StringBuilder clText = new System.Text.StringBuilder(m_clHandler.GHandlerState + " current " + m_clHandler.GCurrPieceLoc.iC + "," + m_clHandler.GCurrPieceLoc.iR + "\n");
			for (int iR = 0; iR < m_clBoard.NumRows; iR++)
			{
				for (int iC = 0; iC < m_clBoard.NumCols; iC++)
				{
					CHexBoardSeg clSeg = m_clBoard.GetSeg(iC, iR);
					// Invalid segments print XX, empty ones .., and the others the first two
					// letters of their object type, with one board row per line.
					clText.Append(!clSeg.m_bValid ? "XX " : !Holds(iC, iR) ? ".. " : clSeg.m_clSegObj.Type.ToString().Substring(0, 2) + " ");
				}
				clText.Append("\n");
			}
			return clText.ToString();
		}
	}
}
