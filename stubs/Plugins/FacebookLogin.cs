// Stands in for the game's Facebook SDK wrapper: logs in as the user named by env FACEBOOK_USER and fails when it is unset.
using System;
using UnityEngine;

namespace IFacebook
{
    public class FacebookLogin
    {
        public static event Action fbNetworkError;
        public static event Action<string> fbUserLoginFailed;
        public static event Action fbUserLogout;
        public static event Action fbUserLogin;
        public static event Action fbUserLoginWithReAuth;
        public static event Action fbUserLoginWithoutReAuth;
        public static event Action appRequestFailed;

        public static readonly FacebookLogin Instance = new FacebookLogin();

        private static string _userId;

        public string AccessToken
        {
            // Facebook issues a real access token at login, but here it is only the user id behind
            // a fixed prefix, so Facebook's Graph API would not accept it.
            get { return _userId != null ? "fbtoken." + _userId : null; }
        }

        public void FB_Init()
        {
            Debug.Log("Facebook: initialised");
        }

        public void FB_Login()
        {
            string user = Environment.GetEnvironmentVariable("FACEBOOK_USER");
            if (string.IsNullOrEmpty(user))
            {
                _userId = null;
                Debug.Log("Facebook: login failed, no user");
                if (fbUserLoginFailed != null) fbUserLoginFailed("No Facebook user (FACEBOOK_USER is not set)");
                return;
            }
            _userId = user;
            Debug.Log("Facebook: logged in as " + user);
            if (fbUserLogin != null) fbUserLogin();
        }

        public void FB_Logout()
        {
            _userId = null;
            Debug.Log("Facebook: logged out");
            if (fbUserLogout != null) fbUserLogout();
        }

        public static bool isUserLoggedIn()
        {
            return _userId != null;
        }

        public static string GetFB_ID()
        {
            return _userId;
        }
    }
}
