/*
 * Connects to a game server over IPv4 TCP and passes everything it receives, decoded as UTF-8
 * text, to a client message handler. SetPortIP or GSPort must be set before StartClient.
 * StartClient connects synchronously and then posts an asynchronous receive, and each completed
 * receive stores its text and posts the next one. Outgoing messages are sent synchronously through
 * SendMessage. A failed or closed connection becomes a lost-server message in the same handler, so
 * callers learn of it by reading messages rather than by catching an exception.
 */
using System.IO;
using System.Text;
using System;
using System.Net.Sockets;
using System.Net;

namespace Hexcentric.Networking
{
	public class CGameClient
	{
		#region ClientSocketPack
		/// <summary>
		/// Receive state passed to BeginReceive as its async state: the buffer to fill and the
		/// socket on which the callback finishes the receive.
		/// </summary>
		public class CSockPack
		{
			public int MAX_MESSAGE_SIZE = 1024;
			public Socket m_clSocket = null;
			public byte[] m_aData = null;

			public CSockPack()
			{
				m_aData  = new byte[MAX_MESSAGE_SIZE];
			}
			
			public CSockPack (Socket clSock) 
			{ 
				// we will receive 1K of data at a time
				m_aData = new byte[MAX_MESSAGE_SIZE];
				m_clSocket = clSock;
			}
		}
		#endregion
		#region ClientMemberVariables
		/// <summary>
		/// Set at the start of StartClient and cleared by EndClient or a receive failure;
		/// SendMessage and OnDataReceived do nothing while it is false.
		/// </summary>
		private bool m_bSocketOpen;
		private int m_iServerPort;
		private string m_clServerIP = null;
		private System.Net.Sockets.Socket m_clSocket = null;
		private System.AsyncCallback m_dlDataRecievedCallback = null;
		private CClientMessageHandler m_clMessageProcessor = null;
		/// <summary>
		/// Set only after StartClient succeeds, and this is what GConnected reports.
		/// </summary>
		public bool m_bInUse;
		#endregion

		
		public CGameClient()
		{
			m_dlDataRecievedCallback = new System.AsyncCallback(OnDataReceived); 
			m_clMessageProcessor = new CClientMessageHandler();

			m_iServerPort = -1;
			m_bSocketOpen = false;
			m_bInUse = false;
		}


		#region NetworkOperations
		public void StartClient()
		{
			try
			{
				m_bSocketOpen = true;
				m_clSocket = new Socket(
					System.Net.Sockets.AddressFamily.InterNetwork,
					System.Net.Sockets.SocketType.Stream,
					System.Net.Sockets.ProtocolType.Tcp );

				IPAddress clServerAddress = IPAddress.Parse(m_clServerIP);
				IPEndPoint clEndPoint	  = new IPEndPoint(clServerAddress, m_iServerPort);
				m_clSocket.Connect( clEndPoint );
				if (m_clSocket.Connected)
				{
					WaitForData();
				}
			}
			catch(SocketException )
			{
				// Any socket error while connecting, such as a refused or unreachable server,
				// reaches the caller as NoServerFound.
				m_bSocketOpen = false;
				m_clSocket.Close();
				throw new NetworkException(ENetworkMessage.NoServerFound);
			}
			catch(Exception clExcep)
			{
				// Other failures, for example an IP string that IPAddress.Parse rejects, reach the
				// caller as a plain Exception carrying the same message.
				throw new Exception(clExcep.Message);
			}
			
			m_bInUse = true;
		}
		public void EndClient()
		{
			if (!m_bInUse) return;

			m_bInUse = false;
			if (null == m_clSocket) return; // already closed
			
			lock(m_clSocket)
			{
				m_bSocketOpen = false;
			}
			
			m_clSocket.Close();
			m_clSocket = null;
		}

		private void WaitForData()
		{
			try
			{
				CSockPack clSocketPack    = new CSockPack();
				clSocketPack.m_clSocket   = m_clSocket;
				m_clSocket.BeginReceive (clSocketPack.m_aData, 0, clSocketPack.m_aData.Length, SocketFlags.None, m_dlDataRecievedCallback, clSocketPack);
			}
			catch (SocketException clExcep)
			{
				throw new Exception(clExcep.Message);
			}
		}
		private void OnDataReceived(IAsyncResult clObj)
		{
			if ((null == m_clSocket) || !m_bSocketOpen) return;

			try
			{
				CSockPack    clSockPack		= (CSockPack) clObj.AsyncState;
				int			 iBytesReceived = clSockPack.m_clSocket.EndReceive(clObj);
				if (0 == iBytesReceived) throw new SocketException((int)SocketError.ConnectionReset); // closed by the server: lost connection

				// The array has one slot more than the byte count, and UTF-8 never yields more
				// chars than bytes, so the string ends in at least one '\0'; for 5 ASCII bytes it
				// holds those 5 chars plus one NUL.
				char[] aChars			 = new char[iBytesReceived+1];
				Decoder clUTF8Decode	 = new UTF8Encoding().GetDecoder();
				
				// for the size of the message above we are putting it into aChars
				clUTF8Decode.GetChars(clSockPack.m_aData, 0, iBytesReceived, aChars, 0);
				String clMessages		 = new String(aChars);
				
				lock(m_clMessageProcessor)
				{
					m_clMessageProcessor.StoreMessage(clMessages);
				}

				// The next receive is posted only after this data is stored, so chunks reach the
				// handler in arrival order.
				WaitForData();

			}
			catch (ObjectDisposedException )
			{
				throw new Exception("nOnDataReceived: Socket has been closed");
			}
			catch(SocketException )
			{
				m_clSocket.Close();
				m_clSocket = null;
				m_bSocketOpen = false; // SendMessage must not use the null socket
				// The lost-server notice is stored as encoded text, the same form as received
				// data, so it follows the normal message path.
				m_clMessageProcessor.StoreMessage( CDecodeEncodeMessages.EncodeMessageAsString(new CLostServer()));
			}
		}
		#endregion
		
		#region Properties
		public bool GConnected
		{
			get{return m_bInUse;}
		}
		public void ClearStoredMessages()
		{
			m_clMessageProcessor.Clear();
		}
		public void SendMessage( CBaseNetworkMessage clMessage)
		{
			// Drops the message without error when no connection is open, for example after the
			// server was lost.
			if (!m_bSocketOpen) return;
			
			m_clSocket.Send(CDecodeEncodeMessages.EncodeMessage(clMessage));
		}
		public void SetPortIP(int iPort, string clIP)
		{
			m_clServerIP = clIP;
			m_iServerPort = iPort;
		}
		private string GSServerIP
		{
			set {m_clServerIP = value;}
			get {return m_clServerIP;}
		}
		public int GSPort
		{
			set {m_iServerPort = value;}
			get {return m_iServerPort;}
		}
		public CClientMessageHandler GMessageHandler
		{
			get{return m_clMessageProcessor;}
		}
		#endregion
	}
}
