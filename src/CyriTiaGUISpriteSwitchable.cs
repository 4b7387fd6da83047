/*
 * Two-state sprite that shows SpriteName when On and OffSprite otherwise, applying the state after
 * every Paint through SetTexture.
 */
#define UNITY
#pragma warning disable 0168

using UnityEngine;
using RalroRo.Extensions;

public class CyriTiaGUISpriteSwitchable : CyriTiaGUISprite {
	public bool On = false;
	public string OffSprite;

	public override void Switch(bool on) {
		On = on;
		if (on) {
			SetTexture(SpriteName);
		} else {
			SetTexture(OffSprite);
		}
	}

	public override void RefreshSpriteFromAtlas() {
		CalculatePosition();
		// The rect is chosen here, after CalculatePosition, so the base Paint builds its sprite
		// from the current state's region.
		rect = On ? SpriteManager.Elements[SpriteName].rect : SpriteManager.Elements[OffSprite].rect;
	}
	
	public override void CalculateDepth() {
		Depth = base.gameObject.Depth() * 2 + Panel.BaseDepth;
	}
	
	public override void Paint() {
		base.Paint();
		Switch(On);
	}
}
