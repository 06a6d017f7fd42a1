/*
 * Holds one DirectSound device: Initialize creates it bound to a window control, GDevice hands it
 * out for creating buffers, and Release disposes it.
 */
using Microsoft.DirectX.DirectSound; 
using System.Windows.Forms;


namespace Hexcentric
{
	public class CSoundDeviceManager
	{
		private Device m_clDevice = null;

		public CSoundDeviceManager()
		{
		}

		public void Initialize(Control clControl)
		{
			m_clDevice = new Device();
			m_clDevice.SetCooperativeLevel(clControl, CooperativeLevel.Priority);
		}

		public void Release()
		{
			// Call only after Initialize, since the field starts null.
			m_clDevice.Dispose();
			m_clDevice = null;
		}

		public Device GDevice
		{
			get
			{
				return m_clDevice;
			}
		}

		public CSoundDeviceManager GSoundDeviceManager
		{
			get
			{
				return this;
			}
		}
	}
}
