// Stand-in for the sprite renderer plugin's Sprite: keeps a quad's placement, size, UVs and colour; draws nothing.
using UnityEngine;

/// <summary>
/// One quad of a SpriteManager, placed on its client's transform.
/// </summary>
public class Sprite {
	public GameObject client;
	public Vector2 size;
	public Vector2 lowerLeftUV;
	public Vector2 uvDimensions;
	public Vector3 offset;
	public int drawLayer;
	public bool hidden;
	public Color color = Color.white;
	/// <summary>
	/// The quad in world space, set by Transform().
	/// </summary>
	public Rect WorldRect;

	public void SetSizeXY(float width, float height) {
		size = new Vector2(width, height);
	}

	public void SetColor(Color c) {
		color = c;
	}

	public void SetDrawLayer(int layer) {
		drawLayer = layer;
	}

	/// <summary>
	/// Centres the quad on the client's position plus the offset, both scaled by the client's lossyScale.
	/// </summary>
	public void Transform() {
		Vector3 scale = client.transform.lossyScale;
		Vector3 centre = client.transform.position;
		float width = size.x * scale.x;
		float height = size.y * scale.y;
		WorldRect = new Rect(centre.x + offset.x * scale.x - width / 2, centre.y + offset.y * scale.y - height / 2, width, height);
	}
}
