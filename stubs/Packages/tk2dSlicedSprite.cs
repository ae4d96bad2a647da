// Stand-in for the 2D toolkit package's sliced sprite. The sprite collection is what the host registers
// as resources: SetSprite(name) takes its size from the Texture2D registered under that name (none: 0 x 0).
using UnityEngine;

public class tk2dSlicedSprite : MonoBehaviour
{
	public Vector2 dimensions;
	public Color color = Color.white;

	public tk2dSpriteDefinition CurrentSprite { get; private set; }

	public void SetSprite(string name)
	{
		Texture2D tex = Resources.Load(name, typeof(Texture2D)) as Texture2D;
		Vector3 size = tex ? new Vector3(tex.width, tex.height, 0f) : Vector3.zero;
		CurrentSprite = new tk2dSpriteDefinition(name, new Bounds(Vector3.zero, size));
	}
}

/// <summary>One sprite of the collection: its name and its untrimmed size.</summary>
public class tk2dSpriteDefinition
{
	public readonly string name;
	readonly Bounds m_bounds;

	public tk2dSpriteDefinition(string name, Bounds bounds) { this.name = name; m_bounds = bounds; }

	public Bounds GetBounds() { return m_bounds; }
}
