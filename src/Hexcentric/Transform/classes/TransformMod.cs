/*
 * Interpolates a translation, rotation or scale in a straight line from a start vector to an end
 * vector over a set duration. SetType chooses the interpolation method through a delegate and must
 * be called before Update. Set resets the elapsed time to zero. Each Update adds the frame time,
 * clamps it at the duration, and writes the interpolated value to the given transform as an
 * absolute value; Finished reports when the duration has been reached.
 */
using Microsoft.DirectX;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CTransformMod.
	/// </summary>
	public class CTransformMod : CBaseTransformMod
	{
		private Vector3							m_stEnd, m_stStart;
		private float							m_fTimeTakes, m_fTimePassed;
		private ETransformModType				m_eType;
		private CalcTransform					m_dlTransform = null;
		private delegate void CalcTransform		( CTransform clTransform, float fScale );

		public CTransformMod ()
		{
		}

		public virtual void SetType ( ETransformModType eType ){
			m_eType = eType;

			if ( ETransformModType.Translate == m_eType ){
				m_dlTransform = new CalcTransform ( this.Translate );
			}
			else if ( ETransformModType.Rotate == m_eType ){
				m_dlTransform = new CalcTransform ( this.Rotate );
			}
			else {
				// Any type other than Translate or Rotate falls back to Scale.
				m_dlTransform = new CalcTransform ( this.Scale );
			}
		}
		public virtual void Set ( ref Vector3 rStart, ref Vector3 rEnd, float fTimeTakes ){
			m_fTimePassed = 0;
			m_fTimeTakes = fTimeTakes;

			m_stStart = rStart;
			m_stEnd = rEnd;

		}

		public virtual void Set ( Vector3 stStart, Vector3 stEnd, float fTimeTakes ){
			m_fTimePassed = 0;
			m_fTimeTakes = fTimeTakes;

			m_stStart = stStart;
			m_stEnd = stEnd;

		}
		
		public override void Update ( CTransform clTransform, float fTimePassed )
		{

			// Once finished, further updates leave the transform untouched, and a zero duration
			// makes Update return at once without applying anything.
			if ( m_fTimePassed >= m_fTimeTakes ){
				return;
			}
			
			float fScale = 1.0f;
			m_fTimePassed += fTimePassed;
			
			// Example: with a duration of 2 and elapsed time 1.5, the scale is 0.75; if another
			// 1.0 arrives, the elapsed time clamps to 2 and the scale stays 1.0, so the end value
			// is applied exactly.
			if ( m_fTimePassed > m_fTimeTakes ){
				m_fTimePassed = m_fTimeTakes;
			}
			else {
				fScale = m_fTimePassed / m_fTimeTakes;
			}

			m_dlTransform ( clTransform, fScale );
		}

		private void Scale ( CTransform clTransform , float fScale ){

			if ( 1.0f <= fScale ){
				clTransform.AbsScale ( m_stEnd.X, m_stEnd.Y, m_stEnd.Z );
				return;
			}

			clTransform.AbsScale ( ( fScale * ( m_stEnd.X - m_stStart.X ) ) + m_stStart.X, 
									 ( fScale * ( m_stEnd.Y - m_stStart.Y ) ) + m_stStart.Y,
									 ( fScale * ( m_stEnd.Z - m_stStart.Z ) ) + m_stStart.Z );
		}

		private void Translate ( CTransform clTransform , float fScale ){

			if ( 1.0f <= fScale ){
				clTransform.AbsTrans ( m_stEnd.X, m_stEnd.Y, m_stEnd.Z );
				return;
			}

			clTransform.AbsTrans ( ( fScale * ( m_stEnd.X - m_stStart.X ) ) + m_stStart.X, 
									 ( fScale * ( m_stEnd.Y - m_stStart.Y ) ) + m_stStart.Y,
									 ( fScale * ( m_stEnd.Z - m_stStart.Z ) ) + m_stStart.Z );
		}

		/// <summary>
		/// Unlike Scale and Translate, rotation at scale 1.0 still goes through the formula, which
		/// gives the end value up to float rounding.
		/// </summary>
		private void Rotate ( CTransform clTransform , float fScale ){
			clTransform.AbsRot ( ( fScale * ( m_stEnd.X - m_stStart.X ) ) + m_stStart.X, 
								   ( fScale * ( m_stEnd.Y - m_stStart.Y ) ) + m_stStart.Y,
								   ( fScale * ( m_stEnd.Z - m_stStart.Z ) ) + m_stStart.Z );
		}

		public bool Finished (){
			return ( m_fTimePassed >= m_fTimeTakes );
		}

	}
}
