/// <summary>
/// One entry of the HUD event feed: a power-up running for `duration` seconds, or sparks or a
/// material picked up (`amount`), shown for `duration` seconds.
/// </summary>
public class HUDEvent
{
	public enum Type
	{
		COLLECT_POW_MAGNET,
		COLLECT_POW_MULTIPLIER,
		COLLECT_POW_SHIELD,
		COLLECT_POW_SPEED,
		COLLECT_SPARK_BRONZE,
		COLLECT_SPARK_SILVER,
		COLLECT_SPARK_GOLD,
		COLLECT_MAT_BREAD,
		COLLECT_MAT_COAL,
		COLLECT_MAT_KATNISS,
		COLLECT_MAT_METAL,
		COLLECT_MAT_NET,
		COLLECT_MAT_PRIMROSE,
		COLLECT_MAT_RUE,
		COLLECT_MAT_SOLENOID,
		COLLECT_MAT_WOOD
	}
	
	private const string PREFIX = "COLLECT_";
	
	public Type type;
	public float duration;
	public int amount;
	
	public HUDEvent(Type type, float duration, int amount)
	{
		this.type = type;
		this.duration = duration;
		this.amount = amount;
	}
	
	// Accessor - a power-up, which counts its time down, rather than a pickup:
	public bool PowerUp
	{
		get{ return type <= Type.COLLECT_POW_SPEED; }
	}
	
	// Accessor - the sprite: "icon_S_pow_magnet", "icon_S_spark_gold", "icon_XS_material_rue"...
	public string Icon
	{
		get{
			string name = type.ToString().Substring(PREFIX.Length).ToLower();
			if(type >= Type.COLLECT_MAT_BREAD)
				return "icon_XS_material_" + name.Substring("mat_".Length);
			return "icon_S_" + name;
		}
	}
	
	// Accessor - the localized name ("HUDEvent_COLLECT_POW_MAGNET" in the text table):
	public string Name
	{
		get{ return UILoc.Localize("HUDEvent_" + type); }
	}
}
