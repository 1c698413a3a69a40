using UnityEngine;

/// <summary>
/// The main camera's rig: follows the player from behind, framed for what the player is doing.
/// While the intro clip plays, the clip moves the camera instead.
/// </summary>
public class PlayerCamera : MonoBehaviour
{
    public enum CameraState
    {
        GROUND,
        SLIDING,
        BRANCHING,
        SHOOTING,
        BAIL,
    }

    private const string INTRO_CLIP = "Camera_Intro";
    private const float FOLLOW_SPEED = 5.0f;

    // Per state, in the player's space: where the camera sits and the point it looks at
    private static readonly Vector3[] POSITION_OFFSETS = {
        new Vector3(0f, 3.5f, -6.0f),  // GROUND
        new Vector3(0f, 2.5f, -5.5f),  // SLIDING
        new Vector3(0f, 5.0f, -8.0f),  // BRANCHING
        new Vector3(0f, 2.5f, -4.5f),  // SHOOTING
        new Vector3(0f, 5.0f, -9.0f),  // BAIL
    };
    private static readonly Vector3[] LOOK_OFFSETS = {
        new Vector3(0f, 1.5f, 4.0f),   // GROUND
        new Vector3(0f, 1.0f, 4.0f),   // SLIDING
        new Vector3(0f, 1.0f, 10.0f),  // BRANCHING
        new Vector3(0f, 3.0f, 12.0f),  // SHOOTING
        new Vector3(0f, 0.5f, 0.0f),   // BAIL
    };

    private CameraState _state = CameraState.GROUND;

    /// <summary>
    /// Asks for a new framing. A request from the player's own moves (a slide starting or ending)
    /// does not undo the branching, shooting or bail framing the level set; the level's requests
    /// always apply.
    /// </summary>
    public bool AttemptStateChange(CameraState state, bool fromPlayerMove = false)
    {
        if (fromPlayerMove && (_state == CameraState.BRANCHING || _state == CameraState.SHOOTING || _state == CameraState.BAIL))
        {
            return false;
        }
        _state = state;
        return true;
    }

    void LateUpdate()
    {
        if (PlayerController.Instance == null)
        {
            return;
        }
        if (animation != null && animation.IsPlaying(INTRO_CLIP))
        {
            return;
        }

        Transform player = PlayerController.Instance.transform;
        Vector3 position = player.TransformPoint(POSITION_OFFSETS[(int)_state]);
        transform.position = Vector3.Lerp(transform.position, position, Time.deltaTime * FOLLOW_SPEED);
        transform.LookAt(player.TransformPoint(LOOK_OFFSETS[(int)_state]));
    }
}
