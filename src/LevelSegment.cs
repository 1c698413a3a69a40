using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One piece of track: three lane splines and the places where its obstacles, pickups and targets
/// go. The places are the children of a child named "SpawnPoints"; each is named for what it spawns:
///   an ObjectManager.ObstacleType name (HAZARD_JUMP_1, BREAKABLE_2, ...) - that obstacle, turned as
///     the point is;
///   COLLECTIBLE - a spark or material; POWERUP - a powerup, only on segments spawned with one;
///   TARGET_0, TARGET_1, TARGET_2 - a target in shooting slot left, up, right; TARGETSTAND - a stand.
/// Segments wait hidden until spawned. Objects are taken from ObjectManager's pools when the segment
/// comes near (SpawnObstacles) and given back when it is despawned or spawned anew.
/// </summary>
public class LevelSegment : MonoBehaviour
{
    private const string SPAWN_POINTS   = "SpawnPoints";
    private const string COLLECTIBLE    = "COLLECTIBLE";
    private const string POWERUP        = "POWERUP";
    private const string TARGET         = "TARGET_";
    private const string TARGETSTAND    = "TARGETSTAND";

    public ObjectManager.SegmentType type = ObjectManager.SegmentType.RUNNING;
    // Lane splines, indexed by ObjectManager.SegmentLane: LEFT, MIDDLE, RIGHT
    public Spline[] Splines = new Spline[3];
    // Time on the lane splines where a branching segment commits the player to a side
    public float SplineChange = 0.5f;

    private bool _spawned = false;
    private bool _spawnPowerup = false;
    private bool _obstaclesSpawned = false;
    private List<LevelObject> _objects = new List<LevelObject>();
    private List<LevelObject> _targets = new List<LevelObject>();

    void Awake()
    {
        if (!_spawned)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Places and shows the segment. A reversed segment comes with its rotation already turned, so
    /// its spawn points follow; reversed is not needed beyond that.
    /// </summary>
    public void Spawn(Vector3 pos, Quaternion rot, bool spawnPowerup, bool reversed)
    {
        // A segment chosen again while still out gives back what it held at the old place
        ReleaseObjects();

        transform.position = pos;
        transform.rotation = rot;
        _spawnPowerup = spawnPowerup;

        _spawned = true;
        gameObject.SetActive(true);
    }

    public void Despawn()
    {
        ReleaseObjects();

        _spawned = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the spawn points from the pools. ObjectManager asks again for a segment it already
    /// filled (once two ahead, once one ahead), so only the first call after a spawn does it.
    /// </summary>
    public void SpawnObstacles()
    {
        if (_obstaclesSpawned)
        {
            return;
        }
        _obstaclesSpawned = true;

        Transform points = transform.FindChild(SPAWN_POINTS);
        if (points == null)
        {
            return;
        }

        ObjectManager objectManager = ObjectManager.Instance;
        for (int i = 0; i < points.childCount; i++)
        {
            Transform point = points.GetChild(i);
            string kind = point.name;
            LevelObject obj = null;

            if (kind == COLLECTIBLE)
            {
                obj = objectManager.SpawnCollectible(point.position);
            }
            else if (kind == POWERUP)
            {
                // Powerups are shared and never held by a segment; the next spawn takes one back
                if (_spawnPowerup)
                {
                    objectManager.SpawnPowerup(point.position);
                }
            }
            else if (kind == TARGETSTAND)
            {
                obj = objectManager.SpawnTargetStand(point.position);
            }
            else if (kind.StartsWith(TARGET))
            {
                LevelObject target = objectManager.SpawnTarget(point.position);
                if (target != null)
                {
                    _targets.Add(target);
                    TargetManager.Instance.AddTarget(target, int.Parse(kind.Substring(TARGET.Length)));
                }
            }
            else
            {
                ObjectManager.ObstacleType obstacle = (ObjectManager.ObstacleType)Enum.Parse(typeof(ObjectManager.ObstacleType), kind);
                obj = objectManager.SpawnObstacle(obstacle, point.position, point.rotation);
            }

            if (obj != null)
            {
                _objects.Add(obj);
            }
        }
    }

    private void ReleaseObjects()
    {
        foreach (LevelObject obj in _objects)
        {
            obj.Despawn();
        }
        foreach (LevelObject target in _targets)
        {
            TargetManager.Instance.RemoveTarget(target);
            target.Despawn();
        }
        _objects.Clear();
        _targets.Clear();
        _obstaclesSpawned = false;
    }
}
