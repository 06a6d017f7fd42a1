/*
 * Abstract base for particle effects. Subclasses implement Update with the frame's elapsed time
 * and call RandSpawnLoc to pick spawn points from the m_clGenP origin. StringToType turns an exact
 * enum name into EParticleTypes.
 */
using System;
using Microsoft.DirectX;

namespace Hexcentric
{
    public abstract class CBaseParticles : IDisposable
    {
        public enum EParticleTypes
        {
            FlameParticles = 0,
            ExplosionParticles,
            SparkParticles
        };

        protected Random m_clRand = new Random();
        
        public Vector3 m_clWidth;
        public Vector3 m_clLength;
        public Vector3 m_clGenP;

        public abstract void Update(float fElapsedTime);

        protected CBaseParticles()
        {
        }

        protected Vector3 RandSpawnLoc()
        {
            // Each axis is (length + width) times a random value in [0, 1), plus the origin. For
            // example, Length.X = 2, Width.X = 1 and GenP.X = 5 give an X in [5, 8).
            return new Vector3(
                (m_clLength.X + m_clWidth.X) * (float)m_clRand.NextDouble() + m_clGenP.X,
                (m_clLength.Y + m_clWidth.Y) * (float)m_clRand.NextDouble() + m_clGenP.Y,
                (m_clLength.Z + m_clWidth.Z) * (float)m_clRand.NextDouble() + m_clGenP.Z);            
        }

        public virtual void Dispose()
        {
            // RandSpawnLoc needs m_clRand, so it must not be called after Dispose.
            m_clRand = null;
        }

        public static EParticleTypes StringToType(string clString)
        {
            // The match is exact and case-sensitive. Any other string, including null, reaches the
            // throw.
            if (clString == "FlameParticles")
            {
                return EParticleTypes.FlameParticles;
            }
            else if (clString == "ExplosionParticles")
            {
                return EParticleTypes.ExplosionParticles;
            }
            else if (clString == "SparkParticles")
            {
                return EParticleTypes.SparkParticles;
            }
            else
            {
                throw new Exception("Invalid type string, did you mistype?");
            }
        }
    }
}
