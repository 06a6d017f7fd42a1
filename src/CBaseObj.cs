/**
 * @file CBaseObj.cs
 * @version 1.0
 * @date 7/26/2005
 * 
 * @brief Hold data that is common to all entities in the game.
 */

using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace Hexcentric
{

    /// @par Overview
    /// The CBaseObj class is a base class for all pieces that can be held
    /// in the CObjectManager class and represent an object, not something
    /// more abstract, like a Timeline event.  
    /// @par
    /// Base object class used by objects that are in the CObjectManager.
    /// This class defines the shared methods and members that all objects
    /// must have. 
    /// @date 7/26/2005
    public class CBaseObj : IDisposable
    {

#region Data Members

        ////////////////////////
        /// Member variables ///
        ////////////////////////

        /// @brief The index of the object.
        /// @date 7/26/2005
        protected int m_iIndex;

        /// @brief The object type.
        /// @date 7/26/2005
        protected EObjectTypes m_eObjType;

        /// @brief The transform information of the object.
        /// @date 7/26/2005
        protected CTransform m_clTransform = null;

#endregion

#region Methods

#region Constructors and Destructors

        /// @brief Construct a new base object.
        /// @date 7/26/2005
        public CBaseObj()
        {
#region Function vars
#endregion
#region Operations
            // -1 marks an object that has no manager index yet.
            m_iIndex = (-1);
            m_eObjType = EObjectTypes.NONE;
            // Every object gets its own transform, which GetBaseTransform and the render paths
            // expect to be non-null.
            m_clTransform =
               new CTransform();
#endregion

        }

        /// @brief Dispose of this object.
        /// @date 7/26/2005
        public virtual void Dispose()
        {
#region Function vars
#endregion
#region Operations
            // After Dispose, GetBaseTransform returns null and any Render or Update that uses the
            // transform throws.
            m_clTransform = null;
#endregion

        }

        /// @brief Reinsert the object.
        /// @par Overview
        /// This method should be overriden to have information
        /// reset properly.
        /// @date 7/26/2005
        public virtual void Reinsert(CObjectManager clObjM)
        {
#region Function vars
#endregion
#region Operations
#endregion

        }
#endregion

        /// @brief Return the base transform.
        /// @date 7/26/2005
        public CTransform GetBaseTransform()
        {
#region Function vars
            CTransform
               returnValue = null;
#endregion
#region Operations
            // This is the live transform, not a copy, so changes made by the caller move the
            // object itself.
            returnValue = m_clTransform;
#endregion

            return returnValue;

        }
        /// @brief Update the object.
        /// @remarks Not all objects will override this method.
        /// @date 7/26/2005
        public virtual void Update(float fTimePassed)
        {
#region Function vars
#endregion
#region Operations
#endregion

        }

        /// @brief Return the type of the object based on a string.
        /// @date 7/26/2005
        public static EObjectTypes ObjTypeOfString(string clType)
        {
#region Function vars
            // This starting value is never returned, because every branch assigns or throws.
            EObjectTypes
               returnValue = EObjectTypes.GAME_PIECE;
#endregion
#region Operations
            // Matching is exact and case-sensitive. Each string is spelled like its enum member,
            // and "NONE" is the only way to get NONE.
            if ("GAME_PIECE" == clType)
            {
               returnValue = EObjectTypes.GAME_PIECE;
            }
            else
            {
               if ("PIECE_SEGMENT" == clType)
               {
                  returnValue = EObjectTypes.PIECE_SEGMENT;
               }
               else
               {
                  if ("FIRE_ITEM" == clType)
                  {
                     returnValue = EObjectTypes.FIRE_ITEM;
                  }
                  else
                  {
                     if ("ACID_ITEM" == clType)
                     {
                        returnValue = EObjectTypes.ACID_ITEM;
                     }
                     else
                     {
                        if ("BOMB_ITEM" == clType)
                        {
                           returnValue = EObjectTypes.BOMB_ITEM;
                        }
                        else
                        {
                           if ("STEEL_PIECE" == clType)
                           {
                              returnValue = EObjectTypes.STEEL_PIECE;
                           }
                           else
                           {
                              if ("MYSTERY_PIECE" == clType)
                              {
                                 returnValue = EObjectTypes.MYSTERY_PIECE;
                              }
                              else
                              {
                                 if ("MAGIC_PIECE" == clType)
                                 {
                                    returnValue = EObjectTypes.MAGIC_PIECE;
                                 }
                                 else
                                 {
                                    if ("LINK_REQ_PIECE" == clType)
                                    {
                                       returnValue = EObjectTypes.LINK_REQ_PIECE;
                                    }
                                    else
                                    {
                                       if ("PLACEMENT_REQ_PIECE" == clType)
                                       {
                                          returnValue = EObjectTypes.PLACEMENT_REQ_PIECE;
                                       }
                                       else
                                       {
                                          if ("ATTACK_ITEM" == clType)
                                          {
                                             returnValue = EObjectTypes.ATTACK_ITEM;
                                          }
                                          else
                                          {
                                             if ("NONE" == clType)
                                             {
                                                returnValue = EObjectTypes.NONE;
                                             }
                                             else
                                             {
                                                // A null string or any unlisted name ends here. A
                                                // new object type needs its own branch above.
                                                throw new Exception("Unhandled piece type.  Did you mistype " + clType);
                                             }

                                          }

                                       }

                                    }

                                 }

                              }

                           }

                        }

                     }

                  }

               }

            }
#endregion

            return returnValue;

        }

#endregion

#region Properties

        /// @brief The index of the object in the object manager.
        /// @date 7/26/2005
        public int Index
        {
            get
            {
                return m_iIndex;
            }
            set
            {
#region Function vars
#endregion
#region Operations
                // The base class never checks or changes this value, apart from starting it at -1.
                m_iIndex = value;
#endregion

            }

        }

        /// @brief The type of the object.
        /// @date 7/26/2005
        public EObjectTypes Type
        {
            get
            {
                return m_eObjType;
            }
            set
            {
#region Function vars
#endregion
#region Operations
                // Changing the type after construction changes how IsLinkable and SetRemExplode
                // treat the object.
                m_eObjType = value;
#endregion

            }

        }

#endregion

    }

}
