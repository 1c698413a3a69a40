using UnityEngine;

/// <summary>
/// Base of every pooled object a level places (hazards, pickups, targets, markers). ObjectManager
/// makes the pools at load time and hands out an object whose Active is false; Spawn places and
/// shows it, Despawn hides it and gives it back to its pool.
/// </summary>
public class LevelObject : MonoBehaviour
{
    private bool _active = false;

    /// <summary>
    /// True from Spawn until Despawn. A spawned object stays taken even while hidden (a hit target),
    /// so the pool does not hand it out twice.
    /// </summary>
    public bool Active
    {
        get { return _active; }
    }

    void Awake()
    {
        // Pool objects wait hidden under the pool parent until they are spawned.
        if (!_active)
        {
            gameObject.SetActive(false);
        }
    }

    public void Spawn(Vector3 pos, Quaternion rot)
    {
        transform.position = pos;
        transform.rotation = rot;

        // Taken before activation, so Awake of a first activation keeps it shown.
        _active = true;
        gameObject.SetActive(true);

        Reset();
    }

    public void Despawn()
    {
        _active = false;
        gameObject.SetActive(false);
    }

    // Called on every spawn so a reused object starts fresh
    public virtual void Reset()
    {
    }
}
