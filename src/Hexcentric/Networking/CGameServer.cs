/*
 * Accepts up to two TCP game clients, passes their text to a server message handler, and sends the
 * handler's queued replies back to them. Two client objects, IDs 1 and 2, start in a free queue.
 * OnClientConnect moves one of them into the active list for each connection, reports the join to
 * the handler, and keeps accepting only while fewer than two clients are active. Each client has
 * one pending receive, whose callback stores the text under the sender's ID and then posts the
 * next receive. ProcessSendMessages handles the outgoing side: it lets the handler process the
 * stored input and then empties each client's outgoing queue onto that client's socket.
 */
using System.IO;
using System.Text;
using System;
using System.Net.Sockets;
using System.Net;
using System.Collections;

namespace Hexcentric.Networking
{
	public class CGameServer
	{
		#region MemberVariables
		/// <summary>
		/// Cleared by EndServer so that receive callbacks completing during shutdown are ignored.
		/// </summary>
		private bool m_bSocketOpen;
		private int m_iListenPort;
		private Socket m_clServerSocket = null;
		/// <summary>
		/// Pool of unused client objects; OnClientConnect returns when it is empty, so its size
		/// limits how many clients can be connected.
		/// </summary>
		private Queue m_clFreeClientObjs = null;
		private ArrayList m_clActiveClients = null;
		private AsyncCallback m_dlDataRecievedCallback = null;
		private CServerMessageHandler m_clMessageProcessor = null;
		#endregion

		public CGameServer()
		{
			m_bSocketOpen = false;
			m_iListenPort = -1;
			
			// Synchronized wrappers, because callbacks from asynchronous socket operations use
			// these collections alongside ProcessSendMessages.
			m_clActiveClients   = ArrayList.Synchronized(new ArrayList());
			m_clFreeClientObjs  = Queue.Synchronized(new Queue());
			m_clFreeClientObjs.Enqueue(new CServerClientObj(1));
			m_clFreeClientObjs.Enqueue(new CServerClientObj(2));
			m_dlDataRecievedCallback = new AsyncCallback(OnDataReceived);
			m_clMessageProcessor = new CServerMessageHandler();
		}

		public void StartServer()
		{	
			m_bSocketOpen = true;
			m_clServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

			// The port must be set through GSListenPort first; -1 is the unset value from the
			// constructor, and Bind below is outside the try, so bind errors propagate unchanged.
			if (-1 == m_iListenPort) throw new Exception("Server listen port not specified.");
			
			IPEndPoint clServerEndPoint = new IPEndPoint(IPAddress.Any, m_iListenPort);
			m_clServerSocket.Bind(clServerEndPoint);
			try
			{
				// Allows a backlog of four pending connections, while only one accept is
				// outstanding at a time.
				m_clServerSocket.Listen(4);
				// wait for clients to connect
				m_clServerSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);
			}
			catch
			{
				throw new Exception("Server failed when attempting to start up listening.");
			}
		}
		public void EndServer()
		{
			if (null != m_clServerSocket) 
			{
				lock(m_clServerSocket)
				{
					m_bSocketOpen = false;
					m_clServerSocket.Close();
					m_clServerSocket = null;		
					lock(m_clActiveClients.SyncRoot)
					{
						foreach(CServerClientObj clCurr in m_clActiveClients)
						{
							lock(clCurr)
							{
								if (null != clCurr.GSSocket)
								{
									clCurr.GSSocket.Close();
									clCurr.GSSocket = null;
								}
								// Returning each object to the pool lets a restarted server accept
								// two clients again.
								m_clFreeClientObjs.Enqueue(clCurr);
							}						
						}

						m_clActiveClients.Clear();
					}
				}
			}
		}

		#region ClientOperations
		public void OnClientConnect(IAsyncResult clObj)
		{
			if (null == m_clServerSocket) return;
			// With no free object, this accept is never completed and no new accept is posted.
			if (0 == m_clFreeClientObjs.Count) return;

			try
			{	
				Socket clNewSocket  = m_clServerSocket.EndAccept(clObj);
				CServerClientObj clNewClient = (CServerClientObj)m_clFreeClientObjs.Dequeue();
				clNewClient.GSSocket = clNewSocket;

				m_clActiveClients.Add(clNewClient);

				m_clMessageProcessor.ClientJoined(clNewClient.GSClientID);

				WaitForClientData(clNewClient.GSClientID);
				// Accepting continues only while fewer than two clients are active, so no new
				// accept is posted once the second client joins.
				if (2 != m_clActiveClients.Count)
				{
					m_clServerSocket.BeginAccept(new AsyncCallback(this.OnClientConnect), null);
				}	
			}
			catch(ObjectDisposedException )
			{
				// we are shutting down the server do nothing
			}
			catch(SocketException clExcep)
			{
				throw new Exception(clExcep.Message);
			}
		}
		
		private void WaitForClientData(int iClientID)
		{
			try
			{
				CSockPack clSocketPack  = new CSockPack(GetClientObj(iClientID));
				clSocketPack.m_clClient.GSSocket.BeginReceive (clSocketPack.m_aData, 0, clSocketPack.m_aData.Length, SocketFlags.None, m_dlDataRecievedCallback, clSocketPack);
			}
			catch (SocketException clExcep)
			{
				throw new Exception(clExcep.Message);
			}
		}
		private void OnDataReceived(IAsyncResult clObj)
		{
			if (!m_bSocketOpen) return;

			CSockPack clPack = (CSockPack)clObj.AsyncState;
			try
			{
				Socket clClientSocket = clPack.m_clClient.GSSocket;

				if (null == clClientSocket) return;
				
				lock(clClientSocket)
				{
					int iBytesReceived = clClientSocket.EndReceive(clObj);
					// A zero-byte read means the client closed the connection; raising a
					// SocketException sends it down the same removal path as a reset.
					if (0 == iBytesReceived) throw new SocketException((int)SocketError.ConnectionReset); // closed by the client: lost connection

					char[] aChars			 = new char[iBytesReceived+1];
					Decoder clUTF8Decode	 = new UTF8Encoding().GetDecoder();
					// for the size of the message above we are putting it into aChars
					clUTF8Decode.GetChars(clPack.m_aData, 0, iBytesReceived, aChars, 0);
				
					String clMessages		 = new String(aChars);
				
					m_clMessageProcessor.AddMessage(clMessages, clPack.m_clClient.GSClientID);

					WaitForClientData(clPack.m_clClient.GSClientID);
			
				}
			}
			catch (SocketException )
			{
				RemoveClient(clPack.m_clClient.GSClientID);
			}
		}
		private void RemoveClient(int iID)
		{
			try
			{
				CServerClientObj clRemoved = GetClientObj(iID);
				m_clActiveClients.Remove(clRemoved);
				clRemoved.GSSocket.Close();
			}
			catch
			{
				return;
			}
				
			// The remaining client is at index 0, since at most two are active, and is told
			// directly over its socket that its opponent disconnected, without going through the
			// handler's queues.
			if (0 != m_clActiveClients.Count)
			{
				((CServerClientObj)m_clActiveClients[0]).GSSocket.Send(CDecodeEncodeMessages.EncodeMessage(new CPDisconnected()));
			}
		}
		private CServerClientObj GetClientObj(int iID)
		{
			lock(m_clActiveClients.SyncRoot)
			{
				foreach(CServerClientObj clCurr in m_clActiveClients)
				{
					if (iID == clCurr.GSClientID)
					{
						return clCurr;
					}
				}
			}

			// Thrown when no active client has the ID; RemoveClient catches it and returns
			// quietly.
			throw new Exception("Attempted to access active client with ID #" + 
				                 iID.ToString() + " which does not exist.");
		}
		#endregion
		public void ProcessSendMessages()
		{
			// Handler processing runs first, so replies produced from the input stored before this
			// call are sent in the same call.
			m_clMessageProcessor.ProcessMessages();
			if (m_clMessageProcessor.ContainsMessagesToSend())
			{
				lock(m_clMessageProcessor)
				{
					lock(m_clActiveClients.SyncRoot)
					{
						foreach(CServerClientObj clCurr in m_clActiveClients)
						{
							lock (clCurr)
							{
								CBaseNetworkMessage clCurrMessage = null;
								while( (clCurrMessage = m_clMessageProcessor.GetNextMessageForClient(clCurr.GSClientID)) != null)
								{
									clCurr.GSSocket.Send(CDecodeEncodeMessages.EncodeMessage(clCurrMessage));
								}
							}
						}
					}
				}
			}
		}

		public int GSListenPort
		{
			set{m_iListenPort = value;}
			get{return m_iListenPort;}
		}
	}
}
