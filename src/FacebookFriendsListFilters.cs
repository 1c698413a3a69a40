/// <summary>
/// Sent to the server by name as the friend list filter.
/// </summary>
public enum FacebookFriendsListFilters
{
    all
}
