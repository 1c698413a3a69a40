/*
 * Base for objects the player triggers. Reset clears Activated before calling the ResetObject
 * hook, so subclasses restore their own state after activation is already off.
 */
using UnityEngine;

public class _TriggeredObject : LevelObject
{
	// --- default callbacks...
	private bool _activated = false;
	public bool Activated{
		get { return (_activated); }
		set { _activated = value; }
	}

	// Callbacks
	public override void Reset()
	{
		// --- reset activation
		Activated = false;

		// --- call type specific callback
		ResetObject();
	}
	
	public virtual void ActivateObject(PlayerPhysics player)
	{
	}

	public virtual void DeactivateObject(PlayerPhysics player)
	{
	}

	public virtual void ResetObject()
	{
	}
}
