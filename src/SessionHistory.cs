/*
 * A persisted store of pending session records, log entries and user info, with flags for what has
 * been sent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SessionHistory {
    public bool SessionUserInfoSent = false;
    public bool UserIdSent = false;

    public SessionUserInfo UserInfo;

    public List<Session> Sessions = new List<Session>();
    public List<SessionInfo> SessionInfos = new List<SessionInfo>();
}
