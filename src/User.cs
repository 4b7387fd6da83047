/*
 * The user account record, serialized as JSON for local storage and for the server. The MySQLField
 * attributes describe its columns. An ID of -1 marks a user the server has not yet accepted, and
 * UserManager tests for that value.
 */
using System;
using RalroRo;
using RalroRo.Tools.MySQL;
using LitJson;

[Serializable]
public class User 
{		
	[ MySQLField( Ignore = true ), JsonIgnore( JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing ) ]
	public const int TYPE_FACEBOOK = 1;
	
	[ MySQLField( Ignore = true ), JsonIgnore( JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing ) ]
	public const int TYPE_USERID = 2;
	
	[ MySQLField( PrimaryKey = true, NotNull = true, AutoIncrement = true ) ]
    public int ID = -1;

    [ MySQLField( Length = "100" ) ]
    public string UserId = Guid.NewGuid().ToString();
	
	[ MySQLField( Length = "100", NotNull = true ) ]
	public string Name;

	[ MySQLField( Length = "100" ) ]
	public string FBName;

	[ MySQLField( Length = "100" ) ]
	public string FBID;
	
	[ MySQLField( Length = "100" ) ]
	public string Email;
	
	[ MySQLField( DefaultValue = "0", NotNull = true ) ]
	public int CyritiaCoin;
	
	[ MySQLField( DefaultValue = "CURRENT_TIMESTAMP", NotNull = true ) ]
	public DateTime CreateTime;
	
    public override string ToString ()
    {
        return string.Format ("ID: {0}, Name: {1}, FBID: {2}, UserId: {3}, Email: {4}, CyritiaCoin: {5}", ID, Name, FBID, UserId, Email, CyritiaCoin);
    }
}
