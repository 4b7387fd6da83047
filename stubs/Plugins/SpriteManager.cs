// Stand-in for the sprite renderer plugin's SpriteManager: keeps sprites and their placement, draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An atlas entry: its name and rectangle in pixels.
/// </summary>
[Serializable]
public class SpriteElement {
	public string name;
	public Rect rect;
}

/// <summary>
/// Holds the sprites drawn from one atlas.
/// </summary>
public class SpriteManager : MonoBehaviour {
	/// <summary>
	/// The atlas entries; the scene fills them, and a copy of the object keeps them.
	/// </summary>
	public List<SpriteElement> Atlas = new List<SpriteElement>();
	private Dictionary<string, SpriteElement> elements;
	/// <summary>
	/// Atlas entries by name, indexed from Atlas on first use.
	/// </summary>
	public Dictionary<string, SpriteElement> Elements {
		get {
			if (elements == null) {
				elements = Atlas.ToDictionary(e => e.name);
			}
			return elements;
		}
	}
	/// <summary>
	/// Atlas size in pixels.
	/// </summary>
	public Vector2 AtlasSize;
	/// <summary>
	/// Every sprite added, in order.
	/// </summary>
	public List<Sprite> Sprites = new List<Sprite>();

	public Sprite AddSprite(GameObject client, float width, float height, Rect pixels, bool billboarded) {
		return AddSprite(client, width, height, pixels, Vector3.zero, billboarded);
	}

	public Sprite AddSprite(GameObject client, float width, float height, Rect pixels, Vector3 offset, bool billboarded) {
		Sprite sprite = new Sprite();
		sprite.client = client;
		sprite.SetSizeXY(width, height);
		sprite.offset = offset;
		sprite.lowerLeftUV = PixelCoordToUVCoord(new Vector2(pixels.x, pixels.y));
		sprite.uvDimensions = PixelSpaceToUVSpace(new Vector2(pixels.width, pixels.height));
		Sprites.Add(sprite);
		sprite.Transform();
		return sprite;
	}

	public Vector2 PixelCoordToUVCoord(Vector2 pixels) {
		return new Vector2(pixels.x / AtlasSize.x, pixels.y / AtlasSize.y);
	}

	public Vector2 PixelSpaceToUVSpace(Vector2 pixels) {
		return new Vector2(pixels.x / AtlasSize.x, pixels.y / AtlasSize.y);
	}

	public void ShowSprite(Sprite sprite) {
		if (sprite != null) {
			sprite.hidden = false;
		}
	}

	public void HideSprite(Sprite sprite) {
		if (sprite != null) {
			sprite.hidden = true;
		}
	}

	public void Clear() {
		Sprites.Clear();
	}

	public void Draw() {
		foreach (Sprite sprite in Sprites) {
			sprite.Transform();
		}
	}

	/// <summary>
	/// Orders the sprites by drawLayer; equal layers keep their order.
	/// </summary>
	public void SortDrawingOrder() {
		Sprites = Sprites.OrderBy(s => s.drawLayer).ToList();
	}

	public void UpdateBounds() {
		// The renderer recomputes its mesh bounds here; there is no mesh to bound.
	}
}
