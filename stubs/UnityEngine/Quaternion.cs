// Stand-in for the engine's Quaternion: a rotation value. Euler angles are degrees, applied z, then x, then y.
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis.Normalize();
			if (axis.sqrMagnitude == 0f)
				return identity;
			float h = angle * Mathf.Deg2Rad * 0.5f;
			float s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		/// <summary>Angles in degrees, each in [0, 360), that Euler turns back into this rotation.</summary>
		public Vector3 eulerAngles
		{
			get
			{
				// Rotated forward (f), right (r) and up (u) give the angles back: f = (cos x sin y, -sin x, cos x cos y).
				Vector3 f = this * Vector3.forward;
				Vector3 r = this * Vector3.right;
				Vector3 u = this * Vector3.up;
				float cosX = (float)Math.Sqrt(f.x * f.x + f.z * f.z);
				float ax = (float)Math.Atan2(-f.y, cosX);
				float ay, az;
				if (cosX > 1e-5f)
				{
					ay = (float)Math.Atan2(f.x, f.z);
					az = (float)Math.Atan2(r.y, u.y);
				}
				else
				{
					// Looking straight up or down: the y and z turns merge, so all of it goes to y.
					ay = (float)Math.Atan2(-r.z, r.x);
					az = 0f;
				}
				return new Vector3(Wrap(ax * Mathf.Rad2Deg), Wrap(ay * Mathf.Rad2Deg), Wrap(az * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		static float Wrap(float degrees)
		{
			float d = Mathf.Repeat(degrees, 360f);
			return d >= 359.9999f ? 0f : d;
		}

		/// <summary>The rotation whose forward is the given direction and whose up is as near to upwards as it can be.</summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 fz = forward.normalized;
			if (fz.sqrMagnitude == 0f)
				return identity;
			Vector3 rx = Vector3.Cross(upwards, fz);
			if (rx.sqrMagnitude < 1e-12f)
				rx = Vector3.Cross(Math.Abs(fz.y) < 0.9f ? Vector3.up : Vector3.forward, fz);
			rx.Normalize();
			Vector3 uy = Vector3.Cross(fz, rx);
			return FromBasis(rx, uy, fz);
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		// Quaternion from the rotation matrix whose columns are the rotated x, y and z axes.
		static Quaternion FromBasis(Vector3 c0, Vector3 c1, Vector3 c2)
		{
			float trace = c0.x + c1.y + c2.z;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((c1.z - c2.y) / s, (c2.x - c0.z) / s, (c0.y - c1.x) / s, 0.25f * s);
			}
			else if (c0.x > c1.y && c0.x > c2.z)
			{
				float s = (float)Math.Sqrt(1f + c0.x - c1.y - c2.z) * 2f;
				q = new Quaternion(0.25f * s, (c1.x + c0.y) / s, (c2.x + c0.z) / s, (c1.z - c2.y) / s);
			}
			else if (c1.y > c2.z)
			{
				float s = (float)Math.Sqrt(1f + c1.y - c0.x - c2.z) * 2f;
				q = new Quaternion((c1.x + c0.y) / s, 0.25f * s, (c2.y + c1.z) / s, (c2.x - c0.z) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + c2.z - c0.x - c1.y) * 2f;
				q = new Quaternion((c2.x + c0.z) / s, (c2.y + c1.z) / s, 0.25f * s, (c0.y - c1.x) / s);
			}
			return Normalize(q);
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static Quaternion Normalize(Quaternion q)
		{
			float m = (float)Math.Sqrt(Dot(q, q));
			if (m < Mathf.Epsilon)
				return identity;
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		/// <summary>Rotates the vector by this rotation.</summary>
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// v + 2w(u x v) + 2u x (u x v), u the vector part.
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2f;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public override bool Equals(object o) { return o is Quaternion && ((Quaternion)o).x == x && ((Quaternion)o).y == y && ((Quaternion)o).z == z && ((Quaternion)o).w == w; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}
}
