using UnityEngine;

public class CoinMagnetCollision : MonoBehaviour
{
    private bool Activated = false;

    public void enableCoinMagnetCollision(bool enable)
    {
        this.GetComponent<Collider>().enabled = enable;
    }

    void OnTriggerEnter(Collider other)
    {
        Collectible obj = other.GetComponent<Collectible>();
        // Only colliders that are themselves triggers and carry a Collectible get activated.
        if (obj != null && other.isTrigger)
        {
            // The PlayerPhysics component is expected on the parent of this collider.
            obj.ActivateObject(transform.parent.GetComponent<PlayerPhysics>());
        }
    }
}
