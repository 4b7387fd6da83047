/*
 * Tests the game's account and session flow end to end. World sets up the scene, steps frames and
 * waits on conditions, and World.Server gives a game server whose Posted lists the payloads it
 * received for each operation. The tests compare what StorageManager keeps on the device with what
 * reached that server, across sign-in, Facebook login, failed authentication, session records and
 * cloud backup. Answering points HttpClient.DefaultProxy at a one-shot local listener, so the
 * game's next request gets a crafted reply.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using RalroRo.Extensions;
using RalroRo.Helpers;
using UnityEngine;
using Xunit;

public class AccountTests
{
    // The game starts again on the same device: same data folder, a fresh process state.
    private static void Restart()
    {
        World.Reset(true);
        Scene.Build();
        World.Frames(1);
    }

    /// <summary>
    /// True once NetworkManager.Requests is empty; callers assert the result, so a request that
    /// never finishes fails the test instead of passing silently.
    /// </summary>
    private static bool Idle()
    {
        return World.Until(() => NetworkManager.Requests.Count == 0);
    }

    /// <summary>
    /// A server that the game's requests reach next, answering the first one with the reply,
    /// encrypted as crud.php's replies are.
    /// </summary>
    private static TcpListener Answering(string reply)
    {
        byte[] body = Encoding.UTF8.GetBytes(CryptoHelper.Encrypt(reply));
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // WWW makes a new HttpClient for each request, so setting the default proxy here sends the
        // next request to this listener, on the port the system picked for port 0.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        Task.Run(() =>
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (StreamReader reader = new StreamReader(client.GetStream()))
            {
                int length = 0;
                // Reads header lines up to the blank line that ends them; for example
                // "Content-Length: 42" gives Substring(15) = " 42", which int.Parse accepts with
                // its leading space, so length is 42.
                for (string line = reader.ReadLine(); line != string.Empty; line = reader.ReadLine())
                    if (line.StartsWith("Content-Length:"))
                        length = int.Parse(line.Substring(15));
                // Reads the posted body before replying, so the whole request is consumed when the
                // response goes out; with no Content-Length, length stays 0 and nothing is read.
                reader.ReadBlock(new char[length], 0, length);
                // An exact Content-Length with Connection: close lets the client read the
                // encrypted body to its end; the listener accepts only this first connection.
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                client.GetStream().Write(head, 0, head.Length);
                client.GetStream().Write(body, 0, body.Length);
            }
        });
        return listener;
    }

    [Fact]
    public void SignIn()
    {
        GameServer.Server server = World.Server();
        World.Scene();
        // The first start has no stored user, so the test waits for the server-assigned ID to be
        // stored; the posted UserInfo must carry that same ID as CyritiaID.
        Assert.True(World.Until(() => StorageManager.Data<User>().ID > 0));
        Assert.True(Idle());
        User user = StorageManager.Data<User>();
        UserInfo info = server.Posted("UserInfo")[0].FromJsonString<UserInfo>();
        Assert.Equal(user.ID, info.CyritiaID);
        Assert.Equal(user.UserId, info.UserId);

        // After a restart the stored ID and UserId are reused and no second UserInfo is posted, so
        // Assert.Single still sees only the first run's post.
        Restart();
        Assert.Equal(user.ID, StorageManager.Data<User>().ID);
        Assert.Equal(user.UserId, StorageManager.Data<User>().UserId);
        World.Frames(5);
        Assert.True(Idle());
        Assert.Single(server.Posted("UserInfo"));

        // Facebook sign-in keeps the name and id; the server answers with the same ID (code 1).
        FB.HostUserId = "fb1";
        FB.HostUserName = "Me";
        FacebookManager.Login();
        Assert.True(World.Until(() => StorageManager.Data<User>().FBName == "Me") && Idle());
        Assert.Equal("fb1", StorageManager.Data<User>().FBID);
        Assert.Equal(user.ID, StorageManager.Data<User>().ID);
        Assert.True(LoginManager.IsLoggedIn);
        Assert.Equal("fb1", LoginManager.UserId);

        // Another Facebook account signs in on this device: its id is the one used.
        FB.HostReset();
        FB.HostUserId = "fb2";
        FacebookManager.Login();
        Assert.True(World.Until(() => StorageManager.Data<User>().FBID == "fb2") && Idle());
        Assert.Equal("fb2", LoginManager.UserId);

        // A reply with neither code keeps the stored ID and reaches the error callback.
        List<UpdateInfo> ok = new List<UpdateInfo>(), failed = new List<UpdateInfo>();
        using (TcpListener answering = Answering("{\"Code\":0,\"ServerID\":0}"))
        {
            UserManager.UpdateFacebookInfo(StorageManager.Data<User>(), ok.Add, failed.Add);
            Assert.True(World.Until(() => failed.Count > 0));
        }
        World.Server();
        Assert.Empty(ok);
        Assert.Equal(0, failed[0].Code);
        Assert.Equal(user.ID, StorageManager.Data<User>().ID);
    }

    [Fact]
    public void AuthenticateFails()
    {
        GameServer.Server server = World.Server();
        World.Reset();
        List<User> ok = new List<User>(), failed = new List<User>();
        // An empty UserId fails: the error callback gets a user with ID -1, the stored user also
        // gets -1, and no UserInfo is posted.
        UserManager.Authenticate(new User { UserId = string.Empty }, ok.Add, failed.Add);
        Assert.True(World.Until(() => failed.Count > 0));
        Assert.Empty(ok);
        Assert.Equal(-1, failed[0].ID);
        Assert.Equal(-1, StorageManager.Data<User>().ID);
        Assert.Empty(server.Posted("UserInfo"));

        // No connection: the error callback, with no user.
        EngineHost.Reachability = NetworkReachability.NotReachable;
        // The count is checked without waiting, so with no connection the error callback runs
        // before Authenticate returns, and it is given null.
        UserManager.Authenticate(new User(), ok.Add, failed.Add);
        Assert.Equal(2, failed.Count);
        Assert.Null(failed[1]);
    }

    [Fact]
    public void Sessions()
    {
        GameServer.Server server = World.Server();
        World.Scene();
        Assert.True(World.Until(() => StorageManager.Data<User>().ID > 0));
        SessionManager.LogEvent("played");
        SessionHistory history = StorageManager.Data<SessionHistory>();
        Assert.Equal(new[] { SessionTypes.TYPE_START, SessionTypes.TYPE_END }, history.Sessions.ConvertAll(s => s.Type));
        Assert.Equal(StorageManager.Data<User>().ID, history.UserInfo.CyritiaID);

        Restart();
        Assert.True(Idle());
        // Sorted so the check does not depend on the order in which the Session posts arrived.
        List<int> types = server.Posted("Session").ConvertAll(b => b.FromJsonString<Session>().Type);
        types.Sort();
        Assert.Equal(new[] { SessionTypes.TYPE_START, SessionTypes.TYPE_END }, types);
        Assert.Equal("played", server.Posted("SessionInfo")[0].FromJsonString<SessionInfo>().Description);
        Assert.Equal(StorageManager.Data<User>().ID, server.Posted("SessionUserInfo")[0].FromJsonString<SessionUserInfo>().CyritiaID);

        // The next upload sends only this run's records; the sent ones are gone.
        SessionManager.Synchronize();
        Assert.True(Idle());
        // Four in all: the first run's two records plus two more, while SessionInfo and
        // SessionUserInfo are not sent again.
        Assert.Equal(4, server.Posted("Session").Count);
        Assert.Single(server.Posted("SessionInfo"));
        Assert.Single(server.Posted("SessionUserInfo"));
        SessionManager.Synchronize();
        Assert.Empty(StorageManager.Data<SessionHistory>().Sessions);
    }

    [Fact]
    public void SessionRules()
    {
        GameServer.Server server = World.Server();
        World.Reset();
        SessionManager.StartSession();
        SessionManager.EndSession();
        SessionHistory history = StorageManager.Data<SessionHistory>();
        Assert.Single(history.Sessions.FindAll(s => s.Type == SessionTypes.TYPE_END));
        // LogEvent refreshes the existing end record's timestamp; it is set to a fixed old
        // 14-digit value first so that the change can be seen.
        Session end = history.Sessions.Find(s => s.Type == SessionTypes.TYPE_END);
        end.TimeStamp = "20000101000000";
        SessionManager.LogEvent("later");
        Assert.NotEqual("20000101000000", end.TimeStamp);

        EngineHost.Reachability = NetworkReachability.NotReachable;
        // Offline, Synchronize queues no request and marks no record synced, so every record is
        // still due for a later upload.
        SessionManager.Synchronize();
        Assert.Empty(NetworkManager.Requests);
        Assert.True(history.Sessions.TrueForAll(s => !s.Synced));

        // Once the user info is sent, a new server ID is reported by an update (merge only for Facebook).
        EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        SessionManager.Synchronize();
        // Worked case: authentication gives ID 3 and posts it; an update with code 1 and ServerID
        // 4 posts nothing, while code 2 with ServerID 5 posts 5, so the sorted IDs are 3 and 5.
        SessionManager.HandleAuthenticateComplete(new User { ID = 3 });
        SessionManager.HandleFacebookUpdate(new UpdateInfo { Code = 1, ServerID = 4 });
        SessionManager.HandleFacebookUpdate(new UpdateInfo { Code = 2, ServerID = 5 });
        Assert.True(Idle());
        List<int> ids = server.Posted("SessionUpdateCyritiaId").ConvertAll(b => b.FromJsonString<SessionUserInfo>().CyritiaID);
        ids.Sort();
        Assert.Equal(new[] { 3, 5 }, ids);
    }

    [Fact]
    public void Sessions_StartWithStoredUserAndNoHistory()
    {
        // A signed-in user whose session history is gone: the start completes and the new
        // session's user info gets the stored ID.
        World.Server();
        World.Reset();
        // Reset clears the device data, then only a user with ID 5 is saved, so Restart begins
        // with a stored user and no session history.
        StorageManager.Data<User>().ID = 5;
        StorageManager.Save<User>();
        Restart();
        Assert.Equal(5, StorageManager.Data<SessionHistory>().UserInfo.CyritiaID);
        Assert.True(PopUpWindow.instance.gameObject.activeSelf);
    }

    [Fact]
    public void CloudBackup()
    {
        World.Server();
        World.Scene();
        FB.HostUserId = "fb1";
        FacebookManager.Login();
        // Data creates the object and Save stores it; its TimeStamp is noted here to compare with
        // the restored copy later.
        StorageManager.Data<SyncableObject>();
        StorageManager.Save<SyncableObject>();
        string saved = StorageManager.Data<SyncableObject>().TimeStamp;
        StorageManager.SaveToCloud(typeof(SyncableObject));
        Assert.True(Idle());

        // A new device signs in to the same Facebook user and gets the backup.
        World.Scene();
        SyncableObject fresh = StorageManager.Data<SyncableObject>();
        // Before this device's Facebook login, SaveToCloud queues no Backup request, so the fresh
        // object does not overwrite the backup.
        StorageManager.SaveToCloud(typeof(SyncableObject));
        Assert.DoesNotContain(NetworkManager.Requests.Keys, k => k.Contains("operation=Backup"));
        FB.HostUserId = "fb1";
        FacebookManager.Login();
        StorageManager.RestoreFromCloud();
        // The restore replaces the stored instance, so the wait compares references; the new
        // instance carries the saved TimeStamp and the Facebook user's id.
        Assert.True(World.Until(() => StorageManager.Data<SyncableObject>() != fresh));
        Assert.Equal(saved, StorageManager.Data<SyncableObject>().TimeStamp);
        Assert.Equal("fb1", StorageManager.Data<SyncableObject>().UserId);

        // A local copy newer than the server's stays.
        SyncableObject newer = StorageManager.Data<SyncableObject>();
        // A 14-digit timestamp later than the server copy's, so the restore leaves this same
        // instance in place.
        newer.TimeStamp = "29991231235959";
        StorageManager.RestoreFromCloud();
        Assert.True(Idle());
        Assert.Same(newer, StorageManager.Data<SyncableObject>());
    }
}
