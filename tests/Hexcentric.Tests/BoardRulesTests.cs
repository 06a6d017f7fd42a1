using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using Hexcentric.MiscAppObjs;
using Microsoft.DirectX.Direct3D;
using Xunit;
using EState = Hexcentric.CBoardHandler.EHandlerState;

namespace Hexcentric.Tests
{
	/// <summary>
	/// The rules of play, run on shipped levels: a mode loaded by its CSetupRun*Mode.LoadMode, driven frame by frame
	/// through UpdateMode/RenderMode with the bound keys passed to CInputObject as CGameApp passes them.
	/// </summary>
	public class BoardRulesTests
	{
		private CBaseSetupRunMode m_clMode;
		private CRunGame m_clGame;
		private CBoardHandler m_clHandler;
		private CBaseBoard m_clBoard;
		private CInputObject m_clInput;
		private CInputValues m_clKeys;
		private Device m_clD3D;
		private readonly Size m_stSize = new Size(1024, 768);

		[Fact]
		public void LinkOfOneColourIsRemovedAndCounted()
		{
			using (new GameFolder())
			{
				Play(new CSetupRunScoreMode(), "ScoreMode/", 1);
				CRemovalEvents clEvents = ((CScoreMode)m_clGame).GStoreRemEvent;
				// the current piece at (3,3) closes a red triangle with (4,2) and (4,3); (5,5) is out of it
				SetCurrent(Piece(EObjectTypes.GAME_PIECE, 0));
				Put(4, 2, Piece(EObjectTypes.GAME_PIECE, 0));
				Put(4, 3, Piece(EObjectTypes.GAME_PIECE, 0));
				Put(5, 5, Piece(EObjectTypes.GAME_PIECE, 0));

				Press(CInputValues.EAction.Action7);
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
				Play(new CSetupRunScoreMode(), "ScoreMode/", 1);
				CBaseHex clCurrent = Piece(EObjectTypes.GAME_PIECE, 0);
				SetCurrent(clCurrent);
				CBaseHex clAbove = Piece(EObjectTypes.GAME_PIECE, 1);
				Put(3, 2, clAbove);

				Press(CInputValues.EAction.Action1);
				Assert.True(IsCurrent(3, 3), Dump());
				Assert.Same(clCurrent, m_clBoard.GetSeg(3, 3).m_clSegObj);
				Assert.Same(clAbove, m_clBoard.GetSeg(3, 2).m_clSegObj);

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
				Play(new CSetupRunScoreMode(), "ScoreMode/", 1);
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

				Assert.True(RunUntil(() => EState.UPDATE_REMOVALS == m_clHandler.GHandlerState), Dump());
				Assert.True(RunUntil(() => EState.UPDATE_DEFAULT == m_clHandler.GHandlerState), Dump());
				Assert.False(Holds(1, 1) || Holds(1, 0) || Holds(2, 1) || Holds(1, 2) || Holds(1, 3), Dump());
				Assert.True(Holds(0, 1) && Holds(5, 5) && Holds(3, 3), Dump());
			}
		}

		[Fact]
		public void FireInALinkBurnsItAndNeighboursOfItsColourOnly()
		{
			using (new GameFolder())
			{
				Play(new CSetupRunScoreMode(), "ScoreMode/", 1);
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
				Play(new CSetupRunScoreMode(), "ScoreMode/", 2);
				Put(1, 1, Piece(EObjectTypes.ACID_ITEM, 0));

				Assert.True(RunUntil(() => EState.UPDATE_REMOVALS == m_clHandler.GHandlerState), Dump());
				Assert.True(RunUntil(() => EState.UPDATE_DEFAULT == m_clHandler.GHandlerState), Dump());
				Assert.False(m_clBoard.GetSeg(1, 1).m_bValid, Dump());
				Assert.Null(m_clBoard.GetSeg(1, 1).m_clSegObj);
			}
		}

		[Fact]
		public void LinkRequirementPieceStaysInAShortLink()
		{
			using (new GameFolder())
			{
				Play(new CSetupRunChallangeMode(), "ChallengeMode/", 2);
				CRemovalEvents clEvents = ((CChallangeMode)m_clGame).GStoreRemEvent;
				SetCurrent(Piece(EObjectTypes.GAME_PIECE, 0));
				CLinkReqPiece clReq = (CLinkReqPiece)Piece(EObjectTypes.LINK_REQ_PIECE, 0);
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
				Play(new CSetupRunScoreMode(), "ScoreMode/", 1);
				// the level spawns at (3,3), (3,2) or (3,4): the current piece holds one, fill the others
				SetCurrent(Piece(EObjectTypes.GAME_PIECE, 0));
				Put(3, 2, Piece(EObjectTypes.GAME_PIECE, 1));
				Put(3, 4, Piece(EObjectTypes.GAME_PIECE, 2));

				Press(CInputValues.EAction.Action7);
				Assert.True(RunUntil(() => EState.UPDATE_BOARD_END == m_clHandler.GHandlerState), Dump());
				Assert.True(RunUntil(() => EState.UPDATE_BOARD_FINISHED == m_clHandler.GHandlerState), Dump());
				Assert.False(Holds(3, 2) || Holds(3, 3) || Holds(3, 4), Dump());
			}
		}

		/// <summary> Loads level iLev of a mode the way CGameApp.StartupGame does, starts play with a key and empties the board but for the current piece. </summary>
		private void Play(CBaseSetupRunMode clMode, string clModePath, int iLev)
		{
			m_clD3D = new Device(0, DeviceType.Hardware, null, CreateFlags.SoftwareVertexProcessing, new PresentParameters());
			CAppValues clApp = new CAppValues();
			clApp.m_clOptionPath = "Options/";
			clApp.LoadHighScores();
			using (StreamReader clFile = new StreamReader("Options/Keys.txt"))
				m_clKeys = CAppValues.LoadInputVals(clFile);

			m_clInput = new CInputObject();
			m_clInput.AddKeysInputTypes(new ArrayList(m_clKeys.m_aInputVals).GetRange(0, 7), new ArrayList { 0, 3, 2, 1, 4, 5, 6 }); // the bindings of CGameApp.CreateInputObj
			m_clInput.GSAcceptInput = true;

			CTrackLevels clTrack = new CTrackLevels();
			clTrack.SPath = clModePath;
			clTrack.SNextLev = iLev;
			m_clMode = clMode;
			m_clMode.GSModePath = clModePath;
			m_clMode.GSAppVals = clApp;
			m_clMode.SLevelTracker = clTrack;
			m_clMode.SUseMoveArrows = false;
			m_clMode.GSDifficultyScale = 1.0f;
			m_clMode.SetInputObj(new CSetInputObj { m_clInputObj = m_clInput });
			CSoundDeviceManager clSoundDeviceM = new CSoundDeviceManager();
			clSoundDeviceM.Initialize(null);
			m_clMode.SSoundDeviceManager = clSoundDeviceM;
			m_clMode.LoadMode(m_clD3D);
			CSpriteManager clSpriteM = new CSpriteManager();
			clSpriteM.CreateSprite(m_clD3D);
			m_clMode.SetSpriteM(clSpriteM);
			m_clMode.DeviceReset(m_clD3D, m_stSize);

			m_clGame = m_clMode.GetGame();
			m_clHandler = (CBoardHandler)typeof(CRunGame).GetField("m_clBoardHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_clGame);
			m_clBoard = m_clHandler.GetBoard();

			Frame();
			Press(CInputValues.EAction.Action7);
			Assert.True(RunUntil(() => EState.UPDATE_DEFAULT == m_clHandler.GHandlerState), Dump());
			Frame(); // the game leaves its spawn wait (dropping keys pressed during the spawn)
			for (int iR = 0; iR < m_clBoard.NumRows; iR++)
				for (int iC = 0; iC < m_clBoard.NumCols; iC++)
					if (Holds(iC, iR) && !IsCurrent(iC, iR))
						m_clBoard.SetPiece(iC, iR, null, false, true);
		}

		private CBaseHex Piece(EObjectTypes eType, int iColour)
		{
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
			Put(m_clHandler.GCurrPieceLoc.iC, m_clHandler.GCurrPieceLoc.iR, clPiece);
		}

		private bool Holds(int iC, int iR)
		{
			CHexBoardSeg clSeg = m_clBoard.GetSeg(iC, iR);
			return clSeg.m_bValid && clSeg.m_bHoldsPiece && null != clSeg.m_clSegObj;
		}

		private bool IsCurrent(int iC, int iR)
		{
			return m_clHandler.GCurrPieceLoc.iC == iC && m_clHandler.GCurrPieceLoc.iR == iR;
		}

		private void Press(CInputValues.EAction eAction)
		{
			m_clInput.AddInput(m_clKeys.m_aInputVals[ (int)eAction ]);
			Frame(); // the game passes the key to the board handler
			Frame(); // the board handler acts on it
		}

		private void Frame()
		{
			m_clMode.UpdateMode(m_clD3D, m_stSize);
			m_clMode.RenderMode(m_clD3D);
		}

		/// <summary> Runs frames until the condition holds (true) or 8 seconds of play have passed (false). </summary>
		private bool RunUntil(Func<bool> dlDone)
		{
			Stopwatch clClock = Stopwatch.StartNew();
			while (!dlDone())
			{
				if (clClock.Elapsed.TotalSeconds > 8)
					return false;
				System.Threading.Thread.Sleep(1);
				Frame();
			}
			return true;
		}

		private string Dump()
		{
			System.Text.StringBuilder clText = new System.Text.StringBuilder(m_clHandler.GHandlerState + " current " + m_clHandler.GCurrPieceLoc.iC + "," + m_clHandler.GCurrPieceLoc.iR + "\n");
			for (int iR = 0; iR < m_clBoard.NumRows; iR++)
			{
				for (int iC = 0; iC < m_clBoard.NumCols; iC++)
				{
					CHexBoardSeg clSeg = m_clBoard.GetSeg(iC, iR);
					clText.Append(!clSeg.m_bValid ? "XX " : !Holds(iC, iR) ? ".. " : clSeg.m_clSegObj.Type.ToString().Substring(0, 2) + " ");
				}
				clText.Append("\n");
			}
			return clText.ToString();
		}
	}
}
