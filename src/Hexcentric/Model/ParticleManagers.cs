using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// One pool of particle systems per CBaseParticles.EParticleTypes, a system per CParticleData.
	/// A manager ID is an index into its type's pool (-1: the level has no system of that type);
	/// systems are handed out in turn and shared, each drawn at the position it is rendered with.
	/// </summary>
	public class CParticleManagers
	{
		private ArrayList[] m_aPools = { new ArrayList(), new ArrayList(), new ArrayList() };
		private int[] m_aNext = new int[3];

		public CParticleManagers(ArrayList clData)
		{
			foreach (CExplosionParticleData clD in clData)
			{
				CExplosionParticles clP;
				if (CBaseParticles.EParticleTypes.FlameParticles == clD.GType)
					clP = new CFlameParticles(clD);
				else if (CBaseParticles.EParticleTypes.SparkParticles == clD.GType)
					clP = new CSparkParticles(clD);
				else
					clP = new CExplosionParticles(clD);
				m_aPools[(int)clD.GType].Add(clP);
			}
		}

		public int GetManagerID(CBaseParticles.EParticleTypes eType)
		{
			int iCount = m_aPools[(int)eType].Count;
			if (0 == iCount)
				return -1;
			int iID = m_aNext[(int)eType] % iCount;
			m_aNext[(int)eType] = iID + 1;
			return iID;
		}

		public void Start(CBaseParticles.EParticleTypes eType, int iID)
		{
			CExplosionParticles clP = Get(eType, iID);
			if (null != clP)
				clP.Start();
		}

		public void UpdateFlameM(float fElapsedTime)
		{
			Update(CBaseParticles.EParticleTypes.FlameParticles, fElapsedTime);
		}

		public void UpdateExplodeM(float fElapsedTime)
		{
			Update(CBaseParticles.EParticleTypes.ExplosionParticles, fElapsedTime);
		}

		public void UpdateSparkM(float fElapsedTime)
		{
			Update(CBaseParticles.EParticleTypes.SparkParticles, fElapsedTime);
		}

		public void RenderFlame(int iID, ref Vector3 vPos, Device clD3D)
		{
			Render(CBaseParticles.EParticleTypes.FlameParticles, iID, ref vPos, clD3D);
		}

		/// <summary> fDispPercent: share of the particles to draw (a real renderer's vertex count). </summary>
		public void RenderFlame(int iID, ref Vector3 vPos, float fDispPercent, Device clD3D)
		{
			Render(CBaseParticles.EParticleTypes.FlameParticles, iID, ref vPos, clD3D);
		}

		public void RenderExplosion(int iID, ref Vector3 vPos, Device clD3D, CBaseHex clHex)
		{
			Render(CBaseParticles.EParticleTypes.ExplosionParticles, iID, ref vPos, clD3D);
		}

		public void RenderSpark(int iID, ref Vector3 vPos, float fDispPercent, Device clD3D)
		{
			Render(CBaseParticles.EParticleTypes.SparkParticles, iID, ref vPos, clD3D);
		}

		/// <summary> Particles live in managed arrays: no device resources to release or rebuild. </summary>
		public void DeviceLost()
		{
		}

		public void DeviceReset(Device clD3D)
		{
		}

		private CExplosionParticles Get(CBaseParticles.EParticleTypes eType, int iID)
		{
			ArrayList clPool = m_aPools[(int)eType];
			return (iID >= 0 && iID < clPool.Count) ? (CExplosionParticles)clPool[iID] : null;
		}

		private void Update(CBaseParticles.EParticleTypes eType, float fElapsedTime)
		{
			foreach (CExplosionParticles clP in m_aPools[(int)eType])
				clP.Update(fElapsedTime);
		}

		// Unlit, around vPos; the stand-in Device has no primitive drawing, so nothing is sent.
		private void Render(CBaseParticles.EParticleTypes eType, int iID, ref Vector3 vPos, Device clD3D)
		{
			if (null == Get(eType, iID))
				return;
			clD3D.RenderState.Lighting = false;
			clD3D.Transform.World = Matrix.Translation(vPos.X, vPos.Y, vPos.Z);
		}
	}
}
