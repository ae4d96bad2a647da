using UnityEngine;

/// <summary>
/// A flat strip in the horizontal plane built into this object's MeshFilter.
/// </summary>
public class LineGenerator : MonoBehaviour
{
	Mesh m_mesh;

	/// <summary>
	/// From and to are world points; width is in world units.
	/// </summary>
	public void BuildLine(Vector3 from, Vector3 to, float width)
	{
		if(m_mesh == null)
		{
			m_mesh = new Mesh();
			GetComponent<MeshFilter>().mesh = m_mesh;
		}

		Vector3 side = Vector3.Cross(Vector3.up, to - from).normalized * (width * 0.5f);
		m_mesh.Clear();
		m_mesh.vertices = new Vector3[] {
			transform.InverseTransformPoint(from - side),
			transform.InverseTransformPoint(from + side),
			transform.InverseTransformPoint(to - side),
			transform.InverseTransformPoint(to + side)
		};
		// Wound to face up, toward the chart camera.
		m_mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
		m_mesh.RecalculateBounds();
	}
}
