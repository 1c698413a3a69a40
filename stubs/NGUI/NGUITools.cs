// Stands in for NGUI 2.x's NGUITools and NGUIMath: adding children and widget colliders, widget bounds and rectangle constraints.
using UnityEngine;

public static class NGUITools
{
    /// <summary>Instantiates prefab under parent, at the parent's origin, unrotated and unscaled, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>Gives go a trigger BoxCollider covering its widgets (no widget here has a depth to put it in front of).</summary>
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        if (go == null) return null;

        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null) box = go.AddComponent<BoxCollider>();

        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
        box.isTrigger = true;
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
        return box;
    }
}

public static class NGUIMath
{
    /// <summary>Bounds, in root's local space, of the active widgets at and under root (zero when there are none).</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform root)
    {
        UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);

        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        foreach (UIWidget w in widgets)
        {
            Vector2 size = w.relativeSize;
            Vector2 offset = w.pivotOffset;
            float x = (offset.x + 0.5f) * size.x;
            float y = (offset.y - 0.5f) * size.y;
            float hx = size.x * 0.5f;
            float hy = size.y * 0.5f;
            Transform wt = w.transform;

            for (int i = 0; i < 4; ++i)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? x - hx : x + hx, (i & 2) == 0 ? y - hy : y + hy, 0f);
                Vector3 v = root.InverseTransformPoint(wt.TransformPoint(corner));
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    /// <summary>The offset that moves the rectangle minRect..maxRect inside minArea..maxArea (or, if it is bigger, makes it cover the area).</summary>
    public static Vector3 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
    {
        Vector2 offset = Vector2.zero;

        float contentX = maxRect.x - minRect.x;
        float contentY = maxRect.y - minRect.y;
        float areaX = maxArea.x - minArea.x;
        float areaY = maxArea.y - minArea.y;

        if (contentX > areaX)
        {
            float diff = contentX - areaX;
            minArea.x -= diff;
            maxArea.x += diff;
        }
        if (contentY > areaY)
        {
            float diff = contentY - areaY;
            minArea.y -= diff;
            maxArea.y += diff;
        }

        if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
        if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
        if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
        if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;

        return offset;
    }
}
