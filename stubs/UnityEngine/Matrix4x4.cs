// Stand-in for the Unity engine's Matrix4x4: a 4x4 transform; mRC is the element in row R, column C,
// and points are columns multiplied from the right.
namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		// Scales first, then rotates, then moves to pos.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = (1f - 2f * (q.y * q.y + q.z * q.z)) * s.x;
			m.m01 = 2f * (q.x * q.y - q.w * q.z) * s.y;
			m.m02 = 2f * (q.x * q.z + q.w * q.y) * s.z;
			m.m03 = pos.x;
			m.m10 = 2f * (q.x * q.y + q.w * q.z) * s.x;
			m.m11 = (1f - 2f * (q.x * q.x + q.z * q.z)) * s.y;
			m.m12 = 2f * (q.y * q.z - q.w * q.x) * s.z;
			m.m13 = pos.y;
			m.m20 = 2f * (q.x * q.z - q.w * q.y) * s.x;
			m.m21 = 2f * (q.y * q.z + q.w * q.x) * s.y;
			m.m22 = (1f - 2f * (q.x * q.x + q.y * q.y)) * s.z;
			m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		// By cofactors; a matrix that cannot be inverted gives all zeros, as in the engine.
		public Matrix4x4 inverse
		{
			get
			{
				float s0 = m00 * m11 - m10 * m01;
				float s1 = m00 * m12 - m10 * m02;
				float s2 = m00 * m13 - m10 * m03;
				float s3 = m01 * m12 - m11 * m02;
				float s4 = m01 * m13 - m11 * m03;
				float s5 = m02 * m13 - m12 * m03;
				float c5 = m22 * m33 - m32 * m23;
				float c4 = m21 * m33 - m31 * m23;
				float c3 = m21 * m32 - m31 * m22;
				float c2 = m20 * m33 - m30 * m23;
				float c1 = m20 * m32 - m30 * m22;
				float c0 = m20 * m31 - m30 * m21;
				float det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
				Matrix4x4 r = new Matrix4x4();
				if (det == 0f)
					return r;
				float inv = 1f / det;
				r.m00 = (m11 * c5 - m12 * c4 + m13 * c3) * inv;
				r.m01 = (-m01 * c5 + m02 * c4 - m03 * c3) * inv;
				r.m02 = (m31 * s5 - m32 * s4 + m33 * s3) * inv;
				r.m03 = (-m21 * s5 + m22 * s4 - m23 * s3) * inv;
				r.m10 = (-m10 * c5 + m12 * c2 - m13 * c1) * inv;
				r.m11 = (m00 * c5 - m02 * c2 + m03 * c1) * inv;
				r.m12 = (-m30 * s5 + m32 * s2 - m33 * s1) * inv;
				r.m13 = (m20 * s5 - m22 * s2 + m23 * s1) * inv;
				r.m20 = (m10 * c4 - m11 * c2 + m13 * c0) * inv;
				r.m21 = (-m00 * c4 + m01 * c2 - m03 * c0) * inv;
				r.m22 = (m30 * s4 - m31 * s2 + m33 * s0) * inv;
				r.m23 = (-m20 * s4 + m21 * s2 - m23 * s0) * inv;
				r.m30 = (-m10 * c3 + m11 * c1 - m12 * c0) * inv;
				r.m31 = (m00 * c3 - m01 * c1 + m02 * c0) * inv;
				r.m32 = (-m30 * s3 + m31 * s1 - m32 * s0) * inv;
				r.m33 = (m20 * s3 - m21 * s1 + m22 * s0) * inv;
				return r;
			}
		}

		// A point under a transform without projection: the last row is not read.
		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(
				m00 * p.x + m01 * p.y + m02 * p.z + m03,
				m10 * p.x + m11 * p.y + m12 * p.z + m13,
				m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		// lhs * rhs applies rhs first.
		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			r.m00 = a.m00 * b.m00 + a.m01 * b.m10 + a.m02 * b.m20 + a.m03 * b.m30;
			r.m01 = a.m00 * b.m01 + a.m01 * b.m11 + a.m02 * b.m21 + a.m03 * b.m31;
			r.m02 = a.m00 * b.m02 + a.m01 * b.m12 + a.m02 * b.m22 + a.m03 * b.m32;
			r.m03 = a.m00 * b.m03 + a.m01 * b.m13 + a.m02 * b.m23 + a.m03 * b.m33;
			r.m10 = a.m10 * b.m00 + a.m11 * b.m10 + a.m12 * b.m20 + a.m13 * b.m30;
			r.m11 = a.m10 * b.m01 + a.m11 * b.m11 + a.m12 * b.m21 + a.m13 * b.m31;
			r.m12 = a.m10 * b.m02 + a.m11 * b.m12 + a.m12 * b.m22 + a.m13 * b.m32;
			r.m13 = a.m10 * b.m03 + a.m11 * b.m13 + a.m12 * b.m23 + a.m13 * b.m33;
			r.m20 = a.m20 * b.m00 + a.m21 * b.m10 + a.m22 * b.m20 + a.m23 * b.m30;
			r.m21 = a.m20 * b.m01 + a.m21 * b.m11 + a.m22 * b.m21 + a.m23 * b.m31;
			r.m22 = a.m20 * b.m02 + a.m21 * b.m12 + a.m22 * b.m22 + a.m23 * b.m32;
			r.m23 = a.m20 * b.m03 + a.m21 * b.m13 + a.m22 * b.m23 + a.m23 * b.m33;
			r.m30 = a.m30 * b.m00 + a.m31 * b.m10 + a.m32 * b.m20 + a.m33 * b.m30;
			r.m31 = a.m30 * b.m01 + a.m31 * b.m11 + a.m32 * b.m21 + a.m33 * b.m31;
			r.m32 = a.m30 * b.m02 + a.m31 * b.m12 + a.m32 * b.m22 + a.m33 * b.m32;
			r.m33 = a.m30 * b.m03 + a.m31 * b.m13 + a.m32 * b.m23 + a.m33 * b.m33;
			return r;
		}

		// Equal when every column is within 1e-5 of the other's, as in the engine.
		public static bool operator ==(Matrix4x4 a, Matrix4x4 b)
		{
			return Near(a.m00 - b.m00, a.m10 - b.m10, a.m20 - b.m20, a.m30 - b.m30)
				&& Near(a.m01 - b.m01, a.m11 - b.m11, a.m21 - b.m21, a.m31 - b.m31)
				&& Near(a.m02 - b.m02, a.m12 - b.m12, a.m22 - b.m22, a.m32 - b.m32)
				&& Near(a.m03 - b.m03, a.m13 - b.m13, a.m23 - b.m23, a.m33 - b.m33);
		}

		public static bool operator !=(Matrix4x4 a, Matrix4x4 b) { return !(a == b); }

		static bool Near(float d0, float d1, float d2, float d3)
		{
			return d0 * d0 + d1 * d1 + d2 * d2 + d3 * d3 < 9.99999944e-11f;
		}
	}
}
