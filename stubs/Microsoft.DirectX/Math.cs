// Plain stand-in for Managed DirectX 1.1, written from the game's call sites: it draws and plays nothing.
// This file holds the math types of Microsoft.DirectX. Unlike the rest of the stand-in they compute for real,
// with Direct3D's conventions: row vectors (v' = v * M, translation in M41..M43) and a left-handed space.
// The formulas are written from their definitions.
using System;

namespace Microsoft.DirectX
{
	/// <summary>A 2D vector (sizes and screen positions in the game).</summary>
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2( float x , float y )
		{
			X = x;
			Y = y;
		}
	}

	/// <summary>A 3D vector, also used by the game as a point and as yaw/pitch/roll angles.</summary>
	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3( float x , float y , float z )
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>The zero vector.</summary>
		public static Vector3 Empty
		{
			get { return new Vector3( 0.0f , 0.0f , 0.0f ); }
		}

		public static Vector3 operator +( Vector3 a , Vector3 b )
		{
			return new Vector3( a.X + b.X , a.Y + b.Y , a.Z + b.Z );
		}

		public static Vector3 operator -( Vector3 a , Vector3 b )
		{
			return new Vector3( a.X - b.X , a.Y - b.Y , a.Z - b.Z );
		}

		public static Vector3 operator *( Vector3 v , float f )
		{
			return new Vector3( v.X * f , v.Y * f , v.Z * f );
		}

		/// <summary>Euclidean length.</summary>
		public float Length()
		{
			return ( float ) Math.Sqrt( X * X + Y * Y + Z * Z );
		}

		/// <summary>Scales this vector to length 1 (a zero vector stays zero).</summary>
		public void Normalize()
		{
			float fLen = Length();
			if( fLen > 0.0f ) {
				X /= fLen;
				Y /= fLen;
				Z /= fLen;
			}
		}

		/// <summary>Transforms the point (x, y, z, 1) by m and divides by the resulting w (left as it is when w is 0).</summary>
		public static Vector3 TransformCoordinate( Vector3 v , Matrix m )
		{
			float x = v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41;
			float y = v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42;
			float z = v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43;
			float w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
			if( w != 0.0f ) {
				x /= w;
				y /= w;
				z /= w;
			}
			return new Vector3( x , y , z );
		}

		/// <summary>Transforms this point in place (see the static overload).</summary>
		public void TransformCoordinate( Matrix m )
		{
			this = TransformCoordinate( this , m );
		}

		internal static float Dot( Vector3 a , Vector3 b )
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		internal static Vector3 Cross( Vector3 a , Vector3 b )
		{
			return new Vector3( a.Y * b.Z - a.Z * b.Y , a.Z * b.X - a.X * b.Z , a.X * b.Y - a.Y * b.X );
		}
	}

	/// <summary>A 4x4 matrix for row vectors. new Matrix() is all zeros, as in Direct3D.</summary>
	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static Matrix Identity
		{
			get
			{
				Matrix m = new Matrix();
				m.M11 = 1.0f;
				m.M22 = 1.0f;
				m.M33 = 1.0f;
				m.M44 = 1.0f;
				return m;
			}
		}

		/// <summary>Matrix product a * b (a is applied first to a row vector).</summary>
		public static Matrix Multiply( Matrix a , Matrix b )
		{
			Matrix r;
			r.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
			r.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
			r.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
			r.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
			r.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
			r.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
			r.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
			r.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
			r.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
			r.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
			r.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
			r.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
			r.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
			r.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
			r.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
			r.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
			return r;
		}

		public static Matrix operator *( Matrix a , Matrix b )
		{
			return Multiply( a , b );
		}

		/// <summary>Translation by (x, y, z): identity with M41, M42, M43 = x, y, z.</summary>
		public static Matrix Translation( float x , float y , float z )
		{
			Matrix m = Identity;
			m.M41 = x;
			m.M42 = y;
			m.M43 = z;
			return m;
		}

		/// <summary>Makes this matrix a translation (it replaces the old value).</summary>
		public void Translate( float x , float y , float z )
		{
			this = Translation( x , y , z );
		}

		public static Matrix Scaling( float x , float y , float z )
		{
			Matrix m = Identity;
			m.M11 = x;
			m.M22 = y;
			m.M33 = z;
			return m;
		}

		/// <summary>Rotation about the X axis; positive angles turn Y toward Z.</summary>
		public static Matrix RotationX( float fAngle )
		{
			float c = ( float ) Math.Cos( fAngle ), s = ( float ) Math.Sin( fAngle );
			Matrix m = Identity;
			m.M22 = c;
			m.M23 = s;
			m.M32 = -s;
			m.M33 = c;
			return m;
		}

		/// <summary>Rotation about the Y axis; positive angles turn Z toward X.</summary>
		public static Matrix RotationY( float fAngle )
		{
			float c = ( float ) Math.Cos( fAngle ), s = ( float ) Math.Sin( fAngle );
			Matrix m = Identity;
			m.M11 = c;
			m.M13 = -s;
			m.M31 = s;
			m.M33 = c;
			return m;
		}

		/// <summary>Rotation about the Z axis; positive angles turn X toward Y.</summary>
		public static Matrix RotationZ( float fAngle )
		{
			float c = ( float ) Math.Cos( fAngle ), s = ( float ) Math.Sin( fAngle );
			Matrix m = Identity;
			m.M11 = c;
			m.M12 = s;
			m.M21 = -s;
			m.M22 = c;
			return m;
		}

		/// <summary>Roll about Z, then pitch about X, then yaw about Y: RotationZ(roll) * RotationX(pitch) * RotationY(yaw).</summary>
		public static Matrix RotationYawPitchRoll( float fYaw , float fPitch , float fRoll )
		{
			return RotationZ( fRoll ) * RotationX( fPitch ) * RotationY( fYaw );
		}

		/// <summary>Makes this matrix RotationYawPitchRoll(yaw, pitch, roll) (it replaces the old value).</summary>
		public void RotateYawPitchRoll( float fYaw , float fPitch , float fRoll )
		{
			this = RotationYawPitchRoll( fYaw , fPitch , fRoll );
		}

		/// <summary>Left-handed view matrix: the eye at the origin looking down +Z, up along +Y.</summary>
		public static Matrix LookAtLH( Vector3 vEye , Vector3 vAt , Vector3 vUp )
		{
			Vector3 vZ = vAt - vEye;
			vZ.Normalize();
			Vector3 vX = Vector3.Cross( vUp , vZ );
			vX.Normalize();
			Vector3 vY = Vector3.Cross( vZ , vX );

			Matrix m = Identity;
			m.M11 = vX.X; m.M12 = vY.X; m.M13 = vZ.X;
			m.M21 = vX.Y; m.M22 = vY.Y; m.M23 = vZ.Y;
			m.M31 = vX.Z; m.M32 = vY.Z; m.M33 = vZ.Z;
			m.M41 = -Vector3.Dot( vX , vEye );
			m.M42 = -Vector3.Dot( vY , vEye );
			m.M43 = -Vector3.Dot( vZ , vEye );
			return m;
		}

		/// <summary>Left-handed perspective projection: z in [zn, zf] maps to [0, 1] after the w-divide, w = z.</summary>
		public static Matrix PerspectiveFovLH( float fFovY , float fAspect , float fZNear , float fZFar )
		{
			float fYScale = 1.0f / ( float ) Math.Tan( fFovY / 2.0f );
			float fXScale = fYScale / fAspect;

			Matrix m = new Matrix();
			m.M11 = fXScale;
			m.M22 = fYScale;
			m.M33 = fZFar / ( fZFar - fZNear );
			m.M34 = 1.0f;
			m.M43 = -fZNear * fZFar / ( fZFar - fZNear );
			return m;
		}
	}
}
