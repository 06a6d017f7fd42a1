/*
 * Creates and resets a Direct3D device on the first adapter for a given window, either windowed or
 * fullscreen. Initialize records the mode and the window, reads the adapter's current display mode
 * and hardware caps, picks vertex processing flags, then calls BuildPresentParameters and creates
 * the device. Reset rebuilds the same parameters from the current windowed flag and buffer size
 * before resetting the device. GSWindowed and GSBufferDim must be set before Initialize or Reset,
 * since BuildPresentParameters reads them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for D3DWrapper.
	/// </summary>
	public class CD3DWrapper
	{
		private Device									m_clDevice = null;
		private PresentParameters						m_clPP = null;
		private Caps									m_stCaps;
		private Control									m_clRenderWindow = null;
		private DisplayMode								m_stDisplayMode;
		private bool									m_bWindowed;
		private Size									m_stBufferDim;

		public CD3DWrapper()
		{
		}

		public bool Initialize ( bool bWindowed, Control clControl ){
			m_bWindowed = bWindowed;
			m_clRenderWindow = clControl;
			
			// Windowed mode later reuses this format for the back buffer, so it has to be read
			// before BuildPresentParameters runs.
			m_stDisplayMode = Manager.Adapters [ 0 ].CurrentDisplayMode;
			m_stCaps =  Manager.GetDeviceCaps ( 0, DeviceType.Hardware );

			CreateFlags eCreateFlags;

			if ( m_stCaps.DeviceCaps.SupportsHardwareTransformAndLight ){
				eCreateFlags = CreateFlags.HardwareVertexProcessing;
			}
			else {
				eCreateFlags = CreateFlags.SoftwareVertexProcessing;
			}

			// A pure device is requested only together with hardware vertex processing; with
			// software processing the flag is left off.
			if ( m_stCaps.DeviceCaps.SupportsPureDevice && ( ( eCreateFlags & CreateFlags.HardwareVertexProcessing ) != 0 ) ){
				eCreateFlags |= CreateFlags.PureDevice;
			}

			// Returns false without creating a device when no depth format is supported.
			if ( !BuildPresentParameters () ){
				return false;
			}

			try {
				m_clDevice = new Device ( 0, DeviceType.Hardware, m_clRenderWindow, eCreateFlags, m_clPP );
			}
			catch ( DirectXException ){
				return false;
			}

			// Cancelling the automatic resize keeps the back buffer at its size until Reset is
			// called with new parameters.
			m_clDevice.DeviceResizing += new System.ComponentModel.CancelEventHandler ( this.CancelResize );

			return true;
		}

		public bool BuildPresentParameters ()
		{
			m_clPP = new PresentParameters ();

			// Windowed mode uses the desktop format, while fullscreen always uses 32-bit X8R8G8B8.
			Format eFormat = ( m_bWindowed )? m_stDisplayMode.Format : Format.X8R8G8B8;

			// Depth formats are tried in the order D24S8, D24X8, D16, and the first supported one
			// wins; false means none fit.
			if ( Manager.CheckDeviceFormat ( 0, DeviceType.Hardware, eFormat, 
											 Usage.DepthStencil, ResourceType.Surface, DepthFormat.D24S8 ) ){
				m_clPP.AutoDepthStencilFormat = DepthFormat.D24S8;
			} else {
				// try another depth buffer format
				if ( Manager.CheckDeviceFormat ( 0, DeviceType.Hardware, eFormat, 
												 Usage.DepthStencil, ResourceType.Surface, DepthFormat.D24X8 ) ){
					m_clPP.AutoDepthStencilFormat = DepthFormat.D24X8;
				}
				else {
					if ( Manager.CheckDeviceFormat ( 0, DeviceType.Hardware, eFormat, 
													 Usage.DepthStencil, ResourceType.Surface, DepthFormat.D16 ) ){
						m_clPP.AutoDepthStencilFormat = DepthFormat.D16;
					} else {
						return false;
					}
				}
			}

			// In windowed mode, zero width and height make the device take the window's client
			// size; fullscreen uses GSBufferDim.
			m_clPP.BackBufferWidth			= ( m_bWindowed )? 0 : m_stBufferDim.Width;
			m_clPP.BackBufferHeight			= ( m_bWindowed )? 0 : m_stBufferDim.Height;
			m_clPP.BackBufferFormat			= eFormat;
			m_clPP.BackBufferCount			= 1;
			m_clPP.MultiSample				= MultiSampleType.None;
			m_clPP.MultiSampleQuality		= 0;
			m_clPP.SwapEffect				= SwapEffect.Discard;
			m_clPP.DeviceWindow				= m_clRenderWindow;
			m_clPP.Windowed					= m_bWindowed;
			m_clPP.EnableAutoDepthStencil	= true;
			m_clPP.PresentFlag				= PresentFlag.DiscardDepthStencil;
			// Fullscreen uses the desktop refresh rate, and windowed mode presents immediately
			// without waiting for vertical sync.
			m_clPP.FullScreenRefreshRateInHz=( m_bWindowed )? 0 : m_stDisplayMode.RefreshRate;
			m_clPP.PresentationInterval		=( m_bWindowed )? PresentInterval.Immediate : PresentInterval.Default;

			return true;
		}

		public void Reset()
		{
			// Does nothing before Initialize has created a device.
			if ( null != m_clDevice ){
				if ( !BuildPresentParameters() ){
					throw new Exception ("Unable to reset the device." );
				}

				m_clDevice.Reset (  new PresentParameters [] { m_clPP } );
			}
		}

		private void CancelResize(object sender, System.ComponentModel.CancelEventArgs e) {
			e.Cancel = true;
		}

		public bool GSWindowed {
			get {
				return m_bWindowed;
			}
			set {
				m_bWindowed = value;
			}
		}
		public Device GDevice{
			get {
				return m_clDevice;
			}
		}

		/// <summary>
		/// Returns the same stored size as GSBufferDim.
		/// </summary>
		public Size GFullscreenSize {
			get { return m_stBufferDim; }
		}
		
		public Size GSBufferDim{
			set { m_stBufferDim = value; }
			get { return m_stBufferDim; }
		}

	}
}
