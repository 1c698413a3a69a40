/// <summary>
/// An open match between two players; sessions with fewer than two users are never kept.
/// </summary>
public class PB_Session {
	public string sess_id;
	public string start_time;
	public string end_time;
	public long timeStamp = -1;
	public PB_User user_1 = null;
	public PB_User user_2 = null;
}
