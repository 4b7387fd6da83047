/*
 * Exercises the leaderboard end to end against the server from World.Server. It seeds scores,
 * opens the board from the menu, scrolls it, switches to friends' scores and syncs best scores
 * after a sign-in. Seeded and Open build the shared starting state, and Rows reads the row
 * elements under Scores in child order. Network work completes over later frames, so each step
 * waits with World.Until on a condition such as an empty NetworkManager.Requests queue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using RalroRo.Extensions;
using RalroRo.Helpers;
using RalroRo.Settings.Component;
using UnityEngine;
using Xunit;

public class LeaderBoardTests
{
    private static CyriTiaGUIBase Board
    {
        // The scores panel's Background child is the root of every element lookup in these tests.
        get { return Scene.LeaderBoard.ScoresPanel["Background"]; }
    }

    private static string Text(CyriTiaGUIBase label)
    {
        return ((CyriTiaGUILabel)label).Text;
    }

    private static bool Shown(CyriTiaGUIBase e)
    {
        // True if any sprite owned by the element itself is visible; sprites of its children are
        // not counted.
        return e.SpriteManager.Sprites.Any(s => s.client == e.gameObject && !s.hidden);
    }

    private static List<CyriTiaGUIBase> Rows()
    {
        List<CyriTiaGUIBase> rows = new List<CyriTiaGUIBase>();
        // Rows are the direct children of Scores in transform order, which the tests read as rank
        // order.
        foreach (Transform t in Board["Scores"].transform)
            rows.Add(t.GetComponent<CyriTiaGUIBase>());
        return rows;
    }

    // The scene signed in as a new player; 30 others and the player (best 15) are on the server.
    private static void Seeded()
    {
        World.Server();
        World.Scene();
        // InputManager ignores presses in the process's first half second.
        World.Frames(16);
        // Dismisses the startup popup with Cancel.
        World.Click(PopUpWindow.instance.panel["Background"]["Cancel"]);
        // Waits for sign-in to give the player a server ID above zero.
        Assert.True(World.Until(() => StorageManager.Data<User>().ID > 0));
        for (int i = 0; i < 30; i++)
            LeaderBoardManager.PostResult(100 + i, 10 + i);
        StorageManager.Data<UserData>().BestScore = 15;
        // The player's own best of 15 is stored locally and posted under its server ID.
        LeaderBoardManager.PostResult(StorageManager.Data<User>().ID, 15);
        // Every post is answered before the caller continues.
        Assert.True(World.Until(() => NetworkManager.Requests.Count == 0));
    }

    private static void Open()
    {
        World.Click(Scene.Control.PanelMenu["Leaderboard"]);
        // A loading popup shows while the board is fetched.
        Assert.Equal("Loading...", Text(PopUpWindow.instance.panel["Background"]["Message"]));
        // Open is done once the popup has closed and rows are present.
        Assert.True(World.Until(() => !PopUpWindow.instance.gameObject.activeSelf && Rows().Count > 0));
    }

    [Fact]
    public void LeaderboardScreen()
    {
        Seeded();
        Open();
        List<CyriTiaGUIBase> rows = Rows();
        // 25 rows: the 24 players scoring 16 to 39, then the player at 15.
        Assert.Equal(25, rows.Count);
        // Row 0 holds the top score: Player 129, rank 1, 39.
        Assert.Equal("Player 129 1 39", Text(rows[0]["Name"]) + " " + Text(rows[0]["Number"]) + " " + Text(rows[0]["Score"]));
        Assert.Equal("Player 1", Text(rows[24]["Name"]));
        // The first row is drawn at alpha 0.1, the second fully opaque.
        Assert.Equal(0.1f, ((CyriTiaGUISprite)rows[0]).Sprite.color.a);
        Assert.Equal(1f, ((CyriTiaGUISprite)rows[1]).Sprite.color.a);
        Assert.Equal("Player 1", Text(Board["MyScore"]["Name"]));
        // The player's own entry ranks 25th of 31 users, 30 seeded plus the player.
        Assert.Equal("25", Text(Board["MyScore"]["Rank"]));
        Assert.Equal("Total Users: 31", Text(Board["FrontLayer"]["BottomBottom"]["TotalUsers"]));
        Assert.Equal("Your Best Score: 15", Text(Board["FrontLayer"]["TitleBottom"]["BestScore_Label"]));

        // A drag moves the list with the finger; after release it glides on, then stops at the last row.
        Transform list = Board["Scores"].transform;
        float top = list.position.y;
        EngineHost.SetMouse(240, 400, true);
        World.Frames(1);
        EngineHost.SetMouse(240, 450, true);
        World.Frames(1);
        // The list follows the 50-pixel drag exactly.
        Assert.Equal(top + 50f, list.position.y, 3);
        EngineHost.SetMouse(240, 450, false);
        World.Frames(1);
        // One frame after release it has moved a further 47.5 on its own.
        Assert.Equal(top + 97.5f, list.position.y, 3);
        World.Frames(300);
        // When the glide ends, the last row rests at a fifth of the 800-pixel height, y = 160.
        Assert.Equal(800f * 0.2f, rows[24].transform.position.y, 0);

        World.Click(Board["FrontLayer"]["TitleTop"]["BackButton"]);
        // Back hides the leaderboard and returns to the menu.
        Assert.False(Scene.LeaderBoard.gameObject.activeSelf);
        Assert.True(Scene.Control.PanelMenu.gameObject.activeSelf);
        Assert.Equal(GameControl.Screen.Menu, GameControl.Instance.CurrentScreen);

        Open();
        // Escape does the same as the back button.
        EngineHost.PressKey(KeyCode.Escape);
        World.Frames(1);
        Assert.False(Scene.LeaderBoard.gameObject.activeSelf);
        Assert.True(Scene.Control.PanelMenu.gameObject.activeSelf);
    }

    [Fact]
    public void LoadingCancelled()
    {
        Seeded();
        // Port 0 lets the OS pick a free port; the listener accepts connections and never answers.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        // HttpClient.DefaultProxy is process-wide for clients without their own proxy, so requests
        // through such clients reach the listener and get no answer.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
        World.Click(Scene.Control.PanelMenu["Leaderboard"]);
        World.Frames(5);
        Assert.True(PopUpWindow.instance.gameObject.activeSelf);
        // Cancel during loading drops the pending request and turns the popup into a connection
        // error message instead of closing it.
        World.Click(PopUpWindow.instance.panel["Background"]["Cancel"]);
        Assert.Empty(NetworkManager.Requests);
        Assert.Equal("Connection error.", Text(PopUpWindow.instance.panel["Background"]["Message"]));
        Assert.True(PopUpWindow.instance.gameObject.activeSelf);
        Assert.Empty(Rows());
        silent.Stop();
        World.Server();
    }

    [Fact]
    public void FriendsBoardAndInvite()
    {
        Seeded();
        // The FB host user is fb1, and three scores are listed, the player being fb1 with 15.
        FB.HostUserId = "fb1";
        FB.HostUserName = "Me";
        FB.HostScores.Add(new FBScore { Id = "fb2", Name = "Ann", Score = 40 });
        FB.HostScores.Add(new FBScore { Id = "fb1", Name = "Me", Score = 15 });
        FB.HostScores.Add(new FBScore { Id = "fb3", Name = "Bob", Score = 5 });
        Open();
        // Before sign-in the Friends button reads Connect.
        Assert.Equal("Connect", Text(Board["FrontLayer"]["BottomTop"]["Friends"]["Friends_Label"]));
        // Clicking it signs in and loads friends' scores.
        World.Click(Board["FrontLayer"]["BottomTop"]["Friends"]);
        Assert.True(FB.IsLoggedIn);
        World.Frames(5);
        Assert.False(PopUpWindow.instance.gameObject.activeSelf);
        List<CyriTiaGUIBase> rows = Rows();
        // The friends' board is sorted by score, with Ann's 40 first.
        Assert.Equal("Ann 1 40", Text(rows[0]["Name"]) + " " + Text(rows[0]["Number"]) + " " + Text(rows[0]["Score"]));
        Assert.Equal("Bob", Text(rows[2]["Name"]));
        // With only three friends, the fourth row and its labels are hidden.
        Assert.False(Shown(rows[3]));
        Assert.False(Shown(rows[3]["Name"]));
        Assert.Equal("Me", Text(Board["MyScore"]["Name"]));
        // The player ranks 2nd among friends.
        Assert.Equal("2", Text(Board["MyScore"]["Rank"]));
        Assert.Equal("Friends", Text(Board["FrontLayer"]["BottomTop"]["Friends"]["Friends_Label"]));

        World.Click(Board["FrontLayer"]["BottomTop"]["Invite"]);
        // Invite sends one app request with this message.
        Assert.Equal(new List<string> { "Try to shave more sheep than I!" }, FB.AppRequests);

        World.Click(Board["FrontLayer"]["BottomTop"]["Globe"]);
        // Globe switches back to the global board in the same row objects.
        Assert.Equal("Player 129", Text(rows[0]["Name"]));
        Assert.True(Shown(rows[3]) && Shown(rows[3]["Name"]));
        Assert.Equal("Total Users: 31", Text(Board["FrontLayer"]["BottomBottom"]["TotalUsers"]));

        // An error answer to the friends' scores falls back to the global board.
        World.Click(Board["FrontLayer"]["BottomTop"]["Friends"]);
        Assert.Equal("Ann", Text(rows[0]["Name"]));
        // OnFriendsReceived is private, so it is invoked by reflection with an FBResult carrying
        // an error body. A renamed method makes GetMethod return null and this line throw.
        typeof(LeaderBoardMenu).GetMethod("OnFriendsReceived", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Scene.LeaderBoard, new object[] { new FBResult("{\"error\":{\"message\":\"expired\"}}", "expired") });
        Assert.Equal("Player 129", Text(rows[0]["Name"]));
    }

    [Fact]
    public void ScoreSync()
    {
        // Another device (server ID 7, best 50) owns Facebook user fb1; this one (best 10) signs in to it.
        World.Server();
        World.Scene();
        Assert.True(World.Until(() => StorageManager.Data<User>().ID > 0));
        int local = StorageManager.Data<User>().ID;
        StorageManager.Data<UserData>().BestScore = 10;
        LeaderBoardManager.PostResult(local, 10);
        // Links fb1 to server user 7 directly through the UpdateFacebookInfo operation.
        NetworkManager.POST(URLHelper.BaseGamesURLWithBundle + "/crud.php?operation=UpdateFacebookInfo", new User { ID = 7, FBID = "fb1" }.ToJson(), false);
        LeaderBoardManager.PostResult(7, 50);
        Assert.True(World.Until(() => NetworkManager.Requests.Count == 0));
        FB.HostUserId = "fb1";
        // Signing in as fb1 adopts server user 7 and its higher best of 50.
        FacebookManager.Login();
        Assert.True(World.Until(() => StorageManager.Data<UserData>().BestScore == 50));
        Assert.Equal(7, StorageManager.Data<User>().ID);
        LeaderBoard board = new LeaderBoard();
        LeaderBoardManager.GetLeaderBoard(7, board);
        Assert.True(World.Until(() => board.IsLoaded));
        // The board for user 7 counts one user and ranks user 7 first.
        Assert.Equal(1, board.TotalCount);
        Assert.Equal("1", board.MyRank);
    }

    [Fact]
    public void HigherScoreWins()
    {
        World.Reset();
        World.Server();
        StorageManager.Data<User>().ID = 5;
        LeaderBoardManager.PostResult(5, 20);
        Assert.True(World.Until(() => NetworkManager.Requests.Count == 0));
        // Code 1 with matching server and local IDs leads to the server's best of 20 being stored
        // locally.
        LeaderBoardManager.HandleFacebookUpdate(new UpdateInfo { Code = 1, ServerID = 5, LocalID = 5 });
        Assert.True(World.Until(() => StorageManager.Data<UserData>().BestScore == 20));
        ((IDictionary)World.Get(typeof(StorageManager), "data")).Clear();
        Assert.Equal(20, StorageManager.Data<UserData>().BestScore);

        // A lower server score is replaced by the local best.
        StorageManager.Data<UserData>().BestScore = 30;
        LeaderBoardManager.GetBestScore(StorageManager.Data<User>());
        Assert.True(World.Until(() => NetworkManager.Requests.Count == 0));
        // With the local best at 0, asking again brings back the 30 now on the server.
        StorageManager.Data<UserData>().BestScore = 0;
        LeaderBoardManager.GetBestScore(StorageManager.Data<User>());
        Assert.True(World.Until(() => StorageManager.Data<UserData>().BestScore == 30));

        // With the leaderboard turned off, PostResult queues nothing. The setting is turned back
        // on before the assert, so a failing assert still leaves it on for later tests.
        ComponentSettings.Instance.Target.LeaderBoard = false;
        LeaderBoardManager.PostResult(5, 99);
        ComponentSettings.Instance.Target.LeaderBoard = true;
        Assert.Empty(NetworkManager.Requests);
    }
}
