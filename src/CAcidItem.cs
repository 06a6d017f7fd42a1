/**
 * @file CAcidItem.cs
 * @version 1.0
 * @date 3/1/2005
 * 
 * @brief Hold information relating to the acid item.
 */

using Microsoft.DirectX;

namespace Hexcentric
{
    /// @par Overview
    /// The CAcidItem class is a class that will hold information about an
    /// acid item (naturally) that resides in the CObjectManager and will
    /// represent a game object rather than one that is more abstract.
    /// 
    /// Acid Item product object.
    /// @date 3/1/2005
    public class CAcidItem : CBaseItem
    {

#region Data Members
        ////////////////////////
        /// Member variables ///
        ////////////////////////

        /// @brief The end scale of this object
        /// @date 7/26/2005
        private Vector3 m_stEndScale = new Vector3();
#endregion

#region Methods

#region Properties

        /// @brief Set to acid melt scale.
        /// @date 7/26/2005
        public Vector3 SMeltScale
        {
            set
            {
#region Function vars
#endregion
#region Operations
                // Store the target before building the modifier, because Reinsert rebuilds the
                // same animation from m_stEndScale.
                m_stEndScale = value;
                // The symbol scales from its current scaling to the end scale over the melt time
                // as it stands now. Set GSMeltTime before this, because a later change does not
                // update the modifier's duration.
                m_clSymbolTransMod.Set
                (
                   m_clItemSymbol.Transform.Scaling,
                   m_stEndScale,
                   m_clExpire.GSTimeWait
                );
#endregion

            }

        }

        /// @brief Set and get the melt countdown.
        /// @date 7/26/2005
        public float GSMeltTime
        {
            get
            {
#region Function vars
#endregion
#region Operations
                // The melt countdown is the shared expire timer from CBaseItem, so
                // CBaseItem.Reinsert zeroing that timer also zeroes this value.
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

#endregion

        /// @brief Construct a new acid item.
        /// @date 7/26/2005
        public CAcidItem()
        {
#region Function vars
#endregion
#region Operations
            m_eObjType = EObjectTypes.ACID_ITEM;
            m_bLinkable = true;
            // Only the acid item creates a symbol modifier. CBaseItem.Update skips the step when
            // it is null, so other items leave their symbol untouched.
            m_clSymbolTransMod =
               new CTransformMod();
            m_clSymbolTransMod.SetType(ETransformModType.Scale);
#endregion

        }

        /// @brief Dispose of this acid item.
        /// @date 7/26/2005
        public override void Dispose()
        {
#region Function vars
#endregion
#region Operations
            base.Dispose();
#endregion

        }

        /// @brief Update this acid item.
        /// @date 7/26/2005
        public override void Update(float fTimePassed)
        {
#region Function vars
#endregion
#region Operations
            base.Update(fTimePassed);
#endregion

        }

        /// @brief Return true if the acid item should start melting.
        /// @date 7/26/2005
        public bool ReadyToMelt()
        {
#region Function vars
            bool
               returnValue = false;
#endregion
#region Operations
            // This is true once the expire timer finishes, or at once after SetToMeltFinshed.
            returnValue = m_clExpire.Finished();
#endregion

            return returnValue;

        }

        /// @brief Reinsert the acid item.
        /// @date 7/26/2005
        public override void Reinsert(CObjectManager clObjM)
        {
#region Function vars
#endregion
#region Operations
            // Restart comes before base.Reinsert, and CBaseItem.Reinsert then sets the wait time
            // to zero.
            m_clExpire.Restart();
            base.Reinsert(clObjM);

            // Rebuild the scale animation after reinsertion, using the symbol's scaling and the
            // wait time as they stand once the base classes have run.
            m_clSymbolTransMod.Set
            (
             m_clItemSymbol.Transform.Scaling
            , m_stEndScale
            , m_clExpire.GSTimeWait
            );
#endregion

        }
        /// @brief Set the time to melt to zero.
        /// @date 7/26/2005
        public void SetToMeltFinshed()
        {
#region Function vars
#endregion
#region Operations
            m_clExpire.SetToFinished();
#endregion

        }

#region Required Methods

#endregion

#endregion


    }


}
