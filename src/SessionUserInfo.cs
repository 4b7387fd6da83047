/*
 * A database-mapped description of the user and device, keyed by UUID. SessionManager sends it
 * once, and posts it again when CyritiaID changes after it has been sent.
 */
using System;
using RalroRo.Helpers;
using RalroRo.Tools.MySQL;
using UnityEngine;

[Serializable]
public class SessionUserInfo : SynchronizedObject {
    [MySQLField(PrimaryKey=true, Length="50", NotNull=true)]
    public string UUID = UUIDHelper.ID;

    [MySQLField(NotNull=true)]
    public int CyritiaID = -1;

    [MySQLField(Length="50", NotNull=true)]
    public string UserId = StorageManager.Data<User>().UserId;

    [MySQLField(Length="100", NotNull=true)]
	public string DeviceName = UnityEngine.SystemInfo.deviceName;
    [MySQLField(Length="100", NotNull=true)]
	public string DeviceModel = UnityEngine.SystemInfo.deviceModel;
    [MySQLField(Length="100", NotNull=true)]
	public string OperatingSystem = UnityEngine.SystemInfo.operatingSystem;

    [MySQLField(Length="14",NotNull=true)]
    public string TimeStamp = DateHelper.GetTimeStamp();
}
