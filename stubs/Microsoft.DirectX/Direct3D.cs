// Plain stand-in for Managed DirectX 1.1, written from the game's call sites: it draws and plays nothing.
// This file holds the Direct3D device, its state objects, the adapter queries and the enums the game names.
// The device keeps what the game sets and reads back (transforms, render and texture states, lights, material);
// it never fails and is never lost.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	#region Enums

	public enum DeviceType
	{
		Hardware = 1
	}

	[Flags]
	public enum CreateFlags
	{
		PureDevice = 0x10,
		SoftwareVertexProcessing = 0x20,
		HardwareVertexProcessing = 0x40
	}

	public enum Format
	{
		A8R8G8B8 = 21,
		X8R8G8B8 = 22
	}

	public enum DepthFormat
	{
		D24S8 = 75,
		D24X8 = 77,
		D16 = 80
	}

	[Flags]
	public enum Usage
	{
		RenderTarget = 0x1,
		DepthStencil = 0x2
	}

	public enum ResourceType
	{
		Surface = 1
	}

	public enum Pool
	{
		Default = 0,
		Managed = 1
	}

	public enum MultiSampleType
	{
		None = 0
	}

	public enum SwapEffect
	{
		Discard = 1
	}

	[Flags]
	public enum PresentFlag
	{
		DiscardDepthStencil = 0x2
	}

	public enum PresentInterval
	{
		Default = 0,
		Immediate = int.MinValue
	}

	[Flags]
	public enum ClearFlags
	{
		Target = 0x1,
		ZBuffer = 0x2
	}

	public enum FillMode
	{
		Point = 1,
		WireFrame = 2,
		Solid = 3
	}

	public enum Blend
	{
		One = 2,
		SourceAlpha = 5
	}

	public enum TextureArgument
	{
		Diffuse = 0,
		TextureColor = 2,
		TFactor = 3
	}

	public enum TextureOperation
	{
		Modulate = 4,
		Add = 7
	}

	public enum BackBufferType
	{
		Mono = 0
	}

	public enum LightType
	{
		Directional = 3
	}

	/// <summary>HRESULTs; unsigned so that the game's (uint) cast of a member is a plain constant.</summary>
	public enum ResultCode : uint
	{
		Success = 0,
		DeviceLost = 0x88760868
	}

	#endregion

	#region Adapter and capability queries

	public struct DisplayMode
	{
		private Format m_eFormat;
		private int m_iRefreshRate;

		public Format Format
		{
			get { return m_eFormat; }
			set { m_eFormat = value; }
		}

		public int RefreshRate
		{
			get { return m_iRefreshRate; }
			set { m_iRefreshRate = value; }
		}
	}

	public struct DeviceCaps
	{
		private bool m_bHardwareTnL, m_bPureDevice;

		internal DeviceCaps( bool bHardwareTnL , bool bPureDevice )
		{
			m_bHardwareTnL = bHardwareTnL;
			m_bPureDevice = bPureDevice;
		}

		public bool SupportsHardwareTransformAndLight
		{
			get { return m_bHardwareTnL; }
		}

		public bool SupportsPureDevice
		{
			get { return m_bPureDevice; }
		}
	}

	/// <summary>What the stand-in "hardware" offers: hardware T&amp;L, a pure device, 8 lights.</summary>
	public struct Caps
	{
		private DeviceCaps m_stDeviceCaps;
		private int m_iMaxActiveLights;

		internal static Caps Default
		{
			get
			{
				Caps stCaps = new Caps();
				stCaps.m_stDeviceCaps = new DeviceCaps( true , true );
				stCaps.m_iMaxActiveLights = 8;
				return stCaps;
			}
		}

		public DeviceCaps DeviceCaps
		{
			get { return m_stDeviceCaps; }
		}

		public int MaxActiveLights
		{
			get { return m_iMaxActiveLights; }
		}
	}

	public class AdapterInformation
	{
		internal AdapterInformation()
		{
		}

		/// <summary>The desktop mode: X8R8G8B8 at 60 Hz.</summary>
		public DisplayMode CurrentDisplayMode
		{
			get
			{
				// A fixed mode, unlike the real property, which reports the desktop's actual
				// format and refresh rate.
				DisplayMode stMode = new DisplayMode();
				stMode.Format = Format.X8R8G8B8;
				stMode.RefreshRate = 60;
				return stMode;
			}
		}
	}

	public class AdapterListCollection
	{
		private readonly AdapterInformation m_clDefault = new AdapterInformation();

		internal AdapterListCollection()
		{
		}

		/// <summary>One adapter, number 0.</summary>
		public AdapterInformation this[ int iAdapter ]
		{
			// The adapter number is ignored, and every number gives the same object. The real
			// collection gives the adapter with that number.
			get { return m_clDefault; }
		}
	}

	public static class Manager
	{
		private static readonly AdapterListCollection m_clAdapters = new AdapterListCollection();

		public static AdapterListCollection Adapters
		{
			get { return m_clAdapters; }
		}

		public static Caps GetDeviceCaps( int iAdapter , DeviceType eType )
		{
			// Fixed caps, whatever the adapter or device type: hardware transform and lighting, a
			// pure device, and 8 lights. The real call reports what the installed hardware
			// supports.
			return Caps.Default;
		}

		/// <summary>Every format is accepted.</summary>
		public static bool CheckDeviceFormat( int iAdapter , DeviceType eType , Format eAdapterFormat , Usage eUsage , ResourceType eResourceType , DepthFormat eCheckFormat )
		{
			// Always true, unlike Direct3D, which reports whether the adapter can use that depth
			// format.
			return true;
		}
	}

	#endregion

	#region Device and its state

	public class PresentParameters
	{
		public DepthFormat AutoDepthStencilFormat;
		public int BackBufferWidth;
		public int BackBufferHeight;
		public Format BackBufferFormat;
		public int BackBufferCount;
		public MultiSampleType MultiSample;
		public int MultiSampleQuality;
		public SwapEffect SwapEffect;
		public Control DeviceWindow;
		public bool Windowed;
		public bool EnableAutoDepthStencil;
		public PresentFlag PresentFlag;
		public int FullScreenRefreshRateInHz;
		public PresentInterval PresentationInterval;

		public PresentParameters()
		{
		}
	}

	/// <summary>The world, view and projection matrices; all start as the identity.</summary>
	public class Transforms
	{
		private Matrix m_stWorld = Matrix.Identity;
		private Matrix m_stView = Matrix.Identity;
		private Matrix m_stProjection = Matrix.Identity;

		internal Transforms()
		{
		}

		public Matrix World
		{
			get { return m_stWorld; }
			set { m_stWorld = value; }
		}

		public Matrix View
		{
			get { return m_stView; }
			set { m_stView = value; }
		}

		public Matrix Projection
		{
			get { return m_stProjection; }
			set { m_stProjection = value; }
		}
	}

	/// <summary>The render states the game sets, with Direct3D's defaults.</summary>
	public class RenderStateManager
	{
		private bool m_bLighting = true;
		private Color m_stAmbient = Color.FromArgb( 0 , 0 , 0 , 0 );
		private FillMode m_eFillMode = FillMode.Solid;
		private bool m_bAlphaBlendEnable = false;
		private Blend m_eSourceBlend = Blend.One;
		/// <summary>
		/// Left at 0, which matches no member of Blend here. Direct3D's default destination blend
		/// is Zero.
		/// </summary>
		private Blend m_eDestinationBlend;
		private int m_iTextureFactor = -1;

		internal RenderStateManager()
		{
		}

		public bool Lighting
		{
			get { return m_bLighting; }
			set { m_bLighting = value; }
		}

		public Color Ambient
		{
			get { return m_stAmbient; }
			set { m_stAmbient = value; }
		}

		public FillMode FillMode
		{
			get { return m_eFillMode; }
			set { m_eFillMode = value; }
		}

		public bool AlphaBlendEnable
		{
			get { return m_bAlphaBlendEnable; }
			set { m_bAlphaBlendEnable = value; }
		}

		public Blend SourceBlend
		{
			get { return m_eSourceBlend; }
			set { m_eSourceBlend = value; }
		}

		public Blend DestinationBlend
		{
			get { return m_eDestinationBlend; }
			set { m_eDestinationBlend = value; }
		}

		public int TextureFactor
		{
			get { return m_iTextureFactor; }
			set { m_iTextureFactor = value; }
		}
	}

	/// <summary>The texture stage states the game sets, for one stage.</summary>
	public class TextureStateManager
	{
		private TextureOperation m_eColorOperation = TextureOperation.Modulate;
		private TextureArgument m_eColorArgument1 = TextureArgument.TextureColor;
		private TextureArgument m_eColorArgument2 = TextureArgument.Diffuse;
		private TextureArgument m_eAlphaArgument1 = TextureArgument.TextureColor;

		internal TextureStateManager()
		{
		}

		public TextureOperation ColorOperation
		{
			get { return m_eColorOperation; }
			set { m_eColorOperation = value; }
		}

		public TextureArgument ColorArgument1
		{
			get { return m_eColorArgument1; }
			set { m_eColorArgument1 = value; }
		}

		public TextureArgument ColorArgument2
		{
			get { return m_eColorArgument2; }
			set { m_eColorArgument2 = value; }
		}

		public TextureArgument AlphaArgument1
		{
			get { return m_eAlphaArgument1; }
			set { m_eAlphaArgument1 = value; }
		}
	}

	/// <summary>The 8 texture stages.</summary>
	public class TextureStateManagerCollection
	{
		private readonly TextureStateManager[] m_aStages = new TextureStateManager[ 8 ];

		internal TextureStateManagerCollection()
		{
			for( int i = 0; i < m_aStages.Length; i++ ) {
				// Every stage starts at Modulate here. In Direct3D only stage 0 does, and stages 1
				// to 7 start with colour operations disabled.
				m_aStages[ i ] = new TextureStateManager();
			}
		}

		public TextureStateManager this[ int iStage ]
		{
			get { return m_aStages[ iStage ]; }
		}
	}

	/// <summary>One light; the values are stored, nothing is lit.</summary>
	public class Light
	{
		private LightType m_eType = LightType.Directional;
		private Vector3 m_stPosition;
		private Vector3 m_stDirection = new Vector3( 0.0f , 0.0f , 1.0f );
		private Color m_stDiffuse = Color.White;
		private float m_fRange;
		private bool m_bEnabled;

		internal Light()
		{
		}

		public LightType Type
		{
			get { return m_eType; }
			set { m_eType = value; }
		}

		public Vector3 Position
		{
			get { return m_stPosition; }
			set { m_stPosition = value; }
		}

		public Vector3 Direction
		{
			get { return m_stDirection; }
			set { m_stDirection = value; }
		}

		public Color Diffuse
		{
			get { return m_stDiffuse; }
			set { m_stDiffuse = value; }
		}

		public float Range
		{
			get { return m_fRange; }
			set { m_fRange = value; }
		}

		public bool Enabled
		{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
		}

		/// <summary>Hands the light to the device; the values are already kept, so nothing more happens.</summary>
		public void Update()
		{
		}
	}

	/// <summary>The device's lights, made on first use of an index.</summary>
	public class LightsCollection
	{
		private readonly System.Collections.Generic.List<Light> m_clLights = new System.Collections.Generic.List<Light>();

		internal LightsCollection()
		{
		}

		public Light this[ int iIndex ]
		{
			get
			{
				while( m_clLights.Count <= iIndex ) {
					m_clLights.Add( new Light() );
				}
				return m_clLights[ iIndex ];
			}
		}
	}

	/// <summary>
	/// The Direct3D device. It draws nothing. Reset raises DeviceReset; Dispose raises Disposing.
	/// </summary>
	public class Device : IDisposable
	{
		private readonly Transforms m_clTransform = new Transforms();
		private readonly RenderStateManager m_clRenderState = new RenderStateManager();
		private readonly TextureStateManagerCollection m_clTextureState = new TextureStateManagerCollection();
		private readonly LightsCollection m_clLights = new LightsCollection();
		private Material m_stMaterial;
		private readonly Surface m_clBackBuffer = new Surface();
		private bool m_bDisposed;

		// DeviceLost and DeviceResizing are never raised: the stand-in is never lost and never resizes its buffers by itself.
#pragma warning disable 0067
		public event EventHandler DeviceLost;
		public event CancelEventHandler DeviceResizing;
#pragma warning restore 0067
		public event EventHandler Disposing;
		public event EventHandler DeviceReset;

		/// <summary>
		/// All arguments are ignored and nothing can fail, whereas the real constructor creates a
		/// device on the window and throws when it cannot.
		/// </summary>
		public Device( int iAdapter , DeviceType eDeviceType , Control clRenderWindow , CreateFlags eBehaviorFlags , params PresentParameters[] aPresentationParameters )
		{
		}

		public bool Disposed
		{
			get { return m_bDisposed; }
		}

		public void Dispose()
		{
			if( !m_bDisposed && null != Disposing )
			{
				Disposing( this , EventArgs.Empty );
			}
			m_bDisposed = true;
		}

		public Transforms Transform
		{
			get { return m_clTransform; }
		}

		public RenderStateManager RenderState
		{
			get { return m_clRenderState; }
		}

		public TextureStateManagerCollection TextureState
		{
			get { return m_clTextureState; }
		}

		public LightsCollection Lights
		{
			get { return m_clLights; }
		}

		public Material Material
		{
			get { return m_stMaterial; }
			set { m_stMaterial = value; }
		}

		/// <summary>The device is never lost: true, with result 0.</summary>
		public bool CheckCooperativeLevel( out int iResult )
		{
			iResult = ( int ) ResultCode.Success;
			return true;
		}

		/// <summary>Raises DeviceReset.</summary>
		public void Reset( params PresentParameters[] aPresentationParameters )
		{
			// The presentation parameters are ignored. A real reset rebuilds the back buffer from
			// them.
			EventHandler dlReset = DeviceReset;
			if( null != dlReset ) {
				dlReset( this , EventArgs.Empty );
			}
		}

		public void Clear( ClearFlags eFlags , Color stColor , float fZ , int iStencil )
		{
		}

		public void BeginScene()
		{
		}

		public void EndScene()
		{
		}

		public void Present()
		{
		}

		public void SetTexture( int iStage , BaseTexture clTexture )
		{
		}

		public Surface GetBackBuffer( int iSwapChain , int iBackBuffer , BackBufferType eType )
		{
			// Always the same surface, whatever swap chain or buffer index is asked for.
			return m_clBackBuffer;
		}

		public void SetRenderTarget( int iIndex , Surface clRenderTarget )
		{
		}
	}

	#endregion
}
