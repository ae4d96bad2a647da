// Stand-in for the engine's Transform: the parent/child hierarchy with local and world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal Transform() { }

		internal Transform Root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Scales multiply axis by axis and the parent's rotation is ignored, unlike Unity. A child
		/// turned 90° about y under a parent scaled (2,1,1) gets (2,1,1) here but (1,1,2) in Unity.
		/// </summary>
		public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
			return m_parent == null ? q : m_parent.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(m_localRotation) * (q - m_localPosition), m_localScale);
		}
		static Vector3 Divide(Vector3 a, Vector3 s)
		{
			return new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);
		}

		/// <summary>Setting it keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { return m_parent; }
			set {
				if (value == null) value = null;	// a destroyed parent counts as none
				if ((object)value == m_parent) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				if (m_parent != null) m_parent.m_children.Remove(this);
				m_parent = value;
				if (value != null) value.m_children.Add(this);
				position = p;
				rotation = r;
				m_localScale = value == null ? s : Divide(s, value.lossyScale);
				Host.Wake(m_gameObject);
			}
		}

		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		/// <summary>
		/// Enumerates a copy taken at the call, so reparenting inside the loop skips no child. This
		/// differs from Unity, which reads the children live by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		/// <summary>The descendant at a path of child names ("a/b"), inactive ones too; null if there is none.</summary>
		public Transform FindChild(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.m_children) if (c.m_gameObject.m_name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public void Rotate(float x, float y, float z) { m_localRotation = Quaternion.Normalize(m_localRotation * Quaternion.Euler(x, y, z)); }
		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
		public void Rotate(Vector3 axis, float angle) { m_localRotation = Quaternion.Normalize(m_localRotation * Quaternion.AngleAxis(angle, axis)); }

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.x != 0 || d.y != 0 || d.z != 0) rotation = Quaternion.LookRotation(d, worldUp);
		}
	}
}
