/*
 * Defines per-frame mesh modifiers that report when they are finished. CScaleMaterial darkens
 * every material's diffuse colour in equal steps until its timer finishes, lowering each channel
 * by about m_fEndShade in total.
 */
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
    public abstract class CBaseMeshMod
    {
        public abstract void Update(CMesh clMesh, float fTimePassed);
        public abstract bool GFinished { get; }
    }

    public class CScaleMaterial : CBaseMeshMod
    {
        public CScaleMaterial()
        {
            m_clTimeWait = new CTimeWait();
        }

        /// <summary>
        /// Setting the wait also restarts the timer, so a modifier can be reused for a new fade.
        /// </summary>
        public float STimeWait { set { m_clTimeWait.GSTimeWait = value; m_clTimeWait.Restart(); } }
        public void SetShade(float fEndShade)
        {
            m_fEndShade = fEndShade;
        }

        public override void Update(CMesh clMesh, float fTimePassed)
        {
            // Once the timer is finished, no further darkening is applied.
            if (m_clTimeWait.Finished()) return;	// shaded to m_fEndShade
            m_clTimeWait.Update(fTimePassed);
            // The shade is spread over time in proportion to each frame's share of the wait. For
            // example, with an end shade of 0.5 and a wait of 2, a 0.1 frame subtracts 0.025 from
            // red, green and blue.
            float fAmt = m_fEndShade * (fTimePassed / m_clTimeWait.GSTimeWait);
            for (int i = 0; i < clMesh.Materials.Length; ++i)
            {
                ColorValue stColor = clMesh.Materials[i].DiffuseColor;
                stColor.Red -= fAmt;
                stColor.Green -= fAmt;
                stColor.Blue -= fAmt;
                clMesh.Materials[i].DiffuseColor = stColor;
            }
        }

        public override bool GFinished
        {
            get
            {
                return m_clTimeWait.Finished();
            }
        }

        private float m_fEndShade;
        private CTimeWait m_clTimeWait = null;
    }
}
