using Microsoft.DirectX;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CSetMove.
	/// </summary>
	public class CSetMove : CCreateTransformMod
	{
		private Vector3			m_stDist;
		private float			m_fTime;

		public void Set ( ref Vector3 rDist, float fTime )
		{
			m_fTime = fTime;
			m_stDist = rDist;
		}

		public float GTime {
			get { return m_fTime; }
		}

		public override void SetHex ( CBaseHex clHex, bool bStartWithDist )
		{
			CTransformMod newMod = new CTransformMod ();
			newMod.SetType ( ETransformModType.Translate );

			if ( bStartWithDist ){
				Vector3 rStart = clHex.GetBaseTransform ().Translation;
				clHex.GetBaseTransform ().RelTrans ( ref m_stDist );
				Vector3 rEnd = clHex.GetBaseTransform ().Translation;

				newMod.Set ( ref rEnd, ref rStart, m_fTime );
			}
			else {
				Vector3 stCurrTrans = clHex.GetBaseTransform ().Translation;
				Vector3 stCurrTransModed = stCurrTrans + m_stDist;

				newMod.Set ( ref stCurrTrans, ref stCurrTransModed, m_fTime );
			}

			clHex.SetMovement ( newMod );
		
		}

	}
}
