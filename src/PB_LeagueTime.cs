/// <summary>
/// The current weekly league and the time left in it; -1 and null mark a value never sent.
/// </summary>
public class PB_LeagueTime {
	public int league_id = -1;
	public string start_time;
	public string end_time;
	public long start_timeStamp = -1;
	public long end_timeStamp = -1;
	public int days = -1;
	public int hours = -1;
	public int minutes = -1;
	public int seconds = -1;
	public int total_seconds = -1;
}
