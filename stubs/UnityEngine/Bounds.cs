// Stand-in for the engine's Bounds: an axis-aligned box given by centre and extents.
namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 m_center;
		Vector3 m_extents;

		public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

		public Vector3 size { get { return m_extents * 2f; } set { m_extents = value * 0.5f; } }
		public Vector3 extents { get { return m_extents; } set { m_extents = value; } }
		// Setting one corner keeps the other.
		public Vector3 min { get { return m_center - m_extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_center + m_extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_extents = (max - min) * 0.5f;
			m_center = min + m_extents;
		}

		public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }

		/// <summary>The world box around a local box under a transform (its position, rotation and scale).</summary>
		internal static Bounds ToWorld(Transform t, Bounds local)
		{
			Vector3 scale = t.lossyScale;
			Quaternion rot = t.rotation;
			Vector3 e = Vector3.Scale(local.m_extents, scale);
			Vector3 ax = rot * new Vector3(e.x, 0f, 0f), ay = rot * new Vector3(0f, e.y, 0f), az = rot * new Vector3(0f, 0f, e.z);
			Vector3 extents = new Vector3(
				System.Math.Abs(ax.x) + System.Math.Abs(ay.x) + System.Math.Abs(az.x),
				System.Math.Abs(ax.y) + System.Math.Abs(ay.y) + System.Math.Abs(az.y),
				System.Math.Abs(ax.z) + System.Math.Abs(ay.z) + System.Math.Abs(az.z));
			return new Bounds(t.position + rot * Vector3.Scale(local.m_center, scale), extents * 2f);
		}

		public override string ToString() { return "Center: " + m_center + ", Extents: " + m_extents; }
	}
}
