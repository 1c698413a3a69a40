/// <summary>
/// A Palette colour ramp: colour stops in order of position from 0 to 1. Being in the global
/// namespace, it is the Gradient that Palette means, not UnityEngine's.
/// </summary>
public class Gradient
{
    public readonly GradientColor[] Colors;

    public Gradient(params GradientColor[] colors)
    {
        Colors = colors;
    }
}
