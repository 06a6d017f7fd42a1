namespace Hexcentric.Menus
{
    using System;
    using System.Collections;
    using System.IO;
    using Hexcentric.Quad;
    using Microsoft.DirectX;
    using Microsoft.DirectX.Direct3D;
    using System.Globalization;

    /// <summary>
    /// Shared state for menus: texture and sound managers, the current screen, and the loader that
    /// fills a CMenuScreen from its text block.
    /// </summary>
    public class CBaseMenu
    {
        public CBaseMenu()
        {
        }

        protected class CSpriteStripData
        {
            public CSpriteStrip m_clStrip = null;
            public String m_clName = null;
        }

        public delegate void DFontSetupFunction();
        public delegate void DInputFunction(System.Windows.Forms.Keys eInput, CSoundManager clSoundM);
        public delegate void DMenuFunction();
        protected delegate void DRenderFunction(Sprite clSprite);
        protected delegate void DUpdateFunction();

        #region Variables
        protected DUpdateFunction m_dlUpdate = null;
        protected DRenderFunction m_dlRender = null;

        protected CTextureManager m_clTexM = null;
        protected string m_clPath = null;
        protected CMenuScreen m_clCurrMenu = null;
        protected bool m_bMenuFinished;

        protected int m_iSelectChangeSoundID;
        protected CSoundManager m_clSoundM = null;
        protected CImageFont m_clFont = null;
        protected CScaleDim m_clScaleDims = null;

        protected CInputObject m_clInput = null;
        protected CSpriteStripData[] m_clStrips = null;
        #endregion

        public CSoundManager GSSoundM
        {
            get { return m_clSoundM; }
            set { m_clSoundM = value; }
        }

        /* One menu-screen block ("Key = value" lines split on single spaces; the values are read, the keys are free text):
         *   Background:                       label line, skipped
         *   <sprite block>                    CSpriteLoader block (5 lines) -> m_clBackground
         *   Tag = 1                           1: a sprite block follows -> m_clTag; 0: no tag
         *   ExtraSprites = 2                  count, then that many sprite blocks -> AddExtraSprite (shown unless a button hides it)
         *   Buttons = 3                       count, then per button:
         *     Action = StartMainMenu          name given to the button functions -> SAction; None keeps the button's own action
         *     States = 1                      1: CMenuSelection; n > 1: CMenuMultiSelection with n states
         *     Extra = None                    None, or pairs "ShowExtraSprite i" / "ShowNotSelectedSprite i" (i = extra sprite index)
         *     <sprite block> <sprite block>   per state: normal, then selected
         *   ExtraPositions = 1                count, then that many lines "Pos = x y" (design pixels) -> m_aExtraPos
         *   Font = SetupScoreDisp             font setup name -> m_dlFontSetup, m_bUsesFont; None: no text
         */
        public void LoadMenu(Device clD3D, CGameApp.DInterfaceFunc dlButtonFuncs, CGameApp.DInterfaceFunc dlFontFuncs, CMenuScreen clMenu, StreamReader clFile)
        {
            clFile.ReadLine();
            clMenu.m_clBackground = CSpriteLoader.LoadSprite(clFile, m_clTexM, clD3D);

            // Every value is token 2 of "Key = value". An extra or missing space shifts it, and a
            // line with fewer than three tokens throws IndexOutOfRangeException.
            if ("1" == clFile.ReadLine().Split(' ')[2])
                clMenu.m_clTag = CSpriteLoader.LoadSprite(clFile, m_clTexM, clD3D);

            int iCount = Convert.ToInt32(clFile.ReadLine().Split(' ')[2]);
            for (int i = 0; i < iCount; ++i)
            {
                CMenuScreen.CExtraSprite clExtra = new CMenuScreen.CExtraSprite();
                clExtra.m_clSprite = CSpriteLoader.LoadSprite(clFile, m_clTexM, clD3D);
                clMenu.AddExtraSprite(clExtra);
            }

            // The sound ID is copied into the screen now, so changing m_iSelectChangeSoundID later
            // does not affect screens already loaded.
            clMenu.m_stSelections.iSelectSoundID = m_iSelectChangeSoundID;
            clMenu.m_stSelections.aMenuSelections = new CMenuSelection[Convert.ToInt32(clFile.ReadLine().Split(' ')[2])];
            for (int i = 0; i < clMenu.m_stSelections.aMenuSelections.Length; ++i)
            {
                string clAction = clFile.ReadLine().Split(' ')[2];
                int iStates = Convert.ToInt32(clFile.ReadLine().Split(' ')[2]);
                // Kept whole because the Extra pairs start at token 2 and run to the end of the
                // line.
                string[] aExtra = clFile.ReadLine().Split(' ');

                // Interleaved as CMenuMultiSelection reads them: [2n] selected, [2n + 1] normal
                CBaseSprite[] aSprites = new CBaseSprite[iStates * 2];
                for (int j = 0; j < iStates; ++j)
                {
                    aSprites[j * 2 + 1] = CSpriteLoader.LoadSprite(clFile, m_clTexM, clD3D);
                    aSprites[j * 2] = CSpriteLoader.LoadSprite(clFile, m_clTexM, clD3D);
                }

                // States must be at least 1: with 0, aSprites is empty and the SetSprites call
                // below throws.
                CMenuSelection clButton = new CMenuSelection();
                if (1 < iStates)
                {
                    CMenuMultiSelection clMulti = new CMenuMultiSelection();
                    clMulti.m_aSelections = aSprites;
                    clButton = clMulti;
                }
                // Both kinds start out showing state 0, with its normal sprite (index 1) and its
                // selected sprite (index 0).
                clButton.SetSprites(aSprites[1], aSprites[0]);

                // None leaves SAction as the button was built. Any other name must resolve to a
                // DMenuFunction, or the cast throws.
                if ("None" != clAction)
                    clButton.SAction = (DMenuFunction)dlButtonFuncs(clAction);

                if ("None" != aExtra[2])
                {
                    clButton.GSExtraFunctionallity = new ArrayList();
                    // Reads token pairs from index 2, and a trailing token without an index is
                    // ignored. Example: "Extra = ShowExtraSprite 0 ShowNotSelectedSprite 1" gives
                    // pairs at j = 2 and j = 4.
                    for (int j = 2; j + 1 < aExtra.Length; j += 2)
                    {
                        if ("ShowExtraSprite" == aExtra[j])
                            clButton.GSExtraFunctionallity.Add(new CMenu.CShowExtraSprite(Convert.ToInt32(aExtra[j + 1])));
                        else if ("ShowNotSelectedSprite" == aExtra[j])
                            clButton.GSExtraFunctionallity.Add(new CMenu.CShowNotSelectedSprite(Convert.ToInt32(aExtra[j + 1])));
                        else
                            throw new Exception("Invalid extra button functionallity: " + aExtra[j]);
                    }
                }

                clMenu.m_stSelections.aMenuSelections[i] = clButton;
            }

            clMenu.m_aExtraPos = new Vector2[Convert.ToInt32(clFile.ReadLine().Split(' ')[2])];
            for (int i = 0; i < clMenu.m_aExtraPos.Length; ++i)
            {
                string[] aPos = clFile.ReadLine().Split(' ');
                // Invariant culture, so "12.5" parses the same under any system locale.
                clMenu.m_aExtraPos[i] = new Vector2(Convert.ToSingle(aPos[2], CultureInfo.InvariantCulture), Convert.ToSingle(aPos[3], CultureInfo.InvariantCulture));
            }

            string clFont = clFile.ReadLine().Split(' ')[2];
            // With None, m_dlFontSetup is left as it was.
            clMenu.m_bUsesFont = ("None" != clFont);
            if (clMenu.m_bUsesFont)
                clMenu.m_dlFontSetup = (DFontSetupFunction)dlFontFuncs(clFont);
        }

        /// <summary>
        /// A message box's block into m_clCurrMenu; its Font line names the box's own (private) font setup, SetupFont.
        /// </summary>
        public void LoadMenu(Device clD3D, CGameApp.DInterfaceFunc dlButtonFuncs, StreamReader clFile)
        {
            // Font names are bound by name to a method on this object's runtime type. A name with
            // no matching void() method makes CreateDelegate throw ArgumentException.
            LoadMenu(clD3D, dlButtonFuncs,
                delegate(string clName) { return Delegate.CreateDelegate(typeof(DFontSetupFunction), this, clName); },
                m_clCurrMenu, clFile);
        }
    }
}
