using UnityEngine;

/// <summary>
/// A breakable obstacle hands the player to ActivateBreakable, which smashes, absorbs or
/// stumbles on it.
/// </summary>
public class Breakable : _TriggeredObject
{
	public override void ActivateObject(PlayerPhysics player)
	{
		// The collider is disabled before the player is told, so one pass counts as a single hit.
		collider.enabled = false;
		player.ActivateBreakable();
	}

	public override void ResetObject()
	{
		collider.enabled = true;
	}
}
