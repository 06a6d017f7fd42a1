using System;
using System.Collections;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// Loads each texture file once (GSTexturePath + name) and hands it out by name.
	/// </summary>
	public class CTextureManager
	{
		private string m_clTexturePath = "";
		private Hashtable m_clTextures = new Hashtable();

		public CTextureManager()
		{
		}

		public string GSTexturePath
		{
			get
			{
				return m_clTexturePath;
			}
			set
			{
				m_clTexturePath = value;
			}
		}

		/// <summary>
		/// Loads the file unless a texture of that name is already held; a null or empty name (a mesh material without a texture) is skipped.
		/// </summary>
		public void AddTexture(string clFileName, Device clD3D, bool bFlag)
		{
			// bFlag is unused (true from fonts, sprites, skybox, meshes; false from CBaseSetupRunMode and CObjData).
			if (String.IsNullOrEmpty(clFileName) || m_clTextures.ContainsKey(clFileName))
			{
				return;
			}

			CTexture clTex = new CTexture();
			// No separator is added, so GSTexturePath must end in one: "Data\" + "Title.bmp".
			clTex.GTexture = TextureLoader.FromFile(clD3D, m_clTexturePath + clFileName);
			// Names are compared case-sensitively, so "title.bmp" and "Title.bmp" are loaded
			// twice.
			m_clTextures.Add(clFileName, clTex);
		}

		/// <summary>
		/// Returns the texture loaded under this name, or null.
		/// </summary>
		public CTexture GetTexture(string clFileName)
		{
			if (String.IsNullOrEmpty(clFileName))
			{
				return null;
			}

			// A name never added gives null, as the Hashtable indexer does for a missing key.
			return (CTexture)m_clTextures[clFileName];
		}

		/// <summary>
		/// Frees every texture; the manager stays usable (same path, no textures).
		/// </summary>
		public void Dispose()
		{
			foreach (CTexture clTex in m_clTextures.Values)
			{
				if (null != clTex.GTexture)
				{
					clTex.GTexture.Dispose();
					clTex.GTexture = null;
				}
			}
			// This is cleared after the loop because removing entries while Values is enumerated
			// would throw.
			m_clTextures.Clear();
		}
	}
}
