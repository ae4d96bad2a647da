// Stand-in for the engine's colliders: Collider, BoxCollider, CapsuleCollider and MeshCollider. No physics runs;
// a box gives its world bounds from its shape and the transform's position, rotation and scale (the others
// hold no shape: nothing in the game sets or reads one).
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
		public Vector3 size = Vector3.one;

		internal override Bounds LocalBounds { get { return new Bounds(Vector3.zero, size); } }
	}

	public class CapsuleCollider : Collider { }

	public class MeshCollider : Collider { }
}
