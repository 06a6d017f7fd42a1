/*
 * Wraps a loaded mesh's materials, textures and Direct3D Mesh. Set copies the material array and
 * texture list, though not the textures inside it, while the Mesh itself stays shared with its
 * source.
 */
using System;
using System.Collections;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
    public class CMesh : IDisposable, System.ICloneable
    {
        private Material[] m_aMaterials = null;
        private ArrayList m_clTextures = null;
        private Mesh m_clMeshData = null;

        public CMesh()
        {
           
        }

        public CMesh(CMesh clCopyMe)
        {
            Set(clCopyMe.m_clTextures, clCopyMe.m_aMaterials, clCopyMe.m_clMeshData);
        }

		public void Set(ArrayList clTextures, Material[] aMaterials, Mesh clMesh)
		{
            m_aMaterials = (Microsoft.DirectX.Direct3D.Material[])aMaterials.Clone();
            m_clTextures = (System.Collections.ArrayList)clTextures.Clone();
			m_clMeshData = clMesh;
		}

        /// <summary>
        /// Only drops references and leaves disposing the shared Mesh to the object that loaded it,
        /// such as CStaticMesh.
        /// </summary>
        public void Dispose()
        {
            m_aMaterials = null;
            m_clTextures = null;
			m_clMeshData = null;
        }

        public Material[] Materials
        {
            get
            {
                return m_aMaterials;
            }
        }

        public ArrayList Textures
        {
            get
            {
                return m_clTextures;
            }
        }  

		public Mesh MeshData
		{
			get
			{
				return m_clMeshData;
			}
		}

        /// <summary>
        /// Goes through the copy constructor, so the clone shares the Mesh and gets its own copies
        /// of the lists.
        /// </summary>
        public Object Clone()
        {
            return new CMesh(this);
        }

    }

} // Hexcentric
