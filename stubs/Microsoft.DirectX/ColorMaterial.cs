// Plain stand-in for Managed DirectX 1.1, written from the game's call sites: it draws and plays nothing.
// This file holds the colour and material values of Microsoft.DirectX.Direct3D; they only store what the game sets.
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>A colour with float components, 0..1 meaning none..full.</summary>
	public struct ColorValue
	{
		private float m_fRed, m_fGreen, m_fBlue, m_fAlpha;

		public ColorValue( float r , float g , float b ) : this( r , g , b , 1.0f )
		{
		}

		public ColorValue( float r , float g , float b , float a )
		{
			m_fRed = r;
			m_fGreen = g;
			m_fBlue = b;
			m_fAlpha = a;
		}

		/// <summary>Integer components, 0..255 each; alpha is full.</summary>
		public ColorValue( int r , int g , int b ) : this( r / 255.0f , g / 255.0f , b / 255.0f , 1.0f )
		{
		}

		public float Red
		{
			get { return m_fRed; }
			set { m_fRed = value; }
		}

		public float Green
		{
			get { return m_fGreen; }
			set { m_fGreen = value; }
		}

		public float Blue
		{
			get { return m_fBlue; }
			set { m_fBlue = value; }
		}

		/// <summary>32-bit ARGB, each component clamped to 0..1 and scaled to 0..255.</summary>
		public int ToArgb()
		{
			return ( ToByte( m_fAlpha ) << 24 ) | ( ToByte( m_fRed ) << 16 ) | ( ToByte( m_fGreen ) << 8 ) | ToByte( m_fBlue );
		}

		internal static ColorValue FromColor( Color stColor )
		{
			return new ColorValue( stColor.R / 255.0f , stColor.G / 255.0f , stColor.B / 255.0f , stColor.A / 255.0f );
		}

		private static int ToByte( float f )
		{
			if( f <= 0.0f ) {
				return 0;
			}
			if( f >= 1.0f ) {
				return 255;
			}
			return ( int ) ( f * 255.0f + 0.5f );
		}
	}

	/// <summary>A mesh material; the colours are stored and read back, nothing is lit.</summary>
	public struct Material
	{
		private ColorValue m_stDiffuse;
		/// <summary>
		/// Only diffuse and ambient are kept; the library's specular, emissive and sharpness
		/// members are absent here.
		/// </summary>
		private ColorValue m_stAmbient;

		public ColorValue DiffuseColor
		{
			get { return m_stDiffuse; }
			set { m_stDiffuse = value; }
		}

		public Color Diffuse
		{
			get { return Color.FromArgb( m_stDiffuse.ToArgb() ); }
			set { m_stDiffuse = ColorValue.FromColor( value ); }
		}

		public Color Ambient
		{
			get { return Color.FromArgb( m_stAmbient.ToArgb() ); }
			set { m_stAmbient = ColorValue.FromColor( value ); }
		}
	}

	/// <summary>A material as loaded from a mesh file, with the name of its texture.</summary>
	public struct ExtendedMaterial
	{
		private Material m_stMaterial;
		private string m_clTextureFilename;

		public Material Material3D
		{
			get { return m_stMaterial; }
			set { m_stMaterial = value; }
		}

		public string TextureFilename
		{
			get { return m_clTextureFilename; }
			set { m_clTextureFilename = value; }
		}
	}
}
