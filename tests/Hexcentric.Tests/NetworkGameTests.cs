using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Hexcentric.Networking;
using Xunit;

namespace Hexcentric.Tests
{
	/// <summary>
	/// The host's server (CSetupRunServer, port 8000 as CGameApp starts it) and two socket clients on 127.0.0.1,
	/// the host's own player and the joiner, read as CGameClient.HandleNetworkEvents reads them.
	/// </summary>
	public sealed class NetworkGameTests : IDisposable
	{
		private const int PORT = 8000; // CSetupRunServer listens on 8000; CGameApp.StartupGame connects both players to 8000
		private readonly CSetupRunServer m_clServer = new CSetupRunServer();
		private readonly Networking.CGameClient m_clHost = new Networking.CGameClient();
		private readonly Networking.CGameClient m_clJoiner = new Networking.CGameClient();

		public NetworkGameTests()
		{
			// xUnit calls Dispose only on an object that was built. If a start throws, this closes
			// what was opened so port 8000 is not left bound.
			try
			{
				m_clServer.StartServer();
				m_clHost.SetPortIP(PORT, "127.0.0.1");
				m_clHost.StartClient();
				m_clJoiner.SetPortIP(PORT, "127.0.0.1");
				m_clJoiner.StartClient();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		public void Dispose()
		{
			// players leave first, then the server (as CGameApp does on Escape); the port is freed whatever happens
			try
			{
				// The finally blocks are nested so that each end runs even if an earlier one
				// throws.
				try { m_clHost.EndClient(); }
				finally { m_clJoiner.EndClient(); }
			}
			finally { m_clServer.EndServer(); }
		}

		/// <summary>
		/// Runs server frames (CGameApp.UpdateServerGame) and reads the client's messages until one of eType arrives
		/// (at most 5 s); returns every message read, in order.
		/// </summary>
		private List<CBaseNetworkMessage> WaitFor(Networking.CGameClient clClient, EMessageType eType)
		{
			List<CBaseNetworkMessage> clGot = new List<CBaseNetworkMessage>();
			Stopwatch clTime = Stopwatch.StartNew();
			while (clTime.ElapsedMilliseconds < 5000)
			{
				// Each poll runs a server frame first, so whatever it relays reaches the client's
				// queue before reading.
				m_clServer.Update();
				clClient.GMessageHandler.ProcessMessages();
				CBaseNetworkMessage clMessage;
				while (null != (clMessage = clClient.GMessageHandler.GetNextMessage()))
				{
					clGot.Add(clMessage);
					// Messages after the match stay queued for the next WaitFor on this client.
					if (eType == clMessage.GType) return clGot;
				}
				// A short sleep keeps the loop from spinning.
				Thread.Sleep(5);
			}
			throw new TimeoutException("No " + eType + " within 5 s; got: " + string.Join(", ", Types(clGot)));
		}

		private static EMessageType[] Types(List<CBaseNetworkMessage> clMessages)
		{
			return clMessages.Select(clM => clM.GType).ToArray();
		}

		private void StartBoth()
		{
			// The seeds are read and dropped. Both players must have their start before a test
			// sends anything.
			WaitFor(m_clHost, EMessageType.PlayerStartGame);
			WaitFor(m_clJoiner, EMessageType.PlayerStartGame);
		}

		private static int Count(CPAttackedMessage clAttacked, EObjectTypes eType)
		{
			// GValues is not generic, hence the Cast. All entries of one type are summed.
			return clAttacked.GValues.Cast<CPAttackedMessage.CEntry>().Where(clE => eType == clE.m_eType).Sum(clE => clE.m_iCount);
		}

		// Each player gets exactly a seed, then the start, and the seeds are equal.
		private void BothGetTheSameSeedThenTheStart()
		{
			List<CBaseNetworkMessage> clHost = WaitFor(m_clHost, EMessageType.PlayerStartGame);
			List<CBaseNetworkMessage> clJoiner = WaitFor(m_clJoiner, EMessageType.PlayerStartGame);

			EMessageType[] aStart = { EMessageType.RandSeed, EMessageType.PlayerStartGame };
			// Exactly these two are expected: any other message before the start fails the test.
			Assert.Equal(aStart, Types(clHost));
			Assert.Equal(aStart, Types(clJoiner));
			Assert.Equal(((CSeed)clHost[0]).GSSeed, ((CSeed)clJoiner[0]).GSSeed);
		}

		[Fact]
		public void BothPlayersGetTheSameSeedThenTheStart()
		{
			BothGetTheSameSeedThenTheStart();
		}

		[Fact]
		public void AttackIsConvertedByTheServerAndDeliveredToTheOpponent()
		{
			StartBoth();

			m_clHost.SendMessage(new CPAttacksMessage(CAttackItem.EAttackTypes.STEEL_DROP, 5));
			// Single means nothing else reached the joiner before the attack.
			CPAttackedMessage clSteel = (CPAttackedMessage)Assert.Single(WaitFor(m_clJoiner, EMessageType.PlayerAttacked));
			Assert.Equal(5, Count(clSteel, EObjectTypes.STEEL_PIECE));
			Assert.Equal(0, Count(clSteel, EObjectTypes.PLACEMENT_REQ_PIECE));

			// each player's determiner on the server resists the blocking multiplier fully: the blocks are doubled
			m_clJoiner.SendMessage(new CPAttacksMessage(CAttackItem.EAttackTypes.BLOCKING_MULTIPLIER, 3));
			CPAttackedMessage clBlocks = (CPAttackedMessage)Assert.Single(WaitFor(m_clHost, EMessageType.PlayerAttacked));
			// The 3 blocks are doubled: 3 * 2 = 6.
			Assert.Equal(6, Count(clBlocks, EObjectTypes.PLACEMENT_REQ_PIECE));
		}

		[Fact]
		public void OpponentGetsTheFillLevelAndTheBoard()
		{
			StartBoth();

			foreach (int iFillPercent in new[] { 29, 30, 55, 80 })
				m_clHost.SendMessage(new CReactionData(iFillPercent));
			m_clHost.SendMessage(new CBoardDescrip("0120"));
			List<CBaseNetworkMessage> clGot = WaitFor(m_clJoiner, EMessageType.BoardDescrip);

			Assert.Equal(5, clGot.Count);
			// 29 stays at 0 while 30 gives 1. The levels arrive in the order sent, ahead of the
			// board.
			Assert.Equal(new[] { 0, 1, 2, 3 }, clGot.Take(4).Select(clM => ((CReactionData)clM).GSData));
			Assert.Equal("0120", ((CBoardDescrip)clGot[4]).GSBoardDesc);
		}

		[Fact]
		public void LossIsReportedAsAWinToTheOtherPlayer()
		{
			StartBoth();

			m_clJoiner.SendMessage(new CPLostMessage());

			// The loser is told of its own loss too.
			Assert.Single(WaitFor(m_clJoiner, EMessageType.PlayerLostGame));
			Assert.Single(WaitFor(m_clHost, EMessageType.PlayerWonGame));
		}

		[Fact]
		public void RematchStartsOnceBothAcceptAndALateLossIsIgnored()
		{
			StartBoth();
			m_clJoiner.SendMessage(new CPLostMessage());
			WaitFor(m_clHost, EMessageType.PlayerWonGame);
			WaitFor(m_clJoiner, EMessageType.PlayerLostGame);

			// If this late loss counted, a won or lost message would reach the players before the
			// seed, and the check below would fail.
			m_clHost.SendMessage(new CPLostMessage()); // the game is already decided
			m_clHost.SendMessage(new CPlayerStartMessage());
			m_clJoiner.SendMessage(new CPlayerStartMessage());
			BothGetTheSameSeedThenTheStart();

			// back in play: one start only, and boards are relayed again
			m_clJoiner.SendMessage(new CBoardDescrip("0120"));
			Assert.Equal("0120", ((CBoardDescrip)Assert.Single(WaitFor(m_clHost, EMessageType.BoardDescrip))).GSBoardDesc);
		}

		[Fact]
		public void ClosedConnectionIsReportedToTheOtherPlayer()
		{
			StartBoth();

			m_clJoiner.EndClient(); // Escape: the joiner closes its socket gracefully
			Assert.Single(WaitFor(m_clHost, EMessageType.PlayerDisconnected));

			m_clServer.EndServer(); // the host's server closes: its remaining player has lost the server
			Assert.Single(WaitFor(m_clHost, EMessageType.LostServer));
			m_clHost.SendMessage(new CReactionData(50)); // a send before the loss is handled must not throw
		}
	}
}
