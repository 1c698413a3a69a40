/*
 * Turns the first touch on screen into player gestures, but only while the level is in its GAME
 * state. Update reads touch zero each frame and tells UpdateTouch whether it is held and where.
 * UpdateTouch runs a state machine: a press starts a drag, and a drag past the threshold becomes a
 * swipe through AnalyzeGesture. A release without a swipe is a tap, which is turned into a gesture
 * from its screen third while the player is shooting. Every gesture goes to
 * PlayerPhysics.ActivateGesture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Welderix.Util;

public class PlayerInput : MonoBehaviour
{
	public enum InputGesture
	{
		NONE = 0,
		SWIPE_UP,
		SWIPE_DOWN,
		SWIPE_LEFT,
		SWIPE_RIGHT,
		HOLD,
	}

    public enum InputState
    {
        IDLE = 0,
        MOVE,
        HOLD_DOWN,
        INACTIVE,
    }

    /// <summary>
    /// IDLE waits for a press and MOVE tracks a drag. INACTIVE ignores the rest of a touch after
    /// its swipe, and HOLD_DOWN waits for release.
    /// </summary>
    private InputState _inputState = InputState.IDLE;

	// --- singleton...
	private static PlayerInput _instance;
	public static PlayerInput Instance
	{
		get { return(_instance); }
	}

	// --- player states...
	public enum PlayerState {ALL, GROUND, AIR}

	// --- gesture detection thresholds...
	private const float SWIPE_THRESHOLD = 1000.0f;
	
	// --- message handling...
    private MessageRouter.Handler _messageHandler;
    
    float screenWidthThird = 0;
    float screenHeightThird = 0;

	public bool InputActive {
		get {
			switch (Application.platform) {
			case RuntimePlatform.Android :
			case RuntimePlatform.IPhonePlayer :
				return (Input.touchCount > 0);

			default :
				return (Input.GetMouseButton(0));
			}
		}
	}

	float firstTouchTime = -2000;
	Vector3 firstTouchPos = Vector2.zero;

	void Start() {
		_instance = this;
		StartCoroutine("DelayedStart");
	}

	IEnumerator DelayedStart() {

		// The screen thirds stay zero until GameManager.Instance exists. They are computed once
		// and are not updated later.
		while (GameManager.Instance == null) {
			yield return 0;
		}
        screenWidthThird = Screen.width / 3.0f;
        screenHeightThird = Screen.height / 3.0f;
	}

    void Update()
    {
        UpdateInput();
    }

    void UpdateInput()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            switch (touch.phase)
            {
                // Began, Moved and Stationary count as held. Ended, Canceled and having no touch
                // all count as released. Only touches are read here, not the mouse.
                case TouchPhase.Began:
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    UpdateTouch(true, new Vector3(touch.position.x, touch.position.y, 0));
                break;

                default:
                    UpdateTouch(false);
                break;
            }
        }
        else
        {
            UpdateTouch(false);
        }
    }

	void UpdateTouch(bool inputActive, Vector3 touchPos = default(Vector3)) {
		// An open gameplay popup drops any drag back to IDLE, so a finger still down when the
		// popup closes starts a new drag.
		if (PlayerController.Instance.playerPhysics.GameplayPopup) {
			_inputState = InputState.IDLE;
			return;
		}
        // --- only process input if playing...
        LevelManager.LevelState state = LevelManager.State;
        switch (state)
        {
            case LevelManager.LevelState.GAME:
            {
                // --- state machine to determine user intent...
                switch (_inputState)
                {
                    case InputState.IDLE :
                        if (inputActive) {
                            firstTouchTime = Time.timeSinceLevelLoad;
                            firstTouchPos = touchPos;
                            _inputState = InputState.MOVE;
                        }
                        else {
                            _inputState = InputState.IDLE;
                            return;
                        }
                        break;

                    case InputState.MOVE :
                        if (inputActive) {
                            // SWIPE_THRESHOLD is compared with the squared distance, so a swipe
                            // needs a drag of more than about 31.6 pixels. Until then the touch
                            // stays in MOVE.
                            float dragSqrDistance = Vector2.SqrMagnitude(touchPos - firstTouchPos);
                            if (dragSqrDistance > SWIPE_THRESHOLD)
                            {
                                if (AnalyzeGesture(touchPos))
                                {
                                    // Once a swipe fires, the rest of the touch is ignored, giving
                                    // one swipe per touch.
                                    _inputState = InputState.INACTIVE;
                                    return;
                                }
                            }
                        }
                        else {
							// --- If touch & release found within threshold distance; think Quick Touch
                            //  detect as CLICK
							if (PlayerController.Instance.playerPhysics.IsPhysicsStateFlagSet(PlayerPhysics.PhysicsStateFlags.Shooting)) {
                                
                                // A tap is placed by its first touch position. Screen y grows
                                // upward, so the y test excludes the bottom third, where a tap
                                // does nothing. On a 1080 by 1920 screen the thirds are 360 and
                                // 640, so a tap at (500, 900) gives SWIPE_UP. A tap exactly on a
                                // column boundary matches no branch.
                                if (firstTouchPos.x < screenWidthThird && firstTouchPos.y > screenHeightThird)
                                {
                                    PlayerController.Instance.playerPhysics.ActivateGesture(InputGesture.SWIPE_LEFT);
                                }
                                else if (firstTouchPos.x > screenWidthThird && firstTouchPos.x < (screenWidthThird* 2) && firstTouchPos.y > screenHeightThird)
                                {
                                    PlayerController.Instance.playerPhysics.ActivateGesture(InputGesture.SWIPE_UP);
                                }
                                else if (firstTouchPos.x > (screenWidthThird*2) && firstTouchPos.y > screenHeightThird)
                                {
                                    PlayerController.Instance.playerPhysics.ActivateGesture(InputGesture.SWIPE_RIGHT);
                                }
							}
                            _inputState = InputState.IDLE;
							return;
                        }
                        break;

                    case InputState.HOLD_DOWN :
                        if (inputActive) {
                            // do nothing
                        }
                        else {
                            _inputState = InputState.IDLE;
							return;
                        }
                        break;

                    case InputState.INACTIVE :
                        if (!inputActive) {
                            _inputState = InputState.IDLE;
							return;
                        }
                        break;
                }
                break;
            }
        }
    }

	private bool AnalyzeGesture(Vector3 pos) {
		float diffX = pos.x - firstTouchPos.x;
		float diffY = pos.y - firstTouchPos.y;

		// These are absolute values: the larger axis picks horizontal or vertical, and its sign
		// picks the side. For a drag of dx 40 and dy -10 the horizontal axis wins and SWIPE_RIGHT
		// is sent.
		float xMag = (diffX < 0) ? diffX * -1 : diffX;
		float yMag = (diffY < 0) ? diffY * -1 : diffY;

		if (xMag > yMag) {
			if (diffX > 0){
                PlayerController.Instance.playerPhysics.ActivateGesture(InputGesture.SWIPE_RIGHT);
			} else {
                PlayerController.Instance.playerPhysics.ActivateGesture(InputGesture.SWIPE_LEFT);
            }
            return true;
		} else if (yMag > xMag) {

			if (diffY > 0) {
                PlayerController.Instance.playerPhysics.ActivateGesture(InputGesture.SWIPE_UP);
            }
			else {
                PlayerController.Instance.playerPhysics.ActivateGesture(InputGesture.SWIPE_DOWN);
            }
            return true;
		}

        // Equal magnitudes pick no direction, so UpdateTouch stays in MOVE and tries again next
        // frame.
        return false;
	}
}
