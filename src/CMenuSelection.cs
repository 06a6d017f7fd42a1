/*
 * Defines a menu button that draws one of two sprites depending on whether it is highlighted, and
 * runs a delegate when pressed. It also defines a multi-choice variant whose press cycles through
 * pairs of sprites. CMenuMultiSelection binds its own SetToNext as the action and picks the
 * displayed pair again whenever its state or index changes.
 */
using System;
using System.Collections;
using Hexcentric;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

#region Doc

/* CMenuSelection.cs
 * This object will represent a single selection in a menu.
 * The selection will specify the object to render as well as 
 * resource data regarding the selectable area on the screen.  
 */

#endregion

namespace Hexcentric.Menus
{

    public class CMenuSelection : IDisposable
    {

        public enum ESelectState
        {
            NotSelected,
            Selected,
        }

        private CMenuSelection.ESelectState m_eState = ESelectState.NotSelected;
        /// <summary>
        /// Index 0 holds the NotSelected sprite and index 1 the Selected sprite, matching the enum
        /// values that Render uses as indices.
        /// </summary>
        private CBaseSprite[] m_aDisps = null;  // For each select state
        private CBaseMenu.DMenuFunction m_dlAction = null;
        /// <summary>
        /// Optional list that CMenuScreen.Render reads to tie extra sprites to this button's
        /// highlight; null means the button has none.
        /// </summary>
        private ArrayList m_clExtraFunctionallity = null;

        public CMenuSelection()
        {
            m_aDisps = new CBaseSprite[2];
        }

        public virtual void Dispose()
        {
            if (null != m_aDisps[0])
                m_aDisps[0].Dispose();
            if (null != m_aDisps[1])
                m_aDisps[1].Dispose();
            m_aDisps = null;
        }


        public virtual ESelectState GSSelected
        {
            get
            {
                return m_eState;
            }
            set
            {
                m_eState = value;
            }
        }

        public void SetSprites(CBaseSprite clDefault, CBaseSprite clSelected)
        {
            m_aDisps[0] = clDefault;
            m_aDisps[1] = clSelected;
        }

        public CBaseMenu.DMenuFunction SAction
        {
            set
            {
                m_dlAction = value;
            }
        }

        /// <summary>
        /// Calls the bound delegate, so an action must be set through SAction before the first
        /// press.
        /// </summary>
        public void PressButton()
        {
            m_dlAction();
        }

        public virtual void Resize(Vector2 stDims)
        {
            if (m_aDisps[0] != null)
                m_aDisps[0].SetDim(stDims);
            if (m_aDisps[1] != null)
                m_aDisps[1].SetDim(stDims);
        }

        public virtual void Resize(System.Drawing.Size stDims)
        {
            if (m_aDisps[0] != null)
                m_aDisps[0].SetDim(stDims);
            if (m_aDisps[1] != null)
                m_aDisps[1].SetDim(stDims);
        }

        public void Render(Sprite clD3DSprite)
        {
            m_aDisps[(int)m_eState].Render(clD3DSprite);
        }

        public ArrayList GSExtraFunctionallity
        {
            get
            {
                return m_clExtraFunctionallity;
            }
            set
            {
                m_clExtraFunctionallity = value;
            }
        }   
    }

    public class CMenuMultiSelection : CMenuSelection
    {
        public int m_iCurrInd = 0;
        public CBaseSprite[] m_aSelections = null;  // Interleave two sprites (selected, normal)
        
        public CMenuMultiSelection()
        {
            m_iCurrInd = 0;
            // Binds the press to SetToNext, so pressing this button advances to the next choice.
            SAction = new CBaseMenu.DMenuFunction(SetToNext);
        }

        private void SetToNext()
        {
            if ((null == m_aSelections) || (0 > m_iCurrInd))
                throw new Exception("Invalid button request.  Can't go to a next index.");

            // Wraps around the number of choices, which is half the sprite count. With six sprites
            // there are three choices, and index 2 goes back to 0. The pair's even sprite becomes
            // the selected image and the odd sprite the default.
            m_iCurrInd = (m_iCurrInd + 1) >= (m_aSelections.Length / 2) ? 0 : (m_iCurrInd + 1);
            SetSprites(m_aSelections[m_iCurrInd * 2 + 1],
                       m_aSelections[m_iCurrInd * 2]);
        }
    
        /// <summary>
        /// The index is set before the state because the GSSelected setter uses m_iCurrInd to pick
        /// which pair to display.
        /// </summary>
        public void SetIndAsSelected(int iInd, ESelectState eState)
        {
            m_iCurrInd = iInd;
            GSSelected = eState;
        }

        public override ESelectState GSSelected
        {
            get
            {
                return base.GSSelected;
            }
            set
            {
                // Every state change reloads the sprites for the current index, so m_aSelections
                // must be filled before the state is first set.
                base.GSSelected = value;
                SetSprites(m_aSelections[m_iCurrInd * 2 + 1],
                       m_aSelections[m_iCurrInd * 2]);
            }
        }

        public override void Dispose()
        {
            foreach (CBaseSprite clSprite in m_aSelections)
            {
                clSprite.Dispose();
            }
            base.Dispose();
        }

        public override void Resize(Vector2 stDims)
        {
            foreach(CBaseSprite clSprite in m_aSelections)
            {
                clSprite.SetDim(stDims);
            }
            base.Resize(stDims);
        }

        public override void Resize(System.Drawing.Size stDims)
        {
            foreach (CBaseSprite clSprite in m_aSelections)
            {
                clSprite.SetDim(stDims);
            }
            base.Resize(stDims);
        }
    }
  
} // namespace Menus
