/*
 * Applies the rules of a two-player match on the server. It queues the raw text received from each
 * client, decodes and routes it, and keeps an outgoing message list for each client. Two fixed
 * slots each pair a client ID (-1 when free) with a state, an outgoing list and an attack
 * determiner. Processing goes through two swappable delegates: one empties the stored input and
 * the other handles each message. These switch between in-game handling, restart handling after a
 * loss, and a one-call step that puts both clients back into play. Messages reach the sockets only
 * when the server pulls them with GetNextMessageForClient.
 */
using System.Collections;

namespace Hexcentric.Networking
{
	public class CServerMessageHandler
	{
		#region Types
		private enum EClientState
		{
			InPlay,
			Inactive,
			Lost,
			Won,
			WillingToRestart,
			Unused
		}
		private delegate void DProcessMessage(string clMessage, int iSenderID);
		private delegate void DProcessAllMessages();

		/// <summary>
		/// Per-slot state: the ID of the client in the slot, its outgoing messages in send order,
		/// its game state, and the determiner that turns attacks sent against this client into
		/// results.
		/// </summary>
		private class CClientMessages
		{
			public CClientMessages()
			{
				m_clMessages = ArrayList.Synchronized(new ArrayList());
				m_iClientID = -1;

				m_clAttackDeterminer = new CAttackDeterminer();
				m_clAttackDeterminer.SetResistance( CAttackItem.EAttackTypes.BLOCKING_MULTIPLIER, 1.0f);
			}
			#region Members
			public int m_iClientID;
			public ArrayList m_clMessages;
			public EClientState m_eState;
			public CAttackDeterminer m_clAttackDeterminer = null;
			#endregion
		}
		#endregion


		#region MemberVariables
		private CClientMessages m_clClient1;
		private CClientMessages m_clClient2;
		/// <summary>
		/// The per-message handler: ProcessMessage during play, HandleRestartMessaging after a
		/// player has lost.
		/// </summary>
		private DProcessMessage m_dlProcessMessage = null;
		/// <summary>
		/// The per-call handler: normally ProcessInGameMessages, or
		/// ProcessSetClientsAsPlayingOnProcess for a single call once both players agree to
		/// restart.
		/// </summary>
		private DProcessAllMessages m_dlProcessAllMessages = null;
		/// <summary>
		/// Raw incoming text paired with the sender's ID, kept in arrival order; it is synchronized
		/// because AddMessage is called from receive callbacks.
		/// </summary>
		private Queue m_clStoreMessages = null;
		#endregion


		
		public CServerMessageHandler()
		{
			m_dlProcessMessage = new DProcessMessage(this.ProcessMessage);
			m_dlProcessAllMessages = new DProcessAllMessages(this.ProcessInGameMessages);

			m_clClient1			  = new CClientMessages();
			m_clClient2			  = new CClientMessages();
			m_clStoreMessages	  = Queue.Synchronized(new Queue());

		}

		#region MessageProcessor
		/// <summary>
		/// Removes and returns the head of the client's outgoing list, or returns null when the
		/// list is empty. Messages inserted at index 0 therefore go out before older ones, and an
		/// unknown ID throws.
		/// </summary>
		public CBaseNetworkMessage GetNextMessageForClient(int iClientID)
		{
			CClientMessages clClient = GetClient(iClientID);
			if (null == clClient)
			{
				throw new System.Exception("Tried to retrieve a message for client#" + iClientID.ToString() + "which isn't handled.");
			}
			if (0 == clClient.m_clMessages.Count)
			{
				return null;
			}

			CBaseNetworkMessage clMessage = (CBaseNetworkMessage)clClient.m_clMessages[0];
			clClient.m_clMessages.RemoveAt(0);
			return clMessage;
		}

		public void ClientJoined(int iClientID)
		{
			// Find the next free client
			CClientMessages clUsedClient = null;
			// The first slot with ID -1 is used, and a third join throws.
			if (-1 == m_clClient1.m_iClientID)
			{
				clUsedClient = m_clClient1;
			}
			else if (-1 == m_clClient2.m_iClientID)
			{
				clUsedClient = m_clClient2;
			}
			else
			{
				throw new System.Exception("No free client message queue in the message handler.");
			}
			clUsedClient.m_iClientID = iClientID;
			clUsedClient.m_eState = EClientState.Inactive;

			// if we just added the second client insert 'start' messages so that when they process network messages 
			// the start procedure for the layers will be started.
			if (-1 != m_clClient1.m_iClientID && -1 != m_clClient2.m_iClientID)
			{
				// Each Insert(0) goes ahead of what is already there, so after the seed inserts
				// below, each list starts with the seed, then the start message, then anything
				// queued earlier.
				m_clClient1.m_clMessages.Insert(0, new CPlayerStartMessage());
				m_clClient2.m_clMessages.Insert(0, new CPlayerStartMessage());

				m_clClient1.m_eState = EClientState.InPlay;
				m_clClient2.m_eState = EClientState.InPlay;
				m_dlProcessMessage = new DProcessMessage(this.ProcessMessage);

				// since both clients use the same random number generator we are sending the random seed we used 
				// here so they are synchronized
				int iSeed = new System.Random().Next();
				m_clClient1.m_clMessages.Insert(0, new CSeed(iSeed));
				m_clClient2.m_clMessages.Insert(0, new CSeed(iSeed));
			}

		}

		private void ClientSentLose(int iClientID)
		{
			// The loss counts only when both slots are filled and neither client is Inactive, Won
			// or WillingToRestart; otherwise it is ignored.
			if ((-1 == m_clClient1.m_iClientID) ||
				(-1 == m_clClient2.m_iClientID))
			{
				return;
			}
			if (EClientState.Inactive == m_clClient1.m_eState ||
				EClientState.Inactive == m_clClient2.m_eState)
			{
				return;
			}
			if (EClientState.Won == m_clClient1.m_eState ||
				EClientState.Won == m_clClient2.m_eState)
			{
				return;
			}
			if (EClientState.WillingToRestart == m_clClient1.m_eState ||
				EClientState.WillingToRestart == m_clClient2.m_eState) 
			{
				return;
			}

			// If we haven't returned after the tests then both clients are InPlay we are free to process
			CClientMessages clLoser = GetClient(iClientID);
			clLoser.m_eState = EClientState.Lost;
			// The result messages go to the front so they are sent before anything already queued.
			clLoser.m_clMessages.Insert(0, new CPLostMessage());

			CClientMessages clWinner = GetOpponent(iClientID);
			clWinner.m_eState = EClientState.Won;
			clWinner.m_clMessages.Insert(0, new CPWonMessage());
				
			// From here on, messages go to the restart handler, which routes only disconnects and
			// start requests, so attacks and other play messages are ignored until a restart
			// completes.
			m_dlProcessMessage = new DProcessMessage(this.HandleRestartMessaging);
		}
		
		public void ClientDropped(int iClientID)
		{
			if (!ClientHandled(iClientID))
			{
				throw new System.Exception("Message handler was told to drop client ID#" + 
					iClientID.ToString() + " which it wasn't handling.");
			}
			
			// The opponent is looked up before the slot is cleared, because afterwards GetOpponent
			// would throw for the removed ID.
			CClientMessages clOpponent = GetOpponent(iClientID);
			RemoveClient(iClientID);
			if (null != clOpponent)
			{
				// The opponent's pending messages are discarded, so the disconnect notice is the
				// only message it has queued.
				clOpponent.m_clMessages.Clear();
				clOpponent.m_clMessages.Insert(0, new CPDisconnected());
			}
		}



		#region Utilities
		private bool ClientHandled(int iClientID)
		{
			return (null == GetClient(iClientID) ? false: true );
		}
		
		private CClientMessages GetClient(int iClientID)
		{
			if (iClientID == m_clClient1.m_iClientID)
			{
				return m_clClient1;
			}
			else if (iClientID == m_clClient2.m_iClientID)
			{
				return m_clClient2;
			}
			return null;
		}

		/// <summary>
		/// Returns the other slot, returns null when that slot is empty, and throws if the ID is in
		/// neither slot.
		/// </summary>
		private CClientMessages GetOpponent(int iClientID)
		{
			if (m_clClient1.m_iClientID == iClientID)
			{
				if (-1 != m_clClient2.m_iClientID)
				{
					return m_clClient2;
				}
				return null;
			}
			else if (m_clClient2.m_iClientID == iClientID)
			{
				if (-1 != m_clClient1.m_iClientID)
				{
					return m_clClient1;
				}
				return null;
			}
			throw new System.Exception("Client #" + iClientID.ToString() + " not handled.");
		}


		private void RemoveClient(int iClientID)
		{
			CClientMessages clClient = GetClient(iClientID);
			if (clClient == null)
			{
				throw new System.Exception("Attempted to remove client ID# " + iClientID.ToString() + " from the message handler when the client ID wasn't stored");
			}
			clClient.m_clMessages.Clear();
			clClient.m_iClientID = -1;
			clClient.m_eState = EClientState.Unused;
		}
		#endregion
		#endregion
		#region MessageHandling
		private void ProcessMessage(string clMessageData, int iRecievedFrom)
		{
			if (!ClientHandled(iRecievedFrom))
			{
				return; // may have lost a message while processing and disconnecting.
			}
			// Received data can hold several messages separated by '*'; for text "A*B*" followed
			// by the trailing NUL from the receive buffer, the pieces are "A", "B" and "\0", and
			// the last one is skipped.
			string[] aSingleMessages = clMessageData.Split(new char[]{'*'});
			foreach(string clMessage in aSingleMessages )
			{
				if (!clMessage.Equals("\0"))
				{
					CBaseNetworkMessage clCurrMessage = CDecodeEncodeMessages.DecodeMessage(clMessage);
					switch(clCurrMessage.GType)
					{
						case EMessageType.PlayerLostGame:
							ClientSentLose(iRecievedFrom);
							break;
						case EMessageType.PlayerAttacks:
						{
							CClientMessages clSender = GetClient(iRecievedFrom);
							// The attack is resolved by the opponent's own determiner, and only
							// the result is queued for the opponent.
							CClientMessages clOpponent = GetOpponent(iRecievedFrom);
							if (null == clSender || null == clOpponent)
							{
								return; // must have disconnected while in message queue
							}

							clOpponent.m_clMessages.Add( clOpponent.m_clAttackDeterminer.GetAttackResult((CPAttacksMessage)clCurrMessage) );
							break;
						}
						case EMessageType.PlayerDisconnected:
							HandleClientDisconnect(iRecievedFrom);
							break;
						case EMessageType.ReactionData:
						{
							CClientMessages clOpponent = GetOpponent(iRecievedFrom);
							if (null != clOpponent)
							{
								// The sender's fill percentage becomes a level from 0 to 3 for the
								// opponent: below 30 gives 0, 30 to 54 gives 1, 55 to 79 gives 2,
								// and 80 or more gives 3; for example, 60 gives 2.
								int iFillPercent = ((CReactionData)clCurrMessage).m_iData;
								if (30 > iFillPercent)
								{
									clOpponent.m_clMessages.Add( new CReactionData(0) );
								}
								else if (55 > iFillPercent)
								{
									clOpponent.m_clMessages.Add( new CReactionData(1) );
								}
								else if (80 > iFillPercent)
								{
									clOpponent.m_clMessages.Add( new CReactionData(2) );
								}
								else
								{
									clOpponent.m_clMessages.Add( new CReactionData(3) );
								}
							}
							break;
						}
						case EMessageType.BoardDescrip:
						{
							CClientMessages clReciever = GetOpponent(iRecievedFrom);
							if (null != clReciever)
							{
								// Board descriptions are passed to the opponent unchanged.
								clReciever.m_clMessages.Add(clCurrMessage);
							}
							break;
						}
						default:
							// The throw leaves ProcessMessages; the entry was already dequeued, so
							// it is not processed again.
							throw new System.Exception("Can't process message type: " + clCurrMessage.GType.ToString());
					}
				}
				// don't try to process strings of length 0 those will be returned when someone disconnects
			}
		}


		private void HandleClientDisconnect(int iClientID)
		{
			CClientMessages clOpponent = GetOpponent(iClientID);
			RemoveClient(iClientID);

			if (null != clOpponent)
			{
				clOpponent.m_clMessages.Clear();
				clOpponent.m_clMessages.Insert(0, new CPDisconnected());
			}
		}



		#endregion


		private void HandleRestartMessaging(string clMessageData, int iRecievedFrom)
		{
			if (!ClientHandled(iRecievedFrom))
			{
				return; // may have lost a message while processing and disconnecting.
			}

			string[] aSingleMessages = clMessageData.Split(new char[]{'*'});
			foreach(string clMessage in aSingleMessages )
			{
				if (!clMessage.Equals("\0"))
				{
					CBaseNetworkMessage clCurrMessage = CDecodeEncodeMessages.DecodeMessage(clMessage);
					switch (clCurrMessage.GType)
					{
						case EMessageType.PlayerDisconnected:
							HandleClientDisconnect(iRecievedFrom);
							break;
						// A start request marks the sender as willing, and start and seed messages
						// are queued for both clients only when the opponent is also willing.
						case EMessageType.PlayerStartGame:
						{
							CClientMessages clCurrClient  = GetClient(iRecievedFrom);
							CClientMessages clOpponent    = GetOpponent(iRecievedFrom); 

							if (null != clCurrClient && null != clOpponent)
							{
								// set each one as wanting to restart just sent message
								clCurrClient.m_eState = EClientState.WillingToRestart;

								// if both are set to want to reset send each a pm_start message
								// and set the m_dlProcessAllMessages to the version we use when we are actually playing
								if (EClientState.WillingToRestart == clOpponent.m_eState)
								{
									//The should synchronously start the same game.
									m_clClient1.m_clMessages.Add(new CPlayerStartMessage());
									// The start message is appended after the queued messages
									// while the seed is inserted at the front, so each client
									// receives the new seed first.
									m_clClient2.m_clMessages.Add(new CPlayerStartMessage());

									int iSeed = new System.Random().Next();
									m_clClient1.m_clMessages.Insert(0, new CSeed(iSeed));
									m_clClient2.m_clMessages.Insert(0, new CSeed(iSeed));
									// The switch back to play takes effect on the next
									// ProcessMessages call.
									m_dlProcessAllMessages = new DProcessAllMessages(this.ProcessSetClientsAsPlayingOnProcess);
								}
							}
							break;
						}
					}
				}
			}
		}

		public void AddMessage(string clMessage, int iRecievedFrom)
		{
			// prevents messages from disconnected clients trying to modify the queue which would throw an exception.
			m_clStoreMessages.Enqueue(new DictionaryEntry(iRecievedFrom, clMessage));
		}

		public void ProcessMessages()
		{
			m_dlProcessAllMessages();
		}

		private void ProcessInGameMessages()
		{
			// The count is checked on every pass, so entries added by receive callbacks while the
			// queue is being emptied are processed in the same call.
			while (0 != m_clStoreMessages.Count)
			{
				DictionaryEntry clEntry = (DictionaryEntry)m_clStoreMessages.Dequeue();
				m_dlProcessMessage((string)clEntry.Value, (int)clEntry.Key);
			}
		}

		/// <summary>
		/// Runs for a single call: it puts both clients in play and restores the normal handlers
		/// without touching the stored input, which waits for the next call.
		/// </summary>
		private void ProcessSetClientsAsPlayingOnProcess()
		{
			m_clClient1.m_eState = EClientState.InPlay;
			m_clClient2.m_eState = EClientState.InPlay;
			
			m_dlProcessAllMessages = new DProcessAllMessages(this.ProcessInGameMessages);
			m_dlProcessMessage = new DProcessMessage(this.ProcessMessage);
		}

		public bool ContainsMessagesToSend()
		{
			return ((0 != m_clClient1.m_clMessages.Count) || (0 != m_clClient2.m_clMessages.Count));
		}
	}
}
