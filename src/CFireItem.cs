/**
 * @file CFireItem.cs
 * @version 1.0
 * @date 3/1/2005
 * 
 * @brief Hold data about a fire item.
 */
using Microsoft.DirectX;

namespace Hexcentric
{
    /// @par Overview
    /// The CFireItem class is a class that will hold information about an
    /// fire item that resides in the CObjectManager and will represent 
    /// a game object rather than one that is more abstract.
    /// 
    /// Fire Item product object.
    /// @date 3/1/2005
    public class CFireItem : CBaseItem
    {

#region Data Members
        ////////////////////////
        /// Member variables ///
        ////////////////////////

        /// @brief Percent displayed, for animation purposes.
        /// @date 7/26/2005
        private float m_fDispP = 0.0f;
#endregion

#region Methods

        /// @brief Construct a new fire item.
        /// @date 7/26/2005
        public CFireItem()
        {
            m_eObjType = EObjectTypes.FIRE_ITEM;
            m_bLinkable = true;
        }

        /// @brief Set and get the burn countdown.
        /// @date 7/26/2005
        public float GSBurnTime
        {
            get
            {
                return m_clExpire.GSTimeWait;
            }
            set
            {
                // The burn countdown is the shared expire timer, so CBaseItem.Reinsert zeroes it.
                m_clExpire.GSTimeWait = value;
            }
        }

        /// @brief Dispose of this fire item.
        /// @date 7/26/2005
        public override void Dispose()
        {

            base.Dispose();
        }

        /// @brief Update this fire item.
        /// @date 7/26/2005
        public override void Update(float fTimePassed)
        {
            base.Update(fTimePassed);
        }
        /// @brief Return true if the fire item should start burning.
        /// @date 7/26/2005
        public bool BurnedOut()
        {
            // This is true once the burn timer finishes.
            return m_clExpire.Finished();
        }

        /// @brief Reinsert the fire item.
        /// @date 7/26/2005
        public override void Reinsert(CObjectManager clObjM)
        {
            m_clExpire.Restart();
            // Restore the full display percent before reinsertion. The timer restart is then
            // undone by CBaseItem.Reinsert, which zeroes the wait time.
            m_fDispP = 1.0f;
            base.Reinsert(clObjM);
        }
#region Required Methods

#endregion

#region Properties

        /// @brief Set the animation percent
        /// @date 7/26/2005
        public float GSDispPercent
        {
            get
            {
                return m_fDispP;
            }
            set
            {
                m_fDispP = value;
            }
        }

        /// @brief Display percentage scaled down to a lesser percentage for the same time.
        /// 
        ///  Helper for the animation.  The constants in this function
        ///  describe where the dissapearance starts.
        /// @date 7/26/2005
        public float GScaledDispP
        {
            get
            {
                // Until 85% of the burn time has passed, the percent is scaled by progress, then
                // it jumps to full. With 1.0, 40% gives 0.4 and 90% gives 1.0.
                if (0.85f < m_clExpire.PercentPassed())
                {
                    return m_fDispP;
                }

                return (m_fDispP * m_clExpire.PercentPassed());
            }

        }

#endregion

#endregion

    }

}
