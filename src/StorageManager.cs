/*
 * Keeps one object per type in memory, stored on disk as an encrypted JSON file named after the
 * type, with backup and restore through crud.php URLs. Data<T> loads a type from disk on first
 * use, or creates a new one. Set replaces the object and saves it at once. Save refreshes the
 * TimeStamp of SyncableObject values before writing. A cloud restore first fetches the version
 * list. For each entry naming a known type, it loads the local copy, and requests the server copy
 * when the local timestamp sorts earlier. OnRestoreResult swaps the cached object without writing
 * it to disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using RalroRo;
using RalroRo.Extensions;
using RalroRo.Helpers;
using RalroRo.Tools.MySQL;
using UnityEngine;


public static class StorageManager
{    
    public const string ClassName = "StorageManager";
    
	/// <summary>
	/// At most one instance per type; all accessors share it.
	/// </summary>
	private static readonly Dictionary<Type, object> data = new Dictionary<Type, object>();
    
    /// <summary>
    /// The user id and file name are URL-escaped as UTF-8 before being put into the query string.
    /// </summary>
    public static string GetBackupUrl( string userid, string filename )
    {
        return string.Format( URLHelper.BaseGamesURLWithBundle + "/crud.php?operation=Backup&userid={0}&filename={1}", WWW.EscapeURL( userid, System.Text.Encoding.UTF8 ), WWW.EscapeURL( filename, System.Text.Encoding.UTF8 ) );
    }
    
    public static string GetBackupVersionUrl( string userid, string filename )
    {
        return string.Format( URLHelper.BaseGamesURLWithBundle + "/crud.php?operation=BackupVersion&userid={0}&filename={1}", WWW.EscapeURL( userid, System.Text.Encoding.UTF8 ), WWW.EscapeURL( filename, System.Text.Encoding.UTF8 ) );     
    }
    
    public static string GetBackupVersionsUrl( string userid )
    {
        return string.Format( URLHelper.BaseGamesURLWithBundle + "/crud.php?operation=BackupVersions&userid={0}", WWW.EscapeURL( userid, System.Text.Encoding.UTF8 ) );     
    }
    
    public static string GetRestoreUrl( string userid, string filename )
    {
        return string.Format( URLHelper.BaseGamesURLWithBundle + "/crud.php?operation=Restore&userid={0}&filename={1}", WWW.EscapeURL( userid, System.Text.Encoding.UTF8 ), WWW.EscapeURL( filename, System.Text.Encoding.UTF8 ) );   
    }
	
	/// <summary>
	/// Later calls return the same instance, so changes to it stay in memory until Save or Set
	/// writes them.
	/// </summary>
	public static T Data<T>() where T : class, new()
	{		
		if( !data.ContainsKey( typeof( T ) ) )
		{
			data.Add( typeof( T ), Load<T>( typeof( T ) ) );
		}
		
		return ( T )data[typeof( T )];
	}
	
	public static void Set<T>( T val ) where T : class, new() 
	{		
		if( !data.ContainsKey( typeof( T ) ) )
		{
			data.Add( typeof( T ), val );
		}
		else
		{
			data[ typeof( T ) ] = val;
		}
		
		Save( typeof( T ) );
	}
    
    /// <summary>
    /// For the class types Data passes here, default(T) is null. A missing, empty or unreadable
    /// file therefore yields a fresh new T().
    /// </summary>
    private static T Load<T>( Type key ) where T : new()
    {		
		string json = LoadFromDisk( key );
		T t;
		
		if( !string.IsNullOrEmpty( json ) )
		{
			t = json.FromJsonString<T>();
		}
		else
		{
			t = default(T);
			
			if( t == null )
			{
				t = new T();
			}
		}
		
		return t;
    }
	
	public static void SaveAll()
	{
		foreach( Type key in data.Keys )
		{			
			Save( key );
		}
	}
	
	public static void Save<T>()
	{	
		Save( typeof( T ) );
	}
	
	/// <summary>
	/// Throws KeyNotFoundException for a type that was never loaded or set. The timestamp is
	/// refreshed before serializing so the file carries it.
	/// </summary>
	public static void Save( Type t )
	{
		SyncableObject d = data[t] as SyncableObject;
		
		if( d != null )
		{
			d.TimeStamp = DateHelper.GetTimeStamp();
		}
		
		SaveToDisk( SerializeObject( t ), t );
	}
	
	private static string SerializeObject( Type t )
	{
		return data[t].ToJson();
	}
	
	public static T DeserializeObject<T>( string json )
	{
		return json.FromJsonString<T>();
	}
	
	private static void SaveToDisk( string json, Type t )
	{
		FileHelper.WriteAllTextEncrypted( GetFileName( t ), json );
	}
	
	/// <summary>
	/// Any read or decrypt failure returns null, which makes Load fall back to a new object.
	/// </summary>
	private static string LoadFromDisk( Type t )
	{
		try
		{
		    return File.Exists( GetFileName( t ) ) ? FileHelper.ReadAllTextEncrypted( GetFileName( t ) ) : null;
		}
		catch
		{
		    return null;
		}
	}
    
    /// <summary>
    /// The file name is the type's full name under the documents path, for example "User" for the
    /// User class.
    /// </summary>
    public static string GetFileName( Type t )
    {
        return Path.Combine( PathHelper.Documents, t.UnderlyingSystemType.ToString() );
    }
	    
    /// <summary>
    /// Does nothing unless logged in. The cast throws if the stored object is not a SyncableObject.
    /// The upload is named by the type's short Name.
    /// </summary>
    public static void SaveToCloud( Type t )
    {
		if( LoginManager.IsLoggedIn )
		{
            ( ( SyncableObject )data[t] ).UserId = LoginManager.UserId;
			NetworkManager.POST( GetBackupUrl( LoginManager.UserId, t.Name ), SerializeObject( t ), false );
		}
    }
    
    public static void RestoreFromCloud()
    {
        NetworkManager.GET( GetBackupVersionsUrl( LoginManager.UserId ), OnBackupVersionsResult );
    }
    
    /// <summary>
    /// In the version list, each entry's UserId carries a type name. The ordinal timestamp
    /// comparison follows time order only when both stamps share one fixed-width format.
    /// </summary>
    public static void OnBackupVersionsResult( bool success, WWW result )
    {
        if( !success )
        {
            return;
        }
        
        List<SyncableObject> items = CryptoHelper.Decrypt( result.text ).FromJsonString<List<SyncableObject>>();
        
        foreach( SyncableObject item in items )
        {
            Type t = Type.GetType( item.UserId );
            
            if( t == null )
            {
                continue;
            }
            
			// Calls Data<T> through reflection so the local copy is loaded before the comparison.
			// MakeGenericMethod throws if t lacks a parameterless constructor or is not a class.
			typeof( StorageManager ).GetMethod( "Data" ).MakeGenericMethod( t ).Invoke( null, null );
			
			Debug.Log( string.Format( "Version old: {0}, new: {1}, updatereq: {2}", ( ( SyncableObject )data[t] ).TimeStamp, item.TimeStamp, ( string.CompareOrdinal( ( ( SyncableObject )data[t] ).TimeStamp, item.TimeStamp ) < 0 ).ToString() ) ); 
            
            if( string.CompareOrdinal( ( ( SyncableObject )data[t] ).TimeStamp, item.TimeStamp ) < 0 )
            {
                // The short type name travels as the holder. Type.GetType resolves it only for a
                // type with no namespace in this assembly or mscorlib.
                NetworkManager.GET( GetRestoreUrl( LoginManager.UserId, t.Name ), OnRestoreResult, t.Name );
            }
        }		
    }
    
    public static void OnRestoreResult( bool success, WWW result, object[] holder )
    {
        if( !success )
        {
            return;
        }
        
        Type t = Type.GetType( holder[0].ToString() );
        // Replaces only the cached object; it reaches disk on the next Save, Set or SaveAll.
        data[t] = t.FromJsonStringReflection( CryptoHelper.Decrypt( result.text ) );
    }
}

/// <summary>
/// Base for objects with a 14-character timestamp and an owner id used as the primary key.
/// </summary>
[Serializable]
public class SyncableObject
{    
    [ MySQLField( NotNull = true, Length = "14" ) ]
    public string TimeStamp;
    
    [ MySQLField( NotNull = true, Length = "100", PrimaryKey = true ) ]
    public string UserId;
}

/// <summary>
/// Synced is left out of the MySQL mapping.
/// </summary>
[Serializable]
public class SynchronizedObject
{
    [ MySQLField( Ignore = true ) ]
    public bool Synced;         //Object is flagged if it is synced with serverside or not.
}

/// <summary>
/// ToString gives just the score number.
/// </summary>
public class ScoreInfo
{
	public int Score;
    
    public ScoreInfo()
    {
    }
    
    public override string ToString ()
    {
        return Score.ToString();
    }
}
