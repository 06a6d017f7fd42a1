/*
 * Hosts the game window and main loop on a Form and publishes Direct3D device lifetime and
 * per-frame events to subscribers. Initialize sizes the client area, creates the sound manager and
 * the CD3DWrapper, and hooks the device's lost, reset and disposing events; it then raises
 * DeviceCreated and DeviceReset once. Run attaches an idle handler that calls OnUpdateFrame and
 * then OnRenderFrame while the message queue stays empty. m_bDisableResize holds off OnResize
 * during size changes and while the device is lost, and m_bClosed stops frames once Close has been
 * called.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace Hexcentric
{
	/// <summary>
	/// Summary description for CFramework.
	/// </summary>
	public class CFramework : Form
	{
		public delegate void DeviceDelegate ( Device device );
		public delegate void EmptyDelegate ();

		public event DeviceDelegate DeviceCreated;
		public event DeviceDelegate DeviceReset;
		public event EmptyDelegate DeviceLost;
		public event EmptyDelegate DeviceDestroyed;
		public event DeviceDelegate UpdateFrame;
		public event DeviceDelegate RenderFrame;

		private System.ComponentModel.Container m_clComponents = null;
		private CD3DWrapper						m_clGraphics;
		private CSoundDeviceManager				m_clSoundDeviceM;
		private	bool							m_bDisableResize;
		private bool							m_bClosed;
		private bool							m_bMonoFrameRun;
		private Point							m_stWindowLocation;
		private	Size							m_stWindowSize, m_stFullscreenBuff;
		private	FillMode						m_eFillMode;

		public CFramework()
		{
			InitializeComponent ();
			AutoScale = false;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && ( null != m_clComponents ) ){
				m_clComponents.Dispose ();
			}
			// GDevice is null if Initialize never created the wrapper, so the device is only
			// disposed when one exists.
			if( disposing && ( null != GDevice ) ){
				GDevice.Dispose ();
			}
			if( disposing && ( null != m_clSoundDeviceM ) ){
				m_clSoundDeviceM.Release ();
				m_clSoundDeviceM = null;
			}

			base.Dispose( disposing );
		}

		private void InitializeComponent ()
		{
			//
			// CFramework
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(100, 100);
			this.Name = "CFramework";
			this.Text = "Hexcentric";
		
		}

		public bool Initialize( bool bWindowed, int iWidth, int iHeight )
		{
			// The size comes from what was set earlier through SWindowedscreenSize or
			// SFullscreenSize, so those setters must run before Initialize.
			Size newSize = ( bWindowed ) ? m_stWindowSize : m_stFullscreenBuff ;

			ClientSize = newSize;

			m_clSoundDeviceM = new CSoundDeviceManager ();
			m_clSoundDeviceM.Initialize ( this );

			m_clGraphics = new CD3DWrapper ();
			m_clGraphics.GSBufferDim = newSize;

			// On failure, ShowError closes the form before showing the message.
			if ( !m_clGraphics.Initialize ( bWindowed, this ) ){
				ShowError ( "Unable to initialize Direct3D." );
				return false;
			}

			m_clGraphics.GDevice.DeviceLost      += new System.EventHandler( this.OnLostDevice );
			m_clGraphics.GDevice.DeviceReset     += new System.EventHandler( this.OnResetDevice );
			m_clGraphics.GDevice.Disposing       += new System.EventHandler( this.OnDestroyDevice );

			// The device already exists at this point, so the creation and first reset
			// notifications are raised by hand here; later resets arrive through the device's
			// DeviceReset event.
			OnCreateDevice();
			OnResetDevice( this, null );

			return true;
		}

		public void Run()
		{

			// The idle handler must be attached before Application.Run starts the message loop.
			Application.Idle += new System.EventHandler( this.OnApplicationIdle );
			
			Application.Run( this );
		}

		public new void Close ()
		{
			// This is set before base.Close, so any frame still reached from the idle loop returns
			// early.
			m_bClosed = true;

			base.Close ();
		}

		private void OnCreateDevice()
		{
			if ( null != DeviceCreated ){
				DeviceCreated ( m_clGraphics.GDevice );
			}

		}

		private void OnResetDevice( object sender, EventArgs clEvents )
		{	
			if ( null != DeviceReset ){
				DeviceReset ( m_clGraphics.GDevice );
			}
		}

		private void OnLostDevice( object clSender, EventArgs clEvents )
		{
			if ( null != DeviceLost ){
				DeviceLost ();
			}
		}

		private void OnDestroyDevice( object clSender, EventArgs clEvents )
		{
			if ( null != DeviceDestroyed ){
				DeviceDestroyed ();
			}
		}

		private void OnUpdateFrame()
	    {

			if ( m_bClosed ){
				return;
			}

			if ( null != UpdateFrame ){
				UpdateFrame ( m_clGraphics.GDevice );
			}
		}

		private void OnRenderFrame()
		{
			if ( m_bClosed ){
				return;
			}

			// Don't render while minimized
			if ( FormWindowState.Minimized == WindowState ){
				return;
			}

			// Device is destroyed
			if ( m_clGraphics.GDevice.Disposed ){
				return;
			}

			int hr;

			// Test the cooperative mode
			if ( !m_clGraphics.GDevice.CheckCooperativeLevel ( out hr ) ){
				m_bDisableResize = true;
				// While the device is still lost, the loop sleeps 50 ms and retries on a later
				// frame; otherwise the device can be restored, so Reset rebuilds the parameters
				// and resets it.
				if ( ( uint ) hr == (uint) ResultCode.DeviceLost ){
					System.Threading.Thread.Sleep ( 50 );
					return;
				}
				else{
					try{
						m_clGraphics.Reset ();
					}
					catch ( Microsoft.DirectX.Direct3D.DeviceLostException ){
						System.Threading.Thread.Sleep ( 50 );
						return;
					}
					catch ( System.Exception ex ){
						ShowError ( ex.ToString () );
						return;
					}
				}
			}
			
			m_bDisableResize = false;
			
			// Render the scene
			if ( null != RenderFrame ){
				try {
					RenderFrame ( m_clGraphics.GDevice );
				}
				catch ( DeviceLostException ){
					System.Threading.Thread.Sleep ( 50 );
				}
			}
		}
		
		public void ToggleFullscreen ()
		{
			// This keeps OnResize from resetting the device while the border style and size change
			// below.
			m_bDisableResize = true;
			m_clGraphics.GSWindowed = !m_clGraphics.GSWindowed;
			
			if ( m_clGraphics.GSWindowed ){
				Cursor.Show ();
				FormBorderStyle = FormBorderStyle.Sizable;
			}
			else {
				Cursor.Hide ();
				m_clGraphics.GSBufferDim = m_stFullscreenBuff;
				FormBorderStyle = FormBorderStyle.None;

				// The windowed placement is saved when entering fullscreen, so it can be restored
				// when toggling back.
				m_stWindowLocation = Location;
				m_stWindowSize = ClientSize;
			}

			// Subscribers free device-dependent resources before the Reset that follows.
			OnLostDevice ( this, null );
			
			m_clGraphics.Reset ();
			
			if ( m_clGraphics.GSWindowed ){
				Location = m_stWindowLocation;
				ClientSize = m_stWindowSize;
			}

			m_bDisableResize = false;
			
			// The second Reset runs after the window's location and size are restored, so the
			// windowed back buffer takes the restored client area.
			m_clGraphics.Reset ();

		}

		public void ToggleWireframe ()
		{
			// Any mode other than Solid, including Point, toggles to Solid.
			m_eFillMode = ( FillMode.Solid == m_eFillMode )? FillMode.WireFrame : FillMode.Solid;

			GDevice.RenderState.FillMode = m_eFillMode;
		}

		protected override void OnResize( EventArgs e )
		{

			// Resizing is skipped while toggling or while the device is lost, before Initialize,
			// and when minimized.
			if ( m_bDisableResize ){
				return;
			}

			if ( ( null == m_clGraphics ) || ( FormWindowState.Minimized == WindowState ) ){
				return;
			}

			base.OnResize( e );

			// Reset the backbuffers size to
			// match the size of the window
			m_clGraphics.Reset();
			
			// Update view and render frames
			OnUpdateFrame();
			OnRenderFrame();
		}

		private void OnApplicationIdle( object clSender, EventArgs clEvent )
		{
			
			// Frames keep running until a message arrives; control then returns to the message
			// pump, and Idle fires again once the queue empties.
			while ( ( null != GDevice ) && AppStillIdle ){
				if ( !GDevice.Disposed ){
					OnUpdateFrame ();
					OnRenderFrame ();
				}
			}
		}

		private bool AppStillIdle
		{
			get {
				// Mono has no User32 PeekMessage: run one frame each time the message queue empties,
				// and invalidate the window so that the queue empties again after its paint
				if ( PlatformID.Win32NT != Environment.OSVersion.Platform ){
					// The flag alternates, so calls return true and false in turn: one frame runs,
					// then the loop exits.
					m_bMonoFrameRun = !m_bMonoFrameRun;
					if ( m_bMonoFrameRun ){
						Invalidate ();
					}
					return m_bMonoFrameRun;
				}

				NativeMethods.Message msg;
				// PeekMessage with flag 0 leaves the message in the queue and only reports whether
				// one is waiting.
				return !NativeMethods.PeekMessage( out msg, IntPtr.Zero, 0, 0, 0 );
			}
		}

		public Device GDevice
		{
			get {
				if ( null != m_clGraphics ){
					return m_clGraphics.GDevice;
				}

				return null;
			}
		}

		public CSoundDeviceManager GSoundDeviceM
		{
			get { return m_clSoundDeviceM; }
		}

		public Size SFullscreenSize {
			set { m_stFullscreenBuff = value; }
		}

		public Size SWindowedscreenSize {
			set { m_stWindowSize = value; }
		}

		public Size SFullScreenSizeR
		{
			set {
				
				// An unchanged size does nothing; any new size notifies subscribers that the
				// device is lost and resets the device, even when windowed.
				if ( value == m_stFullscreenBuff ){
					return;
				}

				m_stFullscreenBuff = value;

				// The buffer dimensions change only in fullscreen; in windowed mode the back
				// buffer follows the client area.
				if ( !m_clGraphics.GSWindowed ){

					Cursor.Hide ();
					
					m_clGraphics.GSBufferDim = m_stFullscreenBuff;
					
					FormBorderStyle = FormBorderStyle.None;
				}

				OnLostDevice ( this, null );
				
				m_clGraphics.Reset ();

				m_bDisableResize = false;
			}
		}

		public Size SWindowedScreenSizeR
		{
			set {
				
				if ( value == m_stWindowSize ){
					return;
				}

				m_stWindowSize = value;

				if ( m_clGraphics.GSWindowed ){

					Cursor.Show ();

					FormBorderStyle = FormBorderStyle.Sizable;
				}

				OnLostDevice ( this, null );
				
				m_clGraphics.Reset ();

				// The windowed placement is restored after the reset.
				if ( m_clGraphics.GSWindowed ){
					Location = m_stWindowLocation;
					ClientSize = m_stWindowSize;
				}

				m_bDisableResize = false;
			}
		}
		
		private void ShowError ( string clError )
		{
					
			// Closing first sets m_bClosed, so no further frames run while the message box is
			// open.
			Close ();
			
			MessageBox.Show ( clError , "Error" );
		}

		public Size DisplaySize
		{
			get {
				if ( null != m_clGraphics ){
					// Windowed mode reports the client area, and fullscreen reports the buffer
					// size the wrapper was given.
					if ( m_clGraphics.GSWindowed ){
						return ClientSize;
					}
					
					return m_clGraphics.GFullscreenSize;
				}

				return ClientSize;
			} 
		}

		public FillMode FillMode {
			get { return m_eFillMode; }
			// Any value other than WireFrame, Point or Solid is stored as Solid; this setter only
			// stores the mode and does not change the device render state.
			set { m_eFillMode = ( ( FillMode.WireFrame == value ) || ( FillMode.Point == value ) || ( FillMode.Solid == value ) )? value : FillMode.Solid; }
		}
	}
}
