/*
 * Holds fixed opaque Color32 values, each with alpha 255, and builds three colour gradients from
 * them as GradientColor stops placed between 0 and 1. The fields are static readonly, so each
 * gradient is built once from the colour fields declared above it.
 */
using UnityEngine;

public static class Palette
{
    public static readonly Color32 SLATE = new Color32(88, 94, 97, 255);
    public static readonly Color32 GUNMETAL = new Color32(33, 33, 33, 255);
    public static readonly Color32 BLACK = new Color32(0, 0, 0, 255);

    public static readonly Color32 GOLD = new Color32(203, 169, 72, 255);
    public static readonly Color32 BRONZE = new Color32(150, 96, 6, 255);
    public static readonly Color32 TARNISH = new Color32(72, 43, 15, 255);

    public static readonly Color32 WHITE = new Color32(255, 255, 255, 255);

    public static readonly Color32 FIRE1 = new Color32(243, 232, 168, 255);
    public static readonly Color32 FIRE2 = new Color32(246, 175, 78, 255);
    public static readonly Color32 FIRE3 = new Color32(219, 97, 28, 255);
    public static readonly Color32 FIRE4 = new Color32(160, 44, 21, 255);
    public static readonly Color32 FIRE5 = new Color32(115, 22, 13, 255);
    public static readonly Color32 FIRE6 = new Color32(52, 10, 4, 255);

    public static readonly Color32 RG1 = new Color32(255, 214, 140, 255);
    public static readonly Color32 RG2 = new Color32(252, 183, 90, 255);
    public static readonly Color32 RG3 = new Color32(195, 129, 33, 255);
    public static readonly Color32 RG4 = new Color32(158, 88, 2, 255);
    public static readonly Color32 RG5 = new Color32(90, 50, 1, 255);

    /// <summary>
    /// Stops run every 0.2 from the darkest shade, FIRE6 at 0, to the lightest, FIRE1 at 1.
    /// </summary>
    public static readonly Gradient FIRE = new Gradient(new GradientColor(FIRE6, 0), new GradientColor(FIRE5, 0.2f), new GradientColor(FIRE4, 0.4f), new GradientColor(FIRE3, 0.6f), new GradientColor(FIRE2, 0.8f), new GradientColor(FIRE1, 1));
    /// <summary>
    /// Stops are uneven, with TARNISH to BRONZE spanning 0.4, and the top end reuses FIRE1 from the
    /// fire ramp.
    /// </summary>
    public static readonly Gradient METAL = new Gradient(new GradientColor(TARNISH, 0), new GradientColor(BRONZE, 0.4f), new GradientColor(GOLD, 0.8f), new GradientColor(FIRE1, 1));
    /// <summary>
    /// Unlike FIRE, this ramp runs from light at 0 to dark at 1, in steps of 0.25.
    /// </summary>
    public static readonly Gradient RG = new Gradient(new GradientColor(RG1, 0), new GradientColor(RG2, 0.25f), new GradientColor(RG3, 0.5f), new GradientColor(RG4, 0.75f), new GradientColor(RG5, 1f));
}
