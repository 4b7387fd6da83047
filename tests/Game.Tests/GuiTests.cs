/*
 * Drives the GUI layer through a built scene and checks layout, text, buttons, popups and the
 * notification banner by reading back sprites, rects and screen state. Each test starts from
 * World.Reset or World.Scene, steps time with World.Frames and feeds input through EngineHost.
 * Menu and Popup look elements up by child name, Shown filters an element's visible sprites, Near
 * compares rects to two decimals, and Add builds a new element beside the menu background.
 * Singletons such as PopUpWindow.instance, GameControl.Instance and NotificationManager.instance
 * carry state between calls within a test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalroRo.Managers;
using UnityEngine;
using Xunit;

public class GuiTests
{
    /// <summary>
    /// Its Update registers a callback with MobileInputManager.OnBackPressed on every frame.
    /// ButtonRules expects Count to be 1 after one Escape press and three frames, so one press
    /// yields one call even though the callback is registered on each of those frames.
    /// </summary>
    class Back : MonoBehaviour
    {
        public int Count;

        void Update()
        {
            MobileInputManager.OnBackPressed(() => Count++);
        }
    }

    /// <summary>
    /// Looks a menu element up by child name through PanelMenu's indexer, so the scene must be
    /// built before this is called.
    /// </summary>
    static CyriTiaGUIBase Menu(string key)
    {
        return Scene.Control.PanelMenu[key];
    }

    static CyriTiaGUIBase Popup(string key)
    {
        // Popup elements sit under the popup panel's Background child, hence the two-level lookup.
        return PopUpWindow.instance.panel["Background"][key];
    }

    // The element's sprites on screen.
    static List<Sprite> Shown(CyriTiaGUIBase e)
    {
        // Matching on client leaves out sprites owned by child elements, such as a button's Label,
        // so those must be queried separately. Hidden sprites stay in the manager and are filtered
        // out here.
        return e.SpriteManager.Sprites.Where(s => s.client == e.gameObject && !s.hidden).ToList();
    }

    static void Near(Rect expected, Rect actual)
    {
        // Only the actual rect is rounded, to two decimals, so expected values must be written
        // with at most two decimals. All four fields are compared in one array, so a failure shows
        // every field at once.
        Assert.Equal(new[] { expected.x, expected.y, expected.width, expected.height }, new[] { actual.x, actual.y, actual.width, actual.height }.Select(v => (float)Math.Round(v, 2)));
    }

    static T Add<T>(string sprite, bool ratio) where T : CyriTiaGUIBase
    {
        // The name joins the type name and the ratio flag, e.g. CyriTiaGUISpriteTrue, so two
        // elements of one type added with different flags get distinct names.
        GameObject go = new GameObject(typeof(T).Name + ratio);
        // Parenting to Background's parent makes the element Background's sibling inside the menu
        // panel, where the panel's Paint lays it out.
        go.transform.parent = Menu("Background").transform.parent;
        T e = go.AddComponent<T>();
        e.RatioDependent = ratio;
        // Centred on the panel and capped at a tenth of its size: on the 480 x 800 area that gives
        // 48 x 80 at (216, 360) when stretched.
        e.MatrixPosition = new Vector2(0.5f, 0.5f);
        e.MaxScale = new Vector2(0.1f, 0.1f);
        // SpriteName is set by reflection on the concrete type. GetField finds only public fields;
        // if the field is missing it returns null and this line throws.
        typeof(T).GetField("SpriteName").SetValue(e, sprite);
        return e;
    }

    [Fact]
    public void GuiLayout()
    {
        // The screen is sized before the scene is built, so the layout uses 600 x 1000.
        World.Reset();
        EngineHost.SetScreenSize(600, 1000);
        Scene.Build();
        World.Frames(1);
        // The panel's grid matches the screen in pixels: 600 columns by 1000 rows.
        Assert.Equal(600, Scene.Control.PanelMenu.Columns);
        Assert.Equal(1000, Scene.Control.PanelMenu.Rows);
        Camera camera = CyriTiaGUICamera.Instance.camera;
        // The camera sits at half the screen size, and its orthographic size is half the height.
        // The view therefore spans x 0 to 600 and y 0 to 1000, one world unit per pixel with the
        // origin at the lower left.
        Assert.Equal(new Vector3(300f, 500f, -500f), camera.transform.localPosition);
        Assert.Equal(500f, camera.orthographicSize);
        // Culling mask 1 << 8 means the GUI camera renders only layer 8.
        Assert.Equal(1 << 8, camera.cullingMask);
        // The 200 x 80 button, 80 of 800 pixels tall, on a 600 x 1000 screen.
        CyriTiaGUISprite play = (CyriTiaGUISprite)Menu("Play");
        // Height scales by 1000 / 800 = 1.25, so 200 x 80 becomes 250 x 100. x = (600 - 250) / 2 =
        // 175 centres it horizontally.
        Near(new Rect(175f, 425f, 250f, 100f), play.Position);
        // The drawn sprite covers exactly the element's Position.
        Near(play.Position, play.Sprite.WorldRect);
    }

    [Fact]
    public void LayoutRules()
    {
        World.Scene();
        CyriTiaGUISprite play = (CyriTiaGUISprite)Menu("Play");
        // With true as the second argument, the Label child's sprites are hidden along with the
        // button's.
        play.SetVisible(false, true);
        Assert.Empty(Shown(play).Concat(Shown(play["Label"])));
        play.SetVisible(true, true);
        // Showing again restores five sprites across the button and its label.
        Assert.Equal(5, Shown(play).Concat(Shown(play["Label"])).Count());
        play.SetAlpha(0.5f, true);
        Assert.All(Shown(play).Concat(Shown(play["Label"])), s => Assert.Equal(0.5f, s.color.a));
        // Half height anchored at the bottom: the size's y drops to 0.5 and the centre moves down
        // 0.25, keeping the bottom edge in place. The UV height halves from the button's 80 pixels
        // to 40 of the 1024 atlas.
        play.SetPercentage(0.5f, SpriteAlignment.BottomCenter);
        Assert.Equal(new Vector3(0f, -0.25f, 0f), play.Sprite.offset);
        Assert.Equal(new Vector2(2.5f, 0.5f), play.Sprite.size);
        Assert.Equal(new Vector2(200f / 1024f, 40f / 1024f), play.Sprite.uvDimensions);

        // Added elements: a square image stretched with the panel or keeping its shape, a
        // switchable image and a background.
        CyriTiaGUISprite stretched = Add<CyriTiaGUISprite>("Small", false);
        CyriTiaGUISprite kept = Add<CyriTiaGUISprite>("Small", true);
        CyriTiaGUISpriteSwitchable switchable = Add<CyriTiaGUISpriteSwitchable>("Button", false);
        switchable.OffSprite = "Small";
        CyriTiaGUIBackGround background = Add<CyriTiaGUIBackGround>("Background", false);
        // Paint lays out the newly added siblings; their Position is read only after this.
        Scene.Control.PanelMenu.Paint();
        // Stretched: a tenth of 480 x 800 is 48 x 80, centred on (240, 400).
        Near(new Rect(216f, 360f, 48f, 80f), stretched.Position);
        // Ratio-dependent: the square keeps its shape, with both sides 80.
        Assert.Equal(80f, kept.Position.width);
        Assert.Equal(80f, kept.Position.height);
        // A ratio-dependent element rejects SetPercentage with a UnityException.
        Assert.Throws<UnityException>(() => kept.SetPercentage(0.5f, SpriteAlignment.BottomCenter));
        // Before switching, the lower-left UV is at v = 160/1024. Switch(true) moves it to v =
        // 80/1024 with a 200 x 80 pixel UV size, so switching replaces the sprite's atlas rect.
        Assert.Equal(new Vector2(0f, 160f / 1024f), switchable.Sprite.lowerLeftUV);
        switchable.Switch(true);
        Assert.Equal(new Vector2(0f, 80f / 1024f), switchable.Sprite.lowerLeftUV);
        Assert.Equal(new Vector2(200f / 1024f, 80f / 1024f), switchable.Sprite.uvDimensions);
        // The background fills the whole 480 x 800 area from the origin.
        Near(new Rect(0f, 0f, 480f, 800f), background.Sprite.WorldRect);

        // A leaderboard row added under the background image, at a quarter of the height.
        CyriTiaGUISprite row = (CyriTiaGUISprite)Menu("Background").AddChild((GameObject)Resources.Load("Leaderboard/LeaderBoardElement"), new Vector3(240f, 0.25f, 0f), "Row");
        Assert.Equal("Row", row.name);
        Assert.Same(Menu("Background").transform, row.transform.parent);
        Near(new Rect(20f, 180f, 440f, 40f), row.Position);
        // The row draws one sprite of its own; its child labels are not counted by Shown.
        Assert.Single(Shown(row));
    }

    [Fact]
    public void TextLabels()
    {
        World.Scene();
        CyriTiaGUILabel best = (CyriTiaGUILabel)Menu("Best");
        // "Best: 0": 20 x 32 glyphs, 28 tall, so 17.5 wide, centred on the label at (240, 520).
        List<Sprite> glyphs = Shown(best);
        // Seven glyphs 17.5 apart and centred: the first at -3 x 17.5 = -52.5, the last at +52.5.
        Assert.Equal(new[] { -52.5f, -35f, -17.5f, 0f, 17.5f, 35f, 52.5f }, glyphs.Select(s => s.offset.x));
        Assert.Equal(new Vector2(17.5f, 28f), glyphs[0].size);
        // Glyph UVs address cells on a 1024 atlas; the first glyph, B, sits at pixel (680, 700).
        Assert.Equal(new Vector2(680f / 1024f, 700f / 1024f), glyphs[0].lowerLeftUV);
        // World x = 240 - 52.5 - 17.5 / 2 = 178.75 and y = 520 - 28 / 2 = 506.
        Near(new Rect(178.75f, 506f, 17.5f, 28f), glyphs[0].WorldRect);
        // CalculatePosition spans all glyphs: 7 x 17.5 = 122.5 wide.
        Near(new Rect(178.75f, 506f, 122.5f, 28f), best.CalculatePosition());

        best.SetText("Best: 12");
        Assert.Equal(8, Shown(best).Count);
        best.SetText("B");
        // A single character sits at the label's centre.
        Assert.Equal(0f, Shown(best).Single().offset.x);
        best.SetText("Best: 1");
        Assert.Equal(7, Shown(best).Count);
        // Sprites are kept when the text gets shorter: the eight created for "Best: 12" remain,
        // and the unused one is hidden rather than removed.
        Assert.Equal(8, best.SpriteManager.Sprites.Count(s => s.client == best.gameObject));
    }

    [Fact]
    public void LabelRules()
    {
        World.Scene();
        CyriTiaGUILabel best = (CyriTiaGUILabel)Menu("Best");
        // LineWidth counts characters, as the ten-character result below shows.
        best.LineWidth = 10;
        best.SetText("Hello, world!");
        // Reads each shown glyph back as a character from its UV cell. For B at (680, 700), 680 /
        // 20 = 34 gives 32 + 34 = 66, and 700 / 32 - 21.875 = 0 adds nothing, so the 13 characters
        // come back as 7 kept plus three dots.
        Assert.Equal("Hello, ...", new string(Shown(best).Select(s => (char)(32 + Math.Round(s.lowerLeftUV.x * 51.2f) + 48 * Math.Round(s.lowerLeftUV.y * 32f - 21.875f))).ToArray()));
        // Text that fits is not cut; a line too narrow for the dots keeps those that fit.
        best.SetText("Hello, wo");
        // Nine characters fit in ten, so nothing is cut.
        Assert.Equal(9, Shown(best).Count);
        best.LineWidth = 2;
        best.SetText("Hello");
        Assert.Equal(2, Shown(best).Count);
        best.LineWidth = 10;
        best.MultiLine = true;
        best.SetText("Hello, world");
        // Multi-line text wraps onto a second line one glyph height, 28, lower.
        Assert.Equal(new[] { 0f, -28f }, Shown(best).Select(s => s.offset.y).Distinct());
        // The first line holds six glyphs, "Hello,".
        Assert.Equal(6, Shown(best).Count(s => s.offset.y == 0f));

        best.MultiLine = false;
        best.LineWidth = 0;
        best.TA = TextAlignment.Left;
        best.SetText("AB");
        // Left aligned, the first glyph's centre lies half a glyph, 17.5 / 2 = 8.75, right of the
        // label origin.
        Assert.Equal(8.75f, Shown(best)[0].offset.x);
        best.TA = TextAlignment.Right;
        best.SetText("ab");
        // Right aligned, the last glyph's centre lies 8.75 left of the origin.
        Assert.Equal(-8.75f, Shown(best)[1].offset.x);
        best.DropShadow = true;
        best.SetText("AB");
        // Shadows are told apart by their black colour; the letters are the rest.
        List<Sprite> shadows = Shown(best).Where(s => s.color.Equals(Color.black)).ToList();
        List<Sprite> letters = Shown(best).Except(shadows).ToList();
        Assert.Equal(2, shadows.Count);
        // Shadows draw one layer below the label's Depth.
        Assert.All(shadows, s => Assert.Equal(best.Depth - 1, s.drawLayer));
        // Each shadow is its letter offset by (2, -2), matched in order.
        Assert.Equal(letters.Select(s => s.offset + new Vector3(2f, -2f, 0f)), shadows.Select(s => s.offset));
    }

    [Fact]
    public void ButtonsAndTouch()
    {
        World.Scene();
        // The rating popup is on top: a tap on Play reaches the popup only.
        World.Click(Menu("Play"));
        Assert.Equal(GameControl.Screen.Menu, GameControl.Instance.CurrentScreen);
        // Cancel closes the rating popup by deactivating its GameObject.
        World.Click(Popup("Cancel"));
        Assert.False(PopUpWindow.instance.gameObject.activeSelf);

        CyriTiaGUIBase play = Menu("Play");
        Vector3 size = play.transform.localScale;
        Vector2 c = World.Centre(play);
        // The press on Play's centre is held for two frames before release.
        EngineHost.SetMouse(c.x, c.y, true);
        World.Frames(2);
        EngineHost.SetMouse(c.x, c.y, false);
        // Right after release the button is still scaled up and the screen has not changed.
        Assert.True(play.transform.localScale.x > size.x);
        Assert.Equal(GameControl.Screen.Menu, GameControl.Instance.CurrentScreen);
        World.Frames(15);
        // Fifteen frames later the scale is restored and the screen has switched to Game.
        Assert.Equal(size, play.transform.localScale);
        Assert.Equal(GameControl.Screen.Game, GameControl.Instance.CurrentScreen);
    }

    [Fact]
    public void ButtonRules()
    {
        World.Scene();
        CyriTiaGUIBase ok = Popup("OK");
        string hit = null;
        // The title label is not a button, so a hit on its centre returns false and leaves hit
        // null.
        Assert.False(Popup("Title").HitTest(World.Centre(Popup("Title")), n => hit = n));
        Assert.False(ok.HitTest(Vector2.zero, n => hit = n));
        // A hit on OK's centre is accepted and marks a press in progress; the name reaches the
        // callback only later.
        Assert.True(ok.HitTest(World.Centre(ok), n => hit = n));
        Assert.True(InputManager.IsButtonPressed);
        // While that press runs, other buttons refuse hits.
        Assert.False(Popup("Cancel").HitTest(World.Centre(Popup("Cancel")), n => hit = n));
        World.Frames(16);
        // After 16 frames the callback gets the button's name and the press flag clears.
        Assert.Equal("OK", hit);
        Assert.False(InputManager.IsButtonPressed);
        ok.SetVisible(false);
        // A hidden button ignores hits.
        Assert.False(ok.HitTest(World.Centre(ok), n => hit = n));

        CyriTiaGUIBase play = Menu("Play");
        Vector3 size = play.transform.localScale;
        // Pulsing scales the button up and down; within 40 frames it reaches about 0.95 and 1.05
        // of its start size.
        play.Pulsing = true;
        List<float> scales = new List<float>();
        for (int i = 0; i < 40; i++)
        {
            World.Frames(1);
            scales.Add(play.transform.localScale.x / size.x);
        }
        Assert.InRange(scales.Min(), 0.95f, 0.96f);
        Assert.InRange(scales.Max(), 1.04f, 1.05f);

        Back back = new GameObject("Back").AddComponent<Back>();
        World.Frames(1);
        // One Escape press, followed by three frames, calls the back callback exactly once.
        EngineHost.PressKey(KeyCode.Escape);
        World.Frames(3);
        Assert.Equal(1, back.Count);
    }

    [Fact]
    public void PopupWindows()
    {
        World.Scene();
        // The rating popup from startup is dismissed first.
        World.Click(Popup("Cancel"));
        bool? answer = null;
        // The fourth argument, false, hides the Cancel button, as the empty Shown check below
        // confirms.
        PopUpWindow.Show(new PopUpWindow.Window("Title", "Message", true, false, b => answer = b));
        Assert.True(PopUpWindow.instance.gameObject.activeSelf);
        Assert.Equal("Title", ((CyriTiaGUILabel)Popup("Title")).Text);
        Assert.Equal("Message", ((CyriTiaGUILabel)Popup("Message")).Text);
        Assert.Empty(Shown(Popup("Cancel")));
        World.Click(Popup("OK"));
        // OK answers true and closes the popup.
        Assert.True(answer);
        Assert.False(PopUpWindow.instance.gameObject.activeSelf);

        PopUpWindow.Show(new PopUpWindow.Window("A", "A", true, true, b => answer = b));
        Assert.NotEmpty(Shown(Popup("Cancel")));
        World.Click(Popup("Cancel"));
        // Cancel answers false.
        Assert.False(answer);
        // Input is back with the menu.
        World.Click(Menu("Play"));
        Assert.Equal(GameControl.Screen.Game, GameControl.Instance.CurrentScreen);

        // The newest window is shown and answered; its hiding hides the popup.
        answer = null;
        PopUpWindow.Show(new PopUpWindow.Window("A", "A", true, true, b => answer = b));
        PopUpWindow.Show(new PopUpWindow.Window("B", "B", true, true));
        Assert.Equal("B", ((CyriTiaGUILabel)Popup("Title")).Text);
        World.Click(Popup("OK"));
        // B has no callback, and A, which B replaced, gets no answer either.
        Assert.Null(answer);
        Assert.False(PopUpWindow.instance.gameObject.activeSelf);

        // A window shown from an answer is shown and answered next.
        PopUpWindow.Show(new PopUpWindow.Window("A", "A", true, true, b => PopUpWindow.Show(new PopUpWindow.Window("C", "C", true, true, c => answer = c))));
        World.Click(Popup("OK"));
        Assert.True(PopUpWindow.instance.gameObject.activeSelf);
        Assert.Equal("C", ((CyriTiaGUILabel)Popup("Title")).Text);
        World.Click(Popup("OK"));
        Assert.True(answer);
    }

    [Fact]
    public void NotificationBanner()
    {
        // Offline, so that no sign-in shows Facebook's banner meanwhile.
        World.Reset();
        EngineHost.Reachability = NetworkReachability.NotReachable;
        Scene.Build();
        World.Frames(1);
        NotificationManager.Show("Hello", 2f);
        NotificationManager banner = NotificationManager.instance;
        // The banner GameObject is named after NotificationManager.ClassName.
        Assert.Equal(NotificationManager.ClassName, banner.name);
        Assert.Equal("Hello", ((CyriTiaGUILabel)banner.panel["Background"]["Text"]).Text);
        Transform background = banner.panel["Background"].transform;
        // The banner's background starts at y = 840.
        Assert.Equal(840f, background.position.y, 3);
        World.Frames(30);
        NotificationManager.Show("Again", 2f);
        // Showing again while a banner is up reuses the same instance.
        Assert.Same(banner, NotificationManager.instance);
        World.Frames(45);
        // Partway through, the background has moved down 60 to y = 780; sixty frames later it is
        // back at 840.
        Assert.Equal(780f, background.position.y, 1);
        World.Frames(60);
        Assert.Equal(840f, background.position.y, 1);
    }
}
