using UnityEngine;
using System.Collections.Generic;
using Robomodo.Util;

// Each individual level will have one of these in their scene, responsible for level-specific data and event aggregation.
public class LevelManager : MonoBehaviour
{
    /* MEMBERS */
    // Data
    public enum LevelState
    {
        INITIAL,
        PREGAME,
        GAME,
        PAUSED,
        ENDGAME,
    }
    
    /// <summary>
    /// State and instance are static, so the last LevelManager to run Awake owns them and every
    /// caller sees one shared level state.
    /// </summary>
    private static LevelState _state;
    private static LevelManager _instance;
    public bool isGamePaused;

    // Data
    public class StateChangeMessage : Message
    {
        public LevelState NewState;
        public LevelState PrevState;

        public StateChangeMessage(LevelState newState, LevelState prevState)
        {
            NewState = newState;
            PrevState = prevState;
        }
    }
    
    public static LevelState State
    {
        get { return _state; }
    }
    
    public static LevelManager Instance
    {
        get { return _instance; }
    }


    // Event Handlers
    private void Awake()
    {
        // Each level load starts back at INITIAL, so a GAME request is refused until PREGAME has
        // been entered.
        _state = LevelState.INITIAL;
        _instance = this;
        
        DebugManager debugManager = GameManager.Instance.gameObject.GetComponent<DebugManager>();

        // This has to reside in each level in one location because of the time delta of the Awake method calls of the additive scenes
        if (debugManager)
        {
            // Without an override the current Unity seed is written back into the debug manager,
            // so the seed this run used can be read and replayed later.
            if (!debugManager.UseOverrideSeed)
            {
                debugManager.OverrideSeed = Random.seed;
            }

            RoboRandom.Initialize(debugManager.OverrideSeed);
        }
        else
        {
            RoboRandom.Initialize(Random.seed);
        }
    }

    // HACK: these level managers execute their own Start-up code in the DelayedStart in order to wait for the game to fully load before starting
    private void Start()
    {
        //GameManager managers load in Awake, level managers load in Start, and thus we need to delay our Start so that we don't call GameManger.Instance in here.
        StartCoroutine("DelayedStart");
    }

    private System.Collections.IEnumerator DelayedStart()
    {
        // Waits one frame at a time until GameManager exists, since the object and audio managers
        // below depend on it.
        while (!GameManager.Instance)
        {
            yield return 0;
        }

        ObjectManager.Instance.Initialize();
        
        AudioManager.Instance.LoadLevelAudio();
    }

    private bool ChangeState(LevelState newState)
    {
        // Leaving PAUSED restores the time scale and resumes audio before the new state is
        // handled, so any state that follows a pause runs at normal speed.
        switch (_state)
        {
            case LevelState.PAUSED:
                isGamePaused = false;
                Time.timeScale = 1f;
                AudioManager.Instance.PauseAudio(false);
                break;
            default:
                break;
        }

        switch (newState)
        {
            case LevelState.GAME:
                // GAME can only be reached after INITIAL has been left; only the PREGAME-to-GAME
                // step starts the session.
                switch (_state)
                {
                    case LevelState.INITIAL:
                        return false;
                    case LevelState.PREGAME:
                        AttemptLevelStart();
                        break;
                    default:
                        break;
                }
                break;
            case LevelState.PAUSED:
                isGamePaused = true;
                // A time scale of zero freezes physics and scaled time for as long as the level
                // stays paused.
                Time.timeScale = 0f;
                AudioManager.Instance.PauseAudio(true);
                break;
            default:
                break;
        }
        
        // Ready Player One
        MessageRouter.Instance.SendMessage(new StateChangeMessage(newState, _state));
        _state = newState;

        return true;
    }
    
    private void AttemptLevelStart()
    {
        // Start the game if not in tutorial
        if( !GameManager.SaveData.TutorialWelcome )
            PlayerController.Instance.playerPhysics.InitializeSession();
    }

    public bool AttemptStateChange(LevelState newState)
    {
        bool res = true;

        // Asking for the current state does nothing and counts as success, so a repeated pause
        // request cannot stack.
        if (_state != newState)
        {
            res = ChangeState(newState);
        }

        return res;
    }

    private void OnDestroy()
    {
        // A level destroyed while paused would otherwise leave the global time scale at zero for
        // the next scene.
        if (_state == LevelState.PAUSED)
        {
            Time.timeScale = 1;
        }

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.UnloadLevelAudio();
        }
    }
}
