using UnityEngine;

/// <summary>
/// An animated level object (a swinging or moving hazard) whose animations keep pace with the
/// runner: the player sets the speed factor (0 at start speed, 1 at top speed) as it reaches it.
/// </summary>
public class AnimObject : MonoBehaviour
{
    public float minAnimSpeed = 1.0f;
    public float maxAnimSpeed = 2.0f;

    public void SetAnimSpeedFactor(float factor)
    {
        float speed = Mathf.Lerp(minAnimSpeed, maxAnimSpeed, factor);
        foreach (AnimationState state in animation)
        {
            state.speed = speed;
        }
    }
}
