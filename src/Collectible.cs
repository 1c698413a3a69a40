/*
 * Pulls a triggered pickup toward the player, then hands out its reward. ActivateObject marks it
 * activated, turns the collider off and starts the Collect coroutine. Collect moves the object
 * toward the player's Base each frame until it is close, hides the mesh, sends a spark or material
 * message and plays a sound chosen by type, then plays a collect effect. ResetObject is reached
 * through the base Reset and turns the collider and mesh back on so the object can be used again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Welderix.Util;

public class Collectible : _TriggeredObject
{
	public enum CollectibleType
	{
		SPARK_BRONZE=0,
        SPARK_SILVER,
        SPARK_GOLD,

        MATERIAL_BREAD,        
        MATERIAL_METAL,
        MATERIAL_WOOD,
        MATERIAL_NET,
        MATERIAL_COAL,
        MATERIAL_SOLENOID,

        MATERIAL_KATNISS,
        MATERIAL_PRIMROSE,
        MATERIAL_RUE,
        MATERIAL_DANDELION,
        MATERIAL_DAISY,
    }

    public Renderer mesh;
    public CollectibleType type;

    public override void ActivateObject(PlayerPhysics player)
    {
		// Activated is cleared only by the base Reset, so a second trigger before then does
		// nothing. Turning the collider off also stops further trigger contacts.
		if (!Activated)
		{
			Activated = true;

			collider.enabled = false;
			// The string form of StopCoroutine only stops coroutines that were started by name,
			// which is how Collect is started. Any running copy therefore ends before a new one
			// begins.
			StopCoroutine("Collect");
			StartCoroutine("Collect",player);
		}
    }

	IEnumerator Collect(PlayerPhysics player)
	{
		float slerpSpeed = 2.0f;
		Transform t = transform;
		Transform target = player.Base;
		// 3.5 is a squared distance, so the pull ends once the object is within about 1.87 units
		// of the player's Base.
		while (Vector3.SqrMagnitude(t.position-target.position) > 3.5f)
		{
			float dt = Time.deltaTime;
			// The target is led by one frame of player velocity so the object keeps up with a
			// moving player. The blend factor slerpSpeed*dt grows 15% each frame: at 60 frames per
			// second the first step blends about 3% of the way, and after 10 frames slerpSpeed is
			// about 8.1, so each step blends about 13%. Vector3.Slerp clamps the factor to 1.
			t.position = Vector3.Slerp(t.position,target.position+player.velocity*dt,slerpSpeed*dt);
            slerpSpeed *= 1.15f;
            yield return 0;
		}
        // Only the renderer is hidden and the object stays in place, so ResetObject can show it
        // again.
        mesh.enabled = false;
        		
		// --- depending on the reward type...
		switch (type)
		{
			// The three spark cases differ only in the sound clip. Each sends the spark type
			// itself with the values 1, 1.
			case CollectibleType.SPARK_BRONZE:
			{
				// --- send a message to the player to give them a spark
				MessageRouter.Instance.SendMessage(
					new PlayerPhysics.CollectSparkMessage(new Message.Header(), type, 1, 1));

				// --- play sound...
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.COLLECTIBLE, "collectSparkBronze", false, 1);
				break;
			}

			case CollectibleType.SPARK_SILVER:
			{
				// --- send a message to the player to give them a spark
				MessageRouter.Instance.SendMessage(
					new PlayerPhysics.CollectSparkMessage(new Message.Header(), type, 1, 1));

				// --- play sound...
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.COLLECTIBLE, "collectSparkSilver", false, 1);
				break;
			}

			case CollectibleType.SPARK_GOLD:
			{
				// --- send a message to the player to give them a spark
				MessageRouter.Instance.SendMessage(
					new PlayerPhysics.CollectSparkMessage(new Message.Header(), type, 1, 1));

				// --- play sound...
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.COLLECTIBLE, "collectSparkGold", false, 1);
				break;
			}

			// Each material case sends one unit of its matching Craft.MaterialType and uses the
			// shared collectBonus clip. A type with no case here sends no message and plays no
			// sound, but still reaches the effect below.
			case CollectibleType.MATERIAL_BREAD:
			{
				MessageRouter.Instance.SendMessage(
					new PlayerPhysics.CollectMaterialMessage(new Message.Header(), Craft.MaterialType.Bread, 1));

				// --- play sound...
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.MATERIAL, "collectBonus", false, 1);
				break;
			}

			case CollectibleType.MATERIAL_WOOD:
			{
				MessageRouter.Instance.SendMessage(
					new PlayerPhysics.CollectMaterialMessage(new Message.Header(), Craft.MaterialType.Wood, 1));

				// --- play sound...
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.MATERIAL, "collectBonus", false, 1);
				break;
			}

			case CollectibleType.MATERIAL_METAL:
			{
				MessageRouter.Instance.SendMessage(
					new PlayerPhysics.CollectMaterialMessage(new Message.Header(), Craft.MaterialType.Metal, 1));

				// --- play sound...
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.MATERIAL, "collectBonus", false, 1);
				break;
			}

			case CollectibleType.MATERIAL_NET:
			{
				MessageRouter.Instance.SendMessage(
					new PlayerPhysics.CollectMaterialMessage(new Message.Header(), Craft.MaterialType.Net, 1));

				// --- play sound...
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.MATERIAL, "collectBonus", false, 1);
				break;
			}

			case CollectibleType.MATERIAL_SOLENOID:
			{
				MessageRouter.Instance.SendMessage(
					new PlayerPhysics.CollectMaterialMessage(new Message.Header(), Craft.MaterialType.Solenoid, 1));

				// --- play sound...
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.MATERIAL, "collectBonus", false, 1);
				break;
			}

			case CollectibleType.MATERIAL_COAL:
			{
				MessageRouter.Instance.SendMessage(
					new PlayerPhysics.CollectMaterialMessage(new Message.Header(), Craft.MaterialType.Coal, 1));

				// --- play sound...
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.MATERIAL, "collectBonus", false, 1);
				break;
			}
			
			case CollectibleType.MATERIAL_PRIMROSE:
			{
				MessageRouter.Instance.SendMessage(
					new PlayerPhysics.CollectMaterialMessage(new Message.Header(), Craft.MaterialType.Primrose, 1));

				// --- play sound...
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.MATERIAL, "collectBonus", false, 1);
				break;
			}

			case CollectibleType.MATERIAL_RUE:
			{
				MessageRouter.Instance.SendMessage(
					new PlayerPhysics.CollectMaterialMessage(new Message.Header(), Craft.MaterialType.Rue, 1));

				// --- play sound...
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.MATERIAL, "collectBonus", false, 1);
				break;
			}

			case CollectibleType.MATERIAL_KATNISS:
			{
				MessageRouter.Instance.SendMessage(
					new PlayerPhysics.CollectMaterialMessage(new Message.Header(), Craft.MaterialType.Katniss, 1));

				// --- play sound...
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.MATERIAL, "collectBonus", false, 1);
				break;
			}
		}

		// Runs for every type after the switch, at the mesh position where the pull ended.
		EffectsManager.Instance.PlayCollectEffect(type, mesh.transform.position);
	}



	// Callbacks
	public override void ResetObject()
	{
		// Activated has already been cleared by _TriggeredObject.Reset when this runs, so the next
		// trigger starts a fresh Collect.
		collider.enabled = true;
        mesh.enabled = true;
	}
}
