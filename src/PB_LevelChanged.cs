/// <summary>
/// Records one level change for a player: new and previous hp and level, their differences, a
/// timestamp and an optional score profile, all filled in by the caller. Each number starts at -1,
/// which console prints as it is, and the finalizer resets the fields through release.
/// </summary>
public class PB_LevelChanged {
	public PB_ProfileScore profileScore;
	public long timestamp = -1;
	public float new_hp = -1;
	public float prev_hp = -1;
	public float hp_difference = -1;
	public int new_level = -1;
	public int prev_level = -1;
	public int level_difference = -1;

	// ------------------------------------------------------------------

	public PB_LevelChanged() {
		profileScore		= null;
		timestamp			= -1;
		new_hp				= -1;
		prev_hp				= -1;
		hp_difference		= -1;
		new_level			= -1;
		prev_level			= -1;
		level_difference	= -1;
	}

	// ------------------------------------------------------------------

	private void release() {
		profileScore		= null;
		timestamp			= -1;
		new_hp				= -1;
		prev_hp				= -1;
		hp_difference		= -1;
		new_level			= -1;
		prev_level			= -1;
		level_difference	= -1;
	}

	~PB_LevelChanged() {
		release();
	}

	// ------------------------------------------------------------------

	public void console() {
		PlayblazerManager.PB_DebugLog("class        := " + this.GetType().ToString());
		// The nested score is printed first through its own console method, and is skipped when
		// none was attached.
		if(profileScore != null) {
			profileScore.console();
		}
		PlayblazerManager.PB_DebugLog("timestamp    := " + timestamp);
		PlayblazerManager.PB_DebugLog("new_hp       := " + new_hp);
		PlayblazerManager.PB_DebugLog("prev_hp      := " + prev_hp);
		PlayblazerManager.PB_DebugLog("hp_difference    := " + hp_difference);
		PlayblazerManager.PB_DebugLog("new_level    := " + new_level);
		PlayblazerManager.PB_DebugLog("prev_level   := " + prev_level);
		PlayblazerManager.PB_DebugLog("level_difference := " + level_difference);
	}
}
