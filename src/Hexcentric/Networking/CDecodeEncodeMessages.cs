/*
 * Converts network messages to and from a text wire format: a short tag, then ':'-separated
 * fields, with '*' ending each message so several can travel in one buffer. EncodeMessage produces
 * ASCII bytes for every supported type. EncodeMessageAsString gives the unterminated text for the
 * types that have no fields. DecodeMessage parses one message that has already been split from its
 * '*', as CClientMessageHandler does.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Text;

namespace Hexcentric.Networking
{
    public class CDecodeEncodeMessages
    {
        public static byte[] EncodeMessage(CBaseNetworkMessage clMessage)
        {
            string clToSend = null;
            switch(clMessage.GType)
            {
                case EMessageType.PlayerAttacks:
                    // For example, attack type value 2 with 5 pieces encodes as "A:2:5" before the
                    // terminator.
                    clToSend = "A:" + (int)((CPAttacksMessage)clMessage).GSAttackType + ":" + ((CPAttacksMessage)clMessage).GSNumPieces;
                    break;
                case EMessageType.PlayerAttacked:
                    // Attacked messages carry a variable-length list, so they are built separately
                    // and return their own terminated bytes.
                    return EncodeAttackedMessage((CPAttackedMessage)clMessage);
                case EMessageType.PlayerLostGame:
                    clToSend = "L:";
                    break;
                case EMessageType.PlayerWonGame:
                    clToSend = "W:";
                    break;
                case EMessageType.PlayerDisconnected:
                    clToSend = "DC:";
                    break;
                case EMessageType.PlayerStartGame:
                    clToSend = "ST:";
                    break;
                case EMessageType.LostServer:
                    clToSend = "LS:";
                    break;
                case EMessageType.ReactionData:
                    clToSend = "RE:" +  ((CReactionData)clMessage).GSData.ToString();
                    break;
                case EMessageType.RandSeed:
                    clToSend = "RS:" + ((CSeed)clMessage).GSSeed.ToString();
                    break;
                case EMessageType.BoardDescrip:
                    clToSend = "BD:" + ((CBoardDescrip)clMessage).GSBoardDesc;
                    break;
                default:
                    throw new Exception("Unhandled message type: " + clMessage.GType.ToString());
            }

            // This is the terminator that CClientMessageHandler splits on.
            clToSend += "*";

            return System.Text.Encoding.ASCII.GetBytes(clToSend);
        }

        private static byte[] EncodeAttackedMessage(CPAttackedMessage clMessage)
        {
            ArrayList clAttacks = clMessage.GValues;

            // The count comes first, then one type:count pair per entry; two entries give
            // "AT:2:t1:c1:t2:c2*".
            string clToSend = "AT:" + clAttacks.Count;

            foreach (CPAttackedMessage.CEntry clEntry in clAttacks)
            {
                clToSend += ":" + (int)clEntry.m_eType + ":" + clEntry.m_iCount;
            }

            clToSend += "*";


            return System.Text.Encoding.ASCII.GetBytes(clToSend);
        }

        /// <summary>
        /// Supports only the five field-less messages and appends no '*'.
        /// </summary>
        public static string EncodeMessageAsString(CBaseNetworkMessage clMessage)
        {
            switch (clMessage.GType)
            {
                case EMessageType.PlayerLostGame:
                    return ("L:");
                case EMessageType.PlayerWonGame:
                    return ("W:");
                case EMessageType.PlayerDisconnected:
                    return ("DC:");
                case EMessageType.PlayerStartGame:
                    return ("ST:");
                case EMessageType.LostServer:
                    return ("LS:");
                default:
                    throw new Exception("Unhandled message type: " + clMessage.GType.ToString());
            }

        }

        public static CBaseNetworkMessage DecodeMessage(string clMessage)
        {
            // The tag before the first ':' picks the message type, and an unknown tag throws.
            // Numeric fields are read with int.Parse, which throws on text that is not a number.
            switch (clMessage.Split(':')[0])
            {
                case "L":
                    return new CPLostMessage();
                case "A":
                    return new CPAttacksMessage((CAttackItem.EAttackTypes)int.Parse(clMessage.Split(':')[1]), int.Parse(clMessage.Split(':')[2]));
                case "AT":
                    return DecodeAttackedMessage(clMessage.Split(':'));
                case "DC":
                    return new CPDisconnected();
                case "W":
                    return new CPWonMessage();
                case "ST":
                    return new CPlayerStartMessage();
                case "LS":
                    return new CLostServer();
                case "RE":
                    CReactionData clMess = new CReactionData();
                    clMess.GSData = int.Parse(clMessage.Split(':')[1]);
                    return clMess;
                case "RS":
                    return new CSeed(Int32.Parse(clMessage.Split(':')[1]));
                case "BD":
                    return new CBoardDescrip(clMessage.Split(':')[1]);
                default:
                    throw new Exception("Can't process message type: " + clMessage.Split(':')[0]);
            }// switch
        }

        /// <summary>
        /// aData[1] holds the pair count, and the pairs start at index 2. For "AT:2:4:1:5:3", this
        /// adds type 4 with count 1 and type 5 with count 3.
        /// </summary>
        private static CPAttackedMessage DecodeAttackedMessage(string[] aData)
        {
            CPAttackedMessage clAttack = new CPAttackedMessage();

            int iNumTypes = int.Parse(aData[1]);
            int iCurrInd = 2;
            while (0 < iNumTypes)
            {
                clAttack.AddType((EObjectTypes)int.Parse(aData[iCurrInd]), int.Parse(aData[iCurrInd + 1]));
                --iNumTypes;
                iCurrInd += 2;
            }

            return clAttack;
        }
    }
}
