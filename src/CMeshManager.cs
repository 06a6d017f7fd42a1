/*
 * Keeps a list of loaded X-file meshes and hands them out by index through SMeshID handles.
 * AddStaticXMesh loads a file, prefixed with the optional texture path, into a CStaticMesh and
 * appends it. GetMeshID finds an existing mesh's index by its bare file name, and GetMesh turns a
 * valid ID into a new CMesh wrapper.
 */
using System.Collections;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace Hexcentric
{
    public class CMeshManager
    {

        /// <summary>
        /// A mesh's position in this list is its SMeshID.iInd, so IDs stay valid only while entries
        /// keep their order.
        /// </summary>
        private ArrayList m_clStaticMeshes = new ArrayList(); // Holds ALL static objects

        string m_clTexturePath = null;

        public CMeshManager()
        {
         
        }

        public void Dispose()
        {
            IEnumerator mesh = m_clStaticMeshes.GetEnumerator();

           while(mesh.MoveNext())
            {
                ((CStaticMesh)mesh.Current).Dispose();
            }

           m_clStaticMeshes = null;
        }

        public bool AddStaticXMesh(string clFileName, Device clD3D, CTextureManager clTexManager)
        {
            CStaticMesh clStaticMesh = new CStaticMesh();

            // The path is concatenated directly, so it needs its own trailing separator; a null
            // path leaves the file name unchanged. Files are not checked for duplicates.
            if (clStaticMesh.LoadMesh(m_clTexturePath + clFileName, clD3D, clTexManager))
            {
                if (null == m_clStaticMeshes)
                    m_clStaticMeshes = new ArrayList();

                m_clStaticMeshes.Add(clStaticMesh);
                return true;
            }
            return false;
        }

        public CMesh GetMesh(ref SMeshID stMeshID)
        {
            // Returns null for a non-static-mesh ID or an index outside the list, such as the -1
            // left by a failed lookup.
            if ((stMeshID.eType == EMeshType.STATIC_X_MESH) && (m_clStaticMeshes.Count > stMeshID.iInd) && (-1 < stMeshID.iInd))
            {
                return ((CStaticMesh)m_clStaticMeshes[stMeshID.iInd]).GetMeshData();
            }
            else
            {
                return null;
            }
        }

        public CMesh GetMesh(SMeshID stMeshID)
        {
            if ((stMeshID.eType == EMeshType.STATIC_X_MESH) && (m_clStaticMeshes.Count > stMeshID.iInd) && (-1 < stMeshID.iInd))
            {
                return ((CStaticMesh)m_clStaticMeshes[stMeshID.iInd]).GetMeshData();
            }
            else
            {
                return null;
            }
        }

        public bool GetMeshID(string clFilename, out SMeshID stMeshID)
        {
            if (GetStaticXMeshID(clFilename, out stMeshID))
            {
                // It's a mesh either way, so don't bother loading it again
                return true;
            }

            return false;
        }

        private bool GetStaticXMeshID(string clFileName, out SMeshID stMeshID)
        {
            // If the mesh already lives within the CMeshSystem
            IEnumerator mesh = m_clStaticMeshes.GetEnumerator();
            int iCurrInd = 0;

            // See if the mesh already exists
            while (mesh.MoveNext())
            {

                // Matches against the file name CStaticMesh stores without its directory, so pass
                // the bare name. If a file was added twice, the first match wins.
                if (((CStaticMesh)mesh.Current).IsMesh(clFileName))
                {
                    stMeshID.eType = EMeshType.STATIC_X_MESH;
                    stMeshID.iInd = iCurrInd;

                    return true;
                }

                ++iCurrInd;
            }

            // On a miss, the ID becomes NO_MESH with index -1, which GetMesh rejects.
            stMeshID.iInd = -1;
            stMeshID.eType = EMeshType.NO_MESH;
            return false;
        }

        public string GSTexturePath
        {
            get { return m_clTexturePath; }
            set { m_clTexturePath = value; }
        }
    }
} // Hexcentric
