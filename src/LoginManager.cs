using UnityEngine;
using Facebook;
using RalroRo;

public static class LoginManager
{
    public static bool IsLoggedIn
    {
        get
        {
            return LoggedIn();
        }
    }

    public static string UserId
    {
        get
        {
            return GetUserId();
        }
    }

    public static string userid;

    public static bool LoggedIn()
    {
        return FB.IsLoggedIn;
    }

    public static string GetUserId()
    {
        // The id is cached after the first non-empty read, so a later login as another user keeps
        // the old id.
        if (string.IsNullOrEmpty(userid))
        {
            userid = FB.UserId;
        }

        return userid;
    }

}
