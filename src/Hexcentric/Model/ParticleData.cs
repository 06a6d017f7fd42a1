/*
 * Holds particle settings: the abstract base exposes a read-only type tag, and the explosion
 * subclass sets that tag and adds public fields for range, vectors, center and count.
 */
using Microsoft.DirectX;

namespace Hexcentric
{
    public abstract class CParticleData
    {
        protected CBaseParticles.EParticleTypes m_eType;

        protected CParticleData()
        {
        }

        public CBaseParticles.EParticleTypes GType
        {
            get
            {
                return m_eType;
            }
        }
    }

    public class CExplosionParticleData : CParticleData
    {
        public float m_fMinV;
        public float m_fMaxV;
        public Vector3 m_stLength;
        public Vector3 m_stWidth;
        public Vector3 m_stCenter;
        public int m_iNumP;

        public CExplosionParticleData()
        {
            // The base constructor leaves the tag unset, so each subclass must assign it here for
            // GType to report it.
            m_eType = CBaseParticles.EParticleTypes.ExplosionParticles;
        }

    }
}
