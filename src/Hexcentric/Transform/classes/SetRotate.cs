/*
 * Builds a timed rotation for a hex from the angle offset and duration stored by Set, and gives it
 * to the hex through SetMovement. When bStartWithRot is true, the base transform is rotated by the
 * offset at once and the animation runs from that rotation back to the previous one; otherwise it
 * runs from the current rotation to the rotation plus the offset.
 */
using Microsoft.DirectX;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CSetRotate.
	/// </summary>
	public class CSetRotate : CCreateTransformMod
	{
		private Vector3			m_stRot;
		private float			m_fTime;

		public void Set ( ref Vector3 rRot, float fTime )
		{
			m_fTime = fTime;
			m_stRot = rRot;
		}

		public override void SetHex ( CBaseHex clHex, bool bStartWithRot )
		{
			CTransformMod clNewRotate = new CTransformMod ();
			clNewRotate.SetType ( ETransformModType.Rotate );

			if ( bStartWithRot ){
				Vector3 stStart = clHex.GetBaseTransform ().Rotation;
				clHex.GetBaseTransform ().RelRot ( m_stRot.X, m_stRot.Y, m_stRot.Z );
				Vector3 stEnd = clHex.GetBaseTransform ().Rotation;

				clNewRotate.Set ( ref stEnd, ref stStart, m_fTime );
			}
			else {
				Vector3 stCurrRot = clHex.GetBaseTransform ().Rotation;
				Vector3 stCurrRotModed = stCurrRot + m_stRot;

				clNewRotate.Set ( ref stCurrRot, ref stCurrRotModed, m_fTime );
			}

			clHex.SetMovement ( clNewRotate );

		}
	}
}
