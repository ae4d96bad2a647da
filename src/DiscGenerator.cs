using UnityEngine;

/// <summary>
/// A flat ring, or part of one, built into this object's MeshFilter in the local XY plane. The arc
/// starts at 12 o'clock and runs clockwise over m_arcLength of a full turn.
/// </summary>
public class DiscGenerator : MonoBehaviour
{
	public float m_innerRadius = 0.8f;
	public float m_outerRadius = 1f;
	public int m_segments = 48;
	public float m_arcLength = 1f;
	Mesh m_mesh;

	/// <summary>
	/// 0 is empty, 1 the full ring.
	/// </summary>
	public void SetArcLength(float arcLength)
	{
		m_arcLength = Mathf.Clamp01(arcLength);
		UpdateMesh();
	}

	public void UpdateMesh()
	{
		if(m_mesh == null)
		{
			m_mesh = new Mesh();
			GetComponent<MeshFilter>().mesh = m_mesh;
		}

		int steps = Mathf.CeilToInt(m_segments * m_arcLength);
		float endAngle = m_arcLength * 2f * Mathf.PI;
		Vector3[] vertices = new Vector3[(steps + 1) * 2];
		int[] triangles = new int[steps * 6];
		for(int i = 0; i <= steps; i++)
		{
			float angle = Mathf.Min(i * 2f * Mathf.PI / m_segments, endAngle);
			Vector3 dir = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0f);
			vertices[i * 2] = dir * m_innerRadius;
			vertices[i * 2 + 1] = dir * m_outerRadius;
			if(i < steps)
			{
				int v = i * 2;
				int t = i * 6;
				triangles[t] = v;
				triangles[t + 1] = v + 1;
				triangles[t + 2] = v + 3;
				triangles[t + 3] = v;
				triangles[t + 4] = v + 3;
				triangles[t + 5] = v + 2;
			}
		}
		m_mesh.Clear();
		m_mesh.vertices = vertices;
		m_mesh.triangles = triangles;
		m_mesh.RecalculateBounds();
	}
}
