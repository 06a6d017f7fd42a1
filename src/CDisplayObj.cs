/**
 * @file CDisplayObj.cs
 * @version 1.0
 * @date 8/16/2005
 * 
 * @brief Holds data needed to draw objects to the screen.
 */

#region Using directives

using System;
using System.Collections;
using System.Windows.Forms;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;

#endregion

namespace Hexcentric
{
    /// @par Overview
    /// The CDisplayObj class represents anything that can be drawn.
    /// All display objects should handle their own rendering and 
    /// setting of direct3d state so that the caller is completely 
    /// ignorant of what it may be drawing.
    /// 
    /// A class for holding display information for any object that
    /// may be in the game.
    /// @date 8/16/05
    public class CDisplayObj : IDisposable, ICloneable
    {
       #region Data Members

        /// The mesh that contains the data needed to render it.
        /// 
        /// @brief Holds nust that is needed to render an object.
        /// @date 8/16/2005
        private CMesh m_clMesh = null;

        /// Transformation information that is applied after the object is rendered.
        /// 
        /// @brief A transform that is applied after an object is rendered.
        /// @date 8/16/2005
        private CTransform m_clTransform = null;
       #endregion

       #region Methods

       #region Constructors and Destructors
        /// @brief Base display object.
        /// @date 8/16/2005
        public CDisplayObj()
        {
            m_clTransform =
                new CTransform();
        }

        /// @brief Copy constructor.
        /// @date 8/16/2005
        public CDisplayObj(CDisplayObj clCopyMe)
        {
            // The transform is cloned and not shared, so moving the copy leaves the original in
            // place.
            m_clTransform =
                (CTransform)clCopyMe.m_clTransform.Clone();

            // A missing mesh stays missing, and a present one is cloned rather than shared.
            m_clMesh = (null == clCopyMe.m_clMesh) ? null :
                (CMesh)clCopyMe.m_clMesh.Clone();
        }

        /// @brief Destruct the display object.
        /// @date 8/16/2005
        public void Dispose()
        {
            // This only drops the reference. The transform is kept, and a disposed object renders
            // nothing, because Render checks for a null mesh.
            m_clMesh = null;
        }
#endregion

        /// @brief Set a display mesh and texture.
        /// @date 8/16/2005
        public void SetMesh(CMesh clMesh)
        {
            // The mesh is kept by reference, so texture and material changes through this object
            // act on the given mesh.
            m_clMesh = clMesh;
        }


        /// @brief Render the mesh.
        /// @date 8/16/2005
        private bool RenderMesh(Microsoft.DirectX.Direct3D.Device clD3D)
        {
            // Callers have already checked m_clMesh for null. Materials and Textures are used as
            // parallel lists indexed by subset.
            Material[] stMatArr = m_clMesh.Materials;
            ArrayList clTexArr = m_clMesh.Textures;
            Mesh clMeshData = m_clMesh.MeshData;

            //probably didn't get loaded correctly
            if (null == clMeshData)
            {
                return false;
            }

            // Any failure, such as a short texture list or a null texture entry, returns false.
            // Subsets drawn before the failure stay drawn.
            try
            {
                CTexture clLastTex = null;

                //only set a texture when it changes, to reduce the number
                //of texture state changes on the Direct3D Device.
                for (int i = 0; i < stMatArr.Length; ++i)
                {
                    clD3D.Material = stMatArr[i];

                    CTexture clTex = (CTexture)clTexArr[i];

                    // This is a reference comparison, so equal textures held in separate CTexture
                    // objects still cause a state change.
                    if (clLastTex != clTex)
                    {
                        clD3D.SetTexture(0, clTex.GTexture);
                        clLastTex = clTex;
                    }
                    clMeshData.DrawSubset(i);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// @brief Render a non-local transformed mesh and texture.
        /// @date 8/16/2005
        public bool Render(Microsoft.DirectX.Direct3D.Device clD3D)
        {
            if (null == clD3D
                || m_clMesh == null)
            {
                // A false result leaves the device's World transform untouched.
                return false;
            }

            //apply the object transform
            clD3D.Transform.World = m_clTransform.Transform;


            return (RenderMesh(clD3D));
        }

        /// @brief Render with a transform that is separate from the object transform.
        public bool Render(CTransform clTransform, Microsoft.DirectX.Direct3D.Device clD3D)
        {
            if (null == clD3D
                || m_clMesh == null)
            {
                return false;
            }

            // apply combined transforms
            clD3D.Transform.World =
                m_clTransform.Transform * clTransform.Transform;

            return RenderMesh(clD3D);
        }
        /// @brief Render with a transformation that is applied after the object transform.
        public bool Render(Microsoft.DirectX.Matrix stTransform, Microsoft.DirectX.Direct3D.Device clD3D)
        {
            if (null == clD3D
                || m_clMesh == null)
            {
                return false;
            }

            //Apply combined transforms
            clD3D.Transform.World =
                m_clTransform.Transform * stTransform;

            return RenderMesh(clD3D);
        }

        /// @brief Clone the display object.
        /// @date 8/16/2005
        public object Clone()
        {
            return new CDisplayObj(this);
        }
        #endregion

        #region Properties

        /// @brief Get/Set the transformation data to be applied to the mesh.
        /// @date 8/16/2005
        public CTransform Transform
        {
            get
            {
                return m_clTransform;
            }
            set
            {
                // Values are copied into the existing transform, so references others hold to it
                // stay valid.
                m_clTransform.Copy(value);
            }
        }
        /// @brief Set one of the meshes colors.
        /// @date 8/16/2005
        public void SetColor(int iMInd, ColorValue stColor)
        {
            if (null == m_clMesh)
                return;

            Material[] stMatArr = m_clMesh.Materials;

            if (null == stMatArr)
                return;

            if (iMInd < 0 || iMInd >= stMatArr.Length)
                return;

            // Material is a struct, so the copy must be written back for the colour change to
            // reach the array.
            Material stMat = stMatArr[iMInd];
            stMat.DiffuseColor = stColor;
            stMatArr[iMInd] = stMat;
        }

        /// @brief Set one of the meshes materials.
        /// @date 8/16/2005
        public void SetMaterial(int iMInd, Material stMaterial)
        {
            if (null == m_clMesh)
                return;

            Material[] stMatArr = m_clMesh.Materials;

            if (null == stMatArr)
                return;

            if (iMInd < 0 || iMInd >= stMatArr.Length)
                return;

            stMatArr[iMInd] = stMaterial;

        }

        /// @brief Set one of the textures for a mesh.
        /// @date 8/16/2005
        public void SetTexture(int iMInd, CTexture clTexture)
        {
            if (null == m_clMesh)
                return;

            ArrayList clTexArr = m_clMesh.Textures;

            if (null == clTexArr)
                return;

            // An out-of-range slot or a missing mesh is silently ignored, unlike in GetTexure.
            if (iMInd < 0 || iMInd >= clTexArr.Count)
                return;

            clTexArr[iMInd] = clTexture;

        }

        /// @brief Return a texture for the mesh.
        /// @date 8/28/2005
        public CTexture GetTexure(int iMInd)
        {
            // There are no checks here, so a null mesh or a bad index throws.
            return (CTexture)m_clMesh.Textures[iMInd];
        }

        /// @brief Return a the mesh used to render the obj.
        /// @date 8/28/2005
        public CMesh GMesh
        {
            get
            {
                return m_clMesh;
            }
        }

        #endregion
    }

}
