/*
 * Holds the three sprites shown before the menus, each with a wait timer, and draws the one chosen
 * by iCurrScreen. Resize and Dispose pass through to whichever sprites are set.
 */
using System;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using Hexcentric;

namespace Hexcentric.Menus
{
    public class CTitleScreen : IDisposable
    {
        public CBaseSprite clDPLogo = null;
        public CTimeWait clDPLogoTime = null;
        
        public CBaseSprite clBovineLogo = null;       
        public CTimeWait clBovineLogoTime = null;
       
        public CBaseSprite clTitleScreen = null;
        public CTimeWait clTitleScreenTime = null;

        /// <summary>
        /// A value of 0 draws clDPLogo, 1 draws clBovineLogo, and any other value draws
        /// clTitleScreen; nothing in this class changes it.
        /// </summary>
        public int iCurrScreen = 0;

        public void Render(Sprite clD3DSprite)
        {
            if (0 == iCurrScreen)
                clDPLogo.Render(clD3DSprite);
            else if (1 == iCurrScreen)
                clBovineLogo.Render(clD3DSprite);
            else
                clTitleScreen.Render(clD3DSprite);
        }

        public void Resize(Vector2 stDim)
        {
            // Pass the resize onto the sprites
            if (null != clDPLogo)
                clDPLogo.SetDim(stDim);
            if (null != clBovineLogo)
                clBovineLogo.SetDim(stDim);
            if (null != clTitleScreen)
                clTitleScreen.SetDim(stDim);
        }

        public void Dispose()
        {
            if (null != clDPLogo)
                clDPLogo.Dispose();
            clDPLogo = null;
            // Timers are only dropped, not disposed.
            clDPLogoTime = null;

            if (null != clBovineLogo)
                clBovineLogo.Dispose();
            clBovineLogo = null;
            clBovineLogoTime = null;

            if (null != clTitleScreen)
                clTitleScreen.Dispose();
            clTitleScreen = null;
            clTitleScreenTime = null;
        }
        
    }
    
} // namespace Menus
