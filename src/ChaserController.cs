/*
 * Each frame while alive, keeps the chaser behind the player, drops it onto ground found by a
 * raycast, and turns it toward the player on the horizontal plane only.
 */
using UnityEngine;

public class ChaserController : MonoBehaviour
{
    private Transform _player;
    public float distance = 10;
    public bool alive = true;

    void Start()
    {
        _player = GameObject.FindWithTag("Player").GetComponent<Transform>();
    }

    void Update()
    {
        // The local offset is -(distance + 3.3) on z, so a distance of 10 places the chaser 13.3
        // units behind the player.
        if(alive)
            transform.position = _player.TransformPoint(new Vector3(0,0,-distance - 3.3f));

        RaycastHit hit;

        // Use raycast to shoot down from just above the chaser and find the ground
        
		if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 5, 512)) 
        {
            transform.position = hit.point;
        }

        if (alive)
        {
            transform.LookAt(_player);
            transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
        }
    }
}
