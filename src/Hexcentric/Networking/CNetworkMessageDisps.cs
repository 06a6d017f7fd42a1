/*
 * Shows one network-status message box at a time: a lost connection, a dropped opponent, a missing
 * server, waiting to start, an exit prompt or a rematch prompt. Set must supply the texture,
 * sound, input and app-value objects, and SInterface the callback, before RunMessage builds a box.
 * RunMessage turns the message kind into display text and a configuration name looked up in
 * NetworkMessages.txt under the menu path. The caller then drives the live box through Update,
 * StoreInput, DisplayMessage and Resize, each a no-op while no box exists, and EndMessage or Clear
 * disposes it.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using Microsoft.DirectX.DirectSound;
using System.Windows.Forms;

namespace Hexcentric.Networking
{
	public class CNetworkMessageDisps
	{
		#region Types
		public enum ENetworkMessageDispType
		{
			ServerConnectionLost,
			OpponentDropped,
			ServerNotFound,
			WaitingForStart,
			NetworkGameEnded,
			Exit
		}
		#endregion

		#region MemberVariables
		protected delegate void DRenderFunc(Microsoft.DirectX.Direct3D.Sprite clSprite);
		
		/// <summary>
		/// Last size given to Resize or SResizeSize, kept so that a box created later by RunMessage
		/// gets the current dimensions.
		/// </summary>
		private Size m_stResize;
		
		//Needed to init message box from code
		private CTextureManager m_clTexM = null;
		private CSoundManager m_clSoundM = null;
		private CInputObject m_clInputM = null;
		/// <summary>
		/// The live box, or null when no message is shown; every forwarding member checks this
		/// first.
		/// </summary>
		private CGameMessageBox m_clMessageBox = null;
		private Hexcentric.MiscAppObjs.CAppValues m_clAppVals = null;
		private CGameApp.DInterfaceFunc m_dlInterface = null;
		#endregion

		#region Functions
		public CNetworkMessageDisps()
		{
		}

		/// <summary>
		/// Unknown enum values throw, and Set must have run first because the app values are
		/// dereferenced for the path and the device.
		/// </summary>
		public void RunMessage(ENetworkMessageDispType eType)
		{
			string clConfigName = null;
			string clDisplayMess = null;
			switch(eType)
			{
				case ENetworkMessageDispType.WaitingForStart:
					clDisplayMess = "Waiting to begin...";
					clConfigName  = "WaitForStart";
					
					break;
				case ENetworkMessageDispType.OpponentDropped:
					clDisplayMess = "Opponent's connection lost.";
					clConfigName = "ReturnToMenu";

					break;
				case ENetworkMessageDispType.ServerConnectionLost:
					clDisplayMess = "Server connection lost.";
					clConfigName  = "ReturnToMenu";

					break;

				case ENetworkMessageDispType.ServerNotFound:
					clDisplayMess = "Server not found.";
					clConfigName  = "ReturnToMenu";

					break;
				case ENetworkMessageDispType.Exit:
					clDisplayMess = "Exit game?";
					clConfigName  = "ExitGame";

					break;
				case ENetworkMessageDispType.NetworkGameEnded:
					clDisplayMess = "Rematch?";
					clConfigName  = "RematchGame";

					break;
				default:
					throw new Exception("Network message not handled:" + eType.ToString());
			}

			m_clMessageBox = new CGameMessageBox();
			m_clMessageBox.GSInput  = m_clInputM;
			m_clMessageBox.GSSoundM = m_clSoundM;
			m_clMessageBox.SetPath(m_clAppVals.m_clMenuPath + "NetworkMessages.txt");
			m_clMessageBox.LoadMessageBox(m_clAppVals.m_dlDevice(), m_clTexM, 
				m_dlInterface, clConfigName,
				clDisplayMess);

			// Applies the stored size to the new box, so a resize that arrived while no box
			// existed still takes effect.
			Resize(m_stResize);
		}
		public void EndMessage()
		{
			Clear();
		}

		public void DisplayMessage(CSpriteManager clSpriteM)
		{
			if (null != m_clMessageBox)
			{
				m_clMessageBox.Render(clSpriteM, clSpriteM.GSprite.Device);
			}
		}
		public void Resize(Size stDims)
		{
			m_stResize = stDims;
			if (null != m_clMessageBox)
			{
				m_clMessageBox.Resize(new Vector2(m_stResize.Width, 
					m_stResize.Height));
			}
		}
		
		/// <summary>
		/// Unlike Resize, this only records the size, and the current box keeps its layout until
		/// the next Resize or RunMessage.
		/// </summary>
		public Size SResizeSize
		{
			set {m_stResize = value;}
		}

		public void Update()
		{
			if (m_clMessageBox != null)
			{
				m_clMessageBox.Update();
			}
		}

		public void Set(CTextureManager clTexM,
			Hexcentric.MiscAppObjs.CAppValues clAppVals, 
			CSoundManager clSoundM, CInputObject clInputM)
		{
			m_clTexM = clTexM;
			m_clSoundM = clSoundM;
			m_clInputM = clInputM;
			m_clAppVals = clAppVals;
		}
		/// <summary>
		/// Disposes the box and drops it, and with no box present it does nothing.
		/// </summary>
		public void Clear()
		{
			if (m_clMessageBox != null)
			{
				m_clMessageBox.Dispose();
				m_clMessageBox = null;
			}
		}
		public CInputObject GInputObject
		{
			get 
			{
				if (m_clMessageBox != null)
				{
					return m_clMessageBox.GSInput;
				}
				return null;
			}
		}
		public CGameApp.DInterfaceFunc SInterface
		{
			set {m_dlInterface = value;}
		}

		public void StoreInput(System.Windows.Forms.Keys eInput)
		{
			if (m_clMessageBox != null)
			{
				m_clMessageBox.StoreInput(eInput);
			}
		}
		
		public bool GRunning
		{
			get{return null == m_clMessageBox;}
		}
		#endregion
	}
}
