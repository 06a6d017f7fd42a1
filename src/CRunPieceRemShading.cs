/*
 * Gives each hex a shading material whose start delay grows by one fixed step per hex, which
 * staggers the removal shading.
 */
namespace Hexcentric
{
	public class CRunPieceRemShading
	{
		private int m_iNumSet;
		private float m_fBaseTime;
		private float m_fTotalShade;

		public CRunPieceRemShading()
		{
			m_fBaseTime = 0f;
			Restart();
		}
		public void Restart()
		{ m_iNumSet = 0; }
		public void SetHex(CBaseHex clHex)
		{
			CScaleMaterial clScale = new CScaleMaterial();
			clScale.SetShade(m_fTotalShade);
			// Because of the pre-increment, the first hex waits one full step: with base 0.5 the
			// hexes wait 0.5, 1.0, 1.5.
			clScale.STimeWait = m_fBaseTime * (++m_iNumSet);
			clHex.GSMeshMod = clScale;
		}
		public void Set(float fBaseTime, float fTotalShade)
		{
			m_fBaseTime = fBaseTime;
			m_fTotalShade = fTotalShade;
			Restart();
		}
	}
}
