/*
 * A level object holding a distance and a renderer, both given through setters, plus a static
 * Instance accessor that reads _instance.
 */
using UnityEngine;

public class DistanceMarker : LevelObject
{
    private static DistanceMarker _instance = null;
    private Renderer facebookImage;
    private int friendDistance;

    public static DistanceMarker Instance
    {
        get { return _instance; }
    }

    public void setDistance(int distance)
    {
        friendDistance = distance;
    }

    public void setFBImage(Renderer fbImage)
    {
        facebookImage = fbImage;
    }
}
