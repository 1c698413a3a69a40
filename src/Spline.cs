using UnityEngine;

/// <summary>
/// A lane path. Its nodes are the children of this object, in child order (at least two); the path
/// runs straight from node to node. A time t of 0 is the first node and 1 the last, spread by
/// length, so equal steps of t cover equal distances. Times a little outside 0..1 continue along the
/// first or last piece.
/// </summary>
public class Spline : MonoBehaviour
{
    private SplineNode[] _nodes = null;
    private float[] _distances;    // distance along the path at each node
    private float _length;

    public SplineNode[] SegmentNodes
    {
        get { Build(); return _nodes; }
    }

    // Number of straight pieces; SegmentNodes[SegmentCount] is the last node
    public int SegmentCount
    {
        get { Build(); return _nodes.Length - 1; }
    }

    public float Length
    {
        get { Build(); return _length; }
    }

    public Vector3 GetPositionOnSpline(float t)
    {
        Build();
        float distance = t * _length;
        int piece = GetPiece(distance);
        Vector3 start = _nodes[piece].Position;
        Vector3 end = _nodes[piece + 1].Position;
        // Not clamped, so a time past either end keeps going straight
        float u = (distance - _distances[piece]) / (_distances[piece + 1] - _distances[piece]);
        return start + (end - start) * u;
    }

    // Faces along the path, toward growing t
    public Quaternion GetOrientationOnSpline(float t)
    {
        Build();
        int piece = GetPiece(t * _length);
        return Quaternion.LookRotation(_nodes[piece + 1].Position - _nodes[piece].Position, Vector3.up);
    }

    /// <summary>
    /// The time of the path point nearest to p, within 0..1. The nearest point of each straight piece
    /// is found exactly, so no iteration is needed; iterations is kept for callers.
    /// </summary>
    public float GetClosestPointParam(Vector3 p, int iterations)
    {
        Build();
        float bestSqrDistance = float.MaxValue;
        float bestDistance = 0f;
        for (int i = 0; i < _nodes.Length - 1; i++)
        {
            Vector3 start = _nodes[i].Position;
            Vector3 piece = _nodes[i + 1].Position - start;
            float u = Mathf.Clamp01(Vector3.Dot(p - start, piece) / piece.sqrMagnitude);
            float sqrDistance = (p - (start + piece * u)).sqrMagnitude;
            if (sqrDistance < bestSqrDistance)
            {
                bestSqrDistance = sqrDistance;
                bestDistance = _distances[i] + u * (_distances[i + 1] - _distances[i]);
            }
        }
        return bestDistance / _length;
    }

    // The piece holding a distance along the path; distances outside the path take the end pieces
    private int GetPiece(float distance)
    {
        int piece = 0;
        while (piece < _nodes.Length - 2 && distance > _distances[piece + 1])
        {
            piece++;
        }
        return piece;
    }

    // Nodes do not move within the spline, so they and the lengths are gathered once
    private void Build()
    {
        if (_nodes != null)
        {
            return;
        }

        int count = transform.childCount;
        _nodes = new SplineNode[count];
        _distances = new float[count];
        _length = 0f;
        for (int i = 0; i < count; i++)
        {
            Transform child = transform.GetChild(i);
            SplineNode node = child.GetComponent<SplineNode>();
            if (node == null)
            {
                node = child.gameObject.AddComponent<SplineNode>();
            }
            _nodes[i] = node;
            if (i > 0)
            {
                _length += Vector3.Distance(_nodes[i - 1].Position, node.Position);
            }
            _distances[i] = _length;
        }
    }
}
