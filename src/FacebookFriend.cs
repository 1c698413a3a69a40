using UnityEngine;

public class FacebookFriend
{
    public const string DEFAULT_AVATAR_PATH = "Prefabs/UI/Textures/avatar_default";

    private static Texture _defaultAvatar;

    /// <summary>
    /// The district number in a profile's district text ("District 7" or "7" gives 7), or -1
    /// when it holds none.
    /// </summary>
    public static int ParseDistrict(string district)
    {
        string digits = string.Empty;
        foreach (char c in district)
        {
            if (char.IsDigit(c)) digits += c;
        }

        int number;
        return int.TryParse(digits, out number) ? number : -1;
    }

    /// <summary>
    /// The avatar shown for a player whose picture cannot be loaded.
    /// </summary>
    public static Texture DefaultAvatar()
    {
        if (_defaultAvatar == null)
        {
            _defaultAvatar = Resources.Load(DEFAULT_AVATAR_PATH, typeof(Texture)) as Texture;
        }
        return _defaultAvatar;
    }
}
