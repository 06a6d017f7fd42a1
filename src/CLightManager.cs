using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// Collects up to GMaxNumLights lights (the hardware's MaxActiveLights) and hands them to the device.
	/// </summary>
	public class CLightManager
	{
		private struct SDirLight
		{
			public Vector3 stPos, stDir;
			public Color stColor;
			public float fRange;
		}

		private ArrayList	m_clLights = new ArrayList ();	// SDirLight
		private int			m_iMaxLights;

		public CLightManager ()
		{
		}

		public void CalcMaxLights ()
		{
			m_iMaxLights = Manager.GetDeviceCaps ( 0, DeviceType.Hardware ).MaxActiveLights;
		}

		public int GMaxNumLights {
			get { return m_iMaxLights; }
		}

		public void Clear ()
		{
			m_clLights.Clear ();
		}

		/// <summary>
		/// Adds a directional light of colour stColor times fIntensity; ignored once GMaxNumLights are stored.
		/// </summary>
		public void AddDirectionalLight ( ref Vector3 rPos, ref Vector3 rDir, Color stColor, float fIntensity, float fRange )
		{
			if ( m_clLights.Count >= m_iMaxLights )
				return;

			SDirLight stLight = new SDirLight ();
			stLight.stPos = rPos;
			stLight.stDir = rDir;
			stLight.stColor = Color.FromArgb ( stColor.A, Math.Min ( 255, ( int )( stColor.R * fIntensity ) ),
				Math.Min ( 255, ( int )( stColor.G * fIntensity ) ), Math.Min ( 255, ( int )( stColor.B * fIntensity ) ) );
			stLight.fRange = fRange;
			m_clLights.Add ( stLight );
		}

		/// <summary>
		/// Sets and enables the stored lights on the device and disables the rest of its GMaxNumLights lights.
		/// </summary>
		public void SetLights ( Device clD3D )
		{
			for ( int i = 0; i < m_iMaxLights; ++i ) {
				Light clLight = clD3D.Lights[ i ];
				clLight.Enabled = ( i < m_clLights.Count );
				if ( clLight.Enabled ) {
					SDirLight stLight = ( SDirLight )m_clLights[ i ];
					clLight.Type = LightType.Directional;
					clLight.Position = stLight.stPos;
					clLight.Direction = stLight.stDir;
					clLight.Diffuse = stLight.stColor;
					clLight.Range = stLight.fRange;
				}
				clLight.Update ();
			}
		}
	}
}
