/*
 * Checks NetworkManager's GET, POST and CANCEL overloads against the server from World.Server and
 * against an offline or silent network. Callbacks record short strings into a list, which is
 * sorted before comparison because completion order is not fixed. World.Until and World.Frames
 * step time until NetworkManager.Requests drains, and the server's Posted record confirms the
 * bodies that posts without callbacks sent.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using RalroRo.Extensions;
using RalroRo.Helpers;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    /// <summary>
    /// Base URL for the server's CRUD operations; each call appends an operation name and any
    /// query.
    /// </summary>
    private static readonly string Crud = URLHelper.BaseGamesURLWithBundle + "/crud.php?operation=";

    [Fact]
    public void Networking()
    {
        GameServer.Server server = World.Server();
        World.Reset();
        List<string> got = new List<string>();
        // Replies are encrypted, so CryptoHelper.Decrypt turns them back into JSON before parsing.
        NetworkManager.GET(Crud + "LeaderBoard&id=1", (ok, www) => got.Add("get " + ok + " " + CryptoHelper.Decrypt(www.text).FromJsonString<LeaderBoard>().MyName));
        // The trailing argument comes back to the callback as h[0], here "a".
        NetworkManager.GET(Crud + "Missing", (ok, www, h) => got.Add("missing " + ok + " " + h[0]), "a");
        NetworkManager.GET(Crud + "LeaderBoard&id=2", false);
        // With false there is no callback; the sent body is checked through server.Posted instead.
        NetworkManager.POST(Crud + "Session", "{\"Type\":1}", false);
        // The first action runs on success and the second on failure, as the Missing call below
        // shows.
        NetworkManager.POST(Crud + "SessionInfo", "{\"Type\":2}", () => got.Add("action"), () => got.Add("action error"));
        NetworkManager.POST(Crud + "UserInfo", "{\"Type\":3}", (ok, www) => got.Add("post " + ok + " " + CryptoHelper.Decrypt(www.text)));
        NetworkManager.POST(Crud + "SessionUserInfo", "{\"Type\":4}", (ok, www, h) => got.Add("holder " + ok + " " + h[0]), true, "b");
        NetworkManager.POST(Crud + "Missing", "{}", (ok, www, h) => got.Add("missing " + ok + " " + h[0]), "c");
        NetworkManager.POST(Crud + "Missing", "{}", () => got.Add("missing action"), () => got.Add("missing action error"));
        // Two POSTs that need a response to one URL: the second is sent once the first is answered.
        NetworkManager.POST(Crud + "GetBestScore", "{}", (ok, www) => got.Add("best " + ok), true);
        NetworkManager.POST(Crud + "GetBestScore", "{}", (ok, www) => got.Add("best " + ok), true);
        // Nine callbacks in all; the two requests sent without callbacks add none.
        Assert.True(World.Until(() => got.Count == 9 && NetworkManager.Requests.Count == 0));
        got.Sort();
        // Unknown operations report false, and each holder value comes back unchanged.
        Assert.Equal(new[] { "action", "best True", "best True", "get True Player 1", "holder True b", "missing action error", "missing False a", "missing False c", "post True {}" }, got);
        Assert.Equal(new[] { "{\"Type\":1}" }, server.Posted("Session"));
        Assert.Equal(new[] { "{\"Type\":2}" }, server.Posted("SessionInfo"));
        Assert.Equal(new[] { "{\"Type\":3}" }, server.Posted("UserInfo"));
        Assert.Equal(new[] { "{\"Type\":4}" }, server.Posted("SessionUserInfo"));
    }

    [Fact]
    public void OfflineTimeoutCancel()
    {
        World.Reset();
        List<string> got = new List<string>();
        EngineHost.Reachability = NetworkReachability.NotReachable;
        NetworkManager.GET(Crud + "LeaderBoard&id=1", (ok, www) => got.Add("get " + ok));
        NetworkManager.POST(Crud + "GetBestScore", "{}", (ok, www) => got.Add("post " + ok));
        NetworkManager.POST(Crud + "Session", "{}", () => got.Add("action"), () => got.Add("action error"));
        // Offline, every request fails inside the call itself, before any frame runs, and nothing
        // is queued.
        Assert.Equal(new[] { "get False", "post False", "action error" }, got);
        Assert.Empty(NetworkManager.Requests);

        // A server that accepts and never answers: cancelled at once, the rest fail after 10 s.
        EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        got.Clear();
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
        NetworkManager.GET(Crud + "LeaderBoard&id=1", (ok, www) => got.Add("get " + ok));
        NetworkManager.POST(Crud + "GetBestScore", "{}", (ok, www) => got.Add("post " + ok));
        NetworkManager.GET(Crud + "LeaderBoard&id=2", (ok, www) => got.Add("cancelled " + ok));
        // The cancelled request reports false within two steps, without waiting for the timeout.
        NetworkManager.CANCEL(Crud + "LeaderBoard&id=2");
        World.Frames(2, 1f);
        List<string> early = new List<string>(got);
        World.Frames(7, 1f);
        int waiting = got.Count;
        World.Frames(2, 1f);
        // The listener is stopped and World.Server called before the asserts, so a failing assert
        // does not skip this cleanup.
        silent.Stop();
        World.Server();
        Assert.Equal(new[] { "cancelled False" }, early);
        // After nine steps of 1f, only the cancelled request has answered.
        Assert.Equal(1, waiting);
        Assert.Empty(NetworkManager.Requests);
        got.Sort();
        // By eleven steps the other two have timed out with false.
        Assert.Equal(new[] { "cancelled False", "get False", "post False" }, got);
    }
}
