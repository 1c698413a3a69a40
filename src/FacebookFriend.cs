using UnityEngine;

public class FacebookFriend
{
    public const string DEFAULT_AVATAR_PATH = "Prefabs/UI/Textures/avatar_default";

    private static Texture _defaultAvatar;

    /// <summary>
    /// The district number in a profile's district text ("District 7" or "7" gives 7), or -1
    /// when it holds none or is not set.
    /// </summary>
    public static int ParseDistrict(string district)
    {
        if (string.IsNullOrEmpty(district)) return -1;

        string digits = string.Empty;
        foreach (char c in district)
        {
            if (char.IsDigit(c)) digits += c;
        }

        int number;
        return int.TryParse(digits, out number) ? number : -1;
    }

    /// <summary>
    /// The district's part of an icon sprite name: "district03", or "capital" for none (0 or -1).
    /// </summary>
    public static string DistrictIcon(int district)
    {
        return district > 0 ? "district" + district.ToString("d2") : "capital";
    }

    /// <summary>
    /// The district's name in the text table, or the capital's for none (0 or -1).
    /// </summary>
    public static string DistrictName(int district)
    {
        return UILoc.Localize(district > 0 ? "district" + district.ToString("d2") : "panem");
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
