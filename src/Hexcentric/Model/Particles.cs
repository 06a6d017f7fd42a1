using Microsoft.DirectX;

namespace Hexcentric
{
	/// <summary> Flame system data: the explosion's fields (MinV/MaxV = rising speed). </summary>
	public class CFlameParticleData : CExplosionParticleData
	{
		public CFlameParticleData()
		{
			m_eType = CBaseParticles.EParticleTypes.FlameParticles;
		}
	}

	/// <summary> Spark system data: the explosion's fields. </summary>
	public class CSparkParticleData : CExplosionParticleData
	{
		public CSparkParticleData()
		{
			m_eType = CBaseParticles.EParticleTypes.SparkParticles;
		}
	}

	/// <summary>
	/// A burst: Start shoots every particle out of the spawn box in a random direction
	/// at MinV..MaxV units a second; each lives m_fLife * (0.5..1) seconds.
	/// Positions are relative to the point the system is rendered at.
	/// </summary>
	public class CExplosionParticles : CBaseParticles
	{
		protected Vector3[] m_aPos;
		protected Vector3[] m_aVel;
		protected float[] m_aLife;
		protected float m_fMinV;
		protected float m_fMaxV;
		protected float m_fLife = 1.0f;
		protected bool m_bRespawn = false;

		public CExplosionParticles(CExplosionParticleData clData)
		{
			m_clLength = clData.m_stLength;
			m_clWidth = clData.m_stWidth;
			m_clGenP = clData.m_stCenter;
			m_fMinV = clData.m_fMinV;
			m_fMaxV = clData.m_fMaxV;
			m_aPos = new Vector3[clData.m_iNumP];
			m_aVel = new Vector3[clData.m_iNumP];
			m_aLife = new float[clData.m_iNumP];
		}

		public void Start()
		{
			for (int i = 0; i < m_aLife.Length; i++)
				Spawn(i);
		}

		public override void Update(float fElapsedTime)
		{
			for (int i = 0; i < m_aLife.Length; i++)
			{
				if (m_aLife[i] > 0.0f)
				{
					m_aPos[i] += m_aVel[i] * fElapsedTime;
					m_aLife[i] -= fElapsedTime;
				}
				else if (m_bRespawn)
				{
					Spawn(i);
				}
			}
		}

		protected void Spawn(int i)
		{
			m_aPos[i] = RandSpawnLoc();
			m_aVel[i] = Direction() * (m_fMinV + (m_fMaxV - m_fMinV) * (float)m_clRand.NextDouble());
			m_aLife[i] = m_fLife * (0.5f + 0.5f * (float)m_clRand.NextDouble());
		}

		protected virtual Vector3 Direction()
		{
			Vector3 vDir = new Vector3((float)m_clRand.NextDouble() * 2.0f - 1.0f,
				(float)m_clRand.NextDouble() * 2.0f - 1.0f, (float)m_clRand.NextDouble() * 2.0f - 1.0f);
			vDir.Normalize();
			return vDir;
		}
	}

	/// <summary> Endless flame: dead particles respawn in the box and rise (+Y). </summary>
	public class CFlameParticles : CExplosionParticles
	{
		public CFlameParticles(CExplosionParticleData clData) : base(clData)
		{
			m_bRespawn = true;
		}

		protected override Vector3 Direction()
		{
			return new Vector3(0.0f, 1.0f, 0.0f);
		}
	}

	/// <summary> Endless fuse sparks: short-lived particles respawning in random directions. </summary>
	public class CSparkParticles : CExplosionParticles
	{
		public CSparkParticles(CExplosionParticleData clData) : base(clData)
		{
			m_bRespawn = true;
			m_fLife = 0.3f;
		}
	}
}
