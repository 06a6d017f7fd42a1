using Hexcentric.Networking;

namespace Hexcentric
{
	/// <summary>
	/// The server set up and run class
	/// </summary>
	public class CSetupRunServer
	{
		private CGameServer m_clServer = null;

		public CSetupRunServer()
		{
			m_clServer = new Hexcentric.Networking.CGameServer();

			// set the initial port that need to listen on
			this.m_clServer.GSListenPort = 8000;
		}

		/// <summary>
		/// Starts the server
		/// </summary>
		public void StartServer()
		{
			m_clServer.StartServer();
		}

		/// <summary>
		/// Closes the server and disposes of any used resources
		/// </summary>
		public void EndServer()
		{
			m_clServer.EndServer();
		}

		public void Update()
		{
			m_clServer.ProcessSendMessages();
		}
	}
}
