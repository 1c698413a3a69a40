/*
 * Grants a bonus flag once on contact and hides its mesh, shadow and effect. On reset it places
 * the shadow on the surface below and shows everything again.
 */
using UnityEngine;

public class Powerup : _TriggeredObject
{
	public GameObject shadow;
    public Renderer mesh;
	public PlayerPhysics.BonusFlags type;
	public ParticleSystem powerupVFX;

	public override void ActivateObject(PlayerPhysics player)
	{
		if (!Activated)
		{
		    Activated = true;
		    collider.enabled = false;
		    mesh.enabled = false;
            player.ActivateBonus(type, true);
            shadow.renderer.enabled = false;
            if(powerupVFX != null )
            {
                powerupVFX.Stop();
            }
		}
	}
   
	public override void ResetObject()
	{       
        //Place shadow appropriately
        RaycastHit hit;
        // Casts down up to 10 units, against layer 9 only. If nothing is hit, the shadow keeps its
        // last placement. The 0.1 lift keeps the shadow above the surface, and the rotation aligns
        // its up axis with the hit normal.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 10.0f, 1 << 9))
        {
            shadow.transform.position = hit.point + new Vector3(0, 0.1f, 0);
            shadow.transform.rotation = Quaternion.LookRotation(Vector3.forward, hit.normal);
        }
	    collider.enabled = true;
	    mesh.enabled = true;
        shadow.renderer.enabled = true;
        if(powerupVFX != null )
        {
            powerupVFX.Play();
        }
    }
}
