using Microsoft.DirectX;

namespace Hexcentric
{
	/// <summary>
	/// Like CSetMove, for scale: m_stScale is the scale the hex grows from (SetHex true) or shrinks to (SetHex false).
	/// </summary>
	public class CSetScale : CCreateTransformMod
	{
		private Vector3			m_stScale;
		private float			m_fTime;

		public void Set ( ref Vector3 rScale, float fTime )
		{
			m_fTime = fTime;
			m_stScale = rScale;
		}

		public float GTime {
			get { return m_fTime; }
		}

		public override void SetHex ( CBaseHex clHex, bool bStartWithScale )
		{
			CTransformMod clNewScale = new CTransformMod ();
			clNewScale.SetType ( ETransformModType.Scale );
			Vector3 stCurrScale = clHex.GetBaseTransform ().Scaling;

			if ( bStartWithScale ){
				clHex.GetBaseTransform ().AbsScale ( m_stScale.X, m_stScale.Y, m_stScale.Z );
				clNewScale.Set ( ref m_stScale, ref stCurrScale, m_fTime );
			}
			else {
				clNewScale.Set ( ref stCurrScale, ref m_stScale, m_fTime );
			}

			clHex.SetMovement ( clNewScale );
		}
	}
}
