using UnityEngine;

/// <summary>
/// Sits on the UIRoot beside UIManager. The widgets use reference atlases; SwapAtlases points
/// each one at its HD copy on tall screens and at its SD copy otherwise.
/// </summary>
public class AtlasSwapper : MonoBehaviour
{
    public const int HD_MIN_SCREEN_HEIGHT = 1280;

    public UIAtlas[] ReferenceAtlases = new UIAtlas[0];
    public UIAtlas[] SDAtlases = new UIAtlas[0];
    public UIAtlas[] HDAtlases = new UIAtlas[0];

    public void SwapAtlases()
    {
        UIAtlas[] source = (Screen.height >= HD_MIN_SCREEN_HEIGHT) ? HDAtlases : SDAtlases;
        for (int i = 0; i < ReferenceAtlases.Length && i < source.Length; i++)
        {
            ReferenceAtlases[i].replacement = source[i];
        }
    }
}
