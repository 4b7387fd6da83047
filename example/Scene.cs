/*
 * Builds the game's objects in code before the first frame. It first starts a fresh root list,
 * then registers the prefabs that scripts instantiate by name, then makes the managers, bird,
 * leaderboard and menu as roots. Every object comes from Prefab or Child, so roots and prefabs
 * start inactive and their children stay asleep with them. Build's last step activates the roots
 * in the order they were made, with GameControl last. The helpers at the end turn pixel positions
 * on the 480 x 800 design screen into the GUI components' fractional layout, and Atlas gives each
 * panel its own sprite manager holding the same image and glyph table.
 */
using System.Collections.Generic;
using RalroRo.Advertise;
using RalroRo.Extensions;
using RalroRo.Managers;
using UnityEngine;

/// <summary>
/// Builds what the game's Unity scene and prefabs hold, with the names the scripts look up: blank
/// art (an atlas of plain rectangles and a font), GUI laid out in pixels of a 480 x 800 screen.
/// Scene objects are built inactive and woken together at the end, as a loaded scene is.
/// </summary>
public static class Scene
{
    public const float Width = 480f, Height = 800f;
    public const string Font = "Font";

    /// <summary>
    /// Program.Show reads this list to find panels; Build replaces it, so only the latest build's
    /// roots are listed.
    /// </summary>
    public static List<GameObject> Roots = new List<GameObject>();
    public static GameControl Control;
    public static Player Bird;
    public static MapActivator Map;
    public static LeaderBoardMenu LeaderBoard;

    // Atlas images: name, width, height in pixels.
    static readonly object[] Images = { "Background", 48, 80, "Button", 200, 80, "Small", 80, 80, "Bar", 480, 60, "Row", 440, 40, "Window", 400, 300, "Banner", 480, 40 };

    public static void Build()
    {
        Roots = new List<GameObject>();
        RegisterPrefabs();

        GameObject ad = Root("AD");
        ad.AddComponent<AD>().Layout = AD.LayoutEnum.Bottom;
        ad.AddComponent<AdMob>();
        Root("SkillzManager").AddComponent<SkillzManager>();
        Root("LowMemoryManager").AddComponent<LowMemoryManager>();
        Map = Root("MapActivator").AddComponent<MapActivator>();

        GameObject bird = Root("Player");
        // The bird starts one unit up, at the horizontal origin.
        bird.transform.position = new Vector3(0f, 1f, 0f);
        bird.AddComponent<Rigidbody2D>();
        bird.AddComponent<Collider2D>();
        Bird = bird.AddComponent<Player>();
        Bird.AnimController = bird.AddComponent<Animation>();
        Bird.Eye = Child("Eye", bird.transform, 0.15f, 0.1f);
        Bird.OpenEye = Child("OpenEye", bird.transform, 0.15f, 0.1f);
        Bird.ClosedEye = Child("ClosedEye", bird.transform, 0.15f, 0.05f);

        BuildLeaderBoard();

        GameObject control = Root("GameControl");
        Control = control.AddComponent<GameControl>();
        Control.PanelMenu = Child("Menu", control.transform, 0f, 0f).AddComponent<CyriTiaGUIPanel>();
        Transform sprites = Atlas(Control.PanelMenu.transform);
        // Positions are design-screen pixels, so (240, 400) is the screen centre, and a size of
        // 480 makes the background's shorter side the full screen width.
        Image("Background", sprites, "Background", 240, 400, 480);
        Label("Title", sprites, "FLYER", 240, 600, 64);
        Label("Best", sprites, "Best: 0", 240, 520, 28);
        Label("Score", sprites, string.Empty, 240, 720, 48);
        // Play and Leaderboard are button sprites, each with a child text label; their names, and
        // Title, Best and Score, are the keys GameControl uses on PanelMenu.
        Label("Label", Image("Play", sprites, "Button", 240, 380, 80, true).transform, "PLAY", 240, 380, 36);
        Label("Label", Image("Leaderboard", sprites, "Button", 240, 270, 80, true).transform, "SCORES", 240, 270, 32);

        foreach (GameObject root in Roots)
            root.SetActive(true);
    }

    static void BuildLeaderBoard()
    {
        GameObject root = Root("LeaderBoardMenu");
        LeaderBoard = root.AddComponent<LeaderBoardMenu>();
        LeaderBoard.Orange = new Color(1f, 0.6f, 0f, 1f);
        LeaderBoard.Blue = new Color(0.2f, 0.4f, 1f, 1f);
        LeaderBoard.ScoresPanel = Child("ScoresPanel", root.transform, 0f, 0f).AddComponent<CyriTiaGUIPanel>();
        Transform background = Image("Background", Atlas(LeaderBoard.ScoresPanel.transform), "Background", 240, 400, 480).transform;
        // A plain group named Scores, centred 596 pixels up, between the title bars and the
        // MyScore row.
        Group("Scores", background, 240, 596);
        Transform mine = Image("MyScore", background, "Row", 240, 150, 40).transform;
        Label("Rank", mine, string.Empty, 50, 150, 24);
        // Rank and Name share the Row image: Rank is centred at x 50 and Name is aligned left.
        Label("Name", mine, string.Empty, 90, 150, 24).TA = TextAlignment.Left;

        Transform front = Group("FrontLayer", background, 240, 400).transform;
        Transform top = Image("TitleTop", front, "Bar", 240, 770, 60).transform;
        // The back button is a small square at the top left, with a "<" label.
        Label("Label", Image("BackButton", top, "Small", 35, 770, 50, true).transform, "<", 35, 770, 32);
        Label("Title", top, "LEADERBOARD", 260, 770, 30);
        Label("BestScore_Label", Image("TitleBottom", front, "Bar", 240, 712, 50).transform, string.Empty, 240, 712, 24);
        Transform bottom = Image("BottomTop", front, "Bar", 240, 90, 70).transform;
        // Three button images sit across the bottom bar at x 90, 230 and 390, each with its own
        // named label.
        Label("Globe_Label", Image("Globe", bottom, "Button", 90, 90, 50, true).transform, "Global", 90, 90, 22);
        Label("Friends_Label", Image("Friends", bottom, "Button", 230, 90, 50, true).transform, "Connect", 230, 90, 22);
        Label("Invite_Label", Image("Invite", bottom, "Button", 390, 90, 50, true).transform, "Invite", 390, 90, 22);
        Label("TotalUsers", Image("BottomBottom", front, "Bar", 240, 28, 50).transform, string.Empty, 240, 28, 22);
    }

    static void RegisterPrefabs()
    {
        // Feathers is registered as an empty inactive object with no components.
        EngineHost.RegisterPrefab("Feathers", Prefab("Feathers"));

        // A ground piece: two obstacles 5 apart, each a scoring trigger between two swinging
        // terrains hung from a root body.
        GameObject ground = Prefab("Ground");
        Ground pieces = ground.AddComponent<Ground>();
        pieces.Obstacles = new Obstacle[2];
        for (int i = 0; i < pieces.Obstacles.Length; i++)
        {
            // Obstacle i sits i * 5 units along x, so the two obstacles are at 0 and 5.
            GameObject go = Child("Obstacle" + (i + 1), ground.transform, i * 5f, 0f);
            go.AddComponent<Collider2D>();
            pieces.Obstacles[i] = go.AddComponent<Obstacle>();
            // Both terrains of an obstacle share this one Root body, 7 units above the obstacle.
            Rigidbody2D root = Child("Root", go.transform, 0f, 7f).AddComponent<Rigidbody2D>();
            // Top hangs 2.5 units above with torque direction 1 and Bottom 2.5 units below with
            // -1, so the two turn in opposite directions.
            pieces.Obstacles[i].Terrains = new[] { Piece("Top", go.transform, root, 2.5f, 1f), Piece("Bottom", go.transform, root, -2.5f, -1f) };
        }
        EngineHost.RegisterPrefab("Ground", ground);

        // A leaderboard row: AddChild places the row; its labels sit at fixed offsets in row
        // units (the row is 40 pixels tall).
        GameObject row = Prefab("LeaderBoardElement");
        // Setup gets x 240 and a 40-pixel square; the row's y is left at 0.
        CyriTiaGUISprite sprite = Setup(row.AddComponent<CyriTiaGUISprite>(), 240, 0, 40, 40);
        sprite.SpriteName = "Row";
        // The offsets are in row units of 40 pixels: -4.75 puts Number 190 pixels left of the row
        // centre, which is x 50 for a row centred at 240, the same x as Rank in the MyScore row.
        Label("Number", row.transform, string.Empty, 0, 0, 24).transform.localPosition = new Vector3(-4.75f, 0f, 0f);
        CyriTiaGUILabel name = Label("Name", row.transform, string.Empty, 0, 0, 24);
        name.TA = TextAlignment.Left;
        name.LineWidth = 18;
        // -4 units puts Name 160 pixels left of the row centre.
        name.transform.localPosition = new Vector3(-4f, 0f, 0f);
        CyriTiaGUILabel score = Label("Score", row.transform, string.Empty, 0, 0, 24);
        score.TA = TextAlignment.Right;
        // 5.25 units puts Score 210 pixels right of the centre, x 450 for a row at 240, with its
        // text aligned right.
        score.transform.localPosition = new Vector3(5.25f, 0f, 0f);
        EngineHost.RegisterPrefab("Leaderboard/LeaderBoardElement", row);

        GameObject popup = Prefab("PopUpWindow");
        PopUpWindow window = popup.AddComponent<PopUpWindow>();
        window.panel = Child("PopUpPanel", popup.transform, 0f, 0f).AddComponent<CyriTiaGUIPanel>();
        // The popup box is the 400 x 300 Window image, its shorter side 300 pixels, centred on the
        // screen.
        Transform box = Image("Background", Atlas(window.panel.transform), "Window", 240, 400, 300).transform;
        Label("Title", box, string.Empty, 240, 510, 30);
        CyriTiaGUILabel message = Label("Message", box, string.Empty, 240, 455, 22);
        message.MultiLine = true;
        message.LineWidth = 26;
        // OK and Cancel are buttons made of labels alone, with no image behind them.
        Label("OK", box, "OK", 330, 300, 32, true);
        Label("Cancel", box, "Cancel", 150, 300, 32, true);
        EngineHost.RegisterPrefab("PopUpWindow", popup);

        // The prefab is both named and registered under NotificationManager.ClassName, the class's
        // own constant.
        GameObject banner = Prefab(NotificationManager.ClassName);
        NotificationManager notification = banner.AddComponent<NotificationManager>();
        notification.panel = Child("NotificationPanel", banner.transform, 0f, 0f).AddComponent<CyriTiaGUIPanel>();
        // Centred at y 840 and 40 pixels tall, the banner starts above the top edge of the
        // 800-pixel screen.
        Transform strip = Image("Background", Atlas(notification.panel.transform), "Banner", 240, 840, 40).transform;
        Label("Text", strip, string.Empty, 240, 840, 22);
        EngineHost.RegisterPrefab(NotificationManager.ClassName, banner);
    }

    /// <summary>
    /// Makes a hinged, colliding terrain body placed y units from its obstacle, ties it to the
    /// obstacle's shared Root and gives it the torque direction passed in.
    /// </summary>
    static Terrain Piece(string name, Transform obstacle, Rigidbody2D root, float y, float torque)
    {
        GameObject go = Child(name, obstacle, 0f, y);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<HingeJoint2D>();
        go.AddComponent<Collider2D>();
        Terrain terrain = go.AddComponent<Terrain>();
        terrain.Root = root;
        terrain.TorqueDirection = torque;
        return terrain;
    }

    /// <summary>
    /// Makes an inactive object that Build activates at its end through Roots.
    /// </summary>
    static GameObject Root(string name)
    {
        GameObject go = Prefab(name);
        Roots.Add(go);
        return go;
    }

    // Inactive first, so that nothing wakes while it is put together.
    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// The new object is active itself, but under an inactive parent it stays asleep until its root
    /// is activated; x and y are local, in the parent's units.
    /// </summary>
    static GameObject Child(string name, Transform parent, float x, float y)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>
    /// The panel's sprite manager, holding the atlas: the images and the font's printable ASCII
    /// glyphs (keys "Font;code", 20 x 32 pixels each).
    /// </summary>
    static Transform Atlas(Transform panel)
    {
        // Each panel gets its own manager and its own copy of the atlas entries.
        SpriteManager manager = Child("Sprites", panel, 0f, 0f).AddComponent<SpriteManager>();
        manager.AtlasSize = new Vector2(1024f, 1024f);
        float y = 0f;
        // The images are stacked down the atlas from y 0 at x 0: Background 0..80, Button 80..160,
        // Small 160..240, Bar 240..300, Row 300..340, Window 340..640 and Banner 640..680.
        for (int i = 0; i < Images.Length; i += 3)
        {
            manager.Atlas.Add(new SpriteElement { name = (string)Images[i], rect = new Rect(0f, y, (int)Images[i + 1], (int)Images[i + 2]) });
            y += (int)Images[i + 2];
        }
        // Glyphs start at y 700, 48 to a 960-pixel row, so the 95 codes fill two rows. Example:
        // 'A' (65) is index 33, at x 660, y 700; code 80 is index 48, at x 0, y 732.
        for (int c = 32; c < 127; c++)
            manager.Atlas.Add(new SpriteElement { name = Font + ";" + c, rect = new Rect((c - 32) % 48 * 20, 700 + (c - 32) / 48 * 32, 20f, 32f) });
        return manager.transform;
    }

    // Position and size in pixels of the 480 x 800 design screen, kept as fractions of the panel.
    static T Setup<T>(T element, float x, float y, float width, float height) where T : CyriTiaGUIBase
    {
        element.RatioDependent = false;
        // Example: a position of (240, 400) becomes (0.5, 0.5).
        element.MatrixPosition = new Vector2(x / Width, y / Height);
        element.MaxScale = new Vector2(width / Width, height / Height);
        // Labels get odd depths, one above a sprite with the same Depth(), so an image and text at
        // the same level never share a depth.
        element.Depth = element.gameObject.Depth() * 2 + (element is CyriTiaGUILabel ? 1 : 0);
        return element;
    }

    /// <summary>
    /// An image whose shorter side is size pixels.
    /// </summary>
    static CyriTiaGUISprite Image(string name, Transform parent, string sprite, float x, float y, float size, bool button = false)
    {
        CyriTiaGUISprite image = Setup(Child(name, parent, 0f, 0f).AddComponent<CyriTiaGUISprite>(), x, y, size, size);
        image.SpriteName = sprite;
        image.isButton = button;
        return image;
    }

    /// <summary>
    /// Centred text, size pixels tall.
    /// </summary>
    static CyriTiaGUILabel Label(string name, Transform parent, string text, float x, float y, int size, bool button = false)
    {
        // Setup gets a 1 x 1 pixel box; the text's size is set by FontSize instead.
        CyriTiaGUILabel label = Setup(Child(name, parent, 0f, 0f).AddComponent<CyriTiaGUILabel>(), x, y, 1f, 1f);
        label.Text = text;
        label.Font = Font;
        label.FontSize = size;
        label.TA = TextAlignment.Center;
        label.isButton = button;
        return label;
    }

    // A plain element that only groups others (scale 1).
    static CyriTiaGUIBase Group(string name, Transform parent, float x, float y)
    {
        return Setup(Child(name, parent, 0f, 0f).AddComponent<CyriTiaGUIBase>(), x, y, 1f, 1f);
    }
}
