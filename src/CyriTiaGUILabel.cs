/*
 * Draws a text string as one sprite per glyph, taking each glyph's pixel rect from
 * SpriteManager.Elements under the key Font + ";" + character code. Paint wraps or truncates the
 * text, measures each line, turns the alignment settings into a starting offset per line and
 * places glyphs left to right, with an optional black shadow sprite after each glyph. Sprites from
 * earlier paints are reused in order, new ones are added as needed and leftovers are hidden. The
 * resulting extent is kept in MaxOffset, which CalculatePosition turns into the world rectangle
 * used by HitTest and the gizmo.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using RalroRo.Extensions;
using RalroRo.Actions;

public class CyriTiaGUILabel : CyriTiaGUIBase {
	#region Variables
	public string Text = "New CyriTiaGUI Label";
	public TextAlignment TA;
	public TopCenterBottom MultiLineAlignment;
	private List<List<Rect>> PrevRects = new List<List<Rect>>();
	public int FontSize = 10;
	/// <summary>
	/// Maximum characters per line; zero or less turns both wrapping and truncation off.
	/// </summary>
	public int LineWidth;
	public bool MultiLine;
	public bool DropShadow;
	public bool OutLine;
	public string Font;
	/// <summary>
	/// Glyph sprites in paint order; with DropShadow each glyph's text sprite is directly followed
	/// by its shadow sprite.
	/// </summary>
	private List<Sprite> Sprites = new List<Sprite>();
	/// <summary>
	/// Per-line pen position in local units, rebuilt on every Paint; it starts at the line's
	/// aligned origin and advances across each glyph.
	/// </summary>
	private Vector2[] offset;
	/// <summary>
	/// Width of the widest line and a height built from the lines' final vertical offsets, both in
	/// local units.
	/// </summary>
	private Vector2 MaxOffset;
	/// <summary>
	/// Cached world rectangle, refreshed at the end of Paint and on every HitTest.
	/// </summary>
	private Rect position;
	
	/// <summary>
	/// Visszaadja a label nyilazatat.
	/// </summary>
	public Rect Position {
		get {
			return position;
		}
	}
	#endregion
	#region Methods
	/// <summary>
	/// Szoveg nyilazatanak pozicio meghataorzasa.
	/// </summary>
	/// <returns></returns>
	public Rect CalculatePosition() {
		// The rectangle is centred vertically on the transform and shifted left by none, half or
		// all of the scaled width for Left, Center or Right alignment. MaxOffset (100, 20), scale
		// 1, position (500, 300) and Center give Rect(450, 290, 100, 20).
		Vector3 pos = cachedTransform.position;
		Vector3 scale = cachedTransform.lossyScale;
		float x = pos.x - (MaxOffset.x * scale.x * (TA == TextAlignment.Left ? 0 : (TA == TextAlignment.Right ? 1f : 0.5f)));
		float y = pos.y - ((MaxOffset.y * scale.y) / 2f);
		
		float width = (MaxOffset.x * scale.x);
		float height = (MaxOffset.y * scale.y);
		
		return new Rect(x, y, width, height);
	}
	
	/// <summary>
	/// szovegnyilazat kirajzoltatasa szerkesztoben gizmoval
	/// </summary>
	private void OnDrawGizmos() {
		// Reads the cached Position, so the outline shows the rectangle from the last Paint or
		// HitTest rather than the current transform.
		Rect r = Position;
		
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
	/// Spritek torlese
	/// </summary>
	public override void PaintEditor() {
		// Dropping the list makes Paint add fresh sprites instead of reusing old ones; the panel's
		// Paint clears each SpriteManager before calling this.
		Sprites.Clear();
		this.Paint();
	}
	
	/// <summary>
	/// Szoveg kirajzolasa
	/// </summary>
	public override void Paint() {
		base.Paint();
		string newstring = Text;
		// Empty text hides every glyph sprite and returns before layout, so MaxOffset and position
		// keep their previous values.
		if (string.IsNullOrEmpty(Text)) {
			for (int i = 0; i < Sprites.Count; i++) {
				SpriteManager.HideSprite(Sprites[i]);
			}
			return;
		}
		// A single line longer than LineWidth is cut to LineWidth-3 characters plus "...", so it
		// stays LineWidth characters long (below 3, only the dots that fit). With LineWidth 10,
		// "Hello, world!" becomes "Hello, ..." (7 characters plus 3 dots).
		if (LineWidth > 0 && Text.Length > LineWidth) {
			if (MultiLine) {
				// Line breaks inserted by Wrap are handled by the '\n' case below, which starts a
				// new line.
				newstring = newstring.Wrap(LineWidth);
			} else {
				newstring = LineWidth < 3 ? "...".Substring(0,LineWidth) : Text.Substring(0,LineWidth-3)+"...";
			}
		}
		
		// Set only when a new text sprite is added; it decides whether the draw order is sorted at
		// the end.
		bool SpritesChanged = false;
		List<List<Rect>> rects = new List<List<Rect>>();
		
			char[] letters = newstring.ToCharArray();
			bool[] HasDifference = new bool[letters.Length];
			
			List<float> width = new List<float>();
			// Index of the current line; every '\n' opens a new rect list and a new width entry.
			int k = 0;
			rects.Add(new List<Rect>());
			width.Add(0);

			for (int i = 0; i < letters.Length; i++) {
			
				if (letters[i] == '\n') {
					rects.Add(new List<Rect>());
					width.Add(0);
					k++;
				} else {
					// Characters without an atlas entry for this font are skipped, adding neither
					// a sprite nor any width.
					if (SpriteManager.Elements.ContainsKey(Font + ";" + ((int)letters[i]))) {
						Rect rr = SpriteManager.Elements [Font + ";" + ((int)letters[i])].rect;
						rects[k].Add(rr);
						// A glyph is drawn FontSize tall, so its width is its pixel aspect ratio
						// times FontSize: a 20×40 pixel glyph at FontSize 10 is 5 units wide.
						width[k] += (rr.width / rr.height) * FontSize;
					}
				}
			}
			
			offset = new Vector2[k+1];
			
			for (int i = 0; i < (k+1); i++) {
				// The vertical origin depends on MultiLineAlignment. Top steps each line
				// down by FontSize. Center puts the middle line at 0. Bottom puts the last line at
				// 0. With k = 2 and Center, the lines sit at +10, 0 and -10 for FontSize 10.
				offset[i] = new Vector2(TA == TextAlignment.Left ? 0 : (TA == TextAlignment.Right ? -width[i] : -width[i] / 2f), MultiLineAlignment == TopCenterBottom.Top ? i * (-FontSize) : (MultiLineAlignment == TopCenterBottom.Center) ? (k / 2f - i) * (FontSize) : (k - i) * FontSize);
			}
			int elementcount = 0;
			int textcount = 0;
			// elementcount indexes Sprites across all lines, so glyph sprites are reused in the
			// same order on every paint.
			for (textcount = 0; textcount < rects.Count; textcount++) {
				for (int j = 0; j < rects[textcount].Count; j++) {
					// The pen moves half a glyph width before the glyph is placed and half after,
					// so each sprite offset is the glyph's centre. A 5-unit glyph starting at -25
					// is centred at -22.5, and the next glyph starts at -20.
					offset[textcount] += new Vector2(((rects[textcount][j].width / rects[textcount][j].height) * FontSize)/2f, 0f);
					// Reuse path: the existing sprite gets this glyph's UVs, offset, size and
					// tint, and is shown again if it was hidden.
					if (elementcount < Sprites.Count) {
						Vector2 pxCoords = new Vector2(rects[textcount][j].x, rects[textcount][j].y);
						Vector2 PxDimensions = new Vector2(rects[textcount][j].width, rects[textcount][j].height);
						Sprites[elementcount].lowerLeftUV = SpriteManager.PixelCoordToUVCoord(pxCoords);
						Sprites[elementcount].uvDimensions = SpriteManager.PixelSpaceToUVSpace(PxDimensions);
						
						Sprites[elementcount].offset = Vector3.zero.SetX(offset[textcount].x).SetY(offset[textcount].y);
						Sprites[elementcount].SetSizeXY((rects [textcount] [j].width / rects [textcount] [j].height) * FontSize,FontSize);
						Sprites[elementcount].SetColor(ColorTint);
						
						if (Sprites[elementcount].hidden) {
							SpriteManager.ShowSprite(Sprites[elementcount]);
						}
					} else {
						// New path: the sprite is created at this offset and drawn on the label's
						// Depth.
						Sprite s = SpriteManager.AddSprite(cachedGameObject, ((rects[textcount][j].width / rects[textcount][j].height) * (float)FontSize), FontSize, rects[textcount][j], Vector3.zero.SetX(offset[textcount].x).SetY(offset[textcount].y), false);
						
						Sprites.Add(s);
						SpritesChanged = true;
						s.drawLayer = Depth;
						Sprites[elementcount].SetColor(ColorTint);
					}
					// The shadow takes the next slot. Its offset uses integer division,
					// FontSize/10, so FontSize 10 gives a 1-unit shift right and down, and any
					// FontSize below 10 gives no shift. It is drawn one layer below the text.
					if (DropShadow) {
						elementcount ++;
						if (elementcount < Sprites.Count) {
							Vector2 pxCoords = new Vector2(rects[textcount][j].x, rects[textcount][j].y);
							Vector2 PxDimensions = new Vector2(rects[textcount][j].width, rects[textcount][j].height);
							Sprites[elementcount].lowerLeftUV = SpriteManager.PixelCoordToUVCoord(pxCoords);
							Sprites[elementcount].uvDimensions = SpriteManager.PixelSpaceToUVSpace(PxDimensions);
						
							Sprites[elementcount].offset = Vector3.zero.SetX(offset[textcount].x+FontSize/10).SetY(offset[textcount].y-FontSize/10);
							Sprites[elementcount].SetSizeXY((rects [textcount] [j].width / rects [textcount] [j].height) * FontSize, FontSize);
						Sprites[elementcount].drawLayer = Depth-1;
							Sprites[elementcount].SetColor(Color.black);
						
							if (Sprites[elementcount].hidden) {
								SpriteManager.ShowSprite(Sprites[elementcount]);
							}
						} else {
							Sprite s = SpriteManager.AddSprite(cachedGameObject, ((rects[textcount][j].width / rects[textcount][j].height) * (float)FontSize), FontSize, rects[textcount][j], Vector3.zero.SetX(offset[textcount].x+FontSize/10).SetY(offset[textcount].y-FontSize/10), false);
						
							Sprites.Add(s);
							s.drawLayer = Depth-1;
							Sprites[elementcount].SetColor(Color.black);
						}
					}
					offset[textcount] += new Vector2(((rects[textcount][j].width / rects[textcount][j].height) * FontSize)/2f, 0f);
					elementcount ++;
				}
				// After a line, its y offset is raised by FontSize. For a single line this makes
				// MaxOffset.y equal FontSize, whatever the alignment.
				offset[textcount] += new Vector2(0f, FontSize);
			}
		MaxOffset = new Vector2();
		for (int i = 0; i < width.Count; i++) {
			if (width[i] > (MaxOffset.x)) {
				MaxOffset.x = width[i];
			}
			MaxOffset.y += offset[i].y;
		}
		
		// Sprites left over from longer earlier text are hidden rather than removed, so they can
		// be reused later.
		if (elementcount < Sprites.Count) {
			for (int i = elementcount; i < Sprites.Count; i++) {
				SpriteManager.HideSprite(Sprites[i]);
			}
		}
		
		PrevRects = rects;
		position = CalculatePosition();
		
		if (SpritesChanged) {
			SpriteManager.SortDrawingOrder();
		}
	}

	/// <summary>
	/// Label meretezese a panel alapjan
	/// </summary>
	public override void SetWorldScale() {
		// Skipped when the same object also holds the panel. The scale is a MaxScale fraction of
		// the panel's columns and rows, divided by the parent's lossy scale so that the world size
		// comes out at that fraction.
		if (this.GetCachedComponent<CyriTiaGUIPanel>()) return;
		// A portrait panel of 1080×1920 has AspectRatio 0.5625 and inverseAspect of about 1.78, so
		// it takes the second branch; landscape panels take the third.
		float inverseAspect = 1f / Panel.AspectRatio;
		if (!RatioDependent) {
			cachedTransform.localScale = new Vector3(Panel.Columns * MaxScale.x, Panel.Rows * MaxScale.y, Depth).Div(cachedTransform.parent.lossyScale.SetZ(1));
		} else if (inverseAspect > 1f) {
			cachedTransform.localScale = new Vector3(Panel.Columns * MaxScale.x, Panel.Rows * MaxScale.y, Depth).Div(cachedTransform.parent.lossyScale.SetZ(1)).MulX(inverseAspect) / inverseAspect;
		} else {
			cachedTransform.localScale = new Vector3(Panel.Columns * MaxScale.x, Panel.Rows * MaxScale.y, Depth).Div(cachedTransform.parent.lossyScale.SetZ(1)).DivY(inverseAspect) * inverseAspect;
		}
		OriginalSize = cachedTransform.localScale;
	}

	/// <summary>
	/// Szoveg beallitasa
	/// </summary>
	public override void SetText(string text) {
		// Setting the same text does nothing. While the label is inactive the text is only stored,
		// and it is drawn when SetVisible(true) repaints.
		if (Text == text) return;
		Text = text;
		if (activeSelf) {
			Paint();
		}
	}

	public override void SetVisible(bool enable, bool affectChildrens = false) {
		// Returning early when the state is unchanged also skips the pass over the children.
		if (enable == activeSelf) return;
		activeSelf = enable;
		if (activeSelf) {
			Paint();
		} else {
			for (int i = 0; i < Sprites.Count; i++) {
				SpriteManager.HideSprite(Sprites[i]);
			}
		}
		if (affectChildrens) {
			foreach (string key in Elements.Keys) {
				Elements[key].SetVisible(enable, affectChildrens);
			}
		}
		SpriteManager.UpdateBounds();
	}

	public override void SetAlpha(float alpha, bool affectChildrens = false) {
		this.SetColor(ColorTint.SetAlpha(alpha));
		if (affectChildrens) {
			foreach (string key in Elements.Keys) {
				Elements[key].SetAlpha(alpha, affectChildrens);
			}
		}
	}

	/// <summary>
	/// Szin beallitasa
	/// </summary>
	public override void SetColor(Color c) {
		ColorTint = c;
		// This depends on the interleaved order Paint builds: even indices are text sprites and
		// odd indices are shadows. Shadows stay black but follow the alpha, so alpha 0.5 gives
		// shadows (0, 0, 0, 0.5).
		if (DropShadow) {
			for (int i = 0; i < Sprites.Count; i += 2) {
				Sprites[i].SetColor(c);
			}
			for (int i = 1; i < Sprites.Count; i += 2) {
				Sprites[i].SetColor(Color.black.SetAlpha(c.a));
			}
		} else {
			for (int i = 0; i < Sprites.Count; i++) {
				Sprites[i].SetColor(c);
			}
		}
	}

	/// <summary>
	/// Label HitTest
	/// </summary>
	/// <param name="mousePos">A kurzor poziciovektora</param>
	/// <param name="callback">On button hit event</param>
	/// <returns></returns>
	public override bool HitTest(Vector2 mousePos, OnButtonHit callback = null) {
		// Fails while inactive, when the label is not a button, or while InputManager reports a
		// button held.
		if (!activeSelf || !isButton || InputManager.IsButtonPressed) {
			return false;
		}
		// Recomputed here so that a label moved since its last Paint is tested where it now is.
		position = CalculatePosition();
		if (Position.Contains(mousePos)) {
			if (callback != null) {
				Pop(callback, true);
			}
			return true;
		}
		return false;
	}
	#endregion
	#region CyriTia functions
	/// <summary>
	/// label elmozdotatsa megadott 3d-s vektorra
	/// </summary>
	/// <param name="vector3"></param>
	public override void Move(Vector3 vector3) {
		// After the transform moves, each glyph sprite is re-transformed, and the children refresh
		// through their own parameterless Move.
		cachedTransform.position = vector3;
		foreach (Sprite spr in Sprites) {
			spr.Transform();
		}
		foreach (KeyValuePair <string, CyriTiaGUIBase> el in Elements) {
			el.Value.Move();
		}
	}
	
	/// <summary>
	/// label elmozdotatsa megadott 3d-s vektorra 
	/// </summary>
	/// <param name="vector3"></param>
	public override void Translate(Vector3 vector3) {
		cachedTransform.position += vector3;
		foreach (Sprite spr in Sprites) {
			spr.Transform();
		}
		foreach (KeyValuePair <string, CyriTiaGUIBase> el in Elements) {
			el.Value.Move();
		}
	}
	
	/// <summary>
	/// label atpozicionalasa save file alapjan
	/// (editor funkcio)
	/// </summary>
	public override void Move() {
		foreach (Sprite spr in Sprites) {
			spr.Transform();
		}
		foreach (KeyValuePair <string, CyriTiaGUIBase> el in Elements) {
			el.Value.Move();
		}
	}

	/// <summary>
	/// Label melysegenek kiszamolasa
	/// </summary>
	public override void CalculateDepth() {
		// Sprites use hierarchy depth × 2 plus BaseDepth, so a label is one layer above a sprite
		// at the same hierarchy depth. At depth 3 with BaseDepth 0 the label is 7 and its shadows
		// are 6.
		Depth = base.gameObject.Depth() * 2 + 1 + Panel.BaseDepth;
	}
	
	public override void Transform() {
		Sprites.ForEach( delegate(Sprite s) {
			s.Transform();
		});
	}
	#endregion
}
