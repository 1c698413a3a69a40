using System.Collections.Generic;

/// <summary>
/// The leaderboards last received from the server. GameManager fills them; PanelLeaderboard
/// shows them as Entries.
/// </summary>
public static class Leaderboard
{
    /// <summary>
    /// Declaration order is the order the leaderboard filter button cycles through.
    /// </summary>
    public enum Mode
    {
        GLOBAL,
        FRIENDS,
        DISTRICT
    }

    public static List<PB_Score> Global = new List<PB_Score>();
    public static List<PB_Score> Friends = new List<PB_Score>();
    public static List<PB_Score> District = new List<PB_Score>();
    public static List<PB_Score> FriendsDistance = new List<PB_Score>();
    public static PB_Score Player;

    /// <summary>
    /// One leaderboard row: the score's name, best score, district, avatar url and ranks.
    /// </summary>
    public class Entry
    {
        public string name;
        public float score;
        public string district;
        public string url;
        public int rank;
        public int rank_friends;
        public int rank_global;

        public Entry(PB_Score s)
        {
            name = (s.first_name + " " + s.last_name).Trim();
            score = s.best;
            district = s.district;
            url = s.icon_url;
            rank = s.rank;
            rank_friends = s.rank_friends;
            rank_global = s.rank_global;
        }
    }
}
