/**
 * @file CBaseHex.cs
 * @version 1.0
 * @date 7/26/2005
 * 
 * @brief Holds information common to all hex objects.
 */

using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace Hexcentric
{
    /// @par Overview
    /// The CBaseHex class is a base class for all pieces that are based
    /// on a hexagon (such as Game Pieces, Items, etc.) that reside in 
    /// the CObjectManager class and represent an object, not something
    /// more abstract, like a Timeline event.
    /// 
    /// Base class for all objects that are hex based.
    /// @date 7/26/2005
    public class CBaseHex : CBaseObj
    {

#region Data Members

        ////////////////////////
        /// Member variables ///
        ////////////////////////

        /// Current state of the move modifier object.

        /// The current state of the movement object.
        /// @see EHexMoveState for a list of possible states.
        /// @date 7/26/2005
        protected EHexMoveState m_eState;

        /// @brief Indication if the hex is linkable.
        /// @date 7/26/2005
        protected bool m_bLinkable;

        /// The particle manager id common to the Explosions and Fizzes.

        /// @brief Manager id of particles moved off the hex.
        /// @date 7/26/2005
        protected int m_iParticleManagerID;


        /// Anything that needs to be displayed.

        /// @brief Display data for this object.
        /// @date 7/26/2005
        public CDisplayObj m_clDisp = null;

        /// The segment types for each segment (or edge) on the hex.

        /// @brief Store type information about each hex side.
        /// @date 7/26/2005
        private int[] m_iSegTypes = null;

        /// The segment state type that is used in the linking process.

        /// @brief A field that stores the segment link state.
        /// @date 7/26/2005
        private int[] m_iLinks = null;


        /// Misc movement data.

        /// @brief Transform modifier that is applied to this hex.
        /// @date 7/26/2005
        protected CTransformMod m_clMovementHandler = null;


        /** @brief Hold a mesh state handler */
        /// @brief Class responsible for handling animating the mesh.
        /// @date 7/26/2005
        protected CBaseMeshMod m_clMeshMod = null;

#endregion

#region Methods

#region Constructors and Destructors

        /// @brief Construct a new base hex.
        /// @date 7/26/2005
        public CBaseHex()
        {
#region Function vars
#endregion
#region Operations
            // Hexes start unlinkable, and each linkable subclass sets the flag in its constructor
            // after this runs.
            m_bLinkable = false;

            m_clDisp =
               new CDisplayObj();

            // -1 means no particle manager is assigned. Reinsert restores it.
            m_iParticleManagerID = -1;

            /** @brief SegTypes is parallel to segs */
            m_iSegTypes = new int[CHexcentricConstants.C_FULL_AROUND_HEX] { -1, -1, -1, -1, -1, -1 };

            // Every side starts at -1. HasAnyLink counts only values above -1 as links, so a fresh
            // hex has none.
            m_iLinks = new int[CHexcentricConstants.C_FULL_AROUND_HEX] { -1, -1, -1, -1, -1, -1 };

            // Subclass constructors run after this and overwrite the type.
            m_eObjType = EObjectTypes.GAME_PIECE;

            //rotate it on the y-axis so that it's going in the right direction
            m_clTransform.RotY = -1.571f;

#endregion

        }

        /// @brief Dispose of this hex.
        /// @date 7/26/2005
        public override void Dispose()
        {
#region Function vars
#endregion
#region Operations
            // Clearing and then dropping the array means SetSegs, GetSegType, RotateHex,
            // CopyRotInds and Reinsert all throw NullReferenceException on a disposed hex.
            for (int i = 0; CHexcentricConstants.C_FULL_AROUND_HEX > i; i++)
            {
               m_iSegTypes[i] = -1;
            }

            m_iSegTypes =
               null;

            m_clMovementHandler =
               null;

            m_eState =
               EHexMoveState.NONE;

            m_bLinkable =
               false;
#endregion

        }

        /// @brief Reinsert this hex.
        /// @date 6/14/2005
        public override void Reinsert(CObjectManager clObjM)
        {
#region Function vars
#endregion
#region Operations
            // Everything a move or animation may have left behind is reset here, so a reused hex
            // starts like a new one.
            m_clMeshMod = null;

            m_bLinkable = false;

            m_iParticleManagerID = -1;

            m_clMovementHandler =
               null;

            m_eState =
               EHexMoveState.NONE;

            // The transform is reset, so the facing set in the constructor is not reapplied on
            // reinsertion.
            m_clTransform.Reset();

            ResetLinks();

            for (int i = 0; i < m_iSegTypes.Length; i++)
            {
               m_iSegTypes[i] = -1;
            }

            // Hand the hex to the manager only after all state is reset. Derived overrides that
            // call this first can then adjust it further.
            clObjM.ReinsertObject(this);
#endregion

        }
#endregion

        /// @brief Set the segments of a hex.
        /// @date 7/26/2005
        public void SetSegs
        (
           CBaseObj clSeg0, int iType0
          , CBaseObj clSeg1, int iType1
          , CBaseObj clSeg2, int iType2
          , CBaseObj clSeg3, int iType3
          , CBaseObj clSeg4, int iType4
          , CBaseObj clSeg5, int iType5
        )
        {
#region Function vars
#endregion
#region Operations
            // Only the six types are stored, in segment order 0 to 5. The segment objects passed
            // in are not kept.
            m_iSegTypes[0] = iType0;
            m_iSegTypes[1] = iType1;
            m_iSegTypes[2] = iType2;
            m_iSegTypes[3] = iType3;
            m_iSegTypes[4] = iType4;
            m_iSegTypes[5] = iType5;
#endregion

        }

        /// @brief Set a hex's texture and type.
        /// @date 7/26/2005
        public void SetSeg(int iSegInd, CTexture clTexture, int iType)
        {
#region Function vars
#endregion
#region Operations
            // Only indices 0 to 5 are accepted. Anything else throws before any state changes.
            if ((0 > iSegInd) || (5 < iSegInd))
            {
               throw new Exception("CBaseHex wasn't cleared before being set.");
            }
            else
            {
               // The type is stored even if the texture call below does nothing. SetTexture
               // silently returns when there is no mesh or the slot is out of range.
               m_iSegTypes[iSegInd] = iType;

               // The mesh's texture slots are not in segment order. The mapping is segment 0 to
               // slot 5, 1 to 1, 2 to 0, 3 to 3, 4 to 4 and 5 to 2.
               if (0 == iSegInd)
               {
                  m_clDisp.SetTexture(5, clTexture);
               }
               else
               {

                  if (1 == iSegInd)
                  {
                     m_clDisp.SetTexture(1, clTexture);
                  }
                  else
                  {
                     if (2 == iSegInd)
                     {
                        m_clDisp.SetTexture(0, clTexture);
                     }
                     else
                     {
                        if (3 == iSegInd)
                        {
                           m_clDisp.SetTexture(3, clTexture);
                        }
                        else
                        {
                           if (4 == iSegInd)
                           {
                              m_clDisp.SetTexture(4, clTexture);
                           }
                           else
                           {
                              if (5 == iSegInd)
                              {
                                 m_clDisp.SetTexture(2, clTexture);
                              }
                           }
                        }

                     }

                  }

               }

            }
#endregion

        }

        /// @brief Copy base values.
        /// 
        /// Copy rotational indices and textures.
        /// @date 7/26/2005
        public virtual void CopyBaseVals(CBaseHex clCopyMe)
        {
#region Function vars
#endregion
#region Operations
            CopyRotInds(clCopyMe);
            // Textures are copied slot for slot in mesh order, so no segment remapping is needed.
            // The source must have a mesh, because GetTexure reads its texture list without a
            // check.
            for (int i = 0; i < CHexcentricConstants.C_FULL_AROUND_HEX; ++i)
            {
               m_clDisp.SetTexture(i, clCopyMe.m_clDisp.GetTexure(i));
            }
#endregion

        }

        /// @brief Copy rotational indices.
        /// @date 7/26/2005
        protected void CopyRotInds(CBaseHex clCopyMe)
        {
#region Function vars
#endregion
#region Operations
            // The transform and the segment types are copied together, so the copied RotY and type
            // order stay consistent.
            m_clTransform.Copy(clCopyMe.m_clTransform);

            // Both arrays must still exist, so neither hex can be disposed.
            clCopyMe.m_iSegTypes.CopyTo(m_iSegTypes, 0);
#endregion

        }

        /// @brief Perform the rotational shifting of data.
        /// @par Overview
        /// To save memory all needed mesh info (like segment
        /// type) is stored based on a 0 to 5 clockwise index rotation
        /// from a base of 0.  To simulate the rotation,
        /// rotate as the mesh angle index rotates (such as in segment type 
        /// array).
        /// @date 7/26/2005
        public void RotateHex(bool bRight)
        {
#region Function vars
#endregion
#region Operations
            // A step is 1.047 rad, about 60 degrees, and the angle wraps at 6.282, which is six
            // steps. For example, right from 0.5 gives -0.547, which wraps to 5.735.
            if (true == bRight)
            {
               //rotate the angles
               float fRot =
                  m_clTransform.RotY - 1.047f;
               // This keeps RotY in the range 0 to 6.282 after stepping below zero. A starting
               // value below -1.047, such as the constructor's -1.571, can still remain negative
               // after the wrap.
               if (0.0f > fRot)
               {
                  fRot =
                     (6.282f + fRot);
               }

               m_clTransform.RotY =
                  fRot;

               //rotate the segment type index offsets
               int iTemp =
                  m_iSegTypes[5];
               // Walk down from 5 so that each value is read before it is overwritten. For
               // example, [a,b,c,d,e,f] becomes [f,a,b,c,d,e].
               for (int iIndex = 5; 0 < iIndex; iIndex--)
               {
                  m_iSegTypes[iIndex] = m_iSegTypes[(iIndex - 1)];
               }

               m_iSegTypes[0] =
                  iTemp;
            }
            else
            {
               //rotate the angles to the left
               float fRot =
                  m_clTransform.RotY + 1.047f;

               // Going left, the mirror wrap applies. For example, 6.0 + 1.047 = 7.047 becomes
               // 0.765.
               if (6.282f <= fRot)
               {
                  fRot = (fRot - 6.282f);
               }

               m_clTransform.RotY = fRot;

               //rotate the segment type index offsets
               int iTemp = m_iSegTypes[0];
               // Walk up from 0 so that each value is read before it is overwritten. For example,
               // [a,b,c,d,e,f] becomes [b,c,d,e,f,a]. Link states are not shifted by this method.
               for (int iIndex = 0; 5 > iIndex; iIndex++)
               {
                  m_iSegTypes[iIndex] = m_iSegTypes[(iIndex + 1)];
               }

               m_iSegTypes[5] = iTemp;
            }
#endregion

        }

        /// @brief Reset all links to unknown.
        /// @date 7/26/2005
        public void ResetLinks()
        {
#region Function vars
#endregion
#region Operations
            for (int i = 0; i < CHexcentricConstants.C_FULL_AROUND_HEX; ++i)
            {
               m_iLinks[i] = (-1);
            }
#endregion

        }

        /// @brief Return the type at the given index.
        /// @remarks Will return -1 if your index is out of bounds.
        /// @date 7/26/2005
        public int GetSegType(int iSegIndex)
        {
#region Function vars
            // This starting value is never returned, because both branches assign.
            int
               returnValue = 0;
#endregion
#region Operations
            // An out-of-range index returns -1, the same value as an unset segment, so callers
            // cannot tell the two cases apart.
            if ((0 > iSegIndex) || (5 < iSegIndex))
            {
               returnValue = (-1);
            }
            else
            {
               if ((0 <= iSegIndex)
                  && (5 >= iSegIndex))
               {
                  returnValue = m_iSegTypes[iSegIndex];
               }

            }
#endregion

            return returnValue;

        }

        /// @brief Return the link type at the given index.
        /// @date 7/26/2005
        public int GetLinkState(int iSegIndex)
        {
#region Function vars
            int
               returnValue = 0;
#endregion
#region Operations
            // Unlike GetSegType, a bad index here throws instead of returning a marker value.
            if ((0 > iSegIndex) || (5 < iSegIndex))
            {
               throw new Exception("Invalid segment index given.");
            }
            else
            {
               //Return the link state on the given side
               returnValue = m_iLinks[iSegIndex];
            }
#endregion

            return returnValue;

        }
        /// @brief Show if the hex is linkable.
        /// @date 7/26/2005
        public bool GSLinkable
        {
            get
            {
                return m_bLinkable;
            }
            set
            {
#region Function vars
#endregion
#region Operations
                m_bLinkable = value;
#endregion

            }

        }

        /// @brief Set the link state at the given index.
        /// @date 7/26/2005
        public void SetLinkState(int iSegIndex, int iLinkState)
        {
#region Function vars
#endregion
#region Operations
            if ((0 > iSegIndex) || (5 < iSegIndex))
            {
               throw new Exception("Invalid segment index given.");
            }
            else
            {
               m_iLinks[iSegIndex] = iLinkState;
            }
#endregion

        }

        /// @brief Check to see if the hex has a specific link state.
        /// @date 7/26/2005
        public bool HasLinkState(int iLink)
        {
#region Function vars
            bool
               returnValue = false;
#endregion
#region Operations
            // Searching for -1 returns true whenever any side has no link.
            for (uint iIndex = 0; iIndex < CHexcentricConstants.C_FULL_AROUND_HEX; ++iIndex)
            {
               if (iLink == m_iLinks[iIndex])
               {
                  returnValue = true;
                  break;
               }

            }
#endregion

            return returnValue;

        }

        /// @brief Render the hex based on it's transform.
        /// @date 7/26/2005
        public virtual void Render(Microsoft.DirectX.Direct3D.Device clD3D)
        {
#region Function vars
#endregion
#region Operations
            m_clDisp.Render(m_clTransform, clD3D);
#endregion

        }

        /// @brief Render the hex.
        /// 
        /// This rendering involves applying a transform
        /// that is applied after the transform held by
        /// this hex transform - Global transformations. 
        /// @date 7/26/2005
        public virtual void Render(ref Microsoft.DirectX.Matrix rTransform, Microsoft.DirectX.Direct3D.Device clD3D)
        {
#region Function vars
            Microsoft.DirectX.Matrix
               stTransform;
            stTransform = new Microsoft.DirectX.Matrix();
#endregion
#region Operations
            // In Direct3D's row-vector order the hex transform is applied first and rTransform
            // after it. CDisplayObj then puts its own transform in front of both.
            stTransform = m_clTransform.Transform * rTransform;
            m_clDisp.Render(stTransform, clD3D);
#endregion

        }

        /// @brief See if any side of the hex has a link.
        /// @date 7/26/2005
        public bool HasAnyLink()
        {
#region Function vars
            bool
               returnValue = false;
#endregion
#region Operations
            for (int iIndex = 0; iIndex < CHexcentricConstants.C_FULL_AROUND_HEX; ++iIndex)
            {
               // Only values of 0 or more count as links.
               if (m_iLinks[iIndex] > (-1))
               {
                  returnValue = true;
                  break;
               }

            }
#endregion

            return returnValue;

        }

        /// @brief Update this object.
        /// @date 7/26/2005
        public override void Update(float fTimePassed)
        {
#region Function vars
#endregion
#region Operations
            // After finishing, the handler stays attached and keeps receiving updates until
            // SetMovement(null) is called.
            if (null != m_clMovementHandler)
            {
               m_clMovementHandler.Update(m_clTransform, fTimePassed);
               if (true == m_clMovementHandler.Finished())
               {
                  m_eState = EHexMoveState.FINISHED;
               }

            }

            // The mesh modifier animates the display's mesh, not the hex transform, and it does
            // not change m_eState.
            if (null != m_clMeshMod)
            {
               m_clMeshMod.Update(m_clDisp.GMesh, fTimePassed);
            }
#endregion

        }


        /// @brief Set a transform modifier.
        /// @remarks To clear the modifier, just call with null.
        /// @date 6/15/2005
        public CTransformMod SetMovement(CTransformMod clMove)
        {
#region Function vars
            CTransformMod
               returnValue = null;
#endregion
#region Operations
            // The previous handler is returned so the caller can restore it or reuse it.
            returnValue = m_clMovementHandler;

            // Any non-null handler restarts the state at UPDATING, even if the same handler had
            // already finished.
            if (null != clMove)
            {
                m_clMovementHandler =
                   clMove;

                m_eState =
                   EHexMoveState.UPDATING;
            }
            else
            {
                m_clMovementHandler =
                   null;

                m_eState =
                   EHexMoveState.NONE;
            }
#endregion

            return returnValue;

        }

        /// @brief Return the movement state of the hex.
        /// @date 7/26/2005
        public EHexMoveState GetMoveState()
        {
#region Function vars
            EHexMoveState
               returnValue = EHexMoveState.NONE;
#endregion
#region Operations
            returnValue = m_eState;
#endregion

            return returnValue;

        }

        /// @brief The type of particle this hex spits out.
        /// @date 7/26/2005
        public int GSParticleManagerID
        {
            get
            {
                return m_iParticleManagerID;
            }
            set
            {
#region Function vars
#endregion
#region Operations
                m_iParticleManagerID = value;
#endregion

            }

        }

        /// @brief Get and set the helper mesh movement object.
        /// @date 7/26/2005
        public CBaseMeshMod GSMeshMod
        {
            get
            {
                return m_clMeshMod;
            }
            set
            {
#region Function vars
#endregion
#region Operations
                m_clMeshMod = value;
#endregion

            }

        }
        /// @brief Check if the mesh mod is finished or if it is non-existant.
        /// @date 7/26/2005
        public bool GMeshModFinished
        {
            get
            {
#region Function vars
                bool
                   returnValue = false;
#endregion
#region Operations
                // A missing mesh modifier counts as finished, so callers can wait on this without
                // checking for null.
                if ((null != m_clMeshMod)
                   && (true != m_clMeshMod.GFinished))
                {
                   returnValue = false;
                }
                else
                {
                   returnValue = true;
                }
#endregion

                return returnValue;

            }

        }

        /// @brief Does that object type require linking.
        /// @date 7/26/2005
        public static bool IsLinkable(EObjectTypes eType)
        {
#region Function vars
            bool
               returnValue = false;
#endregion
#region Operations
            // Every EObjectTypes value must appear in one of the two lists. ATTACK_ITEM and
            // PIECE_SEGMENT are in neither list, so they throw, whatever a piece's own m_bLinkable
            // flag says.
            if ((EObjectTypes.ACID_ITEM == eType)
               || (EObjectTypes.BOMB_ITEM == eType)
               || (EObjectTypes.FIRE_ITEM == eType)
               || (EObjectTypes.GAME_PIECE == eType)
               || (EObjectTypes.MAGIC_PIECE == eType)
               || (EObjectTypes.MYSTERY_PIECE == eType)
               || (EObjectTypes.LINK_REQ_PIECE == eType)
            )
            {
               returnValue = true;
            }
            else
            {
               if ((EObjectTypes.NONE == eType)
                  || (EObjectTypes.STEEL_PIECE == eType)
                  || (EObjectTypes.PLACEMENT_REQ_PIECE == eType)
               )
               {
                  returnValue = false;
               }
               else
               {
                  // Any new object type reaches this throw until it is added to one of the lists
                  // above.
                  throw new Exception("Type " + eType.ToString() + "not handled.");
               }
            }
#endregion

            return returnValue;

        }

#endregion


    }

}
