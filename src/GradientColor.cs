using UnityEngine;

/// <summary>
/// One colour stop of a Palette Gradient, at Position between 0 and 1.
/// </summary>
public class GradientColor
{
    public readonly Color32 Color;
    public readonly float Position;

    public GradientColor(Color32 color, float position)
    {
        Color = color;
        Position = position;
    }
}
