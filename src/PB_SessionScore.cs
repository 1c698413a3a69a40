/// <summary>
/// One player's total in a session, merged into the matching session user once read.
/// </summary>
public class PB_SessionScore : PB_Identity {
	public string email;
	public float score = -1;
}
