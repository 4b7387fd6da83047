/*
 * A database-mapped log entry tied to the current session id. Type defaults to 0, which matches
 * SessionInfoTypes.TYPE_LOG, and Description defaults to empty.
 */
using System;
using RalroRo.Helpers;
using RalroRo.Tools.MySQL;
using UnityEngine;

[Serializable]
public class SessionInfo : SynchronizedObject {
    [MySQLField(NotNull=true)]
    public int Type;

    [MySQLField(Index=true, Length="36", NotNull=true)]
    public string SessionId = SessionManager.SessionId;

    [MySQLField(Length="1000", NotNull=true)]
    public string Description = string.Empty;

    [MySQLField(Length="14",NotNull=true)]
    public string TimeStamp = DateHelper.GetTimeStamp();
}
