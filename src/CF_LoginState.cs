using System;

/// <summary>
/// The player's login status. Setting a different status raises OnLoginStatusChanged.
/// </summary>
public class CF_LoginState
{
    public static event Action<UserLoginStatus> OnLoginStatusChanged;

    private UserLoginStatus _status = UserLoginStatus.UNINITIALIZED;

    public UserLoginStatus Status
    {
        get { return _status; }
        set
        {
            if (_status == value) return;
            _status = value;
            if (OnLoginStatusChanged != null) OnLoginStatusChanged(value);
        }
    }
}
