/*
 * Triggered obstacles that report their HazardType to the player. Hazard turns its collider off
 * and asks the player whether the hazard was cleared. If it was, slide and no-jump meshes are
 * hidden after a short delay, and a permanent hazard is re-armed after half a second. Gap reports
 * both entering and leaving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Gap : Hazard
{
	public int moveLaneOnPowerup = -1;

	public override void ActivateObject(PlayerPhysics player)
	{
		// With SpeedBurst or Shield active, a Gap that has a lane set moves the player into that
		// lane before the hazard applies. -1 means no lane.
		if (player.IsBonusFlagSet(PlayerPhysics.BonusFlags.SpeedBurst) || player.IsBonusFlagSet(PlayerPhysics.BonusFlags.Shield))
		{
			if (moveLaneOnPowerup != -1)
			{
				ObjectManager.Instance.ForceLaneSwitch(moveLaneOnPowerup);
			}
		}

		// --- activate the hazard on the player
		player.ActivateHazard(type, false);
	}

	public override void DeactivateObject(PlayerPhysics player)
	{
		// --- activate the hazard on the player
		player.ActivateHazard(type, true);
	}

	public override void ResetObject()
	{
		//no-op
	}
}

public class Hazard : _TriggeredObject
{
	public enum HazardType
	{
		JUMP = 0,
		JUMP_SLIDE,
		SLIDE,
		LANE,
		GAP,
		NO_JUMP,
	}

	public const float HIDE_SLIDE = 0.125f;
	public const float HIDE_NOJUMP = 0.225f;

	public HazardType type;
	public MeshRenderer[] meshRenderer;
	public bool isPermanent = false;

	public override void ActivateObject(PlayerPhysics player)
	{
        collider.enabled = false;
		// --- activate the hazard on the player
		bool cleared = player.ActivateHazard(type, false);
		if (cleared)
		{
			if (type == HazardType.SLIDE)
			{
				StartCoroutine("hideObject", HIDE_SLIDE);
			}
			else if (type == HazardType.NO_JUMP)
			{
				StartCoroutine("hideObject", HIDE_NOJUMP);
			}
		}
		if (isPermanent)
		{
			StartCoroutine("resetTheObject");
		}
	}

    public override void ResetObject()
    {
	    // Stopping coroutines cancels any pending hide or re-arm, so it cannot undo this reset.
	    StopAllCoroutines();
        
	    collider.enabled = true;
	    if (type == HazardType.SLIDE || type == HazardType.NO_JUMP)
        {
            foreach (MeshRenderer mesh in meshRenderer)
            {
                mesh.enabled = true;
            }
        }
    }

    private IEnumerator resetTheObject()
    {
        yield return new WaitForSeconds(0.5f);
        collider.enabled = true;
    }

	private IEnumerator hideObject(float delay)
	{
		yield return new WaitForSeconds(delay);
		foreach (MeshRenderer mesh in meshRenderer)
		{
			mesh.enabled = false;
		}
	}
}
