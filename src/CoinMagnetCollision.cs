/*
 * Lets a toggleable trigger collider activate collectibles it touches, passing the parent's
 * PlayerPhysics; only trigger colliders that carry a Collectible count.
 */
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
        Collectible collectible = other.GetComponent<Collectible>();
        if (collectible != null && other.isTrigger)
        {
            collectible.ActivateObject(transform.parent.GetComponent<PlayerPhysics>());
        }
    }
}
