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
        // The id is cached and taken again when Facebook reports another user.
        if (userid != FB.UserId)
        {
            userid = FB.UserId;
        }

        return userid;
    }

}
