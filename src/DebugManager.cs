using UnityEngine;

/// <summary>
/// Added to the GameManager object. LevelManager seeds RoboRandom from OverrideSeed when
/// UseOverrideSeed is set, and otherwise writes the seed it used back here, so a run can be
/// replayed.
/// </summary>
public class DebugManager : MonoBehaviour
{
    public bool UseOverrideSeed;
    public int OverrideSeed;
}
