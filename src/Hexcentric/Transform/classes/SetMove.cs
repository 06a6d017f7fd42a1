/*
 * Builds a timed translation for a hex from the offset and duration stored by Set, and gives it to
 * the hex through SetMovement. SetHex either animates from the current position to the position
 * plus the offset, or moves the base transform first and then animates from the new position back
 * to the old one.
 */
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
			CTransformMod clNewMove = new CTransformMod ();
			clNewMove.SetType ( ETransformModType.Translate );

			if ( bStartWithDist ){
				Vector3 stStart = clHex.GetBaseTransform ().Translation;
				clHex.GetBaseTransform ().RelTrans ( ref m_stDist );
				Vector3 stEnd = clHex.GetBaseTransform ().Translation;

				clNewMove.Set ( ref stEnd, ref stStart, m_fTime );
			}
			else {
				Vector3 stCurrTrans = clHex.GetBaseTransform ().Translation;
				Vector3 stCurrTransModed = stCurrTrans + m_stDist;

				clNewMove.Set ( ref stCurrTrans, ref stCurrTransModed, m_fTime );
			}

			clHex.SetMovement ( clNewMove );
		
		}

	}
}
