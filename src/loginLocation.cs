/// <summary>
/// Where a Facebook login was started from; it picks the analytics event sent on success.
/// </summary>
public enum loginLocation
{
    RECONNECT,
    FTUE,
    LOGIN_MENU,
    SETTINGS
}
