/*
 * Shows one atlas region as a single sprite on its object, sized and placed as a fraction of the
 * owning panel. Rect resolves the region from SpriteManager.Elements by name; Paint adds a sprite
 * with the region's proportions; SetWorldScale and SetWorldPosition place the transform.
 * CalculatePosition derives the world rectangle used by HitTest and the gizmo, and Move, Translate
 * and Transform keep the sprite following the transform.
 */
#define UNITY
#pragma warning disable 0168

using UnityEngine;
using System.Collections.Generic;
using System;
using RalroRo.Extensions;

/// <summary>
/// CyriTiaGUI sprite
/// </summary>
public class CyriTiaGUISprite : CyriTiaGUIBase {
	#region Variables
	public Sprite Sprite;
	/// <summary>
	/// Atlas pixel rectangle of the current region; while it equals default(Rect), the Rect
	/// property looks it up by SpriteName.
	/// </summary>
	protected Rect rect;
	private Vector2 llUV;
	private Vector2 UV;
	public bool Collection;
	public string SpriteName;
	public List<string> SpriteNames = new List<string>();
	public Type selectedListEnum;
	[HideInInspector]
	public int SelectedEnumIndex;
	#endregion
	#region Methods
	public CyriTiaGUISprite() {
	}
	
	/// <summary>
	/// Sprite Konstruktor Spriteból és string-ből
	/// </summary>
	/// <param name="sprite">Sprite</param>
	/// <param name="sName">A Spritenak a neve az atlasban</param>
	public CyriTiaGUISprite(Sprite sprite, string sName) {
		this.Sprite = sprite;
		this.SpriteName = sName;
	}
	
	public Rect Rect {
		get {
			if (rect == default(Rect))
				rect = SpriteManager.Elements[SpriteName].rect;
			return rect;
		}
	}
	/// <summary>
	/// Visszaadja a sprite positionjat
	/// </summary>
	private Rect position;
	public void CalculatePosition() {
		cachedTransform = base.transform;
		// Uses the stored rect field directly. A 200×100 region has aspect 2, so with lossy scale
		// 50 at position (400, 300) the result is Rect(350, 275, 100, 50).
		float aspect = rect.width / rect.height;
		float width = aspect > 1 ? aspect * cachedTransform.lossyScale.x : cachedTransform.lossyScale.x;
		float height = aspect > 1 ? cachedTransform.lossyScale.y : aspect * cachedTransform.lossyScale.y;
		position = new Rect(cachedTransform.position.x - width / 2f, cachedTransform.position.y - height / 2f, width, height);
	}
	
	public Rect Position {
		get {
			// Recomputed on every read, so it always reflects the current transform.
			CalculatePosition();
			return (position);
		}
	}
	
	/// <summary>
	/// Button HitTest
	/// </summary>
	/// <param name="mousePos">A kurzor poziciovektora</param>
	/// <param name="callback">On button hit event</param>
	/// <returns></returns>
	public override bool HitTest(Vector2 mousePos, OnButtonHit callback = null) {
		// Same rules as the label: inactive elements, non-buttons and presses made while a button
		// is held do not register.
		if (!activeSelf || !isButton || InputManager.IsButtonPressed) {
			return false;
		}
		if (Position.Contains(mousePos)) {
			if (callback != null) {
				Pop(callback, true);
			}
			return (true);
		}
		return (false);
	}
	
	private void OnDrawGizmos() {
		CalculatePosition();
		Rect r = position;
	
		Vector2 A = new Vector2(r.xMin, r.yMin);
		Vector2 B = new Vector2(r.xMin, r.yMax);
		Vector2 C = new Vector2(r.xMax, r.yMin);
		Vector2 D = new Vector2(r.xMax, r.yMax);
	
		Gizmos.DrawLine(A, C);
		Gizmos.DrawLine(A, B);
	
		Gizmos.DrawLine(B, D);
		Gizmos.DrawLine(C, D);
	}
	
	/// <summary>
	/// Sprite elmozdotatsa megadott helyre Vector3-al
	/// </summary>
	/// <param name="vector3">Pozicio Vektor3</param>
	public override void Move(Vector3 vector3) {
		cachedTransform.position = vector3;
		// Sprite is dereferenced directly, so Paint must already have created it; only Transform()
		// checks for null.
		Sprite.Transform();
		foreach (KeyValuePair <string, CyriTiaGUIBase> el in Elements) {
			el.Value.Move();
		}
	}
	
	/// <summary>
	/// Sprite elmozdotatsa megadott helyre Vector3-al
	/// </summary>
	/// <param name="vector3">Pozicio Vektor3</param>
	public override void Translate(Vector3 vector3) {
		cachedTransform.position += vector3;
		Sprite.Transform();
		foreach (KeyValuePair <string, CyriTiaGUIBase> el in Elements) {
			el.Value.Move();
		}
	}

	/// <summary>
	/// Spriteok elhelyezkedesenek frissitese
	/// </summary>
	public override void Move() {
		Sprite.Transform();
		foreach (KeyValuePair <string, CyriTiaGUIBase> el in Elements) {
			el.Value.Move();
		}
	}

	public override void Transform() {
		if (Sprite != null) {
			Sprite.Transform();
		}
	}
	
	/// <summary>
	/// Spritenak ujabb texturara valtoztatasa 
	/// </summary>
	/// <param name="spriteName">Sprite nev.</param>
	public override void SetTexture(string spriteName) {
		// The new region is stored first so that Rect returns it without looking up SpriteName;
		// the UVs are then repointed on the existing sprite.
		rect = SpriteManager.Elements[spriteName].rect;
		if (Sprite == null) {
			this.Paint();
		}
		Vector2 pos = new Vector2(Rect.x,Rect.y);
		Vector2 size = new Vector2(Rect.width, Rect.height);
		Sprite.lowerLeftUV = SpriteManager.PixelCoordToUVCoord(pos);
		Sprite.uvDimensions = SpriteManager.PixelCoordToUVCoord(size);
	}
	
	/// <summary>
	/// Spritenak a melysegenek kiszamolasa
	/// </summary>
	public override void CalculateDepth() {
		// Even layer values; labels use the odd value one above the same hierarchy depth.
		Depth = base.gameObject.Depth() * 2 + Panel.BaseDepth;
	}
	
	public override void PaintEditor() {
		this.Paint();
	}
	
	/// <summary>
	/// Sprite outptolasa
	/// </summary>
	public override void Paint() {
		base.Paint();
		RefreshSpriteFromAtlas();
		
		// Each call adds a new sprite to the SpriteManager. With a fixed position it is 1×1 unit;
		// otherwise the shorter side is 1 unit, so a 200×100 region becomes 2×1 and a 100×200
		// region becomes 1×2.
		if (FixedPosition) {
			Sprite = SpriteManager.AddSprite(cachedGameObject, 1, 1, Rect, false);
		} else {
			if (Rect.height/Rect.width < 1f) {
				Sprite = SpriteManager.AddSprite(cachedGameObject, Rect.width/Rect.height, 1f, Rect, false);
			} else {
				Sprite = SpriteManager.AddSprite(cachedGameObject, 1f, Rect.height/Rect.width, Rect, false);
			}
		}
		Sprite.SetColor(ColorTint);
		Sprite.drawLayer = Depth;
	}
	
	public override void SetWorldPosition() {
		// MatrixPosition is a fraction of the panel, so (0.5, 0.5) on a 1920×1080 panel gives
		// (960, 540). z is -Depth, so higher layers sit closer to the camera at -500.
		if (this.GetCachedComponent<CyriTiaGUIPanel> ()) return;
		if (!FixedPosition) {
			if (!RatioDependent) {
				cachedTransform.position = new Vector3(Panel.Columns * MatrixPosition.x, Panel.Rows * MatrixPosition.y, -Depth);
			} else {
				
				// The region's aspect divided by the panel's aspect. Above 1 the element is
				// shifted along y, otherwise along x using the inverse ratio; the sign of each
				// shift follows the side of the centre it is on.
				float ratio = Rect.width / Rect.height/Panel.AspectRatio;
				
				if (ratio > 1) {
					cachedTransform.position = new Vector3(Panel.Columns * MatrixPosition.x, Panel.Rows * MatrixPosition.y, -Depth).AddY((ratio-1) * (cachedTransform.localScale.y * (MatrixPosition.y-0.5f + MaxScale.x/(ratio* (MatrixPosition.y-0.5f > 0 ? 1 : -1)))));
				} else {
					ratio = 1f  / ratio;
					cachedTransform.position = new Vector3(Panel.Columns * MatrixPosition.x, Panel.Rows * MatrixPosition.y, -Depth).AddX((ratio-1) * (cachedTransform.localScale.x * (MatrixPosition.x-0.5f + MaxScale.y/(ratio* (MatrixPosition.x-0.5f > 0 ? 1 : -1)))));
				}
			}
			
		} else {
			// With a fixed position, both branches place the element at the plain panel fraction,
			// whatever the aspect.
			float ratio = Rect.height / Rect.width;
			if (Panel.AspectRatio > 1) {
				cachedTransform.position = new Vector3(Panel.Columns * MatrixPosition.x, Panel.Rows * MatrixPosition.y, -Depth);
			} else {
				ratio = 1f  / ratio;
				cachedTransform.position = new Vector3(Panel.Columns * MatrixPosition.x, Panel.Rows * MatrixPosition.y, -Depth);
			}
		}
	}
	
	public override void SetWorldScale() {
		if (this.GetCachedComponent<CyriTiaGUIPanel>()) return;
		float aspect = Panel.AspectRatio;
		cachedTransform = transform;
		float parentHeightOverWidth = cachedTransform.parent.lossyScale.y / cachedTransform.parent.lossyScale.x;
		
		if (!RatioDependent) {
			// Without ratio dependence, each axis is a MaxScale fraction of the panel, divided by
			// the parent's lossy scale.
			cachedTransform.localScale = new Vector3(Panel.Columns * MaxScale.x,Panel.Rows * MaxScale.y,-Depth).Div(cachedTransform.parent.lossyScale.SetZ(1));
		} else {
			// In landscape both axes come from Rows × MaxScale.y, in portrait from Rows ×
			// MaxScale.x. The x term is multiplied by aspect before DivX(aspect).
			if (Panel.AspectRatio > 1) {
				cachedTransform.localScale = new Vector3(Panel.Rows * MaxScale.y * aspect,Panel.Rows * MaxScale.y ,-Depth).Div(cachedTransform.parent.lossyScale.SetZ(1)).DivX(aspect);
			} else {
				cachedTransform.localScale = new Vector3(Panel.Rows * MaxScale.x * aspect,Panel.Rows * MaxScale.x ,-Depth).Div(cachedTransform.parent.lossyScale.SetZ(1)).DivX(aspect);
			}
		}
		OriginalSize = cachedTransform.localScale;
	}
	
	/// <summary>
	/// Refresh the position based uv
	/// </summary>
	public virtual void RefreshSpriteFromAtlas() {
		// Called at the start of Paint; subclasses override it to choose which region is shown.
		CalculatePosition();
	}
	
	/// <summary>
	/// Szin beallitasa
	/// </summary>
	public override void SetColor(Color c) {
		// Does nothing before Paint has created the sprite.
		if (Sprite != null) {
			Sprite.SetColor(c);
		}
	}
	
	/// <summary>
	/// Csak a sprite egy reszenek megjelenitese 
	/// </summary>
	/// <param name="s">
	/// A <see cref="System.Single"/>
	/// </param>
	public override void SetPercentage(float s, SpriteAlignment alignment) {
		switch (alignment) {
			case SpriteAlignment.BottomCenter:
			// Only wide regions are supported, and only for BottomCenter. For s = 0.5 the sprite
			// is half height, its offset is -0.25 so the bottom edge stays put, and its UV height
			// covers the lower half of the region. Tall regions throw, and other alignments do
			// nothing.
			if (Rect.height / Rect.width < 1) {
				Sprite.offset = new Vector2(0, s / 2 - 0.5f);
				Sprite.SetSizeXY(Rect.width / Rect.height, s);
				Sprite.uvDimensions = SpriteManager.PixelSpaceToUVSpace(new Vector2(Rect.width, Rect.height * s));
			} else {
				throw new UnityEngine.UnityException("Hianyzo implementacio");
			}
			break;
			default:
			break;
		}
	}
	
	public override void SetVisible(bool enable, bool affectChildrens = false) {
		// An unchanged state returns before the children are visited.
		if (enable == activeSelf) return;
		activeSelf = enable;
		if (activeSelf) {
			SpriteManager.ShowSprite(Sprite);
		} else {
			SpriteManager.HideSprite(Sprite);
		}
		if (affectChildrens) {
			foreach (string key in Elements.Keys) {
				Elements[key].SetVisible(enable, affectChildrens);
			}
		}
	}
	
	public override void SetAlpha(float alpha, bool affectChildrens = false) {
		this.SetColor(ColorTint.SetAlpha(alpha));
		if (affectChildrens) {
			foreach (string key in Elements.Keys) {
				Elements[key].SetAlpha(alpha, affectChildrens);
			}
		}
	}
	#endregion
}
