/*
 * Checks how the game reads its data files from a prepared game folder. It covers a score-mode
 * level loaded by CLoadSetupData.LoadScoreMode, the object data files that reach the piece
 * generator when a score mode starts, the FileNotFoundException when a file is absent, and the
 * values the app reads at start-up. Each test opens a GameFolder that it disposes at the end, and
 * a test may edit or delete files inside it first. The loading tests also switch the thread to
 * comma decimals, so the fractional values they assert show whether parsing depends on the
 * thread's culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Hexcentric;
using Hexcentric.MiscAppObjs;
using Xunit;

namespace Hexcentric.Tests
{
	public class LoadingTests
	{
		// The level path as CSetupRunScoreMode.LoadMode builds it: mode path + LevelOrders.txt entry + "/".
		private const string C_LEVEL = "ScoreMode/Level2/";

		// The piece generator that CSetupRunScoreMode.CreateObjects fills, with the level started as the menu starts it.
		private static CPieceGenerator LoadObjects()
		{
			// Any exception thrown while the level's files load comes out of the GameRun
			// constructor here, not later. The cast expects m_clPieceGen to hold a
			// CPieceGenerator.
			return (CPieceGenerator)GameRun.Field(new GameRun(CRunGame.EGameType.ScoreMode, 1).Mode(), "m_clPieceGen");
		}

		/// <summary> A system whose decimal separator is a comma (de-DE), on this thread until disposed. </summary>
		private sealed class CommaDecimals : IDisposable
		{
			/// <summary>
			/// Field initialisers run before the constructor body, so this captures the culture
			/// that was in place before the switch to de-DE.
			/// </summary>
			private readonly CultureInfo m_clOld = Thread.CurrentThread.CurrentCulture;

			public CommaDecimals()
			{
				// de-DE writes 2.0 as "2,0". If a loader used the thread culture for "2.0", it
				// would misread the value or fail, and asserts such as 2.0f and 0.25f would catch
				// that.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			}

			public void Dispose()
			{
				// Only CurrentCulture on this thread is restored. Nested usings dispose in reverse
				// order, so the culture comes back before the GameFolder is disposed.
				Thread.CurrentThread.CurrentCulture = m_clOld;
			}
		}

		[Fact]
		public void ScoreLevelLoadsBoardAmountsSpawnRulesAndChallengesFromItsFiles()
		{
			// The culture switch wraps only the load, so the GameFolder's own setup runs under the
			// original culture.
			using (new GameFolder())
			using (new CommaDecimals())
			{
				// a removal that turns the piece
				File.WriteAllText(C_LEVEL + "RemovalData.txt", File.ReadAllText(C_LEVEL + "RemovalData.txt").Replace("Burning\nControlScale", "Burning\nControlRotate"));
				// The rewrite happens before the load, so Burning is read with ControlRotate and
				// the assert on Burning expects CSetRotate. Replace matches only "\n" line
				// endings; with other endings the file is left unchanged.
				CScoreModeData clData = new CLoadSetupData().LoadScoreMode(C_LEVEL);

				// BoardData.txt: 7x7 board, 5 initial segments (descriptions 0 = NONE, 1 = GAME_PIECE all segments 3)
				Assert.Equal(7, clData.m_clBoardData.m_iW);
				Assert.Equal(7, clData.m_clBoardData.m_iH);
				// Five entries are expected, and the first one, of type NONE, is kept but marked
				// invalid rather than dropped.
				Assert.Equal(5, clData.m_clBoardData.m_clInits.GSetupValues.Count);
				CSegmentSetup clFirst = (CSegmentSetup)clData.m_clBoardData.m_clInits.GSetupValues[0];
				Assert.Equal(EObjectTypes.NONE, clFirst.m_clHexSetup.m_eHexTypeID);
				Assert.False(clFirst.m_bValid);
				CSegmentSetup clLast = (CSegmentSetup)clData.m_clBoardData.m_clInits.GSetupValues[4];
				// iC is the column and iR the row, so the last entry sits at column 2, row 4.
				Assert.Equal(2, clLast.m_stLoc.iC);
				Assert.Equal(4, clLast.m_stLoc.iR);
				Assert.Equal(EObjectTypes.GAME_PIECE, clLast.m_clHexSetup.m_eHexTypeID);
				Assert.Equal(new[] { 3 }, clLast.m_clHexSetup.m_aSegments);
				Assert.True(clLast.m_bValid);
				Assert.True(Assert.IsType<CSolidTransformMod>(clData.m_clBoardDisplayData).GUsesTranformMod);

				// object amounts of BoardData.txt and SpawnData.txt together, in file order
				string[] aCounts = Array.ConvertAll(clData.m_clObjCounts.m_clCounts.ToArray(), o => ((CObjCount)o).eType + " " + ((CObjCount)o).iCount);
				// Both files add to one list, so BoardData's GAME_PIECE count comes first,
				// followed by the SpawnData types.
				Assert.Equal(new[] { "GAME_PIECE 110", "ACID_ITEM 10", "MYSTERY_PIECE 10", "MAGIC_PIECE 10", "STEEL_PIECE 10", "PLACEMENT_REQ_PIECE 10" }, aCounts);

				// SpawnData.txt: insertion, spawn methods, player and non-player rules and locations
				Assert.Equal(2.0f, clData.m_stInsertData.fDist);
				Assert.Equal(0.25f, clData.m_stInsertData.fTime);
				Assert.IsType<CSetScale>(clData.m_aPlayerSpawnMethodData[0]);
				Assert.IsType<CSetMove>(clData.m_aPlayerSpawnMethodData[1]);
				Assert.True(clData.m_clPlayerSpawnData.m_bDoColorCheck);
				Assert.Equal(EObjectTypes.GAME_PIECE, clData.m_clPlayerSpawnData.m_eDefaultObjType);
				Assert.Equal(EControlTransformType.ControlScale, clData.m_clPlayerSpawnData.m_eDefaultTransform);
				// Only the first of the four player rules is checked in detail: GAME_PIECE at
				// probability 70, spawned by scale or move.
				Assert.Equal(4, clData.m_clPlayerSpawnData.m_clSpawnRules.Count);
				CSpawnRulesForObj clRule = (CSpawnRulesForObj)clData.m_clPlayerSpawnData.m_clSpawnRules[0];
				Assert.Equal(EObjectTypes.GAME_PIECE, clRule.eObjType);
				Assert.Equal(70, clRule.iProb);
				Assert.Equal(new[] { EControlTransformType.ControlScale, EControlTransformType.ControlMove }, clRule.aSpawnMethods);
				Assert.Equal(ESpawnStartTypes.RANDOM_STORED, clData.m_clPlayerSpawnLocData.GSSpawnStartTypes);
				Assert.False(clData.m_clNPPSpawnData.m_bDoColorCheck);
				Assert.Equal(EObjectTypes.PLACEMENT_REQ_PIECE, ((CSpawnRulesForObj)clData.m_clNPPSpawnData.m_clSpawnRules[1]).eObjType);
				Assert.Equal(ESpawnStartTypes.COMPLETLY_RANDOM, clData.m_clNPPSpawnLocData.GSSpawnStartTypes);
				Assert.Equal(15f, clData.m_fNPPWait);

				// RemovalData.txt, GameData.txt (a link challenge and a timed one, in file order), ParticleData.txt
				Assert.IsType<CSetMove>(clData.m_clRemovalSetups.GetRemObj(ERemovalEventTypes.Falling));
				Assert.IsType<CSetRotate>(clData.m_clRemovalSetups.GetRemObj(ERemovalEventTypes.Burning));
				Assert.IsType<CSetScale>(clData.m_clRemovalSetups.GetRemObj(ERemovalEventTypes.Melting));
				// Assert.Single fails if the file yields anything but exactly one link challenge,
				// and IsType returns it typed for the checks that follow.
				CRemovePieceCount clLink = Assert.IsType<CRemovePieceCount>(Assert.Single(clData.m_clChallanges.GSLinkChallanges));
				Assert.Equal(60, clLink.GSPieceReq);
				Assert.True(clLink.GSSuccessType);
				// GSOrder counts across both challenge lists in file order: the link challenge is
				// 0 and the timed one is 1.
				Assert.Equal(0, clLink.GSOrder);
				CTimeChallange clTime = Assert.IsType<CTimeChallange>(Assert.Single(clData.m_clChallanges.GSChallanges));
				Assert.False(clTime.GSSuccessType);
				Assert.Equal(1, clTime.GSOrder);
				Assert.Equal(10f, clData.m_fForcePlaceTime);
				Assert.Equal(3, clData.m_iNumStorePieces);
				// ConvertAll casts every entry to CExplosionParticleData, so the spark entry at
				// index 2 must derive from it or the cast throws.
				Assert.Equal(new[] { 20, 30, 10 }, Array.ConvertAll(clData.m_clParticleMData.ToArray(), o => ((CExplosionParticleData)o).m_iNumP));
				Assert.IsType<CSparkParticleData>(clData.m_clParticleMData[2]);
			}
		}

		[Fact]
		public void LevelObjectFilesLoadIntoThePieceGeneratorFromTheLevelOrTheDefaultFolder()
		{
			using (new GameFolder())
			using (new CommaDecimals())
			{
				CPieceGenerator clPieceGen = LoadObjects();

				// BaseHex.txt from the level's ObjData/
				CBaseHexData clHex = (CBaseHexData)clPieceGen.GetDataType(EObjectTypes.GAME_PIECE);
				Assert.Equal(2.0f, clHex.m_fHexSideLength);
				Assert.Equal(new[] { 0, 1, 2, 3, 9 }, clHex.m_aSegIDs);
				// A null entry would mean a texture file was named but not loaded.
				Assert.DoesNotContain<CTexture>(null, clHex.m_aTextures);
				Assert.Equal(EMeshType.STATIC_X_MESH, clHex.m_stMeshID.eType);

				// the other types the level uses come from ObjDataFiles/
				CSteelHexData clSteel = (CSteelHexData)clPieceGen.GetDataType(EObjectTypes.STEEL_PIECE);
				Assert.Equal(10, clSteel.m_iSegID);
				Assert.Equal(1, clSteel.m_iMeltUnits);
				Assert.NotNull(clSteel.m_clTexture);
				CPlacementReqPieceData clPlace = (CPlacementReqPieceData)clPieceGen.GetDataType(EObjectTypes.PLACEMENT_REQ_PIECE);
				Assert.Equal(11, clPlace.m_iSegID);
				Assert.Equal(8, clPlace.m_clTexAndVals.Count);
				Assert.Equal(12, ((CMagicPieceData)clPieceGen.GetDataType(EObjectTypes.MAGIC_PIECE)).m_iSegVal);
				Assert.Equal(2.0f, ((CAcidItemData)clPieceGen.GetDataType(EObjectTypes.ACID_ITEM)).m_fMeltTime);
				Assert.NotNull(((CMysteryPieceData)clPieceGen.GetDataType(EObjectTypes.MYSTERY_PIECE)).m_clTexture);
				// A type the level does not use gets no data entry, and the lookup returns null
				// rather than throwing.
				Assert.Null(clPieceGen.GetDataType(EObjectTypes.FIRE_ITEM));
			}
		}

		[Fact]
		public void MissingLevelFileStopsTheLoadWithFileNotFound()
		{
			using (new GameFolder())
			{
				// an object file in neither the level's ObjData/ nor ObjDataFiles/
				string clSteel = File.ReadAllText("ObjDataFiles/SteelHex.txt");
				// SteelHex.txt is restored right after its assert, so the second
				// FileNotFoundException below can only come from the deleted SpawnData.txt.
				File.Delete("ObjDataFiles/SteelHex.txt");
				Assert.Throws<FileNotFoundException>(() => LoadObjects());
				File.WriteAllText("ObjDataFiles/SteelHex.txt", clSteel);

				// a level file: nothing on the way up (LoadMode, CGameApp.StartupGame) catches it
				File.Delete(C_LEVEL + "SpawnData.txt");
				Assert.Throws<FileNotFoundException>(() => LoadObjects());
			}
		}

		[Fact]
		public void AppStartReadsPathsOptionsKeySetsAndHighScores()
		{
			using (new GameFolder())
			{
				// Start-up reads InitValues.txt, the three key files and HighScores.txt from the
				// Options/ folder whose path is asserted first.
				CAppValues clVals = GameRun.StartApp();

				Assert.Equal("Options/", clVals.m_clOptionPath);
				Assert.Equal("Options/Keys.txt", clVals.m_clKeyPath);
				Assert.Equal(new[] { "ScoreMode/", "ChallengeMode/", "ProgressMode/", "NetworkMode/", "Sounds/", "Menu/", "Menu/Textures/" },
					new[] { clVals.m_clScoreModePath, clVals.m_clChallengeModePath, clVals.m_clProgressModePath, clVals.m_clNetworkModePath,
						clVals.m_clSoundPath, clVals.m_clMenuPath, clVals.m_clMenuTexturePath });
				// Passing clPath as the message names the folder that is missing if the check
				// fails.
				foreach (string clPath in new[] { clVals.m_clScoreModePath, clVals.m_clChallengeModePath, clVals.m_clProgressModePath, clVals.m_clNetworkModePath, clVals.m_clMenuTexturePath })
					Assert.True(Directory.Exists(clPath), clPath);

				// InitValues.txt
				Assert.Equal(new System.Drawing.Size(800, 600), clVals.m_stWindowedRes);
				Assert.Equal(new System.Drawing.Size(1024, 768), clVals.m_stFullScreenRes);
				Assert.False(clVals.m_bStartFullscreen);
				Assert.True(clVals.m_bDisplayMovementArrows);
				Assert.Equal(1, clVals.m_iDifficultyLevel);
				Assert.Equal("127.0.0.1", clVals.m_clServerIP);

				// Keys.txt, FactoryKeys.txt, MenuKeys.txt in EKeyTypes order (Up Left Down Right RotLeft RotRight Set Pause)
				System.Windows.Forms.Keys[] aGame = { System.Windows.Forms.Keys.Up, System.Windows.Forms.Keys.Left, System.Windows.Forms.Keys.Down,
					System.Windows.Forms.Keys.Right, System.Windows.Forms.Keys.Z, System.Windows.Forms.Keys.X, System.Windows.Forms.Keys.Space, System.Windows.Forms.Keys.P };
				Assert.Equal(aGame, clVals.m_clInput.m_aInputVals);
				Assert.Equal(aGame, clVals.m_clFactoryInput.m_aInputVals);
				// The player's keys and the factory keys are separate arrays, so rebinding a key
				// cannot change the factory set used to restore the defaults.
				Assert.NotSame(clVals.m_clInput.m_aInputVals, clVals.m_clFactoryInput.m_aInputVals);
				// Menu keys use the EAction order rather than EKeyTypes, and Enter is bound to
				// Action7.
				Assert.Equal(System.Windows.Forms.Keys.Enter, clVals.m_clMenuInput.m_aInputVals[(int)CInputValues.EAction.Action7]);

				// HighScores.txt: six score-mode scores, a blank line, six progress-mode scores
				Assert.Equal(new[] { 5000, 4000, 3000, 2000, 1000, 500 }, clVals.m_aScoreModeHighScores);
				Assert.Equal(new[] { 9000, 7000, 5000, 3000, 1000, 100 }, clVals.m_aProgressModeHighScores);
				// The app creates its device at start even when nothing is rendered.
				Assert.NotNull(clVals.m_dlDevice);
			}
		}
	}
}
