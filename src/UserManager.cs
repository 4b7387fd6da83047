/*
 * Runs the login flow. Login accepts a stored User with a positive ID straight away; otherwise
 * Authenticate posts the user JSON. On a good reply the user is stored, a fresh UserInfo is stored
 * and posted, Facebook is initialised, OnAuthenticateComplete is raised and the login callback
 * runs. UpdateFacebookInfo posts the user and, on success, stores the server's ID as the local
 * User.ID. Events start with empty delegates so raising them needs no null check.
 */
using System;
using UnityEngine;
using LitJson;
using RalroRo.Extensions;
using RalroRo.Helpers;
using RalroRo;

public static class UserManager
{	
    public static int ID = -1;    
    
    public static event Action<User> OnAuthenticateComplete = delegate{};
    public static event Action<UpdateInfo> OnUpdateFacebook = delegate{};
    
    public delegate void OnLoginResult( User user );
    public delegate void OnUpdateResult( UpdateInfo info );
	
	public static void Authenticate( User user, OnLoginResult callbackLoggedIn, OnLoginResult callbackError )
    {	
        // The two callbacks go into the holder as logged-in then error, for OnAuthenticateResult
        // to read back.
        NetworkManager.POST( string.Format( URLHelper.BaseGamesURLWithBundle + "/crud.php?operation=Authenticate" ), user.ToJson(), OnAuthenticateResult, callbackLoggedIn, callbackError );
    }
    
    /// <summary>
    /// A failed request calls the error callback with no user. holder must carry the logged-in
    /// callback then the error callback, in the order Authenticate passes them.
    /// </summary>
    public static void OnAuthenticateResult( bool success, WWW result, params object[] holder )
    {
        if( !success )
        {
            if( holder[1] != null )
            {
                ( (OnLoginResult)holder[1] )( null );
            }
            return;
        }
        
        OnLoginResult callbackLoggedIn = (OnLoginResult)holder[0];
		OnLoginResult callbackError = (OnLoginResult)holder[1];
		
		User user = CryptoHelper.Decrypt( result.text ).FromJsonString<User>();
		
        // -1 is User's default ID, so a reply without a real ID counts as a rejection. The error
        // callback receives the parsed user.
        if( user.ID == -1 )
        {
            if( LogManager.Enabled() )
            {
                Debug.LogError( "Not Authenticated" );
            }
			
			if( callbackError != null )
			{
				callbackError( user );
			}
            
            return;
        }
		
		if( LogManager.Enabled() )
		{
			Debug.Log( "Authenticated" );
		}
		
		// The User is saved before UserInfo is built, so UserInfo's initializers pick up the new
		// ID and UserId.
		StorageManager.Set<User>( user );
		
		//USER INFO
		StorageManager.Set<UserInfo>( new UserInfo{ InfoSent = true, } );		
        
        // Posted with no result handler; the stored copy already has InfoSent set.
        NetworkManager.POST( string.Format( URLHelper.BaseGamesURLWithBundle + "/crud.php?operation=UserInfo" ), StorageManager.Data<UserInfo>().ToJson(), false );

		FacebookManager.Init();
        
		// Subscribers hear of the login before the caller's own callback.
		OnAuthenticateComplete( user );
		
		if( callbackLoggedIn != null )
		{
			callbackLoggedIn( user );
		}       
    }
	
	public static void Login( OnLoginResult success = null, OnLoginResult error = null )
	{        
        // Data<User>() creates a User with ID -1 when none is stored, which leads to Authenticate.
        if( StorageManager.Data<User>().ID > 0 )
        {            
            FacebookManager.Init();
            
            OnAuthenticateComplete( StorageManager.Data<User>() );
        
            if( success != null )
            {
                success( StorageManager.Data<User>() );
            }   
        }
        else
        {    
			Authenticate( StorageManager.Data<User>(), success, error );
		}
	}
    
    /// <summary>
    /// Marks the stored UserInfo as sent and writes it to disk.
    /// </summary>
    public static void OnUserInfoResult( bool success, WWW result )
    {
        if( !success )
        {
            return;
        }
		
		StorageManager.Data<UserInfo>().InfoSent = true;
		StorageManager.Save<UserInfo>();
    }
	
	public static void UpdateFacebookInfo( User user, OnUpdateResult success = null, OnUpdateResult error = null )
    {	        
        NetworkManager.POST( string.Format( URLHelper.BaseGamesURLWithBundle + "/crud.php?operation=UpdateFacebookInfo" ), user.ToJson(), UpdateFacebookInfoHandler, success, error );
    }
	
	/// <summary>
	/// holder carries the success then the error callback, in the order UpdateFacebookInfo passes
	/// them; a failed request or a reply with neither code leaves the stored user as it is.
	/// </summary>
	public static void UpdateFacebookInfoHandler( bool success, WWW result, params object[] holder )
    {
		// A failed request leaves updateInfo null, and that null is what the error callback
		// receives.
		UpdateInfo updateInfo = success ? CryptoHelper.Decrypt( result.text ).FromJsonString<UpdateInfo>() : null;
		
        if( updateInfo == null || ( updateInfo.Code != UpdateInfo.CODE_SUCCESS && updateInfo.Code != UpdateInfo.CODE_MULTIPLE ) )
        {
            if( holder[1] != null )
            {
                ( (OnUpdateResult)holder[1] )( updateInfo );
            }
            return;
        }
		
		// On either accepted code, the server ID replaces the local one and is saved before the
		// event and the success callback run.
		StorageManager.Data<User>().ID = updateInfo.ServerID;
		StorageManager.Save<User>();
		
		if( LogManager.Enabled() )
		{
			Debug.Log( "OnUpdateFacebook" );
		}
		
		OnUpdateFacebook( updateInfo );
		
		if( holder[0] != null )
		{
			( (OnUpdateResult)holder[0] )( updateInfo );
		}
	}
}
