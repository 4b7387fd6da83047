/*
 * Fetches, posts and reconciles leaderboard scores over the games web endpoints. GetLeaderBoard
 * shows a loading popup, remembers the request URL so the popup can cancel it, and copies the
 * decrypted reply into the LeaderBoard object the caller passed in. Best scores are compared
 * between local storage and the server, and the higher one is kept. Events tell listeners when a
 * board has loaded, was cancelled or changed, or when a score was updated.
 */
using System;
using System.Collections.Generic;
using LitJson;
using RalroRo.Extensions;
using RalroRo.Helpers;
using RalroRo.Settings.Component;
using UnityEngine;

public static class LeaderBoardManager
{
    public static event Action OnLeaderBoardLoaded = delegate { };
    public static event Action OnLeaderBoardLoadCancelled = delegate { };
    public static event Action OnScoreUpdated = delegate { };
    public static event Action OnTableChanged = delegate { };

    private static string CurrentRequestURL;

    private static PopUpWindow.Window LoadingWindow;

    public static void GetLeaderBoard(LeaderBoard leaderboard)
    {
        GetLeaderBoard(StorageManager.Data<User>().ID, leaderboard);
    }

    public static void GetLeaderBoard(int id, LeaderBoard leaderboard)
    {
        LoadingWindow = PopUpWindow.Show(new PopUpWindow.Window(string.Empty, "Loading...", false, true, OnPopUpClick));

        CurrentRequestURL = string.Format("{0}/crud.php?operation=LeaderBoard&id={1}", URLHelper.BaseGamesURLWithBundle, id);
        NetworkManager.GET(CurrentRequestURL, OnLeaderBoardResult, leaderboard);
    }

    private static void OnPopUpClick(bool ok)
    {
        if (ok == false)
        {
            OnLeaderBoardLoadCancelled();
        }

        // The stored URL is cancelled whichever button closed the popup; only a negative choice
        // raises OnLeaderBoardLoadCancelled.
        NetworkManager.CANCEL(CurrentRequestURL);
    }

    public static void OnLeaderBoardResult(bool success, WWW result, params object[] holder)
    {
        PopUpWindow.Hide(LoadingWindow);

        if (success == false)
        {
            PopUpWindow.Show(new PopUpWindow.Window(string.Empty, "Connection error.",false,true));
            return;
        }

        // holder[0] is the LeaderBoard passed to GetLeaderBoard; its fields are overwritten in
        // place, so any screen holding that object sees the new data.
        LeaderBoard leaderboard = (LeaderBoard) holder[0];

        if (LogManager.Enabled())
        {
            Debug.Log(CryptoHelper.Decrypt(result.text));
        }
		
		LeaderBoard obj = CryptoHelper.Decrypt(result.text).FromJsonString<LeaderBoard>();

        leaderboard.Table = obj.Table;
        leaderboard.MyRank = obj.MyRank;
        leaderboard.MyName = obj.MyName;
        leaderboard.TotalCount = obj.TotalCount;
        leaderboard.IsLoaded = true;

        if (OnLeaderBoardLoaded != null)
        {
            OnLeaderBoardLoaded();
        }
    }

    public static void PostResult(int Id, int bestScore)
    {
        // Nothing is posted when the target configuration has the leaderboard turned off.
        if (ComponentSettings.Instance.Target.LeaderBoard == false)
            return;

        var entry = new LeaderBoardTableEntry { ID = Id, Score = bestScore };
        NetworkManager.POST(string.Format("{0}/crud.php?operation=InsertLeaderBoardEntry", URLHelper.BaseGamesURLWithBundle), entry.ToJson(), false);
    }

    public static void HandleFacebookUpdate(UpdateInfo info)
    {
        if (LogManager.Enabled())
        {
            Debug.Log("HandleFacebookUpdate: " + info.ToJson());
        }
        if (info.Code == UpdateInfo.CODE_MULTIPLE)
        {
            NetworkManager.POST(string.Format("{0}/crud.php?operation=MergeLeaderBoardEntries", URLHelper.BaseGamesURLWithBundle), info.ToJson(), OnBestScore,false);
            // Raised as soon as the merge request is sent, before its reply reaches OnBestScore.
            OnTableChanged();
        }
        else if (info.Code == UpdateInfo.CODE_SUCCESS)
        {
            GetBestScore(StorageManager.Data<User>());
        }
    }

    public static void GetBestScore(User user)
    {
        NetworkManager.POST(string.Format("{0}/crud.php?operation=GetBestScore", URLHelper.BaseGamesURLWithBundle), user.ToJson(), OnBestScore,false);
    }

    public static void OnBestScore(bool success, WWW result)
    {
        if (success == false)
            return;

        if (string.IsNullOrEmpty(result.text))
            return;

        var info = CryptoHelper.Decrypt(result.text).FromJsonString<ScoreInfo>();

        if (LogManager.Enabled())
        {
            Debug.Log(info.ToString());
        }

        // The higher score wins: local 120 against server 100 posts 120, and local 80 against
        // server 100 stores 100 locally; equal scores leave the value unchanged.
        if (StorageManager.Data<UserData>().BestScore > info.Score)
        {
            PostResult(StorageManager.Data<User>().ID, StorageManager.Data<UserData>().BestScore);
        }
        else
        {
            StorageManager.Data<UserData>().BestScore = info.Score;
        }

        // Storage is saved and OnScoreUpdated is raised on both branches.
        StorageManager.Save(typeof(UserData));

        OnScoreUpdated();
    }
}

public class LeaderBoard : NotSyncableObject
{
    /// <summary>
    /// Excluded from JSON in both directions, so it only shows whether OnLeaderBoardResult has
    /// filled this object.
    /// </summary>
    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    public bool IsLoaded;

    public string MyName;

    public string MyRank;

    public int TotalCount;

    public List<LeaderBoardEntry> Table = new List<LeaderBoardEntry>();
}

public class LeaderBoardEntry
{
    public string Name;

    public int Score;
}
