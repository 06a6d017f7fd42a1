/*
 * Loads one mesh from an X file with Direct3D and keeps its materials plus a parallel list of
 * textures obtained through CTextureManager. GetMeshData packages these into a CMesh that shares
 * the Mesh object. IsMesh lets CMeshManager find an already loaded mesh by file name.
 */
using System;
using System.IO;
using System.Collections;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using Hexcentric;

namespace Hexcentric
{
    public class CStaticMesh : IDisposable
    {
        private ArrayList m_clTextures = null;
        private ArrayList m_clTextureFiles = null;

        private Material[] m_aMaterials = null;
        private Mesh m_clMeshData = null;
        private string m_clFileName = null;

        public CStaticMesh()
        {
        }

        public void Dispose()
        {
            m_clTextureFiles = null;
            m_clTextures = null;
            m_aMaterials = null;

            if (null != m_clMeshData)
            {
                m_clMeshData.Dispose();
                m_clMeshData = null;
            }
        }

        public bool LoadMesh(string clFileName, Device clD3D, CTextureManager clTexManager)
        {
            // Releases any mesh from an earlier load so the same object can be loaded again.
            Dispose();

            ExtendedMaterial[] aMeshMaterials;

            m_clMeshData = Mesh.FromFile(clFileName, MeshFlags.Managed, clD3D, out aMeshMaterials);

            // Load the materials and textures

            m_aMaterials = new Material[aMeshMaterials.Length];
            m_clTextureFiles = new ArrayList();
            m_clTextures = new ArrayList();

            for (int i = 0; i < aMeshMaterials.Length; i++)
            {
                Material stCurrMat = aMeshMaterials[i].Material3D;
                // Ambient is set to the diffuse colour so ambient light tints the mesh in its own
                // colour.
                stCurrMat.Ambient = stCurrMat.Diffuse;
                m_aMaterials[i] = stCurrMat;

                // Set the texture
                clTexManager.AddTexture(aMeshMaterials[i].TextureFilename, clD3D, true);
                // Texture names and textures are added in material order, so index i of each list
                // matches material i.
                m_clTextureFiles.Add(aMeshMaterials[i].TextureFilename);
                m_clTextures.Add(clTexManager.GetTexture(aMeshMaterials[i].TextureFilename));
            }

            // Only the file name part is kept, so IsMesh ignores any path prefix that was passed
            // in.
            m_clFileName = Path.GetFileName(clFileName);

            return true;

        }

        public  CMesh GetMeshData()
        {
            if (null == m_clMeshData)
            {
                return null;
            }
            else
            {
                // Returns a new wrapper on each call. CMesh.Set copies the material array and
                // texture list but shares the Mesh.
                CMesh clMesh = new CMesh();
                clMesh.Set(m_clTextures, m_aMaterials, m_clMeshData);
                return clMesh;
            }
        }

        public  bool IsMesh(string clFileName)
        {
            // Exact, case-sensitive string comparison.
            if(clFileName == m_clFileName)
                return true;

            return false;
        }
    }

}
