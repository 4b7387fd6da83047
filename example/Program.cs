/*
 * Runs the game without a window, for scripted play. A background thread feeds standard input into
 * a queue. On each pass the main loop takes at most one command, applies it through EngineHost,
 * Player and the scene objects, then steps one 1/30 s frame and sleeps to keep level with the wall
 * clock. Commands are taken only after the time set by the last wait has passed, and a click sets
 * a flag so its release comes on the next pass. Hit and Show read the objects that Scene.Build
 * made.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using RalroRo.Managers;
using UnityEngine;

/// <summary>
/// Does Unity's part: builds the scene, runs frames in real time (30 a second) and applies the
/// commands read from standard input between frames (see README, Start). The optional argument is
/// the data folder (Application.persistentDataPath).
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 30f;
    static float mouseX, mouseY;

    public static void Main(string[] args)
    {
        if (args.Length > 0)
            EngineHost.PersistentDataPath = System.IO.Directory.CreateDirectory(args[0]).FullName;
        // Standard input is read on its own thread so a blocking ReadLine never holds up frames;
        // the queue hands each line to the main loop.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            // End of input becomes a quit command, so a piped script ends the program once all its
            // lines are used.
            lines.Add("quit");
        });
        // A background thread does not keep the process alive after Main returns.
        reader.IsBackground = true;
        reader.Start();

        Scene.Build();
        Stopwatch clock = Stopwatch.StartNew();
        // frameAt is the ideal start time of the next frame since the clock started; waitUntil is
        // the clock time before which queued commands stay in the queue.
        double frameAt = 0, waitUntil = 0;
        bool release = false;
        while (true)
        {
            string line;
            // The release owed by a click goes out before any new command is taken, so the press
            // and release of a click are exactly one frame apart.
            if (release)
            {
                EngineHost.SetMouse(mouseX, mouseY, false);
                release = false;
            }
            else if (clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out line))
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Blank lines and lines starting with # jump back to the loop top without a frame
                // or a sleep, so comments in a script cost no game time.
                if (words.Length == 0 || words[0].StartsWith("#"))
                    continue;
                Console.WriteLine("> " + line);
                switch (words[0])
                {
                    case "click":
                    case "press":
                    case "drag":
                        mouseX = Number(words[1]);
                        mouseY = Number(words[2]);
                        EngineHost.SetMouse(mouseX, mouseY, true);
                        // Only click schedules its own release; press and drag leave the button
                        // down until a release command arrives.
                        release = words[0] == "click";
                        break;
                    case "release":
                        EngineHost.SetMouse(mouseX, mouseY, false);
                        break;
                    case "key":
                        EngineHost.PressKey(KeyCode.Escape);
                        break;
                    case "wait":
                        // Frames keep running during the wait; only the taking of commands stops.
                        // Example: wait 1.5 given at clock 2.0 holds the queue until 3.5.
                        waitUntil = clock.Elapsed.TotalSeconds + Number(words[1]);
                        break;
                    case "bird":
                        Player.instance.transform.position = new Vector3(Number(words[1]), Number(words[2]), 0f);
                        break;
                    case "hit":
                        Hit(words[1] == "terrain");
                        break;
                    case "show":
                        Show();
                        break;
                    case "facebook":
                        FB.HostUserId = words[1];
                        FB.HostUserName = string.Join(" ", words, 2, words.Length - 2);
                        break;
                    case "friend":
                        // The id is the second word, the score the last, and the name is every
                        // word between them. Example: friend 7 Ann Lee 120 gives Id 7, Name "Ann
                        // Lee", Score 120.
                        FB.HostScores.Add(new FBScore { Id = words[1], Name = string.Join(" ", words, 2, words.Length - 3), Score = int.Parse(words[words.Length - 1]) });
                        break;
                    case "quit":
                        return;
                    default:
                        Console.WriteLine("commands: click X Y, press X Y, drag X Y, release, key escape, wait SECONDS, bird X Y, hit obstacle|terrain, show, facebook ID NAME, friend ID NAME SCORE, quit");
                        break;
                }
            }
            EngineHost.RunFrame(FrameTime);
            // The target moves by a fixed step, not by measured time, so a late frame is made up:
            // when the loop is behind, sleep is zero or negative and frames run back to back until
            // the clock is caught. Example: after three frames frameAt is 0.1 s; at a clock of
            // 0.08 s the loop sleeps 20 ms.
            frameAt += FrameTime;
            int sleep = (int)((frameAt - clock.Elapsed.TotalSeconds) * 1000);
            if (sleep > 0)
                Thread.Sleep(sleep);
        }
    }

    /// <summary>
    /// Parses with the invariant culture, so "1.5" reads the same under any system locale.
    /// </summary>
    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The physics the engine stand-in leaves out: the obstacle (or terrain) nearest the bird gets
    /// the bird's trigger.
    /// </summary>
    static void Hit(bool terrain)
    {
        // The ground pieces sit in a non-public instance field of MapActivator, read here by
        // reflection from its Instance.
        Transform bird = Player.instance.transform;
        List<Component> pieces = new List<Component>();
        foreach (ScriptObject ground in (List<ScriptObject>)typeof(MapActivator).GetField("Grounds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MapActivator.Instance))
            foreach (Obstacle obstacle in ground.ground.Obstacles)
                if (terrain)
                    pieces.AddRange(obstacle.Terrains);
                else
                    pieces.Add(obstacle);
        // Nearest by horizontal distance first, with vertical distance breaking ties; the line
        // printed next names the chosen piece, so a script's log shows what was hit.
        Component piece = pieces.OrderBy(p => Mathf.Abs(p.transform.position.x - bird.position.x)).ThenBy(p => Mathf.Abs(p.transform.position.y - bird.position.y)).First();
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} at ({2:0.##}, {3:0.##}) hit by the bird at ({4:0.##}, {5:0.##})", piece.GetType().Name, piece.name, piece.transform.position.x, piece.transform.position.y, bird.position.x, bird.position.y));
        // The bird's collider is passed as the trigger argument, as a physics contact would pass
        // it.
        piece.gameObject.SendMessage("OnTriggerEnter2D", bird.GetComponent<Collider2D>());
    }

    /// <summary>
    /// The bird once shown, then each active panel with what it has on screen: labels (one line per
    /// element they belong to) and buttons with their rectangles (pixels, origin bottom left).
    /// </summary>
    static void Show()
    {
        Player bird = Player.instance;
        if (bird.gameObject.activeSelf)
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "bird at ({0:0.##}, {1:0.##}), velocity ({2:0.##}, {3:0.##}), {4}, sounds played: {5}", bird.transform.position.x, bird.transform.position.y, bird.rigidbody2D.velocity.x, bird.rigidbody2D.velocity.y, bird.IsAlive ? "alive" : "dead", EngineHost.PlayedSounds.Count));
        // The list is copied so that adding the popup and notification leaves Scene.Roots
        // unchanged; both are made from prefabs and not through Scene's Root, so they are not in
        // that list.
        List<GameObject> roots = new List<GameObject>(Scene.Roots);
        PopUpWindow popup = UnityEngine.Object.FindObjectOfType<PopUpWindow>();
        if (popup)
            roots.Add(popup.gameObject);
        if (NotificationManager.instance)
            roots.Add(NotificationManager.instance.gameObject);
        foreach (GameObject root in roots)
            foreach (CyriTiaGUIPanel panel in root.GetComponentsInChildren<CyriTiaGUIPanel>())
            {
                List<string> lines = new List<string>();
                Transform owner = null;
                foreach (CyriTiaGUIBase element in panel.GetComponentsInChildren<CyriTiaGUIBase>())
                {
                    CyriTiaGUILabel label = element as CyriTiaGUILabel;
                    CyriTiaGUISprite sprite = element as CyriTiaGUISprite;
                    // Only labels and sprites are listed, and only those with a shown sprite in
                    // their manager drawn for their own game object.
                    if ((label == null && sprite == null) || !element.SpriteManager.Sprites.Any(s => s.client == element.gameObject && !s.hidden))
                        continue;
                    Rect r = label != null ? label.CalculatePosition() : sprite.Position;
                    // Elements lying wholly outside the screen rectangle are left out.
                    if (r.xMax < 0 || r.xMin > UnityEngine.Screen.width || r.yMax < 0 || r.yMin > UnityEngine.Screen.height)
                        continue;
                    string text = label == null ? string.Empty : " \"" + label.Text.Replace("\n", " ") + "\"";
                    // A label is grouped under its parent when the parent is itself a GUI element,
                    // otherwise under itself.
                    Transform group = element.transform.parent.GetComponent<CyriTiaGUIBase>() ? element.transform.parent : element.transform;
                    if (element.isButton)
                    {
                        // A button always gets its own line and clears owner, so a label under it
                        // starts a fresh line. Example: the Play sprite prints its button line
                        // with no text; its child label's group is Play, which is not owner, so
                        // the label adds the line "Play: "PLAY"".
                        lines.Add(string.Format(CultureInfo.InvariantCulture, "  button {0}{1}: x {2:0}..{3:0}, y {4:0}..{5:0}, centre {6:0} {7:0}", element.name, text, r.xMin, r.xMax, r.yMin, r.yMax, r.x + r.width / 2, r.y + r.height / 2));
                        owner = null;
                    }
                    else if (label != null && owner == group)
                        lines[lines.Count - 1] += text;
                    else if (label != null)
                    {
                        lines.Add("  " + group.name + ":" + text);
                        owner = group;
                    }
                }
                // A panel with nothing listed prints nothing, not even its name.
                if (lines.Count > 0)
                    Console.WriteLine("panel " + panel.name + Environment.NewLine + string.Join(Environment.NewLine, lines));
            }
    }
}
