// Stand-in for the game's server: crud.php (users, sessions, leaderboard, cloud backup) and version.php
// (game settings and languages from Data/), state in memory, on 127.0.0.1. The game reaches it as its
// HTTP proxy, so requests come in absolute form; POST bodies and crud.php replies use the game's CryptoHelper.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using RalroRo.Extensions;
using RalroRo.Helpers;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        private class Backup
        {
            public string TimeStamp;
            public string Content;
        }

        private readonly WebApplication app;
        private readonly string dataFolder = Path.Combine(AppContext.BaseDirectory, "Data");
        private readonly object sync = new object();
        private readonly Dictionary<int, User> users = new Dictionary<int, User>();
        private readonly Dictionary<string, int> facebookIds = new Dictionary<string, int>();
        private readonly Dictionary<int, int> scores = new Dictionary<int, int>();
        private readonly Dictionary<string, Dictionary<string, Backup>> backups = new Dictionary<string, Dictionary<string, Backup>>();
        private readonly Dictionary<string, List<string>> posts = new Dictionary<string, List<string>>();
        private int nextId = 1;

        public int Port { get; private set; }

        public static Server Start(int port)
        {
            return new Server(port);
        }

        private Server(int port)
        {
            CryptoHelper.Encrypt(string.Empty); // loads the game's key on the caller's thread
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            app = builder.Build();
            app.Run(Handle);
            app.Start();
            Port = new Uri(app.Urls.First()).Port;
        }

        /// <summary>
        /// The decrypted bodies posted to a store-only operation (UserInfo, Session, ...), in order.
        /// </summary>
        public List<string> Posted(string operation)
        {
            lock (sync)
                return posts.ContainsKey(operation) ? new List<string>(posts[operation]) : new List<string>();
        }

        public void WaitForShutdown()
        {
            app.WaitForShutdown();
        }

        public void Dispose()
        {
            app.StopAsync().Wait();
            app.DisposeAsync().AsTask().Wait();
        }

        private async Task Handle(HttpContext context)
        {
            string body = null, reply = null, path = context.Request.Path.Value;
            if (HttpMethods.IsPost(context.Request.Method))
                using (StreamReader reader = new StreamReader(context.Request.Body))
                    body = CryptoHelper.Decrypt(await reader.ReadToEndAsync());
            IQueryCollection query = context.Request.Query;
            lock (sync)
            {
                if (path.EndsWith("/crud.php"))
                {
                    reply = Crud(query["operation"], query, body);
                    reply = reply == null ? null : CryptoHelper.Encrypt(reply);
                }
                else if (path.EndsWith("/version.php"))
                    reply = Version(query);
            }
            if (reply == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = "text/plain; charset=utf-8";
            await context.Response.WriteAsync(reply);
        }

        private string Crud(string operation, IQueryCollection query, string body)
        {
            switch (operation)
            {
                case "Authenticate":
                {
                    User user = body.FromJsonString<User>();
                    // A user without a user id cannot be signed in: ID -1 marks the failure.
                    if (string.IsNullOrEmpty(user.UserId))
                    {
                        user.ID = -1;
                        return user.ToJson();
                    }
                    if (user.ID <= 0 || !users.ContainsKey(user.ID))
                        user.ID = nextId++;
                    users[user.ID] = user;
                    return user.ToJson();
                }
                case "UserInfo":
                case "Session":
                case "SessionInfo":
                case "SessionUserInfo":
                case "SessionUpdateCyritiaId":
                    if (!posts.ContainsKey(operation))
                        posts[operation] = new List<string>();
                    posts[operation].Add(body);
                    return "{}";
                case "UpdateFacebookInfo":
                {
                    User user = body.FromJsonString<User>();
                    UpdateInfo info = new UpdateInfo { Code = 1, ServerID = user.ID, LocalID = user.ID };
                    int owner;
                    if (!string.IsNullOrEmpty(user.FBID) && facebookIds.TryGetValue(user.FBID, out owner) && owner != user.ID)
                    {
                        info.Code = 2;
                        info.ServerID = owner;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(user.FBID))
                            facebookIds[user.FBID] = user.ID;
                        users[user.ID] = user;
                    }
                    return info.ToJson();
                }
                case "InsertLeaderBoardEntry":
                {
                    LeaderBoardTableEntry entry = body.FromJsonString<LeaderBoardTableEntry>();
                    KeepBest(entry.ID, entry.Score);
                    return "{}";
                }
                case "GetBestScore":
                    return new ScoreInfo { Score = Best(body.FromJsonString<User>().ID) }.ToJson();
                case "MergeLeaderBoardEntries":
                {
                    UpdateInfo info = body.FromJsonString<UpdateInfo>();
                    int local;
                    if (scores.TryGetValue(info.LocalID, out local))
                    {
                        scores.Remove(info.LocalID);
                        KeepBest(info.ServerID, local);
                    }
                    return new ScoreInfo { Score = Best(info.ServerID) }.ToJson();
                }
                case "LeaderBoard":
                {
                    int id = int.Parse((string)query["id"]);
                    LeaderBoard board = new LeaderBoard { MyName = NameOf(id), MyRank = "-", TotalCount = scores.Count };
                    foreach (KeyValuePair<int, int> e in scores.OrderByDescending(s => s.Value).ThenBy(s => s.Key))
                    {
                        board.Table.Add(new LeaderBoardEntry { Name = NameOf(e.Key), Score = e.Value });
                        if (e.Key == id)
                            board.MyRank = board.Table.Count.ToString();
                    }
                    return board.ToJson();
                }
                case "Backup":
                {
                    string userId = query["userid"];
                    if (!backups.ContainsKey(userId))
                        backups[userId] = new Dictionary<string, Backup>();
                    JsonElement stamp;
                    using (JsonDocument doc = JsonDocument.Parse(body))
                        backups[userId][query["filename"]] = new Backup { Content = body, TimeStamp = doc.RootElement.TryGetProperty("TimeStamp", out stamp) && stamp.ValueKind == JsonValueKind.String ? stamp.GetString() : null };
                    return "{}";
                }
                case "BackupVersions":
                {
                    List<SyncableObject> versions = new List<SyncableObject>();
                    Dictionary<string, Backup> files;
                    if (backups.TryGetValue(query["userid"], out files))
                        foreach (KeyValuePair<string, Backup> f in files)
                            versions.Add(new SyncableObject { TimeStamp = f.Value.TimeStamp, UserId = f.Key });
                    return versions.ToJson();
                }
                case "Restore":
                {
                    Dictionary<string, Backup> files;
                    Backup file;
                    return backups.TryGetValue(query["userid"], out files) && files.TryGetValue(query["filename"], out file) ? file.Content : null;
                }
            }
            return null;
        }

        private string Version(IQueryCollection query)
        {
            string settings = Path.Combine(dataFolder, "settings.json");
            if (query["operation"] == "GetGameSettingsVersion")
                return File.ReadAllText(settings).FromJsonString<GameSettings>().Version;
            if (query["operation"] == "DownloadGameSettings")
                return File.ReadAllText(settings);
            if (query.ContainsKey("gamelanguages"))
                return string.Join("\n", Directory.GetFiles(Path.Combine(dataFolder, "Languages"), "*.json").Select(f => Path.GetFileNameWithoutExtension(f)).OrderBy(n => n, StringComparer.Ordinal));
            string file = Path.Combine(dataFolder, "Languages", query["language"] + ".json");
            if (!query.ContainsKey("language") || !File.Exists(file))
                return null;
            return query["download"] == "1" ? File.ReadAllText(file) : File.ReadAllText(file).FromJsonString<Language>().Version;
        }

        private int Best(int id)
        {
            int score;
            return scores.TryGetValue(id, out score) ? score : 0;
        }

        private void KeepBest(int id, int score)
        {
            if (!scores.ContainsKey(id) || scores[id] < score)
                scores[id] = score;
        }

        private string NameOf(int id)
        {
            User user;
            if (users.TryGetValue(id, out user) && !string.IsNullOrEmpty(user.Name))
                return user.Name;
            return user != null && !string.IsNullOrEmpty(user.FBName) ? user.FBName : "Player " + id;
        }
    }
}
