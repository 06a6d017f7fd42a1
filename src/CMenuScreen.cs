/*
 * Models one menu screen: a background, a set of selectable buttons held in SMenuSelections,
 * optional extra sprites and a tag sprite, all drawn through one Direct3D Sprite. SMenuSelections
 * keeps the highlight inside the CMenuSelection objects themselves. It finds the highlight by
 * scanning for the Selected state, and moves it one step at a time with a sound.
 * CMenuScreen.HandleInput either turns input into those moves and button presses or passes raw
 * keys to a client delegate. Render first updates the visibility flags of extra sprites from the
 * current highlight and then draws every layer, while Resize and Dispose pass through to each
 * owned sprite.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


#region Doc

/* CMenuScreen.cs
 * This object will represent a single menu.
 * Menu : Root -> RootMenu[] -> Selection[] -> Button.
 * Each root has sets of menus.  A menu is a set of selections.  Selections are buttons that 
 * one can select to move (do nothing, as well as play) the game.  
 */

#endregion


namespace Hexcentric.Menus
{
    /// <summary>
    /// Holds the buttons of one menu and the sound played when the highlight moves. Because it is a
    /// struct, work on the stored field, as CMenuScreen does, rather than a copy; otherwise
    /// assigning a new array would be lost.
    /// </summary>
    public struct SMenuSelections : IDisposable
    {
        public CMenuSelection[] aMenuSelections;
        /// <summary>
        /// Sound ID passed to CSoundManager.PlaySound on each successful highlight move. No sound
        /// plays when a move is refused at either end of the list.
        /// </summary>
        public int iSelectSoundID;

        public void Dispose()
        {
            if (aMenuSelections != null)
            {
                foreach (CMenuSelection sel in aMenuSelections)
                    if (sel != null)
                        sel.Dispose();
            }
        }

        public void SelectNext(CSoundManager clSoundM)
        {
            int iInd = SelectedInd();

            // If nothing is currently selected
            if (-1 == iInd)
                return;

            // Moves down by one without wrapping. With three selections and index 2 highlighted,
            // iInd becomes 3 and fails the bound check, so the highlight and sound stay unchanged.
            if (++iInd < aMenuSelections.Length)
            {
                // The old highlight is cleared before the new one is set, because SelectedInd
                // returns the first Selected entry and would otherwise keep finding the old one.
                aMenuSelections[iInd - 1].GSSelected = CMenuSelection.ESelectState.NotSelected;
                aMenuSelections[iInd].GSSelected = CMenuSelection.ESelectState.Selected;
                clSoundM.PlaySound(iSelectSoundID, false);
            }
        }

        public void SelectPrev(CSoundManager clSoundM)
        {
            int iInd = SelectedInd();

            // If nothing is currently selected
            if (-1 == iInd)
                return;

            // Mirror of SelectNext: at index 0 the decrement gives -1 and nothing changes.
            if (--iInd >= 0)
            {
                aMenuSelections[iInd + 1].GSSelected = CMenuSelection.ESelectState.NotSelected;
                aMenuSelections[iInd].GSSelected = CMenuSelection.ESelectState.Selected;
                clSoundM.PlaySound(iSelectSoundID, false);
            }
        }

        /// <summary>
        /// Linear scan returning the first entry in the Selected state. It returns -1 when there is
        /// no array or nothing is highlighted. SelectNext, SelectPrev, HandleInput and
        /// CMenuScreen.Render all rely on it.
        /// </summary>
        public int SelectedInd()
        {
            if (aMenuSelections == null)
                return -1;

            for (int i = 0; i < aMenuSelections.Length; ++i)
                if (CMenuSelection.ESelectState.Selected == aMenuSelections[i].GSSelected)
                    return i;

            return -1;
        }

        /// <summary>
        /// Write-only. An out-of-range index is ignored; otherwise every entry is cleared first so
        /// exactly one ends up Selected.
        /// </summary>
        public int SSelected
        {
            set
            {
                if ((value >= aMenuSelections.Length) || (value < 0))
                    return;

                foreach (CMenuSelection sel in aMenuSelections)
                    sel.GSSelected = CMenuSelection.ESelectState.NotSelected;

                aMenuSelections[value].GSSelected = CMenuSelection.ESelectState.Selected;
            }
        }

        public void Resize(Vector2 stDim)
        {
            // If no selections yet
            if (null == aMenuSelections)
                return;

            for(int i = 0; i < aMenuSelections.Length; ++i)
                aMenuSelections[i].Resize(stDim);
        }

        /// <summary>
        /// Unlike Resize, this has no null check on the array, so selections must be set before the
        /// first draw.
        /// </summary>
        public void Render(Sprite clD3DSprite)
        {
            for (int i = 0; i < aMenuSelections.Length; ++i)
                aMenuSelections[i].Render(clD3DSprite);
        }

    }

    /// <summary>
    /// One menu page that combines the selection set with background, tag and extra sprites, and
    /// disposes all of them in Dispose.
    /// </summary>
    public class CMenuScreen : IDisposable
    {
        public SMenuSelections m_stSelections;
        
        public CBaseSprite m_clBackground;
        
        public CBaseSprite m_clTag;
        

        // Supply array of pointers to objects you want displayed.            
        public class CExtraSprite
        {
            public CBaseSprite m_clSprite = null;
            /// <summary>
            /// Render rewrites this flag on every frame for sprites referenced by ShowExtraSprite
            /// or ShowNotSelectedSprite button functionality, and leaves it alone for all other
            /// sprites.
            /// </summary>
            public bool m_bDisp = true;
        }

        /// <summary>
        /// A sprite's position in this list is the ID that AddExtraSprite returns and that
        /// GetExtraSprite looks up.
        /// </summary>
        protected ArrayList m_clExtraSprites = new ArrayList();
        public Vector2[] m_aExtraPos = null;

        public bool m_bUsesFont;

        // Function to overwrite if you want action on key hits
        // You have access to the keys pressed and the sound manager
        public CBaseMenu.DInputFunction m_dlInputHandler = null;
        public CBaseMenu.DFontSetupFunction m_dlFontSetup = null;

        public CMenuScreen()
        {

        }

        /// <summary>
        /// Releases the selections, background, tag and every extra sprite, then drops the extra
        /// sprite list, so the screen is not usable afterwards.
        /// </summary>
        public void Dispose()
        {
			m_stSelections.Dispose();
            
            if (m_clBackground != null)
                m_clBackground.Dispose();
            m_clBackground = null;

            if (m_clTag != null)
                m_clTag.Dispose();
            foreach (CExtraSprite sprt in m_clExtraSprites)
                sprt.m_clSprite.Dispose();
            m_clExtraSprites = null;
            
        }

        /// <summary>
        /// The visibility flags are refreshed from the current highlight before the extra-sprite
        /// loop reads them, and the selections and tag are drawn after that. The background is
        /// rendered without a null check, so it must be set.
        /// </summary>
        public virtual void Render(Sprite clD3DSprite)
        {
            
            m_clBackground.Render(clD3DSprite);

            // Figure out whether or not to display extra sprites
            int iSelInd = 0;
            // iSelInd tracks each selection's position so it can be compared with SelectedInd. It
            // advances on both the skip path and the normal path to stay aligned with the array.
            foreach (CMenuSelection sel in m_stSelections.aMenuSelections)
            {
                if (null == sel.GSExtraFunctionallity)
                {
                    ++iSelInd;
                    continue;
                }
                foreach (CMenu.CExtraButtonFunctionallity funct in sel.GSExtraFunctionallity)
                {
                    // ShowExtraSprite shows its sprite only while its own selection is
                    // highlighted. For example, with selection 1 highlighted, a sprite tied to
                    // selection 1 is shown and one tied to selection 0 is hidden.
                    // ShowNotSelectedSprite below does the reverse.
                    if (CMenu.CExtraButtonFunctionallity.EExtraFunctionallityType.ShowExtraSprite == funct.GType)
                    {
                        if (iSelInd == m_stSelections.SelectedInd())
                            GetExtraSprite(((CMenu.CShowExtraSprite)funct).GSSpriteInd).m_bDisp = true;
                        else
                            GetExtraSprite(((CMenu.CShowExtraSprite)funct).GSSpriteInd).m_bDisp = false;
                    }

                    if (CMenu.CExtraButtonFunctionallity.EExtraFunctionallityType.ShowNotSelectedSprite == funct.GType)
                    {
                        if (iSelInd == m_stSelections.SelectedInd())
                            GetExtraSprite(((CMenu.CShowNotSelectedSprite)funct).GSSpriteInd).m_bDisp = false;
                        else
                            GetExtraSprite(((CMenu.CShowNotSelectedSprite)funct).GSSpriteInd).m_bDisp = true;
                    }
                }
                ++iSelInd;
            }

            // Don't draw the extra sprites if they weren't set.
            // This shouldn't be a time hit since it's a quick if.
            foreach (CExtraSprite sprt in m_clExtraSprites)
                if (sprt.m_bDisp)
                    sprt.m_clSprite.Render(clD3DSprite);

            m_stSelections.Render(clD3DSprite);

            if (null != m_clTag)
                m_clTag.Render(clD3DSprite);
        }

        /// <summary>
        /// Every owned sprite receives the same dimensions. The background and tag are
        /// null-checked, but each extra sprite entry must have a sprite set.
        /// </summary>
        public void Resize(Vector2 stDims)
        {
            // First resize the background sprite
            if (m_clBackground != null)
                m_clBackground.SetDim(stDims);
            // Then the selections
            m_stSelections.Resize(stDims);
            // Then the tag
            if (null != m_clTag)
                m_clTag.SetDim(stDims);
            // Then anymore extra sprites we display
            foreach (CExtraSprite sprt in m_clExtraSprites)
                sprt.m_clSprite.SetDim(stDims);
        }

        /// <summary>
        /// Reads one stored input per call and does nothing if the input object holds none.
        /// </summary>
        public virtual void HandleInput(CInputObject clInput, CSoundManager clSoundM)
        {
            // If no input was given, leave
            if (false == clInput.InputStored())
                return;
            
            // If there's no input handler included by client code
            if (null == m_dlInputHandler)
            {
                // Default handling maps the input's associated value to menu actions: down and up
                // move the highlight, the set action presses the highlighted button, and any other
                // value is ignored.
                EInputTypes eType = (EInputTypes)clInput.GetCurrInputAssocVal();
                switch (eType)
                {
                    case EInputTypes.MOVE_HEX_DOWN:
                        m_stSelections.SelectNext(clSoundM);
                        return;
                    case EInputTypes.MOVE_HEX_UP:
                        m_stSelections.SelectPrev(clSoundM);
                        return;
                    // The array is indexed with SelectedInd directly, so a selection must be
                    // highlighted when this input arrives.
                    case EInputTypes.SET_HEX_PIECE:
                        // Pass a press of the selected button onto the button
                        m_stSelections.aMenuSelections[m_stSelections.SelectedInd()].PressButton();
                        return;
                    default:
                        break;
                }
            }
            else
            {
                // With a client handler, the raw key code is forwarded instead of being mapped.
                // Escape, F1 and OemPipe never reach the delegate.
                System.Windows.Forms.Keys keyPressed = (System.Windows.Forms.Keys)clInput.GetCurrInput();
                if (   (System.Windows.Forms.Keys.Escape != keyPressed)
                    && (System.Windows.Forms.Keys.F1 != keyPressed)
                    && (System.Windows.Forms.Keys.OemPipe != keyPressed)
                    )                
                    m_dlInputHandler(keyPressed, clSoundM);

                return;
            }
        }
        #region Extra Sprite Control

        public CExtraSprite GetExtraSprite(int iInd)
        {
            return (CExtraSprite)m_clExtraSprites[iInd];
        }

        public ArrayList GetExtraSprites()
        {
            return m_clExtraSprites;
        }

        /// <summary>
        /// Returns the new sprite's index, which is the value ShowExtraSprite and
        /// ShowNotSelectedSprite functionality use to find it.
        /// </summary>
        public int AddExtraSprite(CExtraSprite clSpriteData)
        {
            m_clExtraSprites.Add(clSpriteData);
            return (m_clExtraSprites.Count - 1);
        }

        #endregion


    }

} // namespace Hexcentric.Menus
