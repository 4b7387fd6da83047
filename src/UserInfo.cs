/*
 * Device report posted to the server after authentication. Its field initializers take the device
 * UUID, the stored User's ID and UserId, the device name, model and OS from SystemInfo, and a
 * current timestamp. Reading StorageManager.Data<User>() also loads or creates the stored User.
 */
using System;
using LitJson;
using UnityEngine;
using RalroRo.Helpers;
using RalroRo.Tools.MySQL;


public class UserInfo
{
    public const string DEVICETYPE_IPHONE = "iPhone";
    public const string DEVICETYPE_ANDROID = "Android";
    public const string DEVICETYPE_EDITOR = "Editor";
    public const string DEVICETYPE_UNDEFINED = "Undefined";
    
	[ MySQLField( Skip = true ) ]
	public bool InfoSent;
    
    [ MySQLField( PrimaryKey = true, NotNull = true, Length = "50" ) ]
    public string UUID = UUIDHelper.ID;

    [ MySQLField( NotNull = true ) ]
    public int CyritiaID = StorageManager.Data<User>().ID;

    [ MySQLField( NotNull = true, Length = "50" ) ]
	public string UserId = StorageManager.Data<User>().UserId;

    [ MySQLField( NotNull = true, Length = "50" ) ]
    public string DeviceType;
    
    [ MySQLField( NotNull = true, Length = "100" ) ]
    public string DeviceName = SystemInfo.deviceName;
    
    [ MySQLField( NotNull = true, Length = "100" ) ]
    public string DeviceModel = SystemInfo.deviceModel;
    
    [ MySQLField( NotNull = true, Length = "100" ) ]
    public string OperatingSystem = SystemInfo.operatingSystem;   
    
    [ MySQLField( NotNull = true, Length = "14" ) ]
	public string TimeStamp = DateHelper.GetTimeStamp();
    
	public UserInfo()
	{
        // Set to the Android constant on every platform.
        DeviceType = DEVICETYPE_ANDROID;
	}
}
