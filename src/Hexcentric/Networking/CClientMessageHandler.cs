/*
 * Buffers raw message strings from the network and turns them into an ordered list of decoded
 * messages for the game to consume. StoreMessage only enqueues strings. ProcessMessages later
 * drains that queue, splits each string on '*' into single messages, decodes them through
 * CDecodeEncodeMessages and places them in m_clMessages. End-of-game and connection messages are
 * moved to the front. GetNextMessage takes messages from the front one at a time, and Clear
 * discards both stages.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Hexcentric.Networking
{
    public class CClientMessageHandler
    {
        private List<CBaseNetworkMessage> m_clMessages = null;
        /// <summary>
        /// Queue.Synchronized wraps the queue so StoreMessage and ProcessMessages can run on
        /// different threads.
        /// </summary>
        private Queue m_clStoreMessages = null;

        public CClientMessageHandler()
        {
            m_clStoreMessages = Queue.Synchronized(new Queue());
            m_clMessages = new List<CBaseNetworkMessage>();
        }

        /// <summary>
        /// Returns false only when nothing was queued; otherwise it drains the whole queue and
        /// returns true.
        /// </summary>
        public bool ProcessMessages()
        {
            // If there's nothing to read, leave
            if (0 == m_clStoreMessages.Count)
                return false;

            string clMessage = null;
            while (0 != m_clStoreMessages.Count)
            {
                clMessage = (string)m_clStoreMessages.Dequeue();
                ProcessMessage(clMessage);
                // Decode can push mesages onto m_clMessages
            }

            return true;
        }

        public void StoreMessage(string clMessage)
        {
            m_clStoreMessages.Enqueue(clMessage);
        }

        private void ProcessMessage(string clMessageData)
        {
            // One message is now many, so make them individual again.
            string[] aMessages = clMessageData.Split('*');

                // One stored string can carry several messages, each ended by '*'. A piece equal
                // to "\0" is skipped.
                foreach (string clMess in aMessages)
                {
                    if (clMess == "\0")
                        continue;
                    
                    CBaseNetworkMessage clStoreData = CDecodeEncodeMessages.DecodeMessage(clMess);

                    switch (clStoreData.GType)
                    {
                        case EMessageType.PlayerStartGame:
                        case EMessageType.PlayerAttacked:
                            m_clMessages.Add(clStoreData);
                            break;
                        // Lost and disconnected messages end up at index 0 on both branches, since
                        // adding to an empty list puts the item there too.
                        case EMessageType.PlayerLostGame:
                        case EMessageType.PlayerDisconnected:
                            // You want to do these FIRST, so let all the pending content be added first
                            // then do a loss
                            if (0 != m_clMessages.Count)
                                m_clMessages.Insert(0, clStoreData);
                            else
                                m_clMessages.Add(clStoreData);
                            break;
                        // Because of front insertion, the last such message in a batch comes
                        // first. A batch of lost then won leaves won at index 0.
                        case EMessageType.PlayerWonGame:
                            m_clMessages.Insert(0, clStoreData);
                            break;
                        case EMessageType.LostServer:
                            m_clMessages.Insert(0, clStoreData);
                            break;
                        case EMessageType.ReactionData:
                            m_clMessages.Add(clStoreData);
                            break;
                        case EMessageType.RandSeed:
                            m_clMessages.Add(clStoreData);
                            break;
                        case EMessageType.BoardDescrip:
                            m_clMessages.Add(clStoreData);
                            break;
                        // Any other type, including PlayerAttacks, throws and abandons the rest of
                        // this string. Strings not yet dequeued stay in the store queue.
                        default:
                            throw new Exception("Can't process message type: " + clStoreData.GType.ToString());
                    }
                } // foreach
        }

        /// <summary>
        /// Removes and returns the front message, or returns null when the list is empty.
        /// </summary>
        public CBaseNetworkMessage GetNextMessage()
        {
            if (0 == m_clMessages.Count)
                return null;

            CBaseNetworkMessage clMessage = m_clMessages[0];
            m_clMessages.RemoveAt(0);

            return clMessage;
        }

        /// <summary>
        /// Checks decoded messages only, not strings still waiting in the store queue.
        /// </summary>
        public bool ContainsMessageType(EMessageType eType)
        {
            foreach (CBaseNetworkMessage clMessage in m_clMessages)
            {
                if (clMessage.GType == eType)
                    return true;
            }
            return false;
        }

        public void Clear()
        {
            m_clMessages.Clear();
            m_clStoreMessages.Clear();
        }
    }
} // namespace Hexcentric.Networking
