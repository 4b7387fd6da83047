/*
 * Checks StorageManager persistence of game records across a simulated restart. Data<T> hands out
 * one cached record per type, and the save calls write each record to its own encoded file. NewRun
 * then empties the cache while keeping the files, so the next Data<T> reloads the record from
 * disk. The tests compare the reloaded records with the ones that were saved. They also check
 * save-time stamping and what happens when a file is damaged.
 */
using System;
using System.Collections;
using System.IO;
using RalroRo.Extensions;
using RalroRo.Helpers;
using Xunit;

public class StorageTests
{
    /// <summary>
    /// A new run on the same data folder: the cache is empty, the files stay.
    /// </summary>
    private static void NewRun()
    {
        ((IDictionary)World.Get(typeof(StorageManager), "data")).Clear();
    }

    [Fact]
    public void LocalStorage()
    {
        World.Reset();
        // A record that was never saved comes back with defaults, such as an ID of -1. Later calls
        // return the same cached instance.
        User user = StorageManager.Data<User>();
        Assert.Equal(-1, user.ID);
        Assert.Same(user, StorageManager.Data<User>());
        user.ID = 7;
        user.Name = "Ann";
        user.CreateTime = new DateTime(2014, 5, 6, 7, 8, 9);
        StorageManager.Data<UserData>().BestScore = 12;
        StorageManager.Data<UserData>().Prices["potion1"] = "$0.99";
        StorageManager.Set(new UserInfo { InfoSent = true });
        SessionHistory history = StorageManager.Data<SessionHistory>();
        history.UserInfo = new SessionUserInfo { CyritiaID = 7 };
        history.Sessions.Add(new Session { Type = 2 });
        history.SessionInfos.Add(new SessionInfo { Description = "run" });
        LeaderBoard board = StorageManager.Data<LeaderBoard>();
        board.IsLoaded = true;
        board.TotalCount = 3;
        board.Table.Add(new LeaderBoardEntry { Name = "Bo", Score = 9 });
        // Writes every record touched above, including those reached only through Data<T>, to its
        // file.
        StorageManager.SaveAll();

        string file = StorageManager.GetFileName(typeof(User));
        // The raw file lacks the user's name, so it is not plain text. Only
        // FileHelper.ReadAllTextEncrypted recovers readable JSON, which is then checked for the
        // absence of "TYPE_" markers.
        Assert.DoesNotContain("Ann", File.ReadAllText(file));
        Assert.DoesNotContain("TYPE_", FileHelper.ReadAllTextEncrypted(file));
        Assert.DoesNotContain("DEVICETYPE_", FileHelper.ReadAllTextEncrypted(StorageManager.GetFileName(typeof(UserInfo))));

        object[] before = { user, StorageManager.Data<UserData>(), StorageManager.Data<UserInfo>(), history };
        NewRun();
        object[] after = { StorageManager.Data<User>(), StorageManager.Data<UserData>(), StorageManager.Data<UserInfo>(), StorageManager.Data<SessionHistory>() };
        for (int i = 0; i < before.Length; i++)
        {
            // A reload must build new objects whose JSON matches the saved ones field for field.
            Assert.NotSame(before[i], after[i]);
            Assert.Equal(before[i].ToJson(), after[i].ToJson());
        }
        User loaded = StorageManager.Data<User>();
        Assert.Equal(user.UserId, loaded.UserId);
        Assert.Equal(user.CreateTime, loaded.CreateTime);
        Assert.Equal("$0.99", StorageManager.Data<UserData>().Prices["potion1"]);
        Assert.True(StorageManager.Data<UserInfo>().InfoSent);
        Assert.Equal(2, StorageManager.Data<SessionHistory>().Sessions[0].Type);
        Assert.Equal(7, StorageManager.Data<SessionHistory>().UserInfo.CyritiaID);
        LeaderBoard loadedBoard = StorageManager.Data<LeaderBoard>();
        // IsLoaded comes back false while TotalCount and Table persist, so that flag is not
        // restored from the file.
        Assert.False(loadedBoard.IsLoaded);
        Assert.Equal(3, loadedBoard.TotalCount);
        Assert.Equal("Bo", loadedBoard.Table[0].Name);
    }

    [Fact]
    public void Storage_SaveStampsSyncableRecords()
    {
        World.Reset();
        // Set both stores and writes the record, since the stamp survives NewRun without an
        // explicit save.
        StorageManager.Set(new SyncableObject { UserId = "u" });
        string stamp = StorageManager.Data<SyncableObject>().TimeStamp;
        // The stamp is local time in yyyyMMddHHmmss form. An example is 20140506070809 for 6 May
        // 2014, 07:08:09.
        DateTime time = DateTime.ParseExact(stamp, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
        Assert.InRange(time, DateTime.Now.AddMinutes(-1), DateTime.Now);
        NewRun();
        Assert.Equal(stamp, StorageManager.Data<SyncableObject>().TimeStamp);
        StorageManager.Data<SyncableObject>().TimeStamp = "20000101000000";
        StorageManager.Save<SyncableObject>();
        // Each save replaces the stamp with the current time, overwriting any older value the
        // record held.
        Assert.NotEqual("20000101000000", StorageManager.Data<SyncableObject>().TimeStamp);
    }

    [Fact]
    public void Storage_DamagedFileGivesNewRecord()
    {
        World.Reset();
        StorageManager.Data<User>().ID = 5;
        StorageManager.Save<User>();
        string file = StorageManager.GetFileName(typeof(User));
        // Not Base64, and empty.
        foreach (string damaged in new[] { "%% not base64 %%", string.Empty })
        {
            File.WriteAllText(file, damaged);
            NewRun();
            // Both damaged contents give a fresh default record instead of an exception or the old
            // ID of 5.
            Assert.Equal(-1, StorageManager.Data<User>().ID);
        }
    }
}
