/*
 * Provides board display strategies that create the blank hex objects a board is filled with, plus
 * a timed light-pillar effect. CDisplayBoard holds a piece generator and an object manager given
 * through Set, which must be called before GetObj. CSolidTransformMod extends the solid board by
 * attaching a transform mod to each new hex once SetCreateMod has supplied one. StringToType turns
 * configuration text into the enum that selects a strategy.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
    public abstract class CDisplayBoard
    {
        /// <summary>
        /// These names match the strings StringToType accepts.
        /// </summary>
        public enum EDisplayBoardType
        {
            DisplaySolidBoard,
            SolidTransformMod
        }

        //Pure abstract functions
        public abstract CBaseHex GetObj();

        //Public non-virtual functions
        public void Set(CPieceGenerator clPieceGen, CObjectManager clObjM)
        {
            // GetObj in the subclasses uses these fields, so Set has to come first.
            m_clObjM = clObjM;
            m_clPieceGen = clPieceGen;
        }

        /// <summary>
        /// This is true only after SetCreateMod has been called on a CSolidTransformMod.
        /// </summary>
        public bool GUsesTranformMod { get { return m_bUsesTransform; } }

        //member variables
        protected CPieceGenerator m_clPieceGen = null;
        protected CObjectManager m_clObjM = null;
        protected bool m_bUsesTransform;

        //Static functions
        public static EDisplayBoardType StringToType(string clString)
        {
            // Matching is exact and case-sensitive; any other text throws.
            if ("DisplaySolidBoard" == clString)
            {
                return EDisplayBoardType.DisplaySolidBoard;
            }
            if ("SolidTransformMod" == clString)
            {
                return EDisplayBoardType.SolidTransformMod;
            }
            throw (new Exception("Invalid type string, did you mistype?"));
        }
    }

    public class CDisplaySolidBoard : CDisplayBoard
    {
        public CDisplaySolidBoard() { m_bUsesTransform = false; }
        public override CBaseHex GetObj()
        {
            // Each call asks the generator for a new blank hex, passing the stored object manager.
            return m_clPieceGen.GenerateBlankHex(m_clObjM);
        }
    }

    public class CSolidTransformMod : CDisplaySolidBoard
    {
        /// <summary>
        /// Until SetCreateMod is called, this class behaves exactly like CDisplaySolidBoard.
        /// </summary>
        public CSolidTransformMod() { m_bUsesTransform = false; }
        public void SetCreateMod(CCreateTransformMod clCreate)
        {
            m_clCreateMod = clCreate;
            m_bUsesTransform = true;
        }
        public override CBaseHex GetObj()
        {
            CBaseHex clObj = base.GetObj();
            if (m_bUsesTransform)
            {
                // The hex from the base class gets the transform mod attached before it is
                // returned.
                m_clCreateMod.SetHex(clObj, true);
            }
            return clObj;
        }

        private CCreateTransformMod m_clCreateMod = null;
    }

    /// <summary>
    /// Draws m_clDisp as an additive glow only while running. Start restarts the timer, and Update
    /// stops the effect once the timer finishes, after which Render draws nothing.
    /// </summary>
    public class CLightPiller
    {
        public CLightPiller()
        {
        }

        //Gets and sets
        public CTimeWait GSTimeWait { get { return m_clTime; } set { m_clTime = value; } }

        //Public functions
        public void Update(float fEllapsed)
        {
            if (!m_bRunning)
            {
                return;
            }

            m_clTime.Update(fEllapsed);
            // Running ends on the first update after which the timer reports finished.
            m_bRunning = !(m_clTime.Finished());
        }

        public void Render(Device clD3D, Matrix clMat)
        {
            if (!m_bRunning)
            {
                return;
            }

            // Source colour is scaled by its alpha and added to what is already drawn (destination
            // factor One), which produces a glow.
            clD3D.RenderState.AlphaBlendEnable = true;
            clD3D.RenderState.SourceBlend = Blend.SourceAlpha;
            clD3D.RenderState.DestinationBlend = Blend.One;
            // Alpha comes from the texture factor, so it is fixed at 50 out of 255 (about 20%)
            // whatever the texture holds.
            clD3D.TextureState[0].AlphaArgument1 = TextureArgument.TFactor;

            clD3D.RenderState.TextureFactor = Color.FromArgb(50, 255, 255, 255).ToArgb();
            clD3D.RenderState.Lighting = false;

            // With lighting off, stage 0 adds texture colour to diffuse colour instead of
            // multiplying them.
            clD3D.TextureState[0].ColorOperation = TextureOperation.Add;
            clD3D.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
            clD3D.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;

            m_clDisp.Render(clMat, clD3D);
            // Afterwards, blending and lighting are switched back, and stage 0 alpha and colour
            // ops return to texture colour and modulate. The blend factors, colour arguments and
            // texture factor stay as set here.
            clD3D.RenderState.AlphaBlendEnable = false;

            clD3D.RenderState.Lighting = true;
            clD3D.TextureState[0].AlphaArgument1 = TextureArgument.TextureColor;
            clD3D.TextureState[0].ColorOperation = TextureOperation.Modulate;
        }

        public void Start()
        {
            m_bRunning = true;
            // GSTimeWait must not be set to null before Start; by default it holds its own
            // CTimeWait.
            GSTimeWait.Restart();
        }

        public void End()
        {
            m_bRunning = false;
        }

        //Member data
        public CDisplayObj m_clDisp = null;
        private CTimeWait m_clTime = new CTimeWait();
        private bool m_bRunning = false;
    }
}
