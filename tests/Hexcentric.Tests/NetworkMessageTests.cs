/*
 * Tests that network messages keep their values through an encode and decode round trip, that an
 * unknown message is refused, and that CAttackDeterminer splits an attack by a set resistance.
 * Each test builds a message, passes it through RoundTrip or the determiner, then asserts on the
 * fields and entry order that come back.
 */
using System;
using System.Text;
using Hexcentric;
using Hexcentric.Networking;
using Xunit;

namespace Hexcentric.Tests
{
	public class NetworkMessageTests
	{
		/// <summary>
		/// Encodes to bytes, reads them as ASCII text, checks that the text ends with the '*'
		/// terminator, then strips trailing '*' characters, because DecodeMessage is handed the
		/// text without it.
		/// </summary>
		private static CBaseNetworkMessage RoundTrip(CBaseNetworkMessage clMessage)
		{
			string clSent = Encoding.ASCII.GetString(CDecodeEncodeMessages.EncodeMessage(clMessage));
			Assert.EndsWith("*", clSent);
			return CDecodeEncodeMessages.DecodeMessage(clSent.TrimEnd('*'));
		}

		[Fact]
		public void AttackedMessageKeepsEveryPieceTypeAndCount()
		{
			CPAttackedMessage clAttacked = new CPAttackedMessage();
			clAttacked.AddType(EObjectTypes.STEEL_PIECE, 3);
			clAttacked.AddType(EObjectTypes.ACID_ITEM, 2);
			// A second STEEL_PIECE entry is expected to merge into the first, giving two entries
			// in first-added order, with STEEL_PIECE at 3 + 1 = 4.
			clAttacked.AddType(EObjectTypes.STEEL_PIECE, 1);

			CPAttackedMessage clGot = (CPAttackedMessage)RoundTrip(clAttacked);

			Assert.Equal(2, clGot.GValues.Count);
			CPAttackedMessage.CEntry clFirst = (CPAttackedMessage.CEntry)clGot.GValues[0];
			CPAttackedMessage.CEntry clSecond = (CPAttackedMessage.CEntry)clGot.GValues[1];
			Assert.Equal(EObjectTypes.STEEL_PIECE, clFirst.m_eType);
			Assert.Equal(4, clFirst.m_iCount);
			Assert.Equal(EObjectTypes.ACID_ITEM, clSecond.m_eType);
			Assert.Equal(2, clSecond.m_iCount);
		}

		[Fact]
		public void AttackSeedAndBoardMessagesCarryTheirValues()
		{
			CPAttacksMessage clAttack = (CPAttacksMessage)RoundTrip(new CPAttacksMessage(CAttackItem.EAttackTypes.CONVERT_PIECES_TO_MYSTERY, 7));
			Assert.Equal(CAttackItem.EAttackTypes.CONVERT_PIECES_TO_MYSTERY, clAttack.GSAttackType);
			Assert.Equal(7, clAttack.GSNumPieces);

			Assert.Equal(12345, ((CSeed)RoundTrip(new CSeed(12345))).GSSeed);
			Assert.Equal("0.5", ((CBoardDescrip)RoundTrip(new CBoardDescrip("0.5"))).GSBoardDesc);
			// These messages carry no payload, so only the decoded GType is checked.
			Assert.Equal(EMessageType.PlayerLostGame, RoundTrip(new CPLostMessage()).GType);
			Assert.Equal(EMessageType.PlayerStartGame, RoundTrip(new CPlayerStartMessage()).GType);
		}

		[Fact]
		public void UnknownMessageIsRefused()
		{
			// The decoder is expected to throw on a message prefix it does not recognise.
			Assert.Throws<Exception>(() => CDecodeEncodeMessages.DecodeMessage("ZZ:1"));
		}

		[Fact]
		public void AttackIsConvertedByTheResistance()
		{
			CAttackDeterminer clDet = new CAttackDeterminer();
			// With 0.25 resistance, 8 steel pieces are expected to split into 8 × 0.25 = 2
			// PLACEMENT_REQ_PIECE entries first, then 6 STEEL_PIECE.
			clDet.SetResistance(CAttackItem.EAttackTypes.STEEL_DROP, 0.25f);

			CPAttackedMessage clSteel = clDet.GetAttackResult(new CPAttacksMessage(CAttackItem.EAttackTypes.STEEL_DROP, 8));
			CPAttackedMessage.CEntry clBlocks = (CPAttackedMessage.CEntry)clSteel.GValues[0];
			CPAttackedMessage.CEntry clSteelPieces = (CPAttackedMessage.CEntry)clSteel.GValues[1];
			Assert.Equal(EObjectTypes.PLACEMENT_REQ_PIECE, clBlocks.m_eType);
			Assert.Equal(2, clBlocks.m_iCount);
			Assert.Equal(EObjectTypes.STEEL_PIECE, clSteelPieces.m_eType);
			Assert.Equal(6, clSteelPieces.m_iCount);

			// No resistance was set for this attack type, so the second entry is expected to hold
			// all 4 pieces as ACID_ITEM.
			CPAttackedMessage clAcid = clDet.GetAttackResult(new CPAttacksMessage(CAttackItem.EAttackTypes.CONVERT_PIECES_TO_ACID, 4));
			Assert.Equal(EObjectTypes.ACID_ITEM, ((CPAttackedMessage.CEntry)clAcid.GValues[1]).m_eType);
			Assert.Equal(4, ((CPAttackedMessage.CEntry)clAcid.GValues[1]).m_iCount);

			// A resistance above 1 is expected to be rejected with an exception.
			Assert.Throws<Exception>(() => clDet.SetResistance(CAttackItem.EAttackTypes.NONE, 1.5f));
		}
	}
}
