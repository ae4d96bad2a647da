// Stand-in for the engine's colliders: Collider, BoxCollider, CapsuleCollider and MeshCollider. No physics runs;
// each gives its world bounds from its shape and the transform's position, rotation and scale.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		/// <summary>The collider's box in the transform's local space.</summary>
		internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		public Bounds bounds { get { return Bounds.ToWorld(transform, LocalBounds); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>The axis the capsule runs along: 0 x, 1 y, 2 z.</summary>
		public int direction = 1;

		internal override Bounds LocalBounds
		{
			get
			{
				Vector3 size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
				size[direction] = Mathf.Max(height, radius * 2f);
				return new Bounds(center, size);
			}
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; } }
	}
}
