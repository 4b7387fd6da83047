/*
 * Server reply to a Facebook info update. Code gives the outcome (1 success, 2 multiple), ServerID
 * the server-side user ID and LocalID a local one.
 */
using LitJson;
using RalroRo.Tools.MySQL;

public class UpdateInfo
{
	[ MySQLField( PrimaryKey = true ) ]
    public int Code;
						
	[ MySQLField( Ignore = true ), JsonIgnore( JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing ) ]
	public const int CODE_SUCCESS = 1;

	[ MySQLField( Ignore = true ), JsonIgnore( JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing ) ]
	public const int CODE_MULTIPLE = 2;
	/// <summary>
	/// CREATE_MERGE has the value 2, so it equals CODE_MULTIPLE.
	/// </summary>
	public enum Codes { CREATE_MERGE = CODE_MULTIPLE }
	
	public int ServerID;
	
	public int LocalID;
	
    public UpdateInfo()
    {
    }          
    
    public override string ToString ()
    {        
        // ServerID 5, LocalID 3 and Code 1 give "5 3 1".
        return string.Concat( ServerID, " ", LocalID, " ", Code );
    }
}
