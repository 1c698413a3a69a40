using UnityEngine;

/// <summary>
/// A button pinned to a corner of its panel, such as the craft panels' help button. It draws,
/// shows and hides like any RGUIButton.
/// </summary>
[AddComponentMenu("RGUI/RGUICorner")]
public class RGUICorner : RGUIButton
{
}
