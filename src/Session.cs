/*
 * A database-mapped record of one session event. When it is constructed, its fields default to the
 * current session id, the stored user id, the UUIDHelper id and a timestamp, and Type defaults to
 * 0.
 */
using System;
using RalroRo.Helpers;
using RalroRo.Tools.MySQL;
using LitJson;

[Serializable]
public class Session : SynchronizedObject {
    [MySQLField(NotNull=true)]
    public int Type;

    [MySQLField(Index=true, Length="50", NotNull=true)]
    public string Id = SessionManager.SessionId;

    [MySQLField(Length="50", NotNull=true)]
    public string UserId = StorageManager.Data<User>().UserId;

    [MySQLField(Length="50", NotNull=true)]
    public string UUID = UUIDHelper.ID;

    [MySQLField(Length="14",NotNull=true)]
    public string TimeStamp = DateHelper.GetTimeStamp();
}
