// Plain stand-in for Managed DirectX 1.1, written from the game's call sites: it draws and plays nothing.
// This file holds the resources (textures, surfaces, meshes) and the D3DX helpers (TextureLoader, Sprite).
// A file they are asked to load must exist (FileNotFoundException otherwise); its contents are not used,
// except that a mesh takes the materials (face colour, texture file) of a text .x file.
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;

namespace Microsoft.DirectX.Direct3D
{
	public enum SpriteFlags
	{
		AlphaBlend = 0x10
	}

	public enum MeshFlags
	{
		Managed = 0x220
	}

	/// <summary>A surface (the back buffer or a texture level): a handle that holds nothing.</summary>
	public class Surface : IDisposable
	{
		internal Surface()
		{
		}

		public void Dispose()
		{
		}
	}

	/// <summary>Base of the textures: what Device.SetTexture takes.</summary>
	public class BaseTexture : IDisposable
	{
		internal BaseTexture()
		{
		}

		public void Dispose()
		{
		}
	}

	/// <summary>A texture; it keeps nothing of its size or contents.</summary>
	public class Texture : BaseTexture
	{
		public Texture( Device clDevice , int iWidth , int iHeight , int iNumLevels , Usage eUsage , Format eFormat , Pool ePool )
		{
		}

		public Surface GetSurfaceLevel( int iLevel )
		{
			return new Surface();
		}
	}

	/// <summary>Loads textures from files.</summary>
	public static class TextureLoader
	{
		/// <summary>The file must exist; nothing of it is read.</summary>
		public static Texture FromFile( Device clDevice , string clSrcFile )
		{
			if( !File.Exists( clSrcFile ) ) {
				throw new FileNotFoundException( "Texture file not found: " + clSrcFile , clSrcFile );
			}

			// This is 1x1 whatever the file holds, whereas D3DX takes the size from the file.
			return new Texture( clDevice , 1 , 1 , 1 , 0 , Format.A8R8G8B8 , Pool.Managed );
		}
	}

	/// <summary>The D3DX sprite batcher; it keeps its transform and draws nothing.</summary>
	public class Sprite : IDisposable
	{
		private readonly Device m_clDevice;
		private Matrix m_stTransform = Matrix.Identity;

		public Sprite( Device clDevice )
		{
			m_clDevice = clDevice;
		}

		public Device Device
		{
			get { return m_clDevice; }
		}

		public Matrix Transform
		{
			get { return m_stTransform; }
			set { m_stTransform = value; }
		}

		public void Begin( SpriteFlags eFlags )
		{
		}

		public void End()
		{
		}

		/// <summary>Would draw srcRectangle of the texture (Rectangle.Empty: all of it) at position, tinted by color.</summary>
		public void Draw( Texture clSrcTexture , Rectangle stSrcRectangle , Vector3 stCenter , Vector3 stPosition , int iColor )
		{
		}

		public void Dispose()
		{
		}
	}

	/// <summary>A mesh loaded from an .x file; nothing of the file is read, so it has no subsets.</summary>
	public class Mesh : IDisposable
	{
		private Mesh()
		{
		}

		/// <summary>The file must exist; each "Material { r; g; b; a;; ... TextureFilename { "file"; } }" block of a text .x file gives one material.</summary>
		public static Mesh FromFile( string clFilename , MeshFlags eOptions , Device clDevice , out ExtendedMaterial[] aMaterials )
		{
			if( !File.Exists( clFilename ) ) {
				throw new FileNotFoundException( "Mesh file not found: " + clFilename , clFilename );
			}

			string[] aBlocks = Regex.Split( File.ReadAllText( clFilename ) , @"\bMaterial\b[^{]*\{" );
			aMaterials = new ExtendedMaterial[ aBlocks.Length - 1 ];
			for( int i = 1; i < aBlocks.Length; i++ ) {
				MatchCollection aNums = Regex.Matches( aBlocks[ i ] , @"-?[0-9.]+" );
				Material stMaterial = new Material();
				// Only the first four numbers, the diffuse colour, are kept; D3DX also fills
				// power, specular and emissive.
				stMaterial.DiffuseColor = new ColorValue( ParseFloat( aNums[ 0 ] ) , ParseFloat( aNums[ 1 ] ) , ParseFloat( aNums[ 2 ] ) , ParseFloat( aNums[ 3 ] ) );
				aMaterials[ i - 1 ].Material3D = stMaterial;
				Match stTexture = Regex.Match( aBlocks[ i ] , "TextureFilename\\s*\\{\\s*\"([^\"]*)\"" );
				aMaterials[ i - 1 ].TextureFilename = stTexture.Success ? stTexture.Groups[ 1 ].Value : null;
			}
			return new Mesh();
		}

		private static float ParseFloat( Match stNumber )
		{
			return float.Parse( stNumber.Value , System.Globalization.CultureInfo.InvariantCulture );
		}

		public void DrawSubset( int iAttributeID )
		{
		}

		public void Dispose()
		{
		}
	}
}
