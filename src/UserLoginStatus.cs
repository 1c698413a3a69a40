/// <summary>
/// UNINITIALIZED until the first login attempt ends; OFFLINE when there is no server login.
/// </summary>
public enum UserLoginStatus
{
    UNINITIALIZED,
    OFFLINE,
    NONE__DEGRADED_MODE,
    PB_LOGIN,
    LOGGED_IN_GUEST,
    LOGGED_IN_FACEBOOK
}
