using System.Collections.Generic;
using UnityEngine;
using Welderix.Util;

/// <summary>
/// Archery in shooting segments. Segments hand over the targets they spawn, each in a slot (0 left,
/// 1 up, 2 right); a shot at a slot hits the nearest target of that slot ahead of the player. The
/// arrow shot is the best kind the save holds; basic arrows never run out.
/// </summary>
public class TargetManager : MonoBehaviour
{
    public enum ArrowType
    {
        Basic,
        Rue,
        Primrose,
        Katniss,
    }

    private const int NUM_SLOTS = 3;
    // Targets farther ahead than this are out of reach
    private const float MAX_SHOT_DISTANCE = 50f;

    private static TargetManager _instance = null;
    private List<LevelObject>[] _targets = new List<LevelObject>[NUM_SLOTS];
    private bool _targetsEnabled = false;
    private MessageRouter.Handler _messageHandler = null;

    public static TargetManager Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
        for (int i = 0; i < NUM_SLOTS; i++)
        {
            _targets[i] = new List<LevelObject>();
        }
    }

    void Start()
    {
        // Leaving a shooting segment reports the shooting score; targets are off from then on
        _messageHandler = new MessageRouter.Handler();
        _messageHandler.AddHandler<PlayerPhysics.ShootPercentMessage>(OnMessage_ShootPercent);
    }

    void OnDestroy()
    {
        if (_messageHandler != null)
        {
            _messageHandler.RemoveAll();
        }
    }

    public void EnableTargets(bool enable)
    {
        _targetsEnabled = enable;
    }

    // The best arrow kind left in the save's quiver
    public static ArrowType getArrowType()
    {
        if (GameManager.SaveData.GetArrowCount(ArrowType.Katniss) > 0)
        {
            return ArrowType.Katniss;
        }
        if (GameManager.SaveData.GetArrowCount(ArrowType.Primrose) > 0)
        {
            return ArrowType.Primrose;
        }
        if (GameManager.SaveData.GetArrowCount(ArrowType.Rue) > 0)
        {
            return ArrowType.Rue;
        }
        return ArrowType.Basic;
    }

    // Arrows left of the kind shot next; 0 for basic arrows, which are not counted
    public int getNumArrows()
    {
        return GameManager.SaveData.GetArrowCount(getArrowType());
    }

    public void AddTarget(LevelObject target, int slot)
    {
        _targets[slot].Add(target);
    }

    public void RemoveTarget(LevelObject target)
    {
        for (int i = 0; i < NUM_SLOTS; i++)
        {
            _targets[i].Remove(target);
        }
    }

    /// <summary>
    /// Shoots one arrow at a slot, spending it from the save unless it is basic. Returns the arrow
    /// kind that hit (its ArrowType value), or -1 for a miss.
    /// </summary>
    public int ShootTarget(int slot)
    {
        ArrowType arrow = getArrowType();
        if (arrow != ArrowType.Basic)
        {
            GameManager.SaveData.SpendArrow(arrow);
            MessageRouter.Instance.SendMessage(new PlayerPhysics.UpdateArrowMessage(new Message.Header(), getArrowType(), getNumArrows()));
        }

        if (!_targetsEnabled)
        {
            return -1;
        }

        LevelObject target = FindTarget(slot);
        if (target == null)
        {
            return -1;
        }

        // The hit target drops out of sight; it stays taken until its segment gives it back
        _targets[slot].Remove(target);
        target.gameObject.SetActive(false);
        return (int)arrow;
    }

    private LevelObject FindTarget(int slot)
    {
        Transform player = PlayerController.Instance.playerPhysics.transform;
        LevelObject nearest = null;
        float nearestDistance = MAX_SHOT_DISTANCE;
        foreach (LevelObject target in _targets[slot])
        {
            Vector3 toTarget = target.transform.position - player.position;
            if (target.Active && Vector3.Dot(toTarget, player.forward) > 0f && toTarget.magnitude <= nearestDistance)
            {
                nearest = target;
                nearestDistance = toTarget.magnitude;
            }
        }
        return nearest;
    }

    private void OnMessage_ShootPercent(PlayerPhysics.ShootPercentMessage msg)
    {
        EnableTargets(false);
    }
}
