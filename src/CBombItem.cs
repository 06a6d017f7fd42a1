/**
 * @file CBombItem.cs
 * @version 1.0
 * @date 3/1/2005
 * 
 * @brief Hold information about a bomb item.
 */

using System;
using Microsoft.DirectX;

namespace Hexcentric
{
    /// @par Overview
    /// The CBombItem class is a class that will hold information about an
    /// bomb item that resides in the CObjectManager and will represent 
    /// a game object rather than one that is more abstract.
    /// 
    /// Bomb Item product object.
    /// @date 3/1/2005
    public class CBombItem : CBaseItem
    {

#region Data Members
        ////////////////////////
        /// Member variables ///
        ////////////////////////

        /// @brief Percent displayed, for animation purposes.
        /// @date 7/26/2005
        private float m_fDispP = 0.0f;

        /// @brief Distance to draw the hex on Z axis.
        /// @date 7/26/2005
        private Vector3 m_stDistDraw = new Vector3();
#endregion

#region Methods

        /// @brief Construct a new bomb item.
        /// @date 7/26/2005
        public CBombItem()
        {
#region Function vars
#endregion
#region Operations
            m_eObjType = EObjectTypes.BOMB_ITEM;
            // The fuse runs on the shared expire timer in CBaseItem, so Reinsert leaves it at zero
            // until GSFuseTime is set again.
            m_bLinkable = true;
#endregion

        }

        /// @brief Set and get the fuse countdown (time to explode).
        /// @date 7/26/2005
        public float GSFuseTime
        {
            get
            {
#region Function vars
#endregion
#region Operations
                return m_clExpire.GSTimeWait;
#endregion

            }
            set
            {
#region Function vars
#endregion
#region Operations
                m_clExpire.GSTimeWait = value;
#endregion

            }

        }

        /// @brief Set the fuse to be ready to explode.
        /// @date 7/26/2005
        public void SetFuseToFinished()
        {
#region Function vars
#endregion
#region Operations
            m_clExpire.SetToFinished();
#endregion

        }

        /// @brief Dispose of this bomb item.
        /// @date 7/26/2005
        public override void Dispose()
        {
#region Function vars
#endregion
#region Operations
            base.Dispose();
#endregion

        }

        /// @brief Update this bomb item.
        /// @date 7/26/2005
        public override void Update(float fTimePassed)
        {
#region Function vars
#endregion
#region Operations
#endregion
            base.Update(fTimePassed);
        }

        /// @brief Return true if the bomb item should start exploding.
        /// @date 7/26/2005
        public bool ReadyToExplode()
        {
#region Function vars
            bool
               returnValue = false;
#endregion
#region Operations
            // This is true once the fuse timer finishes, or at once after SetFuseToFinished.
            returnValue = m_clExpire.Finished();
#endregion

            return returnValue;

        }

        /// @brief Reinsert the bomb item.
        /// @date 7/26/2005
        public override void Reinsert(CObjectManager clObjM)
        {
#region Function vars
#endregion
#region Operations
            // Restart runs before base.Reinsert, and CBaseItem.Reinsert then sets the wait time to
            // zero.
            m_clExpire.Restart();
            base.Reinsert(clObjM);
#endregion

        }

        /// @brief Set the bomb to start the remove explode process on all
        ///         surrounding items.
        /// 
        ///  Will set the bomb to remove when the explode end
        ///  animation state is reached and all hexes touching
        ///  any side of the bom to remove.
        /// @date 7/26/2005
        public bool SetRemExplode(CBaseBoard clBoard, ref SBoardLoc rBombLoc)
        {
#region Function vars
            bool
               returnValue = false;
#endregion
#region Operations
            // Mark this bomb's segment first. A neighbouring bomb that recurses back then sees it
            // is no longer REM_NONE and skips it, which ends the chain instead of recursing
            // without limit. The location must be valid, because GetSeg's result is not checked
            // for null.
            clBoard.GetSeg(rBombLoc.iC, rBombLoc.iR).m_eRem
               = ERemTypes.REM_START_EXPLODE;
            // The result is already true here, so the later assignments never change it.
            returnValue = true;

            for (int iSide = 0; iSide < CHexcentricConstants.C_FULL_AROUND_HEX; iSide++)
            {
               CHexBoardSeg poSeg = clBoard.GetSegTouching(iSide, ref rBombLoc);

               // Neighbours that are missing, invalid, empty or already marked are skipped, so
               // each segment is marked at most once.
               if ((null != poSeg)
                  && (poSeg.m_bValid)
                  && (poSeg.m_bHoldsPiece)
                  && (ERemTypes.REM_NONE == poSeg.m_eRem)
               )
               {
                  //if its a bomb item, set it to remove too.
                  if (EObjectTypes.BOMB_ITEM == poSeg.m_clSegObj.Type)
                  {
                     SBoardLoc
                        stNextBombLoc;
                     stNextBombLoc = new SBoardLoc();

                     // The neighbour's own location is needed so that the chained bomb can scan
                     // its six sides in turn.
                     CBaseBoard.GetPosHexTouching(iSide, ref rBombLoc, ref stNextBombLoc);

                     // The recursion depth grows with the number of adjacent bombs in the chain.
                     if (((CBombItem)poSeg.m_clSegObj).SetRemExplode
                        (
                           clBoard,
                           ref stNextBombLoc
                        )
                        )
                     {
                        returnValue = true;
                     }

                  }
                  else
                  {
                     //its some other piece and you want to 
                     //destroy the next piece in the chain, which
                     //leaves a dead spot

                     //effect pieces we want to just kill it, all else
                     //dead segments
                     if ((EObjectTypes.GAME_PIECE == poSeg.m_clSegObj.Type)
                        || (EObjectTypes.FIRE_ITEM == poSeg.m_clSegObj.Type)
                         || (EObjectTypes.MYSTERY_PIECE == poSeg.m_clSegObj.Type)
                         || (EObjectTypes.MAGIC_PIECE == poSeg.m_clSegObj.Type)
                        )
                     {
                        // These pieces are only marked, and their segments stay valid.
                        poSeg.m_eRem
                           = ERemTypes.REM_START_EXPLODE;
                        returnValue = true;
                     }
                     else
                     {
                        if (EObjectTypes.ACID_ITEM == poSeg.m_clSegObj.Type)
                        {
                           // An acid item also makes its segment invalid. Steel, link requirement,
                           // placement requirement and attack items are left untouched.
                           poSeg.m_eRem = ERemTypes.REM_START_EXPLODE;
                           poSeg.m_bValid = false;
                           returnValue = true;
                        }
                     }
                  }

               }

            }
#endregion

            return returnValue;

        }

#region Required Methods

#endregion

#region Properties

        /// @brief Set the animation percent.
        /// @date 7/26/2005
        public float GSDispPercent
        {
            get
            {
#region Function vars
#endregion
#region Operations
                return m_fDispP;
#endregion

            }
            set
            {
#region Function vars
#endregion
#region Operations
                m_fDispP = value;
#endregion

            }
        }

        /// @brief Return the animation percent scaled for when the explosion kills.
        /// @date 7/26/2005
        public float GScaledDispP
        {
            get
            {
#region Function vars
                float
                   returnValue = 0.0f;
#endregion
#region Operations
                // Until 85% of the fuse has passed, the display percent grows with fuse progress,
                // then it jumps to the full value. With m_fDispP 1.0, 50% gives 0.5, 80% gives 0.8
                // and 90% gives 1.0.
                if (0.85f < m_clExpire.PercentPassed())
                {
                    returnValue = m_fDispP;
                }
                else
                {
                    returnValue = (m_fDispP * m_clExpire.PercentPassed());
                }
#endregion

                return returnValue;

            }

        }

        /// @brief Set and get the distance that will be drawn.
        /// 
        ///  To compensate for the animation pattern in the Cal3d
        ///  created model of the bomb, the hex will need to be drawn
        ///  a set distance away from the center when it is culled.
        /// @date 7/26/2005
        public Vector3 GSDistDraw
        {
            get
            {
#region Function vars
#endregion
#region Operations
                // Vector3 is a struct, so callers receive a copy and must set the property to
                // change it.
                return m_stDistDraw;
#endregion

            }
            set
            {
#region Function vars
#endregion
#region Operations
                m_stDistDraw = value;
#endregion

            }

        }

#endregion

#endregion

    }

}
