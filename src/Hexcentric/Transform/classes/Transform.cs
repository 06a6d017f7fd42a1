/*
 * Holds an object's position, rotation and scale as three value vectors and builds the world
 * matrix from them on each read of Transform. The Abs methods replace a vector and the Rel methods
 * add to it, and Reset sets the identity state through SetTransform. Copy and Clone copy the three
 * vectors by value (Vector3 is a struct), so two transforms never share state.
 */
using System;
using Microsoft.DirectX;

namespace Hexcentric
{
	/// <summary>
	/// Position, rotation (radians about X, Y, Z) and scale of an object.
	/// World matrix = Scaling * RotationYawPitchRoll( yaw = Y, pitch = X, roll = Z ) * Translation.
	/// </summary>
	public class CTransform : ICloneable
	{
		protected Vector3		m_stTrans;
		protected Vector3		m_stRot;
		protected Vector3		m_stScale;

		public CTransform ()
		{
			Reset ();
		}

		public CTransform ( CTransform clCopyMe )
		{
			Copy ( clCopyMe );
		}

		public Matrix Transform {
			get {
				// With row vectors the leftmost matrix acts first, so the object is scaled and
				// turned about its own origin before being moved; translating first would swing it
				// around the world origin.
				return Matrix.Scaling ( m_stScale.X, m_stScale.Y, m_stScale.Z )
					* Matrix.RotationYawPitchRoll ( m_stRot.Y, m_stRot.X, m_stRot.Z )
					* Matrix.Translation ( m_stTrans.X, m_stTrans.Y, m_stTrans.Z );
			}
		}

		public Vector3 Translation {
			get { return m_stTrans; }
		}

		public Vector3 Rotation {
			get { return m_stRot; }
		}

		public Vector3 Scaling {
			get { return m_stScale; }
		}

		public float TransX {
			get { return m_stTrans.X; }
		}

		public float TransY {
			get { return m_stTrans.Y; }
			set { m_stTrans.Y = value; }
		}

		public float TransZ {
			get { return m_stTrans.Z; }
		}

		public float RotY {
			get { return m_stRot.Y; }
			set { m_stRot.Y = value; }
		}

		public void SetTransform ( float fPX, float fPY, float fPZ, float fRX, float fRY, float fRZ, float fSX, float fSY, float fSZ )
		{
			// All three vectors are replaced, so nothing of the previous state survives.
			AbsTrans ( fPX, fPY, fPZ );
			AbsRot ( fRX, fRY, fRZ );
			AbsScale ( fSX, fSY, fSZ );
		}

		public void AbsTrans ( float fX, float fY, float fZ )
		{
			m_stTrans = new Vector3 ( fX, fY, fZ );
		}

		public void AbsRot ( float fX, float fY, float fZ )
		{
			m_stRot = new Vector3 ( fX, fY, fZ );
		}

		public void AbsScale ( float fX, float fY, float fZ )
		{
			m_stScale = new Vector3 ( fX, fY, fZ );
		}

		public void RelTrans ( ref Vector3 rDist )
		{
			// Adds the offset to the current position; calling it each frame with a small step
			// moves the object gradually.
			m_stTrans += rDist;
		}

		public void RelTrans ( float fX, float fY, float fZ )
		{
			m_stTrans += new Vector3 ( fX, fY, fZ );
		}

		public void RelRot ( float fX, float fY, float fZ )
		{
			m_stRot += new Vector3 ( fX, fY, fZ );
		}

		/// <summary>
		/// Back to no translation, no rotation, scale 1.
		/// </summary>
		public void Reset ()
		{
			SetTransform ( 0, 0, 0, 0, 0, 0, 1, 1, 1 );
		}

		public void Copy ( CTransform clCopyMe )
		{
			// The vectors are structs, so these are value copies and later edits to either
			// transform leave the other unchanged.
			m_stTrans = clCopyMe.m_stTrans;
			m_stRot = clCopyMe.m_stRot;
			m_stScale = clCopyMe.m_stScale;
		}

		public object Clone ()
		{
			return new CTransform ( this );
		}
	}
}
