/*
 * Drives a lane-based runner character. It advances the character along a spline each frame,
 * handles jumping, sliding and lane switches from swipe gestures, and decides whether each hazard
 * is cleared, stumbled over or ends the run. Update hands the frame time to a finite state
 * machine, and its Ground, Air or Bail state calls back into TrackSpline, UpdateDistance,
 * IncreaseSpeed and the chaser updates. Two integer bit sets, one for movement flags and one for
 * active bonuses, are shared by every path and read by the states, the hazard checks and the
 * coroutines. Results go out as MessageRouter messages, and tutorial popups pause the game through
 * Time.timeScale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Welderix.Util;

/**
* Player movement and physics
*/
public class PlayerPhysics : MonoBehaviour
{
	#region Public enums
	/// <summary>
	/// Each value is a single-bit mask, not a bit index; Start passes them to GetAttributeLevel to
	/// look up upgrade levels for the bonus durations.
	/// </summary>
	public enum AttributeType
	{
		MultiplierDuration =	1 << 0,
		MagnetDuration =		1 << 1,
		SpeedBurstDuration =	1 << 2,
		ShieldDuration =		1 << 3,
		SparkValueUp =		1 << 4,
		ArrowCraftUp =		1 << 5
	};
	
	/// <summary>
	/// Sent as the action in PlayerActionMessage and ShootTargetMessage so listeners can tell how a
	/// hazard was passed or that a target was hit.
	/// </summary>
	public enum ActionType
	{
		JUMP_OVER		= 0,
		SLIDE_UNDER		= 1,
		SLIDE_BREAK		= 2,
		NO_JUMP			= 3,
		COLLECT_SPARK	= 4,
		TARGET_HIT		= 5
	}
	#endregion
	
	#region Public attributes
	private const float BONUS_COOLDOWN_TIME				= 1.0f;	// minimum amount of time between any two successive bonuses
	
	/// <summary>
	/// Vertical accelerations used by the Air state: UP while rising, DOWN plus a speed-scaled
	/// extra while falling, SLIDE when the player slides in mid-air, which pulls them down much
	/// faster.
	/// </summary>
	private const float GRAVITY_AIR_DEFAULT		= -60.0f;
	private const float GRAVITY_AIR_UP			= -75.0f;
	private const float GRAVITY_AIR_DOWN		= -53.0f;
	private const float GRAVITY_AIR_DOWN_FAST	= -100.0f;
	private const float GRAVITY_AIR_SLIDE		= -145.0f;
	private const float GRAVITY_GROUND_DEFAULT	= -14.0f;
	private const float GRAVITY_GROUND_UPHILLSCALE	= 0.01f;
	private const float BAIL_FORCE				= 4.0f;
	
	/// <summary>
	/// Default apex height of a jump; CalculateJumpTrajectoryParameters blends from DEFAULT toward
	/// FAST as SpeedFactor goes from 0 to 1.
	/// </summary>
	private const float NORMAL_LERP_SPEED		= 10.0f;
	/// <summary>
	/// Window in seconds after going airborne during which canLateJump still allows a jump.
	/// </summary>
	private const float JUMP_LATE_TIME			= 0.5f;
	private const float JUMP_HEIGHT_DEFAULT		= 2.75f;
	private const float JUMP_HEIGHT_FAST		= 2.45f;
	
	/// <summary>
	/// Extra apex height added when the downward ground ray hits a surface whose normal has z below
	/// -0.1.
	/// </summary>
	private const float JUMP_HEIGHT_INCLINE_INCREASE	= 1.25f;
	private const float JUMP_HEIGHT_LANE_SWITCH	= 0.5f;
	private const float SLIDE_DELAY				= 0.25f;	// minimum amount of time between a Jump and a Block/Slide action (and vice versa)
	private const float SMALL_DISTANCE			= 0.033f;	// used to create a bit of a buffer between contact points and target positions
	
	/// <summary>
	/// Forward probe rays start this far above the feet along the current normal and reach this far
	/// past the new position.
	/// </summary>
	private const float COLLISION_FORWARD_HEIGHT	= 1.0f;
	private const float COLLISION_FORWARD_LENGTH	= 0.254f;
	/// <summary>
	/// Ground probe geometry: the ray starts HEIGHT above the player and is LENGTH long, so it can
	/// find ground up to HEIGHT below the feet before running out.
	/// </summary>
	private const float COLLISION_GROUND_HEIGHT		= 4.0f;
	private const float COLLISION_GROUND_LENGTH		= 9.0f;
	/// <summary>
	/// Snap distance and maximum slope angle in degrees used by the ground-snapping test.
	/// </summary>
	private const float COLLISION_GROUND_SNAPDIST	= 0.3f;
	private const float COLLISION_GROUND_STICKANGLE	= 45.0f;
	
	/// <summary>
	/// Physics layer numbers; the masks below shift 1 by these to select layers.
	/// </summary>
	private const int LAYER_GROUND		= 9;
	private const int LAYER_TRIGGER		= 10;
	private const int LAYER_TRIGGER_OBSTACLE	= 11;
	
	/// <summary>
	/// 1 &lt;&lt; 9 = 512, so solid-ground raycasts see only layer 9.
	/// </summary>
	private const int COLLISION_MASK	= (1 << LAYER_GROUND);
	/// <summary>
	/// (1 &lt;&lt; 10) | (1 &lt;&lt; 11) = 1024 | 2048 = 3072, so trigger raycasts see both trigger
	/// layers and skip the ground.
	/// </summary>
	private const int TRIGGER_MASK		= (1 << LAYER_TRIGGER) | (1 << LAYER_TRIGGER_OBSTACLE);
	#endregion
	
	/// <summary>
	/// Per-run bonus durations in seconds, set once in Start as base time plus per-level increase
	/// times the upgrade level.
	/// </summary>
	float BonusShieldDuration;
	float BonusMagnetDuration;
	float BonusMultiplierDuration;
	float BonusSpeedDuration;
	/// <summary>
	/// Seconds counted since a revive began; TrackSpline resumes the run once this reaches
	/// LT_CONTINUE_RUN_RESTART_DELAY.
	/// </summary>
	float ContinueRunRestartTracker;
	/// <summary>
	/// True while a revive is holding the player still; Move, Jump and Slide do nothing, and bails
	/// and distance updates are skipped.
	/// </summary>
	bool ContinueRunDelay;
	/// <summary>
	/// Marks a resume from the pause menu rather than a revive; it stops the free shield from being
	/// granted and freezes the chaser timer.
	/// </summary>
	bool ContinueRunDelayFromPause;
	
	
	bool isBranchingSegment;
	bool isShootingSegment;
	bool gameplayPopup;
	/// <summary>
	/// Direction of the chaser's motion in UpdateChaserAnim: true means closing in toward
	/// LT_CHASER_DISTANCE, false means falling back.
	/// </summary>
	bool chaserForward = true;
	/// <summary>
	/// While true, IncreaseSpeed and the _distanceSpeed counter are held; ChangeSpline sets it on
	/// branching segments and it is cleared only through the public setter.
	/// </summary>
	bool branchSlowDown;
	/// <summary>
	/// Seconds spent chased; reaching LT_CHASER_TIME calls the chaser off.
	/// </summary>
	private float chaserTimeTracker;
	
	#region Public variables
	public Vector3 position {
		get { return _transform.position; }
		protected set { _transform.position = value; }
	}
	public Quaternion rotation {
		get { return _transform.rotation; }
		protected set { _transform.rotation = value; }
	}
	public Vector3 oldPosition {
		get { return _oldPosition; }
		protected set { _oldPosition = value; }
	}
	/// <summary>
	/// Auto-acceleration rate in units per second.
	/// </summary>
	public float autoAccelRate {
		get { return _autoAccelRate; }
		set { _autoAccelRate = value; }
	}
	public float speed {	// movement speed
		get { return _velocity.magnitude; }
	}
	public bool GameplayPopup{
		get {return gameplayPopup;}
	}
	public bool BranchSlowDown {
		get { return branchSlowDown; }
		set { branchSlowDown = value; }
	}
	public float gameTime {	// time spent on this current run
		get { return _gameTime; }
	}
	public Transform Base {
		get { return _transform; }
	}
	public Vector3 velocity {
		get { return _velocity; }
		protected set { _velocity = value; }
	}
	/// <summary>
	/// Progress from start speed to max speed as a fraction; for example, if start were 10 and max
	/// 20, a spline speed of 15 gives 0.5. It is not clamped, so a speed under start, such as after
	/// the branching or shooting slowdowns, gives a negative value.
	/// </summary>
	public float SpeedFactor {
		get {
			return (_splineSpeed - LiveTuning.LT_SPEED_START) /
				(LiveTuning.LT_SPEED_MAX - LiveTuning.LT_SPEED_START);
		}
	}
	public float JumpHeight {
		get {
			return JUMP_HEIGHT_DEFAULT;
		}
	}
	/// <summary>
	/// A changed normal stores the displayed normal as the start point for smoothing and resets the
	/// lerp factor to 1; setting the same normal again leaves both untouched.
	/// </summary>
	public Vector3 currentNormal {
		get {
			return _curNormal;
		}
		protected set {
			if (value != _curNormal) {
				_curNormal = value;
				_lastDispNormal = _dispNormal;
				_normalLerp = 1.0f;
			}
		}
	}
	/// <summary>
	/// Forward is right crossed with the normal; with the initial right of (0,0,-1) and an up
	/// normal (0,1,0) this gives (1,0,0). Start replaces _worldRight with the transform's right.
	/// </summary>
	public Vector3 currentForward {
		get { return Vector3.Normalize(Vector3.Cross(_worldRight, currentNormal)); }
	}
	public Vector3 displayNormal {	// lerp updated normal for smoother rotation
		get { return _dispNormal; }
		protected set { _dispNormal = value; }
	}
	public Vector3 displayForward {
		get { return transform.forward; }
	}
	
	public int getDistance() {
		return _distance;
	}
	#endregion
	#region Public predicates
	/// <summary>
	/// A late jump is allowed only in the Air state, with the Jump flag set but Jumping clear,
	/// which is the state Air.Enter leaves after walking off an edge, and within JUMP_LATE_TIME of
	/// _wentAirborneTime.
	/// </summary>
	public bool canLateJump {
		get {
			return ((_FSM.State == States.PhysicsState_Air) &&
					(IsPhysicsStateFlagSet(PhysicsStateFlags.Jump)) &&
					(!IsPhysicsStateFlagSet(PhysicsStateFlags.Jumping)) &&
					((Time.time - _wentAirborneTime) <= JUMP_LATE_TIME));
		}
	}
	public bool isInAir {
		get { return (_FSM.State == States.PhysicsState_Air); }
	}
	public bool isInBail {
		get { return (_FSM.State == States.PhysicsState_Bail); }
	}
	#endregion
	#region Public properties
	/// <summary>
	/// Segment the player follows; TrackSpline divides by its Length, so it must be set through
	/// ChangeSpline before the Ground or Air state runs.
	/// </summary>
	public Spline Spline {			// current spline we are tracking
		get { return _spline; }
		set { _spline = value; }
	}
	/// <summary>
	/// Reversed segments run this value from 1 toward 0 instead of 0 toward 1.
	/// </summary>
	public float SplineTime {		// normalized time tracking progress on the current spline (from 0 to 1)
		get { return _splineTime; }
		set { _splineTime = value; }
	}
	public int UnitDistance {
		get { return _distance; }
	}
	public int ConsecutiveTargets {
		get { return _consecutiveTargets; }
		set { _consecutiveTargets = value; }
	}
	public float TargetsHit {
		get { return _targetsHit; }
		set { _targetsHit = value; }
	}
	public float ArrowsShot {
		get { return _arrowsShot; }
		set { _arrowsShot = value; }
	}
	/// <summary>
	/// World position on the spline after smoothing; the states copy its x and z into the player
	/// position each frame and use only y from their own physics.
	/// </summary>
	public Vector3 splinePos;
	public GameObject chaser;
	private ChaserController _chaserController;
	public GameObject coinMagnetCollision;
	
	/// <summary>
	/// The flag enum value is a bit index, so Jump (0) tests bit 1 and Chased (8) tests bit 256. C#
	/// masks an int shift count to its low 5 bits, so the &amp; 31 in the setters gives the same
	/// result as this unmasked shift.
	/// </summary>
	public bool IsPhysicsStateFlagSet(PhysicsStateFlags flag)
	{
		int bit = (int)flag;
		return ((_stateFlags & (1 << bit)) != 0);
	}
	/// <summary>
	/// Sets or clears one bit of _stateFlags and leaves the other flags unchanged.
	/// </summary>
	private void SetPhysicsStateFlag(PhysicsStateFlags flag, bool setIt)
	{
		int bit = (int)flag;
		if(setIt) {
			_stateFlags |= (1 << (bit & 31));
		}
		else {
			_stateFlags &= ~(1 << (bit & 31));
		}
	}
	/// <summary>
	/// Same bit-index scheme as the physics flags, applied to _bonusFlags; Shield is bit 1 and
	/// SpeedBurst is bit 8.
	/// </summary>
	public bool IsBonusFlagSet(BonusFlags flag)
	{
		int bit = (int)flag;
		return ((_bonusFlags & (1 << bit)) != 0);
	}
	/// <summary>
	/// Only changes the bit; effects, messages and timers for a bonus belong to ActivateBonus,
	/// which calls this after its switch.
	/// </summary>
	private void SetBonusFlag(BonusFlags flag, bool setIt)
	{
		int bit = (int)flag;
		if(setIt) {
			_bonusFlags |= (1 << (bit & 31));
		}
		else {
			_bonusFlags &= ~(1 << (bit & 31));
		}
	}
	#endregion


	#region Private properties
	private Spline _spline;
	/// <summary>
	/// Physics state machine; Start configures Idle as the first child of GlobalState_Active, and
	/// DoPhysics runs it once per frame.
	/// </summary>
	private FiniteStateMachine<PlayerPhysics, States> _FSM;

	/// <summary>
	/// Previous smoothed spline point, used as the SmoothDamp origin; revive paths set it equal to
	/// splinePos so the player does not glide in from the old spot.
	/// </summary>
	private Vector3 _oldSplinePos = Vector3.zero;
	/// <summary>
	/// Velocity state that SmoothDamp carries between frames.
	/// </summary>
	private Vector3 _smoothVelocity;
	private Quaternion _splineRot = Quaternion.identity;
	/// <summary>
	/// SmoothDamp time for following the spline; revive paths set it to 0 so the player lands on
	/// the new spline point at once, and TrackSpline restores 0.1 when the run resumes.
	/// </summary>
	private float _splineSmooth = 0.1f;
	/// <summary>
	/// Base running speed in units per second, recomputed from _distanceSpeed by IncreaseSpeed and
	/// scaled by branching, shooting and revive factors.
	/// </summary>
	private float _splineSpeed;
	/// <summary>
	/// Speed used instead of _splineSpeed while the SpeedBurst bonus is active.
	/// </summary>
	private float _splineSpeedBonus;
	/// <summary>
	/// Running speed saved when a shooting segment begins.
	/// </summary>
	private float _splineSpeedPrev;
	/// <summary>
	/// Multiplier from speed to units for the secondary distance counter in UpdateDistance.
	/// </summary>
	private float _distanceScaler = 1.25f;
	private int printScoreDebugDistance = 500;
	/// <summary>
	/// While true, IncreaseSpeed lowers the burst speed toward _splineSpeed each frame instead of
	/// raising the base speed.
	/// </summary>
	private bool _splineSpeedBonusDecrease;
	
	/// <summary>
	/// True when the current segment is travelled from end to start; it flips the spline time
	/// direction, the orientation and the distance measure.
	/// </summary>
	private bool _segmentReversed;
	private float _splineTime;
	private Vector3 _velocity = new Vector3(0f, 0f, 0f);
	private Vector3 _curNormal = new Vector3(0f, 1f, 0f);
	private Vector3 _worldRight = new Vector3(0f, 0f, -1f);
	/// <summary>
	/// Bit set indexed by PhysicsStateFlags; Start and Reset clear every flag.
	/// </summary>
	int _stateFlags;
	/// <summary>
	/// Written by each state's Exit and read by the next state's Enter for the StateChangeMessage
	/// and the landing animation.
	/// </summary>
	States _previousState;
	/// <summary>
	/// Bit set indexed by BonusFlags.
	/// </summary>
	int _bonusFlags;

	/// <summary>
	/// Frame time saved by DoPhysics so the state classes, which take no arguments, can read it.
	/// </summary>
	private float _deltaTime;
	private float _wentAirborneTime;
	
	private Transform _transform;
	private PlayerAnimation _anim;
	private PlayerCamera _playerCamera;
	/// <summary>
	/// True during the running tutorial; it softens failure rules so lane stumbles are skipped and
	/// speed does not ramp.
	/// </summary>
	private bool runTutorialActive;

	/// <summary>
	/// Whole units travelled this run, advanced by one each time _distanceTracker reaches a full
	/// unit.
	/// </summary>
	private int _distance;
	/// <summary>
	/// Fractional distance not yet counted into _distance; it carries the remainder between frames.
	/// </summary>
	private float _distanceTracker;
	
	/// <summary>
	/// Secondary counter driven by speed times _distanceScaler rather than by spline position.
	/// </summary>
	private int _distanceOld;
	private float _distanceTrackerOld;
	
	/// <summary>
	/// Distance units that count toward the speed ramp; it stops growing during speed bursts,
	/// shooting, the tutorial and branch slowdown.
	/// </summary>
	private int _distanceSpeed;
	
	private int _consecutiveTargets;
	private float _targetsHit;
	private float _arrowsShot;
	
	/// <summary>
	/// Distance along the current spline at the last update; the difference to the new value is
	/// what gets added to the tracker.
	/// </summary>
	private float _prevDistance;
	private float _currentDistance;
	
	/// <summary>
	/// Seconds of running accumulated by IncreaseSpeed, so it pauses whenever IncreaseSpeed is
	/// skipped.
	/// </summary>
	private float _gameTime;

	private Vector3 _oldPosition;
	private Vector3 _dispNormal;
	private Vector3 _lastDispNormal;
	private float _normalLerp;	// used to smooth update the displayed normal
	
	private Vector3 _jumpTakeoffPosition = new Vector3(0f, 0f, 0f);
	private Vector3 _jumpTakeoffVelocity = new Vector3(0f, 0f, 0f);
	private Vector3 _jumpLandingPosition = new Vector3(0f, 0f, 0f);
	/// <summary>
	/// Jump timing and height filled in by CalculateJumpTrajectoryParameters when a jump starts.
	/// </summary>
	private float _jumpApexTime;
	private float _jumpApexHeight;
	private float _jumpMaxApexHeight;	// computed by GetJumpHeight() at time of jumping
	private float _jumpTotalTime;

	/// <summary>
	/// Set through the public property.
	/// </summary>
	private float _autoAccelRate; //speed change over time in units/sec

	/// <summary>
	/// Scores to pass during the run, checked one at a time in list order by CheckDistanceMarkers.
	/// </summary>
	public List<PB_Score> friendDistances;
	/// <summary>
	/// Index of the next entry in friendDistances not yet passed.
	/// </summary>
	private int distanceIndexTrack;
	private Welderix.Util.MessageRouter.Handler _messageHandler;
	/// <summary>
	/// Hips bone found in DelayedStart; the chaser is pulled toward it during the bail animation.
	/// </summary>
	Transform _hips;
	#endregion
	
	#region Public interface methods
	/****
	* Initialization method
	*/
	void Awake ()
	{
		// Caches the transform and components in Awake so Start and later frames can use them; the
		// camera lookup requires the main camera to carry a PlayerCamera.
		_transform = transform;
		_anim = GetComponent<PlayerAnimation>();
		_playerCamera = Camera.mainCamera.GetComponent<PlayerCamera>();
	}
	
	void Start ()
	{
		// Clearing both flag sets first means no jump, slide or bonus state carries over into the
		// new run.
		_stateFlags = 0;
		_bonusFlags = 0;

		_oldPosition = _transform.position;
		_dispNormal = _curNormal;
		_lastDispNormal = _dispNormal;
		_jumpApexTime = 0.0f;
		_jumpApexHeight = 0.0f;
		_jumpMaxApexHeight = 0.0f;
		_jumpTotalTime = 0.0f;
		_worldRight = _transform.right;

		_wentAirborneTime = 0.0f;
		
		_splineTime = 0.0f;
		_splineSpeed = LiveTuning.LT_SPEED_START;
		_splineSpeedBonus = LiveTuning.LT_BONUS_SPEED_VALUE;
		_splineSpeedBonusDecrease = false;
		_jumpTakeoffPosition = Vector3.zero;
		_jumpTakeoffVelocity = Vector3.zero;
		_jumpLandingPosition = Vector3.zero;

		_distance = 0;
		_distanceTracker = 0;
		_distanceOld = 0;
		_distanceTrackerOld = 0;

		_distanceSpeed = 0;

		_currentDistance = 0;

		runTutorialActive = GameManager.SaveData.TutorialRunning;
		
		// Each duration is base time plus increase times upgrade level; for example a 10 s base, 1
		// s per level and level 3 give 13 s.
		BonusShieldDuration = LiveTuning.LT_BONUS_SHIELD_TIME + LiveTuning.LT_BONUS_SHIELD_TIME_INCREASE * GameManager.SaveData.GetAttributeLevel(AttributeType.ShieldDuration);
		BonusMultiplierDuration = LiveTuning.LT_BONUS_MULTIPLIER_TIME + LiveTuning.LT_BONUS_MULTIPLIER_TIME_INCREASE * GameManager.SaveData.GetAttributeLevel(AttributeType.MultiplierDuration);
		BonusMagnetDuration = LiveTuning.LT_BONUS_MAGNET_TIME + LiveTuning.LT_BONUS_MAGNET_TIME_INCREASE * GameManager.SaveData.GetAttributeLevel(AttributeType.MagnetDuration);
		BonusSpeedDuration = LiveTuning.LT_BONUS_SPEED_TIME + LiveTuning.LT_BONUS_SPEED_TIME_INCREASE * GameManager.SaveData.GetAttributeLevel(AttributeType.SpeedBurstDuration);

		// default to non-ragdoll
		EnableRagdollPhysics(false);
		
		// Set up the physics control FSM
		_FSM = new FiniteStateMachine<PlayerPhysics, States>(this);
		// Every state is registered before Configure; GlobalState_Active has empty handlers.
		_FSM.AddState(States.GlobalState_Active, new GlobalState_Active());
		_FSM.AddState(States.PhysicsState_Idle, new PhysicsState_Idle());
		_FSM.AddState(States.PhysicsState_Ground, new PhysicsState_Ground());
		_FSM.AddState(States.PhysicsState_Air, new PhysicsState_Air());
		_FSM.AddState(States.PhysicsState_Bail, new PhysicsState_Bail());
		// Idle keeps the player still until StartSession switches the machine to Ground.
		_FSM.Configure(States.PhysicsState_Idle, States.GlobalState_Active);	// idle is a child state of active
		_FSM.Enter(); // FSM at Global State Active, starting down idle state
		// Started by name so that scene lookups wait until GameManager exists.
		StartCoroutine("DelayedStart");
	}

	/// <summary>
	/// Polls once per frame until GameManager.Instance exists, then looks up the chaser and the
	/// hips bone and may open the welcome popup.
	/// </summary>
	IEnumerator DelayedStart() {
		while (!GameManager.Instance) {
			yield return 0;
		}
		// OnDestroy calls RemoveAll on this handler.
		_messageHandler = new Welderix.Util.MessageRouter.Handler();

		//Find the chaser in the scene
		if(!chaser){
			// Only done when no chaser was assigned in the inspector; later chaser calls use
			// _chaserController without a null check, so the scene needs one.
			_chaserController = (ChaserController)FindObjectOfType(typeof(ChaserController));
			if(_chaserController){
				chaser = _chaserController.gameObject;
				_chaserController.distance = LiveTuning.LT_CHASER_START_DISTANCE;
			}else{
				Debug.LogError("Could not find Chaser in the scene");
			}
		}
		//Character intro Gameplay popup
		if(GameManager.SaveData.TutorialWelcome == true){
			gameplayPopup = true;
			LevelManager.Instance.isGamePaused = true;
			Time.timeScale = 0f;
		}else if(GameManager.SaveData.TutorialWelcome == false && GameManager.SaveData.TutorialRunning == true){
			gameplayPopup = false;
		}
		// The path is looked up from the scene root, so a character without a Reference/Hips
		// object makes this line throw.
		_hips = GameObject.Find("Reference/Hips").transform;
	}
	
	/****
	* Update each frame
	*/
	void Update ()
	{
		// always perform physics updates, regardless of whether we're animating

		DoPhysics(Time.deltaTime);
	}
	
	/// <summary>
	/// Saves the frame time and the current position before running the state machine, so the
	/// states can cast rays from last frame's position to this frame's.
	/// </summary>
	private void DoPhysics(float deltaTime) {
		_deltaTime = deltaTime;

		oldPosition = position;
		
		// run the finite state machine
		_FSM.Execute();
	}
	
	/// <summary>
	/// Advances along the spline at the current or burst speed and updates the smoothed position
	/// and rotation that the states copy onto the player. During a revive it holds still and counts
	/// down instead, and while a popup or the pause menu is open it does nothing.
	/// </summary>
	private void TrackSpline(float dt) 
	{
		// A speed burst replaces the base speed entirely rather than adding to it.
		float trackSpeed = (IsBonusFlagSet(BonusFlags.SpeedBurst))? _splineSpeedBonus : _splineSpeed;

		// During a revive no spline motion happens; splinePos and _oldSplinePos keep the point
		// chosen by the revive method.
		if (ContinueRunDelay) {
			trackSpeed = 0;
			_splineSmooth = 0;
			// When the delay is over the run resumes; a real revive, not a pause resume, also gets
			// a timed shield with its warning effect due 3 s before it ends.
			if (ContinueRunRestartTracker >= LiveTuning.LT_CONTINUE_RUN_RESTART_DELAY) {
				//Start Continue run
				_splineSmooth = 0.1f;
				_anim.Play_Continue(false);
				ContinueRunDelay = false;
				if (!ContinueRunDelayFromPause) {
					SetBonusFlag(BonusFlags.Shield, true);
					EffectsManager.Instance.PlayEffect("VFX_BonusShield", transform, new Vector3(0f, 1f, 0.75f));
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.POWERUP, "collectShield");
					StartCoroutine(PlayBonusWarningVFX(BonusFlags.Shield, LiveTuning.LT_CONTINUE_RUN_SHIELD_TIMER - 3f));
					StartCoroutine(DisableBonus(BonusFlags.Shield, LiveTuning.LT_CONTINUE_RUN_SHIELD_TIMER));
				}
				ContinueRunDelayFromPause = false;
			}else{
				ContinueRunRestartTracker += dt;
			}
		} else if (!gameplayPopup && (UIManager.CurrentPanelState != UIManager.PanelState.PAUSE_MENU)){
			if (_segmentReversed) {
				// Normalized time moves by distance over length; for example speed 20, length 100
				// and dt 0.02 change it by 0.004 per frame.
				_splineTime -= (dt * trackSpeed / _spline.Length);

				splinePos = _spline.GetPositionOnSpline(_splineTime);
				// SmoothDamp from the last smoothed point stops the jump when the spline changes;
				// with _splineSmooth at 0 it lands on the target directly.
				splinePos = Vector3.SmoothDamp(_oldSplinePos, splinePos, ref _smoothVelocity, _splineSmooth);
				// A reversed segment faces the opposite way, so the spline orientation is turned
				// 180 degrees about Y; the lerp fraction dt*6 eases the rotation in over several
				// frames.
				_splineRot = Quaternion.Lerp(_splineRot, _spline.GetOrientationOnSpline(_splineTime) * Quaternion.Euler(0, 180, 0), dt * 6);
			} else {
				_splineTime += dt * trackSpeed / _spline.Length;

				splinePos = _spline.GetPositionOnSpline (_splineTime);
				splinePos = Vector3.SmoothDamp(_oldSplinePos, splinePos, ref _smoothVelocity, _splineSmooth);
				_splineRot = Quaternion.Lerp(_splineRot, _spline.GetOrientationOnSpline(_splineTime), dt * 6);
			}
			
			//Shooting
			if (isShootingSegment && _splineTime >= LiveTuning.LT_EXIT_SHOOTING_DISTANCE && IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting)) {
				_playerCamera.AttemptStateChange(PlayerCamera.CameraState.GROUND);

				SetPhysicsStateFlag(PlayerPhysics.PhysicsStateFlags.Shooting, false);
				_anim.Play_ShootNav(false);
				// The score starts as hits out of ten and is averaged with the hit ratio unless
				// every arrow hit. For example 6 hits from 8 arrows give 0.6 and 0.75, so 0.675; 6
				// hits from 6 arrows leave 0.6.
				float medalProbability = _targetsHit/10;
				float phoenixProbability = _targetsHit/_arrowsShot;
				if(phoenixProbability != 1){
					medalProbability = (medalProbability + phoenixProbability)/2;
				}
				MessageRouter.Instance.SendMessage(new ShootPercentMessage(new Message.Header(), medalProbability));
			}

			// Saved only when motion was applied, so the next frame smooths from this point.
			_oldSplinePos = splinePos;
		}
	}
	
	/****
	* Increases speed 
	*/
	private void IncreaseSpeed(float dt)
	{
		// During a burst only the burst speed changes, dropping linearly by the gap between burst
		// value and base speed over half the burst time; it clamps at the base speed and ends the
		// decrease.
		if (IsBonusFlagSet(BonusFlags.SpeedBurst)) {
			if (_splineSpeedBonusDecrease) {
				_splineSpeedBonus -= ((LiveTuning.LT_BONUS_SPEED_VALUE - _splineSpeed) / (LiveTuning.LT_BONUS_SPEED_TIME / 2)) * dt;
				if (_splineSpeedBonus <= _splineSpeed) {
					_splineSpeedBonusDecrease = false;
					_splineSpeedBonus = _splineSpeed;
				}
			}
		} else {
			// Outside bursts the base speed follows a two-part curve driven by _distanceSpeed:
			// start plus a share of (mid minus start) below LT_SPEED_MID_DIST, mid plus a share of
			// (max minus mid) below LT_SPEED_MAX_DIST, and max beyond.
			if (_distanceSpeed < LiveTuning.LT_SPEED_MID_DIST) {
				_splineSpeed = LiveTuning.LT_SPEED_START + (LiveTuning.LT_SPEED_MID - LiveTuning.LT_SPEED_START) * (_distanceSpeed / LiveTuning.LT_SPEED_MID_DIST);
			} else if (_distanceSpeed < LiveTuning.LT_SPEED_MAX_DIST) {
				_splineSpeed = LiveTuning.LT_SPEED_MID + (LiveTuning.LT_SPEED_MAX - LiveTuning.LT_SPEED_MID) * ((_distanceSpeed - LiveTuning.LT_SPEED_MID_DIST) / (LiveTuning.LT_SPEED_MAX_DIST - LiveTuning.LT_SPEED_MID_DIST));
			} else {
				_splineSpeed = LiveTuning.LT_SPEED_MAX;
			}
		}
			
		// Game time only grows when this method runs.
		_gameTime += dt;
	}


	/// <summary>
	/// Only trigger colliders that carry a _TriggeredObject are activated; other colliders are
	/// ignored.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		_TriggeredObject target = other.GetComponent<_TriggeredObject>();
		if (target != null) {
			if (other.isTrigger) {
				target.ActivateObject(this);
			}
		}
	}

	void OnTriggerExit(Collider other) {
		_TriggeredObject target = other.GetComponent<_TriggeredObject>();
		if (target != null) {
			if (other.isTrigger) {
				target.DeactivateObject(this);
			}
		}
	}

	/// <summary>
	/// Callback for the OK button of tutorial popups: it unpauses, and while the running tutorial
	/// is still pending it starts the intro through InitializeSession.
	/// </summary>
	void dismissGameplayPopup(){
		gameplayPopup = false;
		LevelManager.Instance.isGamePaused = false;
		Time.timeScale = 1f;
		UIManager.PlayAudio(UIManager.Audio.MENU);
		// The branching popup clears TutorialRunning before showing, so it does not restart the
		// intro; only popups shown while the flag is set do.
		if(GameManager.SaveData.TutorialRunning == true){
			InitializeSession();
		}
	}

	/// <summary>
	/// Unpauses after the welcome popup and starts the player animation, camera intro and chaser
	/// intro directly.
	/// </summary>
	public void ResumeFromWelcomeFTUE(){
		gameplayPopup = false;
		LevelManager.Instance.isGamePaused = false;
		Time.timeScale = 1f;
		UIManager.PlayAudio(UIManager.Audio.MENU);
		_anim.Play_Start();
		Camera.mainCamera.animation.Play("Camera_Intro");
		StartCoroutine("IntroChaser");
	}

	void dismissGameplayBeesPopup() {
		gameplayPopup = false;
		LevelManager.Instance.isGamePaused = false;
		Time.timeScale = 1f;
		UIManager.PlayAudio(UIManager.Audio.MENU);
		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FTUE_Tracker_Jacker", "Ok", string.Empty, string.Empty, string.Empty)));
	}

	/// <summary>
	/// Must be called before distance updates begin, because CheckDistanceMarkers reads the list
	/// without a null check.
	/// </summary>
	public void initializeFriendDistances(List<PB_Score> distances) {
		friendDistances = distances;
	}
	
	/// <summary>
	/// Checks only the next unpassed entry, so at most one score is passed per new distance unit
	/// and the list needs ascending distances for every marker to be reached.
	/// </summary>
	private void CheckDistanceMarkers() {
		if(distanceIndexTrack < friendDistances.Count){
			if (_distance > friendDistances[distanceIndexTrack].distance) {
				MessageRouter.Instance.SendMessage(new UpdateFriendDistanceMessage(new Message.Header(), friendDistances[distanceIndexTrack]));
				distanceIndexTrack++;
			}
		}
	}

	/// <summary>
	/// Stays paused when both the welcome and running tutorials are pending; the welcome popup then
	/// unpauses through ResumeFromWelcomeFTUE.
	/// </summary>
	public void InitializeSession() {
		// In that case the game stays frozen while the intro animations are started.
		if(GameManager.SaveData.TutorialWelcome == true && GameManager.SaveData.TutorialRunning == true){
			LevelManager.Instance.isGamePaused = true;
			Time.timeScale = 0f;
		}else{
			LevelManager.Instance.isGamePaused = false;
			Time.timeScale = 1f;
		}
		_anim.Play_Start();
		Camera.mainCamera.animation.Play("Camera_Intro");
		StartCoroutine("IntroChaser");
	}

	/// <summary>
	/// True until the intro chaser sequence ends; Move, Jump, Slide and ContinueRunFromPause are
	/// blocked while it is set.
	/// </summary>
	public bool bIntro = true;
	/// <summary>
	/// Shows the chaser close behind the player for 3 s, hides it and restores its start distance,
	/// then unblocks input 1 s later. WaitForSeconds runs on scaled time, so a timeScale of 0 holds
	/// this sequence.
	/// </summary>
	IEnumerator IntroChaser() {
		AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_ACTION, "bees");
		// Placed 2 units back for the intro, much closer than the normal start distance.
		_chaserController.distance = 2f;
		chaser.active = true;
		yield return new WaitForSeconds(3f);
		chaser.active = false;
		_chaserController.distance = LiveTuning.LT_CHASER_START_DISTANCE;

		yield return new WaitForSeconds(1.0f);
		bIntro = false;
	}

	/****
	* Kick off run by setting initial state as running.
	*/

	public void StartSession()
	{
		// Moves the machine from Idle to Ground, which starts spline tracking.
		_FSM.ChangeState(PlayerPhysics.States.PhysicsState_Ground); // Physics run state
	}
	
	/****
	* Accept input gesture. Move player based on gesture.
	*/
	public void ActivateGesture(PlayerInput.InputGesture gesture)
	{
		// Gestures are ignored while bailing, paused or showing a popup.
		if (_FSM.Current.State == States.PhysicsState_Bail || LevelManager.Instance.isGamePaused) {
			return;
		} else {
			if (gameplayPopup){
				return;
			}
			// In a shooting segment the swipes fire arrows instead: left, up and right aim at
			// target slots 0, 1 and 2, and a down swipe does nothing.
			switch (gesture) {
			case PlayerInput.InputGesture.SWIPE_RIGHT: // jump right
				if (IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting))
					ShootArrow(1);
				else
					Move(1);
				break;
	
			case PlayerInput.InputGesture.SWIPE_LEFT: // jump left
				if (IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting))
					ShootArrow(-1);
				else
					Move(-1);
				break;
	
			case PlayerInput.InputGesture.SWIPE_UP: // jump
				if (IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting))
					ShootArrow(0);
				else
					Jump();
				break;
	
			case PlayerInput.InputGesture.SWIPE_DOWN: // slide
				if (!IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting))
					Slide(true);
				break;
			}
		}
	}

	/// <summary>
	/// Called when the player moves onto a new segment. It records the segment kind, shows any
	/// tutorial popup for it, applies the branching or shooting slowdown, then sets the spline and
	/// a start time of 1 for a new reversed spline or 0 otherwise.
	/// </summary>
	public void ChangeSpline(ObjectManager.SegmentType segment, Spline spline, bool newSpline = false, bool reversed = false) {
		isShootingSegment = (segment == ObjectManager.SegmentType.SHOOTING);
		isBranchingSegment = (segment == ObjectManager.SegmentType.BRANCHING);
		//Check tutorial gameplay popup
		if(GameManager.SaveData.TutorialRunning && segment == ObjectManager.SegmentType.BRANCHING){
			GameManager.SaveData.TutorialRunning = false;
			runTutorialActive = false;
			gameplayPopup = true;
			LevelManager.Instance.isGamePaused = true;
			Time.timeScale = 0f;
			UIManager.Instance.RequestPopup(new PopupData("FTUE_Branching", "FTUE_BranchingDesc", true, string.Empty, new PopupData.Button[]{new PopupData.Button("OK", true, null, null, dismissGameplayPopup)}, PopupData.Priority.GAMEPLAY));
		} else if(GameManager.SaveData.TutorialBranching == true && GameManager.SaveData.TutorialRunning == false && segment == ObjectManager.SegmentType.BUFFER){
			GameManager.SaveData.TutorialBranching = false;
			MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FTUE_Branch_Popup", "Ok", string.Empty, string.Empty, string.Empty)));
		} else if(GameManager.SaveData.TutorialShooting && isShootingSegment) {
			gameplayPopup = true;
			LevelManager.Instance.isGamePaused = true;
			Time.timeScale = 0f;
			UIManager.Instance.RequestPopup(new PopupData("FTUE_Shooting", "FTUE_ShootingDesc", true, string.Empty, new PopupData.Button[]{new PopupData.Button("OK", true, null, null, dismissGameplayPopup)}, PopupData.Priority.GAMEPLAY));
			MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FTUE_Arc_Bonus_Popup", "Ok", string.Empty, string.Empty, string.Empty)));
		} else if(isBranchingSegment){
			// Branching slowdown multiplies the current speed and sets branchSlowDown, which holds
			// speed growth until something clears it.
			_splineSpeed *= LiveTuning.LT_SPEED_BRANCHING_FACTOR;
			branchSlowDown = true;
		}
		// Entering a shooting segment happens once, guarded by the Shooting flag: the camera
		// changes, speed is saved and reduced, active bonuses and the chaser end, and hit counters
		// restart.
		if (!IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting) && isShootingSegment) {

			_playerCamera.AttemptStateChange(PlayerCamera.CameraState.SHOOTING);

			SetPhysicsStateFlag(PhysicsStateFlags.Shooting, true);
			// The speed is saved before the shooting factor is applied.
			_splineSpeedPrev = _splineSpeed;
			_splineSpeed *= LiveTuning.LT_SPEED_SHOOTING_FACTOR;

			deactivateAllBonus();
			activateChaser(false);

			_anim.Play_ShootNav(true);

			_consecutiveTargets = 0;
			_targetsHit = 0;
			_arrowsShot = 0;
		}

		_spline = spline;

		// When the travel direction flips, the old distance is no longer comparable, so the base
		// for the next distance difference restarts at 0.
		if(_segmentReversed != reversed)
			_prevDistance = 0;

		_segmentReversed = reversed;

		// A continuing reversed segment starts at 0 rather than 1.
		if (newSpline && reversed) {
			_splineTime = 1;
		} else {
			_splineTime = 0;
		}
	}
	#endregion
	
	#region Public methods
	/// <summary>
	/// Decides whether a hazard is passed. It returns true when cleared and false on failure or
	/// while the pause menu is up. A speed burst clears every hazard, dodging lanes and jumping
	/// gaps; otherwise a failure uses up the shield when one is active, or starts a bail with the
	/// chosen animation type.
	/// </summary>
	public bool ActivateHazard(Hazard.HazardType hazard, bool exit = false)
	{
		bool fail = true;
		int bailType = 0;

		if (UIManager.CurrentPanelState == UIManager.PanelState.PAUSE_MENU) {
			Debug.Log("FIX: Do not bail while the pause menu is up");
			return false;
		}

		// Without a burst each hazard type has its own passing condition, and fail stays true
		// unless the condition holds.
		if (!IsBonusFlagSet(BonusFlags.SpeedBurst)) {
			switch(hazard) {
			case Hazard.HazardType.JUMP:
				if (_FSM.Current.State == States.PhysicsState_Air) {
					fail = false;
					MessageRouter.Instance.SendMessage(new PlayerActionMessage(new Message.Header(), ActionType.JUMP_OVER, 1f));
				}
				// bailType picks which bail animation StartBail plays for this hazard.
				bailType = 0;
				break;
			case Hazard.HazardType.JUMP_SLIDE:
				if ((_FSM.Current.State == States.PhysicsState_Ground) && IsPhysicsStateFlagSet(PhysicsStateFlags.Sliding)) {
					fail = false;
					MessageRouter.Instance.SendMessage(new PlayerActionMessage(new Message.Header(), ActionType.SLIDE_UNDER, 1f));
				} else if (_FSM.Current.State == States.PhysicsState_Air) {
					fail = false;
					MessageRouter.Instance.SendMessage(new PlayerActionMessage(new Message.Header(), ActionType.JUMP_OVER, 1f));
				}
				bailType = 1;
				break;
			case Hazard.HazardType.SLIDE:
				if ((_FSM.Current.State == States.PhysicsState_Ground) && IsPhysicsStateFlagSet(PhysicsStateFlags.Sliding)) {
					fail = false;
					MessageRouter.Instance.SendMessage(new PlayerActionMessage(new Message.Header(), ActionType.SLIDE_UNDER, 1f));
				}
				bailType = 1;
				break;
			// Being airborne passes a gap, and the Gap flag stays set until the exit call clears
			// it; if the player is on the ground while it is set, the Ground state bails with type
			// 2.
			case Hazard.HazardType.GAP:
				if (_FSM.Current.State == States.PhysicsState_Air) {
					fail = false;
					SetPhysicsStateFlag(PhysicsStateFlags.Gap, !exit);
				}
				bailType = 2;
				break;
			// NO_JUMP is passed by staying out of the Air state.
			case Hazard.HazardType.NO_JUMP:
				if (_FSM.Current.State != States.PhysicsState_Air) {
					fail = false;
					MessageRouter.Instance.SendMessage(new PlayerActionMessage(new Message.Header(), ActionType.NO_JUMP, 1f));
				}
				bailType = 1;
				break;
			// A lane hazard has no passing condition, so it always fails unless a burst or shield
			// handles it.
			case Hazard.HazardType.LANE:
				bailType = 1;
				break;
			}
		} else {
			// Random.Range with ints excludes the maximum, so side is 0 or 1; 0 tries left first
			// and falls back to right when Move refuses.
			if(hazard == Hazard.HazardType.LANE){
				int side = UnityEngine.Random.Range(0,2);
				if(side < 1){
					if(!Move(-1)){
						Move(1);
					}
				}else{
					if(!Move(1)){
						Move(-1);
					}
				}
			}else if(hazard == Hazard.HazardType.GAP){
				Jump();
			}
			// A burst counts as passing even when no dodge move succeeded.
			fail = false;
		}

		// A shield absorbs one failure and is switched off at once, with the same dodge as a
		// burst.
		if (fail) {
			if (IsBonusFlagSet(BonusFlags.Shield)) {
				ActivateBonus(BonusFlags.Shield, false);
				if(hazard == Hazard.HazardType.LANE){
					int side = UnityEngine.Random.Range(0,2);
					if(side < 1){
						if(!Move(-1)){
							Move(1);
						}
					}else{
						if(!Move(1)){
							Move(-1);
						}
					}
				}else if(hazard == Hazard.HazardType.GAP){
					Jump();
				}
			} else if ((_FSM.Current.State != States.PhysicsState_Bail) && !ContinueRunDelay) {
				StartBail(bailType);
				activateChaserDeath(true);
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Handles a breakable obstacle on the ground: sliding or a burst breaks it, a shield absorbs
	/// it, and an existing chase turns it into a bail. Otherwise the player stumbles, the chaser
	/// starts, and the first time a tutorial popup appears. In the air it counts as jumped over and
	/// returns false.
	/// </summary>
	public bool ActivateBreakable()
	{
		if (_FSM.Current.State == States.PhysicsState_Ground && _FSM.Current.State != States.PhysicsState_Bail && !ContinueRunDelay) {
			if (IsPhysicsStateFlagSet(PhysicsStateFlags.Sliding) || IsBonusFlagSet(BonusFlags.SpeedBurst)) {
				MessageRouter.Instance.SendMessage(new PlayerActionMessage(new Message.Header(), ActionType.SLIDE_BREAK, 1f));
				return true;
			} else if (IsBonusFlagSet(BonusFlags.Shield)) {
				ActivateBonus(BonusFlags.Shield, false);
				return true;
			} else if (IsPhysicsStateFlagSet(PhysicsStateFlags.Chased)) {
				StartBail(0);
				activateChaserDeath(true);
				return true;
			}
			// The first stumble pauses the game for its popup, and the flag is cleared so it shows
			// only once.
			if(GameManager.SaveData.TutorialStumbleBees){
				gameplayPopup = true;
				LevelManager.Instance.isGamePaused = true;
				UIManager.Instance.RequestPopup(new PopupData("FTUE_StumbleBees", "FTUE_StumbleBeesDesc", true, string.Empty, new PopupData.Button[]{new PopupData.Button("OK", true, null, null, dismissGameplayBeesPopup)}, PopupData.Priority.GAMEPLAY));
				GameManager.SaveData.TutorialStumbleBees = false;
				Time.timeScale = 0f;
			}
			activateChaser(true);
			_anim.Play_Stumble(0);
		} else {
			// Any state other than Ground, including Air and Bail, reports a jump-over.
			MessageRouter.Instance.SendMessage(new PlayerActionMessage(new Message.Header(), ActionType.JUMP_OVER, 1f));
			return false;
		}
		return true;
	}

	/// <summary>
	/// Turns one bonus on or off. It sets its duration, score multiplier, magnet or burst speed and
	/// effects, shows the tutorial popup on first pickup, then sets the flag. Activation schedules
	/// the warning effect at duration minus 3 s and the shutdown at the full duration.
	/// </summary>
	public void ActivateBonus(BonusFlags flag, bool active = true)
	{
		// Fallback duration for a flag with no case.
		float dur = 1.0f;
		switch (flag) {
			case BonusFlags.Multiplier:
				dur = BonusMultiplierDuration;
				ScoreManager.SparkMultiplier = active ? LiveTuning.LT_BONUS_MULTIPLIER_VALUE : 1f;
				if(active){
					EffectsManager.Instance.PlayEffect("VFX_BonusMultiplier", transform, new Vector3(0f, 0.1f, 0f));
					StartCoroutine(PlayBonusWarningVFX(flag, dur - 3f));
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.POWERUP, "collectMultiply");
					if(GameManager.SaveData.TutorialMultiplier){
						GameManager.SaveData.TutorialMultiplier = false;
						gameplayPopup = true;
						LevelManager.Instance.isGamePaused = true;
						Time.timeScale = 0f;
						UIManager.Instance.RequestPopup(new PopupData("FTUE_Multiplier", "FTUE_MultiplierDesc", true, string.Empty, new PopupData.Button[]{new PopupData.Button("OK", true, null, null, dismissGameplayPopup)}, PopupData.Priority.GAMEPLAY));
						MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FTUE_Multiplier_Powerup_Popup", "Ok", string.Empty, string.Empty, string.Empty)));
					}
				} else {
					EffectsManager.Instance.StopEffect("VFX_BonusMultiplier", true);
					EffectsManager.Instance.StopEffect("VFX_BonusMultiplier_Exit", true);
				}
				break;
			case BonusFlags.Magnet:
				dur = BonusMagnetDuration;
				activateSparkMagnet (active);
				if(active){
					EffectsManager.Instance.PlayEffect("VFX_BonusMagnet", transform, new Vector3(-0.25f, 1f, 0.2f));
					StartCoroutine(PlayBonusWarningVFX(flag, dur - 3f));
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.POWERUP, "collectMagnet");
					if(GameManager.SaveData.TutorialMagnet){
						GameManager.SaveData.TutorialMagnet = false;
						gameplayPopup = true;
						LevelManager.Instance.isGamePaused = true;
						Time.timeScale = 0f;
						UIManager.Instance.RequestPopup(new PopupData("FTUE_Magnet", "FTUE_MagnetDesc", true, string.Empty, new PopupData.Button[]{new PopupData.Button("OK", true, null, null, dismissGameplayPopup)}, PopupData.Priority.GAMEPLAY));
						MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FTUE_Magnet_Powerup_Popup", "Ok", string.Empty, string.Empty, string.Empty)));
					}

				} else {
					EffectsManager.Instance.StopEffect("VFX_BonusMagnet", true);
					EffectsManager.Instance.StopEffect("VFX_BonusMagnet_Exit", true);
				}
				break;
			case BonusFlags.SpeedBurst:
				dur = BonusSpeedDuration;
				_splineSpeedBonus = LiveTuning.LT_BONUS_SPEED_VALUE;
				_splineSpeedBonusDecrease = false;
				if(active){
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.POWERUP, "collectSpeed");
					EffectsManager.Instance.PlayEffect("VFX_BonusSpeed_Android", transform, new Vector3(0f, 0f, 0f));
					StartCoroutine(PlayBonusWarningVFX(flag, dur - 3f));
					_anim.Set_Nav_Speed(2f);
					if(GameManager.SaveData.TutorialSpeedBurst){
						GameManager.SaveData.TutorialSpeedBurst = false;
						gameplayPopup = true;
						LevelManager.Instance.isGamePaused = true;
						Time.timeScale = 0f;
						UIManager.Instance.RequestPopup(new PopupData("FTUE_SpeedBurst", "FTUE_SpeedBurstDesc", true, string.Empty, new PopupData.Button[]{new PopupData.Button("OK", true, null, null, dismissGameplayPopup)}, PopupData.Priority.GAMEPLAY));
						MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FTUE_Speed_Power_Popup", "Ok", string.Empty, string.Empty, string.Empty)));
					}
				} else {
					EffectsManager.Instance.StopEffect("VFX_BonusSpeed_Android", true);
					EffectsManager.Instance.StopEffect("VFX_BonusSpeed_Exit_Android", true);
				}
				break;
			case BonusFlags.Shield:
				dur = BonusShieldDuration;
				if(active){
					EffectsManager.Instance.PlayEffect("VFX_BonusShield", transform, new Vector3(0f, 1f, 0.75f));
					StartCoroutine(PlayBonusWarningVFX(flag, dur - 3f));
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.POWERUP, "collectShield");
					if(GameManager.SaveData.TutorialShield){
						GameManager.SaveData.TutorialShield = false;
						gameplayPopup = true;
						LevelManager.Instance.isGamePaused = true;
						Time.timeScale = 0f;
						UIManager.Instance.RequestPopup(new PopupData("FTUE_Shield", "FTUE_ShieldDesc", true, string.Empty, new PopupData.Button[]{new PopupData.Button("OK", true, null, null, dismissGameplayPopup)}, PopupData.Priority.GAMEPLAY));
						MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FTUE_Shield_Power_Popup", "Ok", string.Empty, string.Empty, string.Empty)));
					}
				} else {
					EffectsManager.Instance.StopEffect("VFX_BonusShield", true);
					EffectsManager.Instance.StopEffect("VFX_BonusShield_Exit", true);
				}
				break;
		}
		
		// The flag changes only after the switch, so the cases still see the old bonus state.
		SetBonusFlag(flag, active);

		// Turning a bonus on also calls off an active chase.
		if (active) {
			if (dur > 0) {
				StartCoroutine(DisableBonus(flag, dur));
			}
			// Listeners get the duration on activation and -1 on deactivation.
			MessageRouter.Instance.SendMessage(new BonusItemMessage(new Message.Header(), flag, dur));
			if (IsPhysicsStateFlagSet(PhysicsStateFlags.Chased)) {
				activateChaser(false);
			}
		}
		else {
			MessageRouter.Instance.SendMessage(new BonusItemMessage(new Message.Header(), flag, -1));
		}
	}

	/// <summary>
	/// Waits until 3 s before a bonus ends, then replaces its looping effect with the exit effect
	/// and plays the off sound. Nothing happens while shooting, since ChangeSpline ends all bonuses
	/// then. The shield case also checks the shield is still on, because a hit can use it up early.
	/// </summary>
	IEnumerator PlayBonusWarningVFX(BonusFlags flag, float duration)
	{
		yield return new WaitForSeconds(duration);
		switch (flag) {
		case BonusFlags.Multiplier:
			if (!IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting)) {
				EffectsManager.Instance.StopEffect("VFX_BonusMultiplier", true);
				if(LevelManager.State != LevelManager.LevelState.ENDGAME){
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.POWERUP, "multiplyOff");
				}
				EffectsManager.Instance.PlayEffect("VFX_BonusMultiplier_Exit", transform, new Vector3(0f, 0.1f, 0f));
			}
			break;
		case BonusFlags.Magnet:
			if (!IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting)) {
				EffectsManager.Instance.StopEffect("VFX_BonusMagnet", true);
				if(LevelManager.State != LevelManager.LevelState.ENDGAME){
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.POWERUP, "magnetOff");
				}
				EffectsManager.Instance.PlayEffect("VFX_BonusMagnet_Exit", transform, new Vector3(-0.25f, 1f, 0.2f));
			}
			break;
		case BonusFlags.SpeedBurst:
			if (!IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting)) {
				EffectsManager.Instance.StopEffect("VFX_BonusSpeed_Android", true);
				if(LevelManager.State != LevelManager.LevelState.ENDGAME){
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.POWERUP, "speedOff");
				}
				EffectsManager.Instance.PlayEffect("VFX_BonusSpeed_Exit_Android", transform, new Vector3(0f, 0f, 0f));
			}
			break;
		case BonusFlags.Shield:
			if (!IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting) && IsBonusFlagSet(BonusFlags.Shield)) {
				EffectsManager.Instance.StopEffect("VFX_BonusShield", true);
				if(LevelManager.State != LevelManager.LevelState.ENDGAME){
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.POWERUP, "shieldOff");
				}
				EffectsManager.Instance.PlayEffect("VFX_BonusShield_Exit", transform, new Vector3(0f, 1f, 0.75f));
			}
			break;
		}
		yield return new WaitForSeconds(3f);
	}

	/// <summary>
	/// Waits out the bonus duration, stops its effects, waits 1 s more and then switches the bonus
	/// off; for example a 10 s shield warns at 7 s and clears its flag at 11 s.
	/// </summary>
	IEnumerator DisableBonus(BonusFlags flag, float duration)
	{
		yield return new WaitForSeconds(duration);

		switch (flag) {
		case BonusFlags.Multiplier:
			EffectsManager.Instance.StopEffect("VFX_BonusMultiplier_Exit", true);
			break;
		case BonusFlags.Magnet:
			EffectsManager.Instance.StopEffect("VFX_BonusMagnet_Exit", true);
			break;
		case BonusFlags.SpeedBurst:
			// Ends the burst by marking the burst speed for decrease, setting it to the base speed
			// and returning the run animation to normal speed.
			_splineSpeedBonusDecrease = true;
			EffectsManager.Instance.StopEffect("VFX_BonusSpeed_Exit_Android", true);
			_splineSpeedBonus = _splineSpeed;
			_anim.Set_Nav_Speed(1f);
			break;
		case BonusFlags.Shield:
			EffectsManager.Instance.StopEffect("VFX_BonusShield", true);
			EffectsManager.Instance.StopEffect("VFX_BonusShield_Exit", true);
			break;
		}
		// The final deactivation comes 1 s after the effects stop.
		yield return new WaitForSeconds(1f);
		ActivateBonus(flag, false);
	}

	/// <summary>
	/// Each bonus is switched off only if its flag is set, so inactive bonuses send no deactivation
	/// message.
	/// </summary>
	public void deactivateAllBonus(){
		//Turn everything off
		if (IsBonusFlagSet(BonusFlags.Magnet)) {
			ActivateBonus(BonusFlags.Magnet, false);
		}
		if (IsBonusFlagSet(BonusFlags.Multiplier)) {
			ActivateBonus(BonusFlags.Multiplier, false);
		}
		if (IsBonusFlagSet(BonusFlags.SpeedBurst)) {
			ActivateBonus(BonusFlags.SpeedBurst, false);
		}
		if (IsBonusFlagSet(BonusFlags.Shield)) {
			ActivateBonus(BonusFlags.Shield, false);
		}
	}

	/// <summary>
	/// Expects coinMagnetCollision to carry a CoinMagnetCollision component.
	/// </summary>
	public void activateSparkMagnet(bool enable){
		coinMagnetCollision.GetComponent<CoinMagnetCollision>().enableCoinMagnetCollision(enable);
	}

	/// <summary>
	/// Starts or calls off the chase. Enabling shows the chaser, sets it closing in and resets the
	/// chase timer; disabling only turns it back, and UpdateChaserAnim hides it once it has fallen
	/// behind.
	/// </summary>
	public void activateChaser(bool enable) {
		SetPhysicsStateFlag(PhysicsStateFlags.Chased, enable);
		// The chaser is marked alive on both paths, undoing any earlier death sequence.
		_chaserController.alive = true;

		if (enable) {
			chaser.active = true;

			chaserForward = true;
			chaserTimeTracker = 0;

			AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_STATE, "beesLoop", true);
		} else {
			chaserForward = false;
		}
	}

	/// <summary>
	/// Moves the chaser each frame. While chased it closes in until within LT_CHASER_DISTANCE,
	/// while not chased it falls back until past the start distance and is then hidden, and a chase
	/// lasting LT_CHASER_TIME ends on its own.
	/// </summary>
	void UpdateChaserAnim (float dt) {
		// Once it stops closing in, the chaser holds its distance until the chase ends.
		if (chaserForward && IsPhysicsStateFlagSet(PhysicsStateFlags.Chased)) {
			_chaserController.distance -= LiveTuning.LT_CHASER_INCREMENT * dt;
			if (_chaserController.distance < LiveTuning.LT_CHASER_DISTANCE) {
				chaserForward = false;
			}
		}
		else if (!chaserForward && !IsPhysicsStateFlagSet(PhysicsStateFlags.Chased)) {
			// Falling back resets chaserForward, ready for the next activateChaser.
			_chaserController.distance += LiveTuning.LT_CHASER_DECREMENT * dt;
			if (_chaserController.distance > LiveTuning.LT_CHASER_START_DISTANCE) {
				chaser.active = false;
				chaserForward = true;
				AudioManager.Instance.FadeAudio(AudioManager.SourceType.PLAYER_STATE, 1f);
			}
		}

		// While chased, a second stumble in Move or ActivateBreakable becomes a bail.
		if (IsPhysicsStateFlagSet(PhysicsStateFlags.Chased)) {
			// The timer is frozen while a pause resume is counting down.
			if(!ContinueRunDelayFromPause){
				chaserTimeTracker += dt;
			}
			if (chaserTimeTracker >= LiveTuning.LT_CHASER_TIME) {
				activateChaser(false);
			}
		}
	}

	

	/// <summary>
	/// Sets the Chased flag and chaser visibility together; enabling also starts the short delay
	/// before the death pull and swaps the looping chase sound for a one-shot.
	/// </summary>
	public void activateChaserDeath(bool enable = true) {
		SetPhysicsStateFlag(PhysicsStateFlags.Chased, enable);
		chaser.active = enable;

		if (enable) {
			StartCoroutine("chaserDeathDelay");
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_ACTION, "bees");
			AudioManager.Instance.StopAudio(AudioManager.SourceType.PLAYER_STATE);
		}
	}

	/// <summary>
	/// After 0.1 s the chaser is marked dead, which lets UpdateChaserDeathAnim start pulling it to
	/// the hips.
	/// </summary>
	IEnumerator chaserDeathDelay() {
		yield return new WaitForSeconds(.1f);
		_chaserController.alive = false;
	}

	/// <summary>
	/// Called from the Bail state; each frame it moves the chaser a fraction
	/// LT_CHASER_INCREMENT_DEATH*dt of the remaining way to the hips, so it eases in rather than
	/// moving at constant speed.
	/// </summary>
	void UpdateChaserDeathAnim(float dt) {
		if (!_chaserController.alive) {
			chaser.transform.position = Vector3.Lerp(chaser.transform.position, _hips.position, LiveTuning.LT_CHASER_INCREMENT_DEATH * dt);
		}
	}

	/// <summary>
	/// Launches a jump that Jump has already requested: it needs Ground or a late-jump window, the
	/// Jump flag set and Jumping clear. It keeps horizontal velocity, sets vertical velocity to the
	/// computed takeoff speed and switches to Air.
	/// </summary>
	private void StartJump()
	{
		// Jump sets the Jump flag just before calling here, and Jumping blocks a second launch
		// until landing clears it.
		if (((_FSM.State == States.PhysicsState_Ground) || canLateJump) &&
			IsPhysicsStateFlagSet(PhysicsStateFlags.Jump) && !IsPhysicsStateFlagSet(PhysicsStateFlags.Jumping)) {
			
			_wentAirborneTime = 0f;
			
			// record jump takeoff parameters
			_jumpTakeoffPosition = position;
			float landingHeightDelta = 0f;
			
			if (_jumpLandingPosition != Vector3.zero) {
				Vector3 displacement = _jumpTakeoffPosition - _jumpLandingPosition;
				displacement.y = 0f;
				var distanceToTravel = displacement.magnitude;
				landingHeightDelta = _jumpTakeoffPosition.y - _jumpLandingPosition.y;
			}
			
			// compute jump takeoff parameters
			float jumpSpeed;
			// Apex height and timings are stored in the fields, and only the takeoff speed is used
			// locally.
			CalculateJumpTrajectoryParameters(_jumpMaxApexHeight, landingHeightDelta, out jumpSpeed, out _jumpApexHeight, out _jumpApexTime, out _jumpTotalTime);
			
			// add the jump-up speed after recording takeoff velocity
			_jumpTakeoffVelocity = velocity;
			// Only the vertical part is replaced, so running velocity carries into the jump.
			_jumpTakeoffVelocity.y = jumpSpeed;
			velocity = _jumpTakeoffVelocity;
			
			SetPhysicsStateFlag(PhysicsStateFlags.Jumping, true);
			// Jumping is set before the state change so Air.Enter skips its walk-off handling.
			_FSM.ChangeState(PlayerPhysics.States.PhysicsState_Air);
		}
	}
	
	/// <summary>
	/// Starts a bail unless a revive is in progress: it enters the Bail state, switches camera,
	/// plays the bail animation of the given type and ends all bonuses. Callers use type 0 and 1
	/// for obstacles, 2 for gaps and dir+4 for lane collisions.
	/// </summary>
	public void StartBail(int type)
	{
		if (!ContinueRunDelay) {
			_FSM.ChangeState(States.PhysicsState_Bail);	// Physics bail state
			_playerCamera.AttemptStateChange(PlayerCamera.CameraState.BAIL);
			_anim.Play_Bail(type);
			deactivateAllBonus();
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_AMBIENT, "bail");
		}
	}
	
	public void StartRagdoll()
	{
		EnableRagdollPhysics(true);
	}
	
	/// <summary>
	/// Returns the player to a fresh-run state. StopAllCoroutines also cancels pending bonus
	/// timers, slide timers and the chaser coroutines.
	/// </summary>
	public void Reset(bool fullReset)
	{
		StopAllCoroutines();
		
		_stateFlags = 0;
		_bonusFlags = 0;

		_velocity = Vector3.zero;

		// The player faces 90 degrees about Y after a reset.
		_transform.rotation = Quaternion.Euler(0, 90, 0);

		EnableRagdollPhysics(false);

		_distance = 0;
		_distanceTracker = 0;
		
		_distanceOld = 0;

		_currentDistance = 0;

		_distanceSpeed = 0;
	}
	
	/// <summary>
	/// Revives after a bail. It puts the player in the middle lane near the end of the current
	/// segment in travel direction, keeps part of the speed, and enters Ground with a restart
	/// delay. TrackSpline later ends the delay and gives a timed shield.
	/// </summary>
	public void ContinueRun()
	{
		UIManager.PlayAudio(UIManager.Audio.MENU);

		// Setting the delay first blocks input and bails while the player is moved.
		ContinueRunDelay = true;
		ContinueRunRestartTracker = 0;

		_chaserController.alive = true;
		
		LevelManager.Instance.isGamePaused = false;
		
		SetPhysicsStateFlag(PhysicsStateFlags.Gap, false);
		SetPhysicsStateFlag(PhysicsStateFlags.Chased, false);
		
		//Deactivate Chaser and Death Chaser
		activateChaserDeath(false);
		activateChaser(false);

		// Zero smoothing makes TrackSpline jump straight to the new point.
		_splineSmooth = 0;
		
		// The revive always uses the middle lane.
		ObjectManager.Instance.ForceLaneSwitch((int)ObjectManager.SegmentLane.MIDDLE);
		
		// Non-branching segments restart 3% from their far end in travel direction; branching
		// segments restart 3% from their start.
		if (!isBranchingSegment) {
			if (_segmentReversed) {
				_splineTime = 0.03f;				
				_splineRot = _spline.GetOrientationOnSpline(_splineTime) * Quaternion.Euler(0, 180, 0);
			} else {
				_splineTime = 0.97f;
				_splineRot = _spline.GetOrientationOnSpline(_splineTime);
			}
		}else{
			_splineTime = 0.03f;
		}
		
		
		// Position and old position match, so no smoothing slide from the crash spot.
		splinePos = _spline.GetPositionOnSpline (_splineTime);
		_oldSplinePos = splinePos;
		
		// Speed keeps only the configured share; for example 0.8 turns 20 into 16.
		_splineSpeed *= LiveTuning.LT_CONTINUE_RUN_SPEED_KEEP_PERCENT;

		EnableRagdollPhysics(false);
		_FSM.ChangeState(States.PhysicsState_Ground); // Physics run state
		// Play_Continue(true) starts the revive animation; TrackSpline calls Play_Continue(false)
		// when the delay ends.
		_anim.Play_Continue(true);
	}

	

	/// <summary>
	/// Resumes after the pause menu. The restart delay only applies on the ground, outside shooting
	/// and after the intro, and ContinueRunDelayFromPause stops the delay from granting a shield.
	/// </summary>
	public void ContinueRunFromPause()
	{
		LevelManager.Instance.isGamePaused = false;
		// Jumping, bailing, shooting and intro states resume with no delay; the pause flag is
		// cleared either way.
		if (_FSM.State != States.PhysicsState_Air && _FSM.State != States.PhysicsState_Bail && !IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting) && !bIntro) {
			ContinueRunDelay = true;
			ContinueRunRestartTracker = 0;
			// Also freezes the chase timer until TrackSpline clears it when the delay ends.
			ContinueRunDelayFromPause = true;
			
			_splineSmooth = 0;
			
			EnableRagdollPhysics(false);
			_FSM.ChangeState(States.PhysicsState_Ground); // Physics run state
			_anim.Play_Continue(true);
		}
	}

	/// <summary>
	/// Revive for the running tutorial, used as the OK callback of the tutorial fail popup. It
	/// rewinds the spline time by 0.4, which is 40% of the segment length, and skips the shield and
	/// speed loss of ContinueRun.
	/// </summary>
	void continueTutorialRun()
	{
		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FTUE_Running", "Revive", string.Empty, string.Empty, string.Empty)));

		UIManager.PlayAudio(UIManager.Audio.MENU);
		
		ContinueRunDelay = true;
		ContinueRunRestartTracker = 0;
		ContinueRunDelayFromPause = true;
		
		_chaserController.alive = true;
		
		LevelManager.Instance.isGamePaused = false;
		
		//Deactivate Death Chaser
		activateChaserDeath(false);
		
		_splineSmooth = 0;
		
		// No clamp is applied, so a bail in the first 40% of a segment gives a negative spline
		// time.
		_splineTime -= 0.4f;
		
		splinePos = _spline.GetPositionOnSpline (_splineTime);
		_oldSplinePos = splinePos;
		
		EnableRagdollPhysics(false);
		_FSM.ChangeState(States.PhysicsState_Ground); // Physics run state
		_anim.Play_Continue(true);
	}
	
	/// <summary>
	/// Computes takeoff speed, apex height and the times to apex and to landing. The height is the
	/// default blended toward the fast height by SpeedFactor, plus the incline bonus, plus any drop
	/// when landing lower. Rise uses GRAVITY_AIR_UP and fall uses the same speed-scaled gravity as
	/// the Air state, so the times match the flight.
	/// </summary>
	public void CalculateJumpTrajectoryParameters(float requiredApexHeight, float heightAboveOrBelowDest
		, out float jumpSpeed, out float apexHeight, out float timeToReachApex, out float timeToReachDest, bool forObstacles = false)
	{
		RaycastHit groundHit;
		float jumpInclineIncrease = 0f;
		// The incline test is skipped when forObstacles is set; the ray reaches 50 units down and
		// hits ground and obstacle triggers.
		if(!forObstacles && Physics.Raycast(position, Vector3.up * -1.0f, out groundHit, 50f, COLLISION_MASK | (1 << LAYER_TRIGGER_OBSTACLE))){
			if(groundHit.normal.z < -0.1){
				jumpInclineIncrease = JUMP_HEIGHT_INCLINE_INCREASE;
			}
		}
		apexHeight = requiredApexHeight;
		if (apexHeight <= 0f)
			apexHeight = JUMP_HEIGHT_DEFAULT;
		// This assignment sets the final base height; for example SpeedFactor 0 gives 2.75 and
		// SpeedFactor 1 gives 2.45 before the incline bonus.
		apexHeight = JUMP_HEIGHT_DEFAULT + jumpInclineIncrease + (SpeedFactor * (JUMP_HEIGHT_FAST - JUMP_HEIGHT_DEFAULT));

		if (heightAboveOrBelowDest < 0) {
			// add more height to jump if traveling down
			apexHeight = apexHeight + (heightAboveOrBelowDest * -1.0f);
		}
			
		// From v² = 2gh; with apex 2.75, sqrt(2*75*2.75) is about 20.31 units per second.
		jumpSpeed = Mathf.Sqrt(2f * -GRAVITY_AIR_UP * apexHeight);
		// Rise time v/g, so 20.31/75 is about 0.271 s.
		timeToReachApex = jumpSpeed * -1.0f / GRAVITY_AIR_UP;
		// Fall time from apex to the landing height, sqrt(2h/g) with the fall gravity; at
		// SpeedFactor 0, sqrt(2.75/26.5) is about 0.322 s, giving a 0.593 s jump.
		float landTime = Mathf.Sqrt((apexHeight + heightAboveOrBelowDest) / (-0.5f * (GRAVITY_AIR_DOWN + SpeedFactor * -47f)));
		timeToReachDest = timeToReachApex + landTime;
	}
	
	/// <summary>
	/// Position relative to takeoff at a given time: horizontal travel grows linearly to
	/// requiredDistance at timeToReachDest, and height follows the rising gravity and never goes
	/// below 0. It returns the zero vector when timeToReachDest is not positive.
	/// </summary>
	public Vector3 GetJumpTrajectoryPositionAtTime(float time, float jumpSpeed, Vector3 jumpDirection, float requiredDistance
		, float timeToReachDest)
	{
		Vector3 pos = Vector3.zero;
		if (timeToReachDest > 0f) {
			var unitDirection = jumpDirection;
			unitDirection.y = 0f;
			// A purely vertical direction would have no ground heading, so +Z is used instead.
			if (Mathf.Approximately(unitDirection.sqrMagnitude, 0f))
				unitDirection = new Vector3(0f, 0f, 1f);
			// Times outside the flight are clamped to the start or the landing.
			time = Mathf.Clamp(time, 0f, timeToReachDest);
			// The flattened direction is not normalized, so the ground distance equals
			// requiredDistance only for a unit-length direction.
			pos = unitDirection * (Mathf.Clamp01(time / timeToReachDest) * requiredDistance);
			// For example time 0.1 and speed 20.31 give 2.031 minus 0.375, about 1.656 units up.
			pos.y = jumpSpeed * time + 0.5f * GRAVITY_AIR_UP * time * time;
			if (pos.y < 0f)
				pos.y = 0f;
		}
		return pos;
	}
	
	/// <summary>
	/// Tries a lane switch and returns true only when the lane changed, which the hazard dodge
	/// relies on to try the other side. A lane hazard or a gap in the way, or a move past the last
	/// lane, makes the player stumble and start the chaser, or bail if already chased. Speed
	/// bursts, shields and, in some cases, the tutorial or branching skip that penalty.
	/// </summary>
	public bool Move(int dir) {
		if(ContinueRunDelay || bIntro){
			return false;
		}
		// Near the split point of a branching segment lane changes are refused without penalty.
		if(SplineTime > ObjectManager.Instance.visibleSegments[0].SplineChange - 0.05f && isBranchingSegment) {
			return false;
		}

		// The probe runs from 1 unit up, a little forward in the direction of motion and 2.5 units
		// to the chosen side.
		Vector3 raycastOffset = currentNormal*COLLISION_FORWARD_HEIGHT;
		Vector3 pos = position+raycastOffset;
		Vector3 dest = position + raycastOffset
			+ Vector3.Normalize(position - oldPosition) * COLLISION_FORWARD_LENGTH
				+ _transform.right * dir * 2.5f;
		
		Vector3 deltaPos = dest-pos;
		
		// All triggers on the path are gathered, not just the nearest.
		RaycastHit[] hits = Physics.RaycastAll(pos, deltaPos.normalized, deltaPos.magnitude, TRIGGER_MASK);
		
		for (int i=0; i<hits.Length; ++i) {
			_TriggeredObject objHit = hits[i].collider.gameObject.GetComponent<_TriggeredObject>();
			// Only hazards without a TutorialObject can block the move.
			if (objHit.GetComponentInChildren<Hazard>() != null && objHit.GetComponent<TutorialObject>() == null) {
				if (objHit.GetComponentInChildren<Hazard>().type == Hazard.HazardType.LANE) {
					// A lane hazard always refuses the move; the stumble or bail only applies when
					// no burst, shield or running tutorial protects the player.
					if (!IsBonusFlagSet(BonusFlags.SpeedBurst) && !IsBonusFlagSet(BonusFlags.Shield) && !runTutorialActive) {
						if (IsPhysicsStateFlagSet(PhysicsStateFlags.Chased)) {
							// dir+4 makes bail type 3 for left and 5 for right.
							StartBail(dir+4);
							activateChaserDeath(true);
						}
						else {
							activateChaser(true);
							_anim.Play_Stumble(dir);
							AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_AMBIENT, "stumble");
						}
					}
					return false;
				} else if (objHit.GetComponentInChildren<Hazard>().type == Hazard.HazardType.GAP && _FSM.Current.State != States.PhysicsState_Air) {
					if (!IsBonusFlagSet(BonusFlags.SpeedBurst) && !IsBonusFlagSet(BonusFlags.Shield)) {
						if (IsPhysicsStateFlagSet(PhysicsStateFlags.Chased)) {
							StartBail(dir+4);
							activateChaserDeath(true);
						}
						else {
							activateChaser(true);
							_anim.Play_Stumble(dir);
							AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_AMBIENT, "stumble");
						}
					}
					return false;
				}
			}
		}
		
		// The lane change itself is delegated; a refusal means there is no lane on that side.
		if (ObjectManager.Instance.AttemptMove(dir, false)) {
			if (_FSM.Current.State == States.PhysicsState_Ground && !IsPhysicsStateFlagSet(PhysicsStateFlags.Sliding)) {
				_anim.Play_Switch(dir);
				AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_ACTION, "lanechange");
			}
			
			return true;
		}
		else {
			// A failed move at the edge is also forgiven in branching segments and the running
			// tutorial.
			if (!IsBonusFlagSet(BonusFlags.SpeedBurst) && !IsBonusFlagSet(BonusFlags.Shield) && !isBranchingSegment && !runTutorialActive) {
				if (IsPhysicsStateFlagSet(PhysicsStateFlags.Chased)) {
					StartBail(dir+4);
					activateChaserDeath(true);
				}
				else {
					activateChaser(true);
					_anim.Play_Stumble(dir);
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_AMBIENT, "stumble");
				}
			}
		}

		// Every blocked or refused path ends here with false.
		return false;
	}

	/// <summary>
	/// Requests a jump: allowed when no jump is pending or in a late-jump window, it sets the Jump
	/// flag and height, plays the jump, launches through StartJump and ends any slide.
	/// </summary>
	void Jump() {
		if(ContinueRunDelay || bIntro){
			return;
		}
		// The Jump flag stays set until landing, so repeated swipes in the air do nothing outside
		// the late-jump window.
		if (!IsPhysicsStateFlagSet(PhysicsStateFlags.Jump) || canLateJump) {

			SetPhysicsStateFlag(PhysicsStateFlags.Jump, true);
			_jumpMaxApexHeight = JumpHeight;
			_jumpLandingPosition = Vector3.zero;
			
			_anim.Play_Jump(true);
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_ACTION, "jump", false, 1); 
			StartJump();
			
			// Slide is cancelled after StartJump so the jump starts from the sliding state.
			if (IsPhysicsStateFlagSet(PhysicsStateFlags.Sliding)) {
				Slide(false);
			}
		}
	}

	/// <summary>
	/// Starts or ends a slide, which also sets the Sliding flag and camera. Sliding in mid-air
	/// makes the Air state use the stronger slide gravity.
	/// </summary>
	void Slide(bool enable) {
		if(ContinueRunDelay || bIntro){
			return;
		}
		
		// Stopping any running timer first means each new slide gets a full duration.
		StopCoroutine("SlideDelay");
		
		if(enable){
			_anim.Play_Slide();
			StartCoroutine("SlideDelay");
			if (_FSM.State == States.PhysicsState_Air) {
				AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_ACTION, "jump", false, 1);
			}
			StartCoroutine("SlideVFXDelay");
		} else {
			EffectsManager.Instance.StopEffect("VFX_GroundSlide", true);
		}
		
		// The flag is set after the effects so ending a slide clears it even when no timer was
		// running.
		SetPhysicsStateFlag(PhysicsStateFlags.Sliding, enable);
	 	
		
		if (enable) {
			_playerCamera.AttemptStateChange(PlayerCamera.CameraState.SLIDING, true);
		} else {
			_playerCamera.AttemptStateChange(PlayerCamera.CameraState.GROUND, true);
		}
		
	}
	
	/// <summary>
	/// Waits until the player is out of the Air state before playing the ground slide effect and
	/// sound, so an air slide gets them on landing.
	/// </summary>
	IEnumerator SlideVFXDelay(){
		while(_FSM.State == States.PhysicsState_Air) {
			yield return 0;
		}
		EffectsManager.Instance.PlayEffect("VFX_GroundSlide", transform, new Vector3(0f, 0.2f, 0f));
		AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_ACTION, "slide");
	}
	
	/// <summary>
	/// Ends the slide 0.35 s before the slide clip finishes.
	/// </summary>
	IEnumerator SlideDelay() {
		yield return new WaitForSeconds(_anim.animation["Nav_Slide"].length-0.35f);
		Slide(false);
	}
	
	/// <summary>
	/// Fires one arrow at the slot for the swipe direction and counts it. A hit raises the streak
	/// and hit count and sends a message for the returned arrow type; a miss resets the streak.
	/// </summary>
	void ShootArrow(int dir) {
		// ShootTarget returns -1 for a miss and the arrow type 0 to 3 for a hit.
		int targetHit = -1;
		_arrowsShot++;
		switch (dir) {
		case -1:
			_anim.Play_ShootLeft();
			targetHit = TargetManager.Instance.ShootTarget(0);
			break;

		case 0:
			_anim.Play_ShootUp();
			targetHit = TargetManager.Instance.ShootTarget(1);
			break;

		case 1:
			_anim.Play_ShootRight();
			targetHit = TargetManager.Instance.ShootTarget(2);
			break;
		}
		// The streak is updated before the message so it carries the count including this hit.
		if(targetHit == -1){
			_consecutiveTargets = 0;
		}else{
			_consecutiveTargets ++;
			_targetsHit++;
		}
		AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_ACTION, "shoot");
		if(targetHit == 0){
			MessageRouter.Instance.SendMessage(new ShootTargetMessage(new Message.Header(), ActionType.TARGET_HIT, TargetManager.ArrowType.Basic, _consecutiveTargets));
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.ENVIRONMENT_OBJECT, "targetHitDefault");
		}else if(targetHit == 1){
			MessageRouter.Instance.SendMessage(new ShootTargetMessage(new Message.Header(), ActionType.TARGET_HIT, TargetManager.ArrowType.Rue, _consecutiveTargets));
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.ENVIRONMENT_OBJECT, "targetHitRue");
		}else if(targetHit == 2){
			MessageRouter.Instance.SendMessage(new ShootTargetMessage(new Message.Header(), ActionType.TARGET_HIT, TargetManager.ArrowType.Primrose, _consecutiveTargets));
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.ENVIRONMENT_OBJECT, "targetHitPrimrose");
		}else if(targetHit == 3){
			MessageRouter.Instance.SendMessage(new ShootTargetMessage(new Message.Header(), ActionType.TARGET_HIT, TargetManager.ArrowType.Katniss, _consecutiveTargets));
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.ENVIRONMENT_OBJECT, "targetHitKatniss");
		}
	
	}
	
	/// <summary>
	/// Converts spline progress into whole distance units. Distance along the segment is measured
	/// from its starting end in travel direction, and only the change since the last frame is
	/// added.
	/// </summary>
	void UpdateDistance(float dt) {
		// A reversed segment measures from the end, so time 0.3 on a 100-unit segment means 70
		// units.
		if (!_segmentReversed) {
			_currentDistance = _splineTime * this.Spline.Length;
			_distanceTracker += _currentDistance - _prevDistance;
		}
		else {
			_currentDistance = (1.0f - _splineTime) * this.Spline.Length;
			_distanceTracker += _currentDistance - _prevDistance;
		}
		
		// On a new segment in the same direction the distance falls back to near 0, so the
		// difference is a large negative; for example 98.7 to 0.5 adds -98.2 and the clamp turns
		// it into 0 instead of losing distance.
		if (_distanceTracker < 0)
			_distanceTracker = 0;
		
		// At most one unit is counted per frame, and any extra carries into the next frame.
		if (_distanceTracker >= 1.0f) {
			_distance++;
			_distanceTracker--;
			// Only units run at normal pace feed the speed ramp.
			if (!IsBonusFlagSet(BonusFlags.SpeedBurst) && !IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting) && !runTutorialActive && !branchSlowDown) {
				_distanceSpeed ++;	
			}
			MessageRouter.Instance.SendMessage(new PanelHUD.DistanceUpdate(new Message.Header(), _distance));
			CheckDistanceMarkers();
		}
		// Saved for the next frame's difference.
		_prevDistance = _currentDistance;

		// Second counter based on speed rather than spline position.
		float distanceSpeed = IsBonusFlagSet(BonusFlags.SpeedBurst) ? _splineSpeedBonus : _splineSpeed;
		// For example speed 20, dt 0.02 and scaler 1.25 add 0.5, so it counts one unit every
		// second frame.
		_distanceTrackerOld += dt * distanceSpeed * _distanceScaler;
		if (_distanceTrackerOld >= 1.0f) {
			_distanceOld++;
			// Reset to 0 rather than decremented, so any remainder over 1 is dropped.
			_distanceTrackerOld = 0;
		}
	}
	
	// For Death
	public void EnableRagdollPhysics(bool enable)
	{
		// Switches between animation and physics on the child bodies; enabling makes them collide,
		// fall and stop being kinematic.
		animation.enabled = !enable;
		Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rb in bodies) {
			
			// The rigidbody on this object is left as it is; only child bodies are changed.
			if (rb != transform.rigidbody) {
				rb.detectCollisions = enable;
				rb.useGravity = enable;
				rb.isKinematic = !enable;
				rb.transform.localScale = Vector3.one;
			}
		}
	}
	#endregion
	
	#region Destruction
	void OnDestroy()
	{
		// The handler is only created in DelayedStart, so it can still be null if the object is
		// destroyed before that runs.
		if (_messageHandler != null) _messageHandler.RemoveAll();
	}
	#endregion
	
	#region Public types
	/// <summary>
	/// Sent by each state's Enter with the new state and the state that last ran Exit.
	/// </summary>
	public class StateChangeMessage : Message
	{
		public States NewState;
		public States PrevState;
		
		public StateChangeMessage(PlayerPhysics sender, States newState, States prevState)
			: base(new Message.Header(sender))
		{
			NewState = newState;
			PrevState = prevState;
		}
	}
	
	/// <summary>
	/// Reports a passed hazard or action; amount is 1 in every send shown here and multiplier
	/// defaults to 0.
	/// </summary>
	public class PlayerActionMessage : Message
	{
		public ActionType Action;
		public float ActionAmount;
		public int ActionMultiplier;
		
		public PlayerActionMessage(Message.Header h, ActionType action, float amount, int multiplier = 0) : base(h) {
			Action = action;
			ActionAmount = amount;
			ActionMultiplier = multiplier;
		}
	}
	
	/// <summary>
	/// Reports a target hit with its arrow type and the current hit streak including this hit.
	/// </summary>
	public class ShootTargetMessage : Message
	{
		public ActionType Action;
		public TargetManager.ArrowType Arrow;
		public int ConsecutiveHits;
		public ShootTargetMessage(Message.Header h, ActionType action, TargetManager.ArrowType arrowType, int consecutiveHits) : base(h) {
			Action = action;
			Arrow = arrowType;
			ConsecutiveHits = consecutiveHits;
		}
	}
	
	/// <summary>
	/// Sent once when a shooting segment ends, with the blended hit score from TrackSpline.
	/// </summary>
	public class ShootPercentMessage : Message
	{
		public float Percent;
		public ShootPercentMessage(Message.Header h, float percent) : base(h) {
			Percent = percent;
		}
	}
	
	/// <summary>
	/// Sent whenever a bonus changes state.
	/// </summary>
	public class BonusItemMessage : Message
	{
		public BonusFlags bonusItem;
		/// <summary>
		/// Duration in seconds on activation, -1 on deactivation.
		/// </summary>
		public float timeAmount;
		public BonusItemMessage(Message.Header h, BonusFlags bonus, float time) : base(h) {
			bonusItem = bonus;
			timeAmount = time;
		}
	}
	
	public class CollectSparkMessage : Message
	{
		public Collectible.CollectibleType sparkType;
		public int Amount;
		public int Value;
		public CollectSparkMessage(Message.Header h, Collectible.CollectibleType type, int amt, int val) : base(h) {
			sparkType = type;
			Amount = amt;
			Value = val;
		}
	}
	
	public class CollectMaterialMessage : Message
	{
		public Craft.MaterialType materialType;
		public int Amount;
		public CollectMaterialMessage(Message.Header h, Craft.MaterialType type , int amt) : base(h) {
			materialType = type;
			Amount = amt;
		}
	}
	
	public class UpdateArrowMessage : Message
	{
		public TargetManager.ArrowType arrowType;
		public int Amount;
		public UpdateArrowMessage(Message.Header h, TargetManager.ArrowType type, int amt) : base(h) {
			arrowType = type;
			Amount = amt;
		}
	}
	
	/// <summary>
	/// Sent when the run distance passes the next entry of friendDistances.
	/// </summary>
	public class UpdateFriendDistanceMessage : Message
	{
		public PB_Score friend;
		public UpdateFriendDistanceMessage(Message.Header h, PB_Score pFriend) : base (h) {
			friend = pFriend;
		}
	}
	
	/// <summary>
	/// Values are bit indices into _bonusFlags, not masks.
	/// </summary>
	public enum BonusFlags
	{
		Shield		= 0,
		Magnet		= 1,
		Multiplier	= 2,
		SpeedBurst		= 3
	};
	#endregion
	
	#region Private types
	
	/// <summary>
	/// Bit indices into _stateFlags; Jump marks a requested jump and Jumping a launched one, and
	/// both are cleared on landing or entering Ground.
	/// </summary>
	public enum PhysicsStateFlags
	{
		Jump		= 0,
		Jumping		= 1,	// currently in mid-jump; can no longer initiate new jump while jumping
		Landing		= 2,	// in the process of landing off of jump
		Shooting	= 3,
		Boosting	= 4,
		Cooldown	= 5,
		Sliding		= 6,
		Gap			= 7,
		Chased		= 8
	};
	
	/// <summary>
	/// Machine state keys; Active is the parent of the movement states.
	/// </summary>
	public enum States
	{
		NullState,
		GlobalState_Active,
		PhysicsState_Idle, // just kind of sit there //
		PhysicsState_Ground, // running physics //
		PhysicsState_Air, // jumping //
		PhysicsState_Bail // bailing from accident //
	};
	
	/// <summary>
	/// Parent state with empty handlers.
	/// </summary>
	private class GlobalState_Active : FSMState<PlayerPhysics, States>
	{
		public override void Enter() { }
		public override void Execute() { }
		public override void Exit() { }
	}

	/// <summary>
	/// Waiting state before StartSession; it only places the player on the ground when entered.
	/// </summary>
	private class PhysicsState_Idle : FSMState<PlayerPhysics, States>
	{
		private RaycastHit hitInfo;
		/// <summary>
		/// Casts from 1 unit above along the current normal down to COLLISION_GROUND_LENGTH and
		/// places the player SMALL_DISTANCE above any ground it hits.
		/// </summary>
		public override void Enter() {
			
			// ensure we are at ground level
			if (Physics.Raycast(Owner.position + Owner.currentNormal, -Owner.currentNormal, out hitInfo, COLLISION_GROUND_LENGTH, COLLISION_MASK)) {
				Owner.position = hitInfo.point + (hitInfo.normal * SMALL_DISTANCE);
			}
			
			// The message carries the state that last ran Exit.
			MessageRouter.Instance.SendMessage(new StateChangeMessage(Owner, States.PhysicsState_Idle, Owner._previousState));
		}
		
		public override void Execute() { }
		
		public override void Exit() {
			// Records itself so the next state's Enter knows where it came from.
			Owner._previousState = States.PhysicsState_Idle;
		}
	}

	/// <summary>
	/// Running state. Each frame it checks for falling into a gap, follows the spline, triggers
	/// objects ahead, counts distance, raises speed and moves the chaser.
	/// </summary>
	private class PhysicsState_Ground : FSMState<PlayerPhysics, States>
	{
		private bool _isOnGround = true;
		
		/// <summary>
		/// Entering Ground always clears the jump flags, both after landing and after a revive.
		/// </summary>
		public override void Enter() {
			_isOnGround = true;
			
			Owner.SetPhysicsStateFlag(PhysicsStateFlags.Jump, false);
			Owner.SetPhysicsStateFlag(PhysicsStateFlags.Jumping, false);
			
			// The landing animation and sound play only when coming from the air and not sliding.
			if (Owner._previousState == States.PhysicsState_Air && !Owner.IsPhysicsStateFlagSet(PhysicsStateFlags.Sliding)) {
				Owner._anim.Play_Land();
				AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_ACTION, "land");
			}
			
			MessageRouter.Instance.SendMessage(new StateChangeMessage(Owner, States.PhysicsState_Ground, Owner._previousState));
		}
		
		/// <summary>
		/// Order matters: TrackSpline must run first so the position, triggers and distance use
		/// this frame's spline point.
		/// </summary>
		public override void Execute() {

			// Being on the ground with the Gap flag still set means the player fell into a gap,
			// which is a bail unless a burst or shield protects; the protected case only clears
			// the flag.
			if (Owner.IsPhysicsStateFlagSet(PhysicsStateFlags.Gap)) {
				if (!Owner.IsBonusFlagSet(BonusFlags.SpeedBurst) && !Owner.IsBonusFlagSet(BonusFlags.Shield)) {
					Owner.StartBail(2);
				} else {
					Owner.SetPhysicsStateFlag(PhysicsStateFlags.Gap, false);
				}
			}
			
			Owner.TrackSpline(Owner._deltaTime);
			
			// The feet are held 0.53 units above the spline point, and rotation comes only from
			// the spline.
			Owner.position = new Vector3(Owner.splinePos.x, Owner.splinePos.y + 0.53f, Owner.splinePos.z);
			Owner.rotation = Owner._splineRot;

			// Uses the oldPosition saved by DoPhysics, so it sweeps the path covered this frame.
			HandleForwardCollision();
			
			// Distance and speed stay frozen during a revive delay.
			if (!Owner.ContinueRunDelay) {
				Owner.UpdateDistance(Owner._deltaTime);
			}
			// Shooting and branch slowdown also stop speed growth here.
			if (!Owner.ContinueRunDelay && !Owner.IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting) && !Owner.branchSlowDown) {
				Owner.IncreaseSpeed(Owner._deltaTime);
			}
			Owner.UpdateChaserAnim(Owner._deltaTime);
		}
		
		public override void Exit() {
			Owner._previousState = States.PhysicsState_Ground;
		}
		
		/// <summary>
		/// Remains Ground while _isOnGround holds, otherwise Air; jumps leave this state through
		/// StartJump's ChangeState.
		/// </summary>
		public override States Transition(out TransitionType type) { 
			type = TransitionType.Pop;
			return _isOnGround ? States.PhysicsState_Ground : States.PhysicsState_Air;
		}


		/// <summary>
		/// Sweeps from last frame's position to this frame's, 1 unit up and slightly ahead,
		/// activating every trigger on the way and passing the speed factor to animated ones first.
		/// </summary>
		private void HandleForwardCollision()
		{
			Vector3 raycastOffset = Owner.currentNormal * COLLISION_FORWARD_HEIGHT;
			// Starting at the old position stops fast movement from skipping thin triggers between
			// frames.
			Vector3 rayPos = Owner.oldPosition + raycastOffset;
			// If the player did not move, Normalize of a zero vector gives zero, and the ray
			// covers no extra distance ahead.
			Vector3 rayEnd = Owner.position + raycastOffset + Vector3.Normalize(Owner.position - Owner.oldPosition) * COLLISION_FORWARD_LENGTH;
			Vector3 deltaPos = rayEnd - rayPos;
			RaycastHit[] hits = Physics.RaycastAll(rayPos, deltaPos.normalized, deltaPos.magnitude, TRIGGER_MASK);
			
			for (int i = 0; i < hits.Length; ++i) {
				_TriggeredObject objHit = hits[i].collider.gameObject.GetComponent<_TriggeredObject>();

				if (objHit) {
					if(objHit.GetComponent<AnimObject>() != null){
						objHit.GetComponent<AnimObject>().SetAnimSpeedFactor(Owner.SpeedFactor);
					}
					objHit.ActivateObject(Owner);
				}
			}
		}
		
		
		private void SnapToGround()
		{
			Vector3 curProj, desProj;
			bool survey = true;
			float lenToGround;
			float axesDot, hitDot, hitAngle;
			
			// get position above the ground to do a downward raycast
			RaycastHit hitInfo;
			if (Physics.Raycast(Owner.position + Owner.currentNormal * COLLISION_GROUND_HEIGHT, -Owner.currentNormal, out hitInfo, COLLISION_GROUND_LENGTH, COLLISION_MASK)) {
				
				curProj = Owner.position - hitInfo.point;
				lenToGround = curProj.magnitude;
				hitDot = Vector3.Dot(Owner.currentNormal, curProj);
				
				Vector3 sectRayPos = Owner.position + Owner.currentNormal * COLLISION_GROUND_HEIGHT;
				
				survey = true;
				
				desProj = Owner.currentForward;

				float hitForwardProj = Vector3.Dot(hitInfo.normal, desProj);
				
				curProj = desProj;
				
				// convert each vector to planar representative vectors that are parallel to auto-run plane
				desProj = Welderix.Util.MathUtil.RotateToPlane(desProj, hitInfo.normal);
				curProj = Welderix.Util.MathUtil.RotateToPlane(curProj, Owner.currentNormal);
				
				// get the angle between current normal and desired normal ray
				axesDot = Vector3.Dot(desProj, curProj);
				
				
				
				if ((hitForwardProj>0) && (axesDot>0) && (axesDot<Mathf.Cos(COLLISION_GROUND_STICKANGLE * Mathf.Deg2Rad)))
				{
					survey = false;
					
					// dispay normal is still pointing down, but we are facing upward
					// need to adjust character to that it pivots about the top of the head
					// instead of the root point
					if (hitDot<float.Epsilon) {
						Owner.position = new Vector3(Owner.splinePos.x, hitInfo.point.y + SMALL_DISTANCE, Owner.splinePos.z);
					}
				}
				else
				{
					if (hitDot>0) {
						if (axesDot<-1) {
							axesDot = -1;
						}
						else if (axesDot>1) {
							axesDot = 1;
						}
						hitAngle = Mathf.Acos(axesDot);
						
						Vector3 dpos = (Owner.position-Owner.oldPosition);
						float lenPredGround = (dpos.magnitude) * Mathf.Tan(hitAngle);
						
						// only check the current position if we're farther than the distance we predict to the new ground
						// otherwise, assume the prediction is correct
						float groundSnapThreshold = (COLLISION_GROUND_SNAPDIST);
						if (lenPredGround<groundSnapThreshold)
						{
							lenPredGround = groundSnapThreshold;
						}
						
						if (lenToGround>lenPredGround) {
							survey = false;
						}
					}
					
					if (survey) {
						Owner.currentNormal = hitInfo.normal;
					}
				}
				
				if (survey) {
					Owner.position = new Vector3(Owner.splinePos.x, hitInfo.point.y + SMALL_DISTANCE, Owner.splinePos.z);
				}
			}

			_isOnGround = survey;
		}
	}
	
	/// <summary>
	/// Jumping and falling state. Horizontal motion still follows the spline, while height is
	/// integrated under gravity until the ray finds ground, which sets _isInAir false and sends the
	/// machine back to Ground.
	/// </summary>
	private class PhysicsState_Air : FSMState<PlayerPhysics, States>
	{
		private bool _isInAir = true;
		
		/// <summary>
		/// Reset each time so a new flight starts airborne.
		/// </summary>
		public override void Enter() {
			_isInAir = true;
			
			MessageRouter.Instance.SendMessage(new StateChangeMessage(Owner, States.PhysicsState_Air, Owner._previousState));
			
			// Reaching Air with neither jump flag set means walking off an edge; the fall
			// animation plays and Jump is set so canLateJump can still allow a jump.
			if (!Owner.IsPhysicsStateFlagSet(PhysicsStateFlags.Jump) && !Owner.IsPhysicsStateFlagSet(PhysicsStateFlags.Jumping)) {
				Owner._anim.Play_Jump(false);
				Owner.SetPhysicsStateFlag(PhysicsStateFlags.Jump, true);
			}
		}
		
		/// <summary>
		/// Same per-frame steps as Ground, plus gravity, the fall-out check and landing detection.
		/// </summary>
		public override void Execute() {
			Owner.TrackSpline(Owner._deltaTime);
			// Rising uses the stronger up gravity, and falling uses a gravity that grows with
			// speed.
			bool rising = false;
			if(Owner.velocity.y > 0f){
				rising = true;
			}
			// Sliding in mid-air takes priority and uses -145, which pulls the player down
			// fastest.
			Vector3 gravity;
			if (Owner.IsPhysicsStateFlagSet(PhysicsStateFlags.Sliding)){
				gravity = new Vector3(0, GRAVITY_AIR_SLIDE, 0);
			}else{
				if(rising){
					gravity = new Vector3(0, GRAVITY_AIR_UP, 0);
				}else{
					// Fall gravity is -53 at SpeedFactor 0 and -100 at SpeedFactor 1; for example
					// 0.5 gives -76.5.
					gravity = new Vector3(0, GRAVITY_AIR_DOWN + Owner.SpeedFactor * -47f, 0);
				}
			}
			
			// Constant-acceleration step p + v·dt + ½g·dt²; for example v 20.31, g -75 and dt 0.02
			// rise 0.406 - 0.015, about 0.391 units.
			Vector3 nextPos = Owner.position + (Owner.velocity * Owner._deltaTime) + (gravity * 0.5f * (Owner._deltaTime * Owner._deltaTime));
			// Only y comes from the physics step; x and z follow the spline.
			Owner.position = new Vector3(Owner.splinePos.x, nextPos.y, Owner.splinePos.z);
			Owner.rotation = Owner._splineRot;
			
			// Velocity is updated after the position step, so the position used the start-of-frame
			// velocity.
			Vector3 newVelocity = Owner.velocity;
			newVelocity += gravity * Owner._deltaTime;
			Owner.velocity = newVelocity;
			
			// check for collision downward
			HandleForwardCollision();
			
			// Dropping more than 2 units below the spline counts as a lane failure, which bails
			// unless a burst or shield protects.
			if (nextPos.y < Owner.splinePos.y - 2f) {
				Owner.ActivateHazard(Hazard.HazardType.LANE);
			}

			if (!Owner.ContinueRunDelay) {
				Owner.UpdateDistance(Owner._deltaTime);
			}
			
			// Unlike Ground, the running tutorial also stops speed growth while airborne.
			if (!Owner.runTutorialActive && !Owner.ContinueRunDelay && !Owner.IsPhysicsStateFlagSet(PhysicsStateFlags.Shooting) && !Owner.branchSlowDown) {
				Owner.IncreaseSpeed(Owner._deltaTime);
			}
			
			Owner.UpdateChaserAnim(Owner._deltaTime);
		}
		
		public override void Exit() {
			Owner._previousState = States.PhysicsState_Air;
		}
		
		/// <summary>
		/// Stays Air until landing clears _isInAir.
		/// </summary>
		public override States Transition(out TransitionType type) {
			type = TransitionType.Pop;
			return _isInAir ? States.PhysicsState_Air : States.PhysicsState_Ground;
		}
		
		/// <summary>
		/// Triggers everything along this frame's path and then checks the same ray against solid
		/// ground to land.
		/// </summary>
		private void HandleForwardCollision()
		{
			Vector3 normDirection = Vector3.Normalize(Owner.position - Owner.oldPosition);
			Vector3 rayPos = Owner.oldPosition;
			float rayLen = COLLISION_FORWARD_LENGTH;
			// The ray reaches a short way past the new position, so ground just ahead is found
			// before it is passed.
			Vector3 rayEnd = Owner.position + normDirection * rayLen;
			Vector3 deltaPos = rayEnd - rayPos;
			
			RaycastHit[] hits = Physics.RaycastAll(rayPos, deltaPos.normalized, deltaPos.magnitude, TRIGGER_MASK);
			
			for (int i = 0; i < hits.Length; ++i) {
				_TriggeredObject objHit = hits[i].collider.gameObject.GetComponent<_TriggeredObject>();
				if (objHit) {
					if(objHit.GetComponent<AnimObject>() != null){
						objHit.GetComponent<AnimObject>().SetAnimSpeedFactor(Owner.SpeedFactor);
					}
					objHit.ActivateObject(Owner);
				}
			}
			
			RaycastHit hitInfo;
			// A ground hit places the player just above it, clears the jump flags, keeps only the
			// velocity along the surface and adopts its normal.
			if (Physics.Raycast(rayPos, deltaPos.normalized, out hitInfo, deltaPos.magnitude, COLLISION_MASK)) {
				Vector3 newPos = hitInfo.point + (hitInfo.normal * SMALL_DISTANCE);
				Owner.position = new Vector3(Owner.splinePos.x, newPos.y, Owner.splinePos.z);

				_isInAir = false;
				
				Owner.SetPhysicsStateFlag(PhysicsStateFlags.Jump, false);
				Owner.SetPhysicsStateFlag(PhysicsStateFlags.Jumping, false);
				Owner.SetPhysicsStateFlag(PhysicsStateFlags.Landing, false);
				// Removes the velocity part into the surface, so no downward speed is carried into
				// the run.
				Owner.velocity = Welderix.Util.MathUtil.ProjectToPlane(Owner.velocity, hitInfo.normal);
				
				Owner.displayNormal = hitInfo.normal;
				Owner.currentNormal = hitInfo.normal;
			}
		}
	}
	
	/// <summary>
	/// Crash state. The player keeps falling under its own gravity, the chaser is pulled to the
	/// hips, and after 1 s the next screen is picked once.
	/// </summary>
	private class PhysicsState_Bail : FSMState<PlayerPhysics, States>
	{
		private float bailTimer;
		private bool bReset;
		
		public override void Enter() {
			MessageRouter.Instance.SendMessage(new StateChangeMessage(Owner, States.PhysicsState_Bail, Owner._previousState));
			bailTimer = 0;
			bReset = false;
		}
		
		/// <summary>
		/// The end-of-run choice runs once after 1 s; bReset stops it repeating on later frames.
		/// </summary>
		public override void Execute() {
			// The 1 s pause gives the bail animation time before any popup appears.
			if ( bailTimer < 1f ) {
				bailTimer += Owner._deltaTime;
			} else if (!bReset) {
				// A short run outside the tutorial gets a free retry popup whose OK revives
				// through ContinueRun, and an ad is requested.
				if (Owner.UnitDistance <= LiveTuning.LT_AUTOMATIC_RESTART_DISTANCE && !GameManager.SaveData.TutorialRunning) {
					if(PersistentData.Opponent == null){
						MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Free_Run_End", "Revive", string.Empty, string.Empty, string.Empty)));
					}else{
						MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("MP_MatchEnd", "Revive", string.Empty, string.Empty, string.Empty)));
					}
					UIManager.Instance.RequestPopup(new PopupData("TryAgain", "TryAgainDesc", true, string.Empty, new PopupData.Button[]{new PopupData.Button("OK", true, null, null, Owner.ContinueRun)}, PopupData.Priority.GAMEPLAY));
					AdManager.ShowFloatAd("float-1621");
					
				} else if(GameManager.SaveData.TutorialRunning) {
					// The running tutorial gets its own retry popup, which rewinds through
					// continueTutorialRun.
					UIManager.Instance.RequestPopup(new PopupData("FTUE_RunFail", "FTUE_RunFailDesc", true, string.Empty, new PopupData.Button[]{new PopupData.Button("OK", true, null, null, Owner.continueTutorialRun)}, PopupData.Priority.GAMEPLAY));
				}else {
					// Otherwise GameManager.ContinueRun decides between the continue screen and
					// the round summary.
					UIManager.PanelState nextState;
					if(GameManager.ContinueRun()){
						nextState = UIManager.PanelState.CONTINUE;
					}else{
						nextState = UIManager.PanelState.ROUND_SUMMARY;
					}
					MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), nextState));
				}
				// Set once the choice is made so it is made only once per bail.
				bReset = true;
			}
			
			// The bail fall uses -40, weaker than any air gravity, with x and z still pinned to
			// the spline.
			Vector3 gravity = new Vector3(0, -40f, 0);
			Vector3 nextPos = Owner.position + (Owner.velocity * Owner._deltaTime) + (gravity * 0.5f * (Owner._deltaTime * Owner._deltaTime));
			Owner.position = new Vector3(Owner.splinePos.x, nextPos.y, Owner.splinePos.z);
			Vector3 newVelocity = Owner.velocity;
			newVelocity += gravity * Owner._deltaTime;
			Owner.velocity = newVelocity;
			// check for collision downward
			HandleGroundCollision();
		}
		
		/// <summary>
		/// Lands the falling body on solid ground along this frame's path, then updates the chaser
		/// pull.
		/// </summary>
		private void HandleGroundCollision()
		{
			Vector3 normDirection = Vector3.Normalize(Owner.position - Owner.oldPosition);
			Vector3 rayPos = Owner.oldPosition;
			float rayLen = COLLISION_FORWARD_LENGTH;
			Vector3 rayEnd = Owner.position + normDirection * rayLen;
			Vector3 deltaPos = rayEnd - rayPos;
			

			RaycastHit hitInfo;
			if (Physics.Raycast(rayPos, deltaPos.normalized, out hitInfo, deltaPos.magnitude, COLLISION_MASK)) {
				Vector3 newPos = hitInfo.point + (hitInfo.normal * SMALL_DISTANCE);
				Owner.position = new Vector3(Owner.splinePos.x, newPos.y, Owner.splinePos.z);
			}
			
			// The chaser moves even when no ground was hit.
			Owner.UpdateChaserDeathAnim(Owner._deltaTime);
		}
		
		/// <summary>
		/// Leaving the bail, such as a revive, returns the body from ragdoll to animation.
		/// </summary>
		public override void Exit() {
			Owner.EnableRagdollPhysics(false);
		}
	}
	#endregion
}
