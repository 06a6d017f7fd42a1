/**
 * @file CAttackItem.cs
 * @version 1.0
 * @date 5/16/2005
 * 
 * @brief Hold data about an attack item.
 */

using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
    /// @par Overview
    /// The CAttackItem class is a class that will hold information about an
    /// attack item that resides in the CObjectManager and will represent 
    /// a game object rather than one that is more abstract.
    /// 
    /// Attack Item product object.
    /// @date 5/16/2005
    public class CAttackItem : CBaseItem
    {
#region Data Members

        /// @brief The types of attacks that can be done.
        /// @date 7/26/2005
        public enum EAttackTypes
        {
            /// @brief Steel drop attack.
            /// @date 7/26/2005
            STEEL_DROP = 0,
            /// @brief Convert nearby pieces to acid items.
            /// @date 7/26/2005
            CONVERT_PIECES_TO_ACID,
            /// @brief Convert nearby pieces to mystery pieces.
            /// @date 7/26/2005
            CONVERT_PIECES_TO_MYSTERY,
            /// @brief Increment the blocking score multiplier.
            /// @date 7/26/2005
            BLOCKING_MULTIPLIER,
            /// @brief No attack.
            /// @date 7/26/2005
            NONE
        }

        ////////////////////////
        /// Member variables ///
        ////////////////////////

        /// @brief Type of attack.
        /// @date 7/26/2005
        private EAttackTypes m_eAttackType;
#endregion

#region Methods

        /// @brief Construct a new attack item.
        /// @date 7/26/2005
        public CAttackItem()
        {
#region Function vars
#endregion
#region Operations
            // Without SetAttackType the attack type stays at its default, STEEL_DROP (0).
            m_eObjType = EObjectTypes.ATTACK_ITEM;
            m_bLinkable = true;
#endregion

        }

        /// @brief Dispose of this attack item.
        /// @date 7/26/2005
        public override void Dispose()
        {
#region Function vars
#endregion
#region Operations
            base.Dispose();
#endregion

        }

        /// @brief Reinsert the attack item.
        /// @date 7/26/2005
        public override void Reinsert(CObjectManager clObjM)
        {
#region Function vars
#endregion
#region Operations
            base.Reinsert(clObjM);
#endregion

        }


        /// @brief Set the attack type that this item does.
        /// @date 7/26/2005
        public void SetAttackType(EAttackTypes eType)
        {
#region Function vars
#endregion
#region Operations
            // Any enum value is accepted here, including NONE, which AttackTypeOfString never
            // produces.
            m_eAttackType = eType;
#endregion

        }

        /// @brief Return the attack type.
        /// @date 7/26/2005
        public EAttackTypes GAttackType
        {
            get
            {
#region Function vars
#endregion
#region Operations
                return m_eAttackType;
#endregion

            }

        }

        /// @brief Return the attack type given a string name.
        /// @date 7/26/2005
        public static CAttackItem.EAttackTypes AttackTypeOfString(string clType)
        {
#region Function vars
            // This starting value is never returned, because every case below assigns or throws.
            CAttackItem.EAttackTypes
               returnValue = CAttackItem.EAttackTypes.STEEL_DROP;
#endregion
#region Operations
            // Matching is exact and case-sensitive. "NONE", a null string or any other text goes
            // to default and throws.
            switch (clType)
            {
               // Each case string is spelled like its enum member, so a new attack type needs its
               // own case here.
               case "STEEL_DROP":
                  returnValue = CAttackItem.EAttackTypes.STEEL_DROP;
                  break;
               case "CONVERT_PIECES_TO_ACID":
                  returnValue = CAttackItem.EAttackTypes.CONVERT_PIECES_TO_ACID;
                  break;
               case "BLOCKING_MULTIPLIER":
                  returnValue = CAttackItem.EAttackTypes.BLOCKING_MULTIPLIER;
                  break;
               case "CONVERT_PIECES_TO_MYSTERY":
                  returnValue = CAttackItem.EAttackTypes.CONVERT_PIECES_TO_MYSTERY;
                  break;
               default:
               {
                  // With a null input the message ends after "Unknown attack type: ".
                  throw new Exception("Unknown attack type: " + clType);
               }
            }
#endregion

            return returnValue;

        }

        /// @brief Render this item using a rotation based around a center.
        /// @date 7/26/2005
        public override void Render(ref Microsoft.DirectX.Matrix rTransform, Microsoft.DirectX.Direct3D.Device clD3D)
        {
#region Function vars
#endregion
#region Operations
             // This uses RenderModified, so the symbol follows only the hex's translation. It
             // keeps its orientation while the hex itself is drawn with its full transform.
             RenderModified(ref rTransform, clD3D);
#endregion

        }

#region Required Methods

#endregion

#endregion


    }

}
