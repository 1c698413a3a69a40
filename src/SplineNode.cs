using UnityEngine;

/// <summary>
/// One node of a Spline: a child of the spline's object, placed where the path passes.
/// </summary>
public class SplineNode : MonoBehaviour
{
    // World position, so it follows the segment wherever it is spawned
    public Vector3 Position
    {
        get { return transform.position; }
    }
}
