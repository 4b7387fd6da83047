/*
 * Plays the game through its own objects. Runs start with clicks on the pop-up and the menu,
 * collisions are faked by sending OnTriggerEnter2D with the player's collider, and the tests read
 * results back from the score label, saved user data and the server's leaderboard. Private state
 * is reached by reflection, such as MapActivator's Grounds list and StorageManager's data cache.
 * The tests cover a full run, scoring and death rules, continuing with a potion, moving ground
 * pieces ahead, and pausing, slow motion and delayed level loads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameplayTests
{
    static Ground Piece(int i)
    {
        // Grounds is a private list; index i keeps naming the same piece while it moves, since
        // Piece(0) is still the first piece after it jumps to 40.
        return ((List<ScriptObject>)typeof(MapActivator).GetField("Grounds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MapActivator.Instance))[i].ground;
    }

    static void Hit(Component c)
    {
        c.gameObject.SendMessage("OnTriggerEnter2D", Player.instance.GetComponent<Collider2D>());
    }

    static CyriTiaGUIBase Popup(string key)
    {
        return PopUpWindow.instance.panel["Background"][key];
    }

    static string Text(string key)
    {
        return ((CyriTiaGUILabel)Scene.Control.PanelMenu[key]).Text;
    }

    static void Play()
    {
        World.Click(Popup("Cancel"));
        World.Click(Scene.Control.PanelMenu["Play"]);
    }

    static UserData Saved()
    {
        ((IDictionary)World.Get(typeof(StorageManager), "data")).Clear();
        return StorageManager.Data<UserData>();
    }

    // The best score the server keeps for this user, read through the game's leaderboard request.
    static int ServerBest()
    {
        // Waits until the score upload is no longer pending before asking for the board; rank 1 is
        // asserted so that Table[0] is this user's row.
        Assert.True(World.Until(() => !NetworkManager.Requests.Keys.Any(k => k.Contains("InsertLeaderBoardEntry"))));
        LeaderBoard board = new LeaderBoard();
        LeaderBoardManager.GetLeaderBoard(board);
        Assert.True(World.Until(() => board.IsLoaded));
        Assert.Equal("1", board.MyRank);
        return board.Table[0].Score;
    }

    [Fact]
    public void PlayARun()
    {
        World.Server();
        World.Scene();
        Assert.True(World.Until(() => StorageManager.Data<User>().ID > 0));
        Play();
        Player bird = Player.instance;
        Assert.True(bird.gameObject.activeSelf && bird.IsAlive);
        Assert.Equal(2f, bird.rigidbody2D.velocity.x);
        // Velocity and clip are cleared first so that the tap's own effects can be seen: y
        // velocity 8.8, clip "Take 001" and the flap sound.
        bird.rigidbody2D.velocity = Vector2.zero;
        bird.AnimController.clip = null;
        World.Click(100, 100);
        Assert.Equal(8.8f, bird.rigidbody2D.velocity.y);
        Assert.Equal("Take 001", bird.AnimController.clip);
        Assert.Equal(new[] { "flap" }, EngineHost.PlayedSounds);

        Obstacle obstacle = Piece(0).Obstacles[0];
        Hit(obstacle);
        // A second trigger on the same obstacle adds nothing, so two hits score 1.
        Hit(obstacle);
        Assert.Equal("1", Text("Score"));
        Terrain terrain = obstacle.Terrains[0];
        Hit(terrain);
        // Two terrain hits kill the bird once, and only one pop-up window is queued.
        Hit(terrain);
        Assert.False(bird.IsAlive);
        Assert.Equal(bird.ClosedEye.transform.position.y, bird.Eye.transform.position.y);
        Assert.Equal(100f, terrain.rigidbody2D.torque);
        Assert.Single((IList)World.Get(typeof(PopUpWindow), "Windows"));

        World.Click(Popup("Cancel"));
        Assert.Equal(GameControl.Screen.Menu, GameControl.Instance.CurrentScreen);
        Assert.Equal("Best: 1", Text("Best"));
        // The best score of 1 is both saved on the device and uploaded to the server.
        Assert.Equal(1, Saved().BestScore);
        Assert.Equal(1, ServerBest());
    }

    [Fact]
    public void RunRules()
    {
        World.Server();
        World.Scene();
        Assert.True(World.Until(() => StorageManager.Data<User>().ID > 0));
        StorageManager.Data<UserData>().BestScore = 3;
        StorageManager.Data<UserData>().PotionCount = 0;
        // A tap on the menu beside the buttons does not start a run.
        World.Click(Popup("Cancel"));
        World.Click(100, 100);
        Assert.Equal(GameControl.Screen.Menu, GameControl.Instance.CurrentScreen);
        World.Click(Scene.Control.PanelMenu["Play"]);
        Obstacle obstacle = Piece(1).Obstacles[1];
        Hit(obstacle);
        // Reactivate lets the same obstacle score again, so one hit before and one after it give
        // 2.
        obstacle.Reactivate();
        Hit(obstacle);
        Assert.Equal("2", Text("Score"));

        // No potion: the run ends at once, and a lower score leaves the best as it was.
        Hit(obstacle.Terrains[1]);
        Assert.False(PopUpWindow.instance.gameObject.activeSelf);
        Assert.Equal(GameControl.Screen.Menu, GameControl.Instance.CurrentScreen);
        Assert.Equal(3, StorageManager.Data<UserData>().BestScore);
    }

    [Fact]
    public void ContinueAfterDeath()
    {
        World.Scene();
        Play();
        Player bird = Player.instance;
        bird.transform.position = new Vector3(12f, 3f, 0f);
        Obstacle obstacle = Piece(1).Obstacles[0];
        Hit(obstacle);
        Hit(obstacle.Terrains[1]);
        // OK spends the potion to continue: the saved count drops to 0, the obstacle and terrain
        // are active again, and the bird lives on at the same x with y reset to 0.86.
        World.Click(Popup("OK"));
        Assert.Equal(0, Saved().PotionCount);
        Assert.True(obstacle.Active && obstacle.Terrains[1].Active);
        Assert.True(bird.IsAlive);
        Assert.Equal(12f, bird.transform.position.x);
        Assert.Equal(0.86f, bird.transform.position.y);
        // The run goes on: upward and forward again.
        Assert.Equal(new Vector2(Player.ForwardVelocity, Player.FlyVelocity), bird.rigidbody2D.velocity);
        Assert.Equal(bird.OpenEye.transform.position.y, bird.Eye.transform.position.y);
        // Layer 9 holds only for a while after continuing; by 30 frames the bird is back on layer
        // 0.
        World.Frames(15);
        Assert.Equal(9, bird.gameObject.layer);
        World.Frames(15);
        Assert.Equal(0, bird.gameObject.layer);
        Assert.Equal(GameControl.Screen.Game, GameControl.Instance.CurrentScreen);

        // The potion is used up: the next death ends the run.
        Hit(obstacle.Terrains[1]);
        Assert.Equal(GameControl.Screen.Menu, GameControl.Instance.CurrentScreen);
    }

    [Fact]
    public void GroundRecycling()
    {
        World.Scene();
        // Pieces start 10 apart at x 10, 20 and 30; the obstacle is switched off to check that
        // moving a piece reactivates it.
        Assert.Equal(new[] { 10f, 20f, 30f }, new[] { 0, 1, 2 }.Select(i => Piece(i).transform.position.x));
        Obstacle obstacle = Piece(0).Obstacles[0];
        obstacle.Active = false;
        // The bird in the first half of a span, or not yet past the slot, moves nothing.
        Player.instance.transform.position = new Vector3(24f, 1f, 0f);
        World.Frames(30);
        Player.instance.transform.position = new Vector3(16f, 1f, 0f);
        World.Frames(30);
        Assert.Equal(10f, Piece(0).transform.position.x);

        // At x 26 the first piece jumps past the last, 30 + 10 = 40, and its obstacle is active
        // again; at 36 the second piece goes to 50 the same way.
        Player.instance.transform.position = new Vector3(26f, 1f, 0f);
        World.Frames(30);
        Assert.Equal(new[] { 40f, 20f, 30f }, new[] { 0, 1, 2 }.Select(i => Piece(i).transform.position.x));
        Assert.True(obstacle.Active);
        Player.instance.transform.position = new Vector3(36f, 1f, 0f);
        World.Frames(30);
        Assert.Equal(50f, Piece(1).transform.position.x);

        // Starting a run puts the pieces back at 10, 20 and 30 and sets both counters again.
        Play();
        Assert.Equal(new[] { 10f, 20f, 30f }, new[] { 0, 1, 2 }.Select(i => Piece(i).transform.position.x));
        Assert.Equal(4, MapActivator.Instance.GroundCounter);
        Assert.Equal(0, MapActivator.Instance.GroundIndexCounter);
    }

    [Fact]
    public void TimeControl()
    {
        World.Reset();
        Time.timeScale = 0.5f;
        GameManager.Pause();
        // The second Pause keeps the scale that the first one saved, so Resume restores 0.5 rather
        // than 0, and a further Resume leaves 0.5.
        GameManager.Pause();
        Assert.True(GameManager.isPaused);
        Assert.Equal(0f, Time.timeScale);
        GameManager.Resume();
        Assert.Equal(0.5f, Time.timeScale);
        GameManager.Resume();
        Assert.Equal(0.5f, Time.timeScale);

        Time.timeScale = 1f;
        // Slow motion at 0.25 for 1 is still running after 27 frames and has ended by 31, when the
        // scale is back to 1.
        GameManager.BulletTime(0.25f, 1f);
        Assert.Equal(0.25f, Time.timeScale);
        World.Frames(27);
        Assert.Equal(0.25f, Time.timeScale);
        World.Frames(4);
        Assert.Equal(1f, Time.timeScale);

        // The load waits out its delay of 2: nothing is loaded after 57 frames, and Game is loaded
        // by 61.
        GameManager.LoadLevel("Game", 2f);
        World.Frames(57);
        Assert.Null(EngineHost.LoadedLevel);
        World.Frames(4);
        Assert.Equal("Game", EngineHost.LoadedLevel);
    }
}
