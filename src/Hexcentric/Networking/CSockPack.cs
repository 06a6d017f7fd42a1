namespace Hexcentric.Networking
{
	/// <summary>
	/// The server's receive state for one client: its slot and a 1K buffer (the socket client keeps its own CGameClient.CSockPack).
	/// </summary>
	public class CSockPack
	{
		public CServerClientObj m_clClient = null;
		public byte[] m_aData = null;

		public CSockPack(CServerClientObj clClient)
		{
			// we will receive 1K of data at a time
			m_aData = new byte[1024];
			m_clClient = clClient;
		}
	}
}
