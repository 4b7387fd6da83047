/*
 * Keeps a persisted queue of session records, log entries and user info, and uploads it to the
 * server. StartSession first uploads what is pending, then queues a start record and, if none
 * exists or was sent, a user-info record. LogEvent queues a log entry. Both go through EndSession,
 * which keeps one end record per run, refreshes its timestamp and saves the history. Synchronize
 * purges records already confirmed and posts the rest; session and log records are flagged synced
 * only from their success callbacks.
 */
using System;
using RalroRo.Extensions;
using RalroRo.Helpers;
using UnityEngine;

public static class SessionManager {
	public static string SessionId = Guid.NewGuid().ToString();
	
	/// <summary>
	/// This end record is created on the first EndSession call and afterwards only has its
	/// timestamp refreshed, so at most one end record is added per run.
	/// </summary>
	private static Session sessionEnd = null;
	
	private static SessionHistory sessionHistory = null;
	/// <summary>
	/// The history is loaded from StorageManager on first use and cached; later calls return the
	/// same object, which Save persists.
	/// </summary>
	private static SessionHistory History {
		get {
			if(sessionHistory == null) {
				sessionHistory = StorageManager.Data<SessionHistory>();
			}
			
			return sessionHistory;
		}
	}
	
	public static string GetSessionUrl() {
		return string.Format("{0}/crud.php?operation=Session", URLHelper.BaseGamesURLWithBundle);
	}
	
	public static string GetSessionInfoUrl() {
		return string.Format("{0}/crud.php?operation=SessionInfo", URLHelper.BaseGamesURLWithBundle);
	}
	
	public static string GetSessionUserInfoUrl() {
		return string.Format("{0}/crud.php?operation=SessionUserInfo", URLHelper.BaseGamesURLWithBundle);
	}
	
	public static string GetSessionUpdateCyritiaIdUrl() {
		return string.Format("{0}/crud.php?operation=SessionUpdateCyritiaId", URLHelper.BaseGamesURLWithBundle);
	}

    public static void StartSession() {
        // Records left from earlier runs are uploaded before this run adds its own, so the new
        // start record waits for the next Synchronize.
        SessionManager.Synchronize();

        Session session = new Session();
        History.Sessions.Add(session);

        // User info is created only if none was sent and none is pending, so it is created once
        // per stored history.
        if(!History.SessionUserInfoSent && History.UserInfo == null) {
            History.UserInfo = new SessionUserInfo();
        }

        SessionManager.EndSession();
    }

    public static void EndSession() {
        if(sessionEnd == null) {
            sessionEnd = new Session ();
            sessionEnd.Type = SessionTypes.TYPE_END;
            History.Sessions.Add (sessionEnd);
        }
        else {
            sessionEnd.TimeStamp = DateHelper.GetTimeStamp ();
        }

        SessionManager.Save();
    }

    public static void LogEvent(string description) {
        History.SessionInfos.Add(new SessionInfo() {Description =description});
        SessionManager.EndSession();
    }

    public static void Save() {
        StorageManager.Save(typeof(SessionHistory));
    }

	public static void Synchronize() {
		if(!NetworkManager.IsInternetAvailable()) {
			return;
		}

        if(LogManager.Enabled(LogManager.LogType.Session)) {
            Debug.Log("SessionManager: Synchronize");
        }

		// Wipe out all the synced session data
        History.Sessions.RemoveAll(item => item.Synced);
        History.SessionInfos.RemoveAll (item => item.Synced);
				
        // Go through each of the sessions and send them all to the url, mark synced
        for(int i = 0; i < History.Sessions.Count; i++) {			
            if(History.Sessions[i].Synced) continue;

            // Marked synced once the server has it; the next Synchronize removes it.
            Session session = History.Sessions[i];
			// The lambda captures this local reference rather than the loop index, so the callback
			// flags the right record after the loop moves on.
			NetworkManager.POST(GetSessionUrl(), session.ToJson(), () => session.Synced = true, null);
		}
        
        for(int i = 0; i < History.SessionInfos.Count; i++) {            
            if(History.SessionInfos[i].Synced) continue;

            SessionInfo info = History.SessionInfos[i];
            NetworkManager.POST(GetSessionInfoUrl(), info.ToJson(), () => info.Synced = true, null);
        }

        if(History.UserInfo != null && !History.UserInfo.Synced) {
            // Unlike the records above, user info is flagged synced as soon as the post is issued,
            // not from a success callback.
            NetworkManager.POST(GetSessionUserInfoUrl(), History.UserInfo.ToJson(), false);

            History.UserInfo.Synced = true;
            History.SessionUserInfoSent = true;
        }

        SessionManager.Save();
	}

    public static void HandleAuthenticateComplete(User user) {
        if(LogManager.Enabled(LogManager.LogType.Event)) {
            Debug.Log(string.Format("SessionManager: HandleAuthenticateComplete: Old: {0}, New: {1}", History.UserInfo.CyritiaID, user.ID));
        }

        // An unchanged id means there is nothing to store or resend.
        if(History.UserInfo.CyritiaID == user.ID) return;
        
        History.UserInfo.CyritiaID = user.ID;

        if(History.UserInfo.Synced) {            
            NetworkManager.POST(GetSessionUpdateCyritiaIdUrl(), History.UserInfo.ToJson(), false);
        }

        SessionManager.Save();
    }

    public static void HandleFacebookUpdate(UpdateInfo info) {
        if(LogManager.Enabled(LogManager.LogType.Event)) {
            Debug.Log(string.Format("SessionManager: HandleFacebookUpdate: Old: {0}, New: {1}", History.UserInfo.CyritiaID, info.ServerID));
        }

        if(History.UserInfo.CyritiaID == info.ServerID) return;
        
        History.UserInfo.CyritiaID = info.ServerID;

        // The id is resent only when the update code is CREATE_MERGE; other codes just store it
        // locally.
        if(History.UserInfo.Synced && info.Code == (int)UpdateInfo.Codes.CREATE_MERGE) {            
            NetworkManager.POST(GetSessionUpdateCyritiaIdUrl(), History.UserInfo.ToJson(), false);
        }

        SessionManager.Save();
    }
}
