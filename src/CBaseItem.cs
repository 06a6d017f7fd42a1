/**
 * @file CBaseItem.cs
 * @version 1.0
 * @date 7/26/2005
 * 
 * @brief Base item entity that items may derive from.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace Hexcentric
{
    /// @par Overview
    /// The CBaseItem class is a base class for all item pieces that are based
    /// on a hexagon (such as AcidItems and BombItems) that reside in 
    /// the CObjectManager class and represent game objects, not something
    /// more abstract, like a Timeline event.
    /// 
    /// Base item class that all items will derive from.
    /// @date 7/26/2005
    public abstract class CBaseItem : CBaseHex
    {

#region Data Members
        ////////////////////////
        /// Member variables ///
        ////////////////////////

        /// @brief Holds the display info about the inside item's symbol.
        /// @date 7/26/2005
        protected CDisplayObj m_clItemSymbol;

        /// @brief A transform modifier applied to the symbol.
        /// @date 7/26/2005
        protected CTransformMod m_clSymbolTransMod;

        /// @brief Time until the item expires.
        /// @date 7/26/2005
        protected CTimeWait m_clExpire;

        /// @brief End position for the object.
        /// @date 7/26/2005
        private Vector3 m_stEndPosChange = new Vector3();
       
#endregion

#region Methods

#region Constructors and Destructors

        /// @brief Construct a new base item with its symbol and expire timer.
        public CBaseItem()
        {
#region Function vars
#endregion
#region Operations
            // m_clSymbolTransMod is left null here. Update only applies it when a subclass has
            // created one.
            m_clItemSymbol =
               new CDisplayObj();

            m_clExpire =
               new CTimeWait();
#endregion

        }
#endregion

#region Properties

        /// @brief Return the symbol of this item.
        /// @date 7/26/2005
        public CDisplayObj GSymbolObj
        {
            get
            {
#region Function vars
#endregion
#region Operations
               return m_clItemSymbol;
#endregion

            }

        }

#endregion

        /// @brief Render this item.
        /// @date 7/26/2005
        public override void Render(Microsoft.DirectX.Direct3D.Device clD3D)
        {
#region Function vars
#endregion
#region Operations
            base.Render(clD3D);
            // The symbol takes the full hex transform, so it rotates and scales with the hex.
            m_clItemSymbol.Render(m_clTransform, clD3D);
#endregion

        }
        /// @brief Render this item using a modified center transform.
        /// @date 7/26/2005
        public void RenderModified(ref Microsoft.DirectX.Matrix rTransform, Microsoft.DirectX.Direct3D.Device clD3D)
        {
#region Function vars
#endregion
#region Operations

               base.Render(ref rTransform, clD3D);
               // Only the hex translation is kept, so the symbol ignores the hex rotation. A hex
               // turned 60 degrees at (2,0,3) still draws its symbol unrotated at (2,0,3), before
               // rTransform.
               Microsoft.DirectX.Matrix
                  stTransform =
                     new Microsoft.DirectX.Matrix();

               stTransform.Translate
               (
                  m_clTransform.TransX
                 , m_clTransform.TransY
                 , m_clTransform.TransZ
               );

               m_clItemSymbol.Render(stTransform * rTransform, clD3D);
#endregion

        }

        /// @brief Render this item using a modified center transform.  Useful for particles.
        /// @date 7/26/2005
        public override void Render(ref Microsoft.DirectX.Matrix rTransform, Microsoft.DirectX.Direct3D.Device clD3D)
        {
#region Function vars
#endregion
#region Operations
            base.Render(ref rTransform, clD3D);
            // Here the symbol gets the full hex transform and then rTransform, unlike
            // RenderModified.
            m_clItemSymbol.Render(m_clTransform.Transform * rTransform, clD3D);
#endregion

        }


        /// @brief Reinsert this item.
        /// @date 7/26/2005
        public override void Reinsert(CObjectManager clObjM)
        {
#region Function vars
#endregion
#region Operations
            // Derived overrides restart the timer and then call this, so the wait time is zero
            // when reinsertion returns until a fuse, burn or melt time is set again.
            m_clExpire.GSTimeWait = 0.0f;
            base.Reinsert(clObjM);
#endregion

        }

        /// @brief Dispose of this object.
        /// @date 7/26/2005
        public override void Dispose()
        {
#region Function vars
#endregion
#region Operations
            // Rendering or updating the item after Dispose throws, because the symbol is gone.
            m_clItemSymbol = null;

            base.Dispose();
#endregion

        }

        /// @brief Update this item.
        /// @date 7/26/2005
        public override void Update(float fTimePassed)
        {
#region Function vars
#endregion
#region Operations
            // The timer advances before the base update, so the ready and finished checks see this
            // frame's time.
            m_clExpire.Update(fTimePassed);

            base.Update(fTimePassed);


            if (null != m_clSymbolTransMod)
            {
               // The modifier acts on the symbol's own transform, not the hex transform.
               m_clSymbolTransMod.Update(m_clItemSymbol.Transform, fTimePassed);
            }
#endregion

        }

#region Required Methods

#endregion

#endregion


    }

}
