namespace Hexcentric.Menus
{
    using System;
    using Hexcentric.Quad;
    using Microsoft.DirectX;
    using Microsoft.DirectX.Direct3D;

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
    }
}
