using System.Net.Sockets;

namespace Hexcentric.Networking
{
	/// <summary>
	/// One player slot of the server: a fixed client ID (1 or 2) and the socket accepted for it (null when free).
	/// </summary>
	public class CServerClientObj
	{
		private int m_iClientID;
		private Socket m_clSocket = null;

		public CServerClientObj(int iClientID)
		{
			m_iClientID = iClientID;
		}

		public int GSClientID
		{
			get{return m_iClientID;}
		}
		public Socket GSSocket
		{
			set{m_clSocket = value;}
			get{return m_clSocket;}
		}
	}
}
