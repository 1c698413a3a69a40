using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Helpers;
using Welderix.Util;

public class ObjectManager : MonoBehaviour
{
	#region constant values used throughout object and segment placement
	/// <summary>
	/// Lane values double as indexes into a segment's Splines array and into currentLane: LEFT is
	/// 0, MIDDLE 1 and RIGHT 2, which is why AttemptMove adds or subtracts one and rejects any
	/// result outside 0 to 2.
	/// </summary>
	public enum SegmentLane
	{
		LEFT,
		MIDDLE,
		RIGHT,
	}
	/// <summary>
	/// NONE (-1) marks an empty queue slot; the other values choose which segment pool and weight
	/// list SpawnSegmentsToViewDistance draws from. A fresh SegmentType array holds 0, which is
	/// RUNNING, not NONE.
	/// </summary>
	public enum SegmentType
	{
		NONE = -1,
		RUNNING,
		SHOOTING,
		BRANCHING,
		BUFFER,
		INTRO,
	}
	/// <summary>
	/// AttemptMove starts a lane change only when the horizontal gap to the target lane is under
	/// X_DISTANCE_THRESHOLD, and commits it when the vertical gap is at most Y_DISTANCE_THRESHOLD,
	/// unless the move is forced or the player is airborne at or above the target.
	/// </summary>
	private const float X_DISTANCE_THRESHOLD	= 3.5f;
	private const float Y_DISTANCE_THRESHOLD	= 0.99f;

	/// <summary>
	/// Number of district rows in each object pool; objects without a district go into one extra
	/// row at index NUM_DISTRICTS.
	/// </summary>
	private const int NUM_DISTRICTS				= 3;
	private const int NUM_VISIBLE_SEGMENTS		= 3;
	/// <summary>
	/// Values of segmentCount at which DetermineNextSegmentTypes queues a powerup running segment,
	/// a branching segment and a shooting segment. Counting from 1 after a shooting segment: the
	/// 3rd queued segment carries powerups, the 7th branches and the 10th shoots, then the counter
	/// restarts at 1.
	/// </summary>
	private const int GAMEPLAY_CHANGE_POWER		= 3;
	private const int GAMEPLAY_CHANGE_BRANCH	= 7;
	private const int GAMEPLAY_CHANGE_SHOOTING	= 10;

	/// <summary>
	/// INITIAL_AREA is replaced by a random value in Awake; INITIAL_LANE of 1 is the MIDDLE lane.
	/// </summary>
	private const int INITIAL_AREA				= 1;
	private const int INITIAL_LANE				= 1;
	#endregion
	/// <summary>
	/// SpawnObstacle maps each value to a pool and a variation column: the trailing number minus
	/// one is the column, so HAZARD_SLIDE_3 reads column 2 of the slide hazard pool.
	/// </summary>
	public enum ObstacleType
	{
		NULL = -1,
		HAZARD_JUMP_1,
		HAZARD_JUMP_2,
		HAZARD_JUMP_3,
		HAZARD_JUMP_SLIDE_1,
		HAZARD_JUMP_SLIDE_2,
		HAZARD_JUMP_SLIDE_3,
		HAZARD_SLIDE_1,
		HAZARD_SLIDE_2,
		HAZARD_SLIDE_3,
		HAZARD_LANE_1,
		HAZARD_LANE_2,
		BREAKABLE_1,
		BREAKABLE_2,
		BREAKABLE_3,
		HAZARD_NO_JUMP_1,
		HAZARD_NO_JUMP_2,
		HAZARD_NO_JUMP_3,
	}
	/// <summary>
	/// Update keeps the sky box centred under the player on x and z; changeSkybox swaps its
	/// material per area and NextSegment switches it to skyShooting on entering a shooting segment.
	/// </summary>
	public GameObject skyBox;
	public Material skyD4;
	public Material skyD5;
	public Material skyD12;
	public Material skyShooting;
	#region object member variables
	/// <summary>
	/// Set in Awake, so the most recently awakened ObjectManager is the one Instance returns.
	/// </summary>
	private static ObjectManager _instance = null;
	private		PlayerCamera						_playerCamera;
	/// <summary>
	/// One weight list per area; entry i holds WeightedObject(i, weight), whose object is the index
	/// of the matching segment in the same area's segment array.
	/// </summary>
	private		List<WeightedObject>[]				runningWeights;
	private		List<WeightedObject>[]				shootingWeights;
	private		List<WeightedObject>[]				branchingWeights;
	private		List<WeightedObject>[]				bufferWeights;
	private		List<WeightedObject>[]				introWeights;
	private		List<WeightedObject>[]				tutorialWeights;

	/// <summary>
	/// Slot 0 is the segment the player is on and slots 1 and 2 lie ahead; NextSegment shifts them
	/// forward and PrepareSegment refills the freed slots.
	/// </summary>
	public		LevelSegment[]						visibleSegments = new LevelSegment[NUM_VISIBLE_SEGMENTS];
	private		SegmentType[]						visibleSegmentTypes = new SegmentType[NUM_VISIBLE_SEGMENTS];
	/// <summary>
	/// Type and pool index of the segment in each slot; SpawnSegmentsToViewDistance uses it to
	/// avoid drawing a segment that is already visible.
	/// </summary>
	private		KeyValuePair<SegmentType, int>[]	segmentIndices = new KeyValuePair<SegmentType, int>[NUM_VISIBLE_SEGMENTS];
	/// <summary>
	/// Marks slots whose segment was spawned reversed. On a reversed segment Update treats the
	/// player's spline time as running from 1 down to 0.
	/// </summary>
	private		bool[]								segmentsReversed = new bool[NUM_VISIBLE_SEGMENTS];
	private		LevelSegment[][]					runningSegments;
	private		LevelSegment[][]					shootingSegments;
	private		LevelSegment[][]					branchingSegments;
	private		LevelSegment[][]					bufferSegments;
	private		LevelSegment[][]					introSegments;
	private		LevelSegment[][]					tutorialSegments;

	/// <summary>
	/// Each pool is indexed [district row, variation]. Rows 0 to NUM_DISTRICTS-1 hold objects whose
	/// JSON district is 1 to NUM_DISTRICTS; the last row holds objects with no district. Cells that
	/// no JSON entry fills stay null.
	/// </summary>
	private		List<LevelObject>[,]				hazardJumpObjs;
	private		List<LevelObject>[,]				hazardJumpSlideObjs;
	private		List<LevelObject>[,]				hazardNoJumpObjs;
	private		List<LevelObject>[,]				hazardSlideObjs;
	private		List<LevelObject>[,]				hazardLaneObjs;
	private		List<LevelObject>[,]				breakableObjs;
	private		List<LevelObject>[,]				collectibleObjs;
	private		List<LevelObject>[,]				tutorialObjs;
	private		List<LevelObject>[,]				targetObjs;
	private		List<LevelObject>[,]				targetStandObjs;
	private		List<LevelObject>[,]				distanceMarkerObjs;
	private		List<LevelObject>					powerupObjs; // no variations, so one list

	/// <summary>
	/// Set by PrepareSegment and cleared by NextSegment after a shift. While it is false and slot 0
	/// is branching, Update calls PrepareSegment once the player passes the change point.
	/// </summary>
	public		bool								nextSegmentReady = false;
	/// <summary>
	/// Buffer placed after an intro or branching segment. It is not in the queue until NextSegment
	/// drops it into slot 0 in place of a shift, and the first segment of the next spawn pass
	/// chains off its spline.
	/// </summary>
	private		LevelSegment						bufferSegment = null;
	/// <summary>
	/// Buffer spawned right after a shooting segment; Update swaps it into slot 0 when the shooting
	/// segment ends. bufferShootingSegmentInsert stays true until the next spawn pass has used its
	/// spline as the previous one.
	/// </summary>
	private		LevelSegment						bufferShootingSegment = null;
	private		bool								bufferShootingSegmentInsert = false;

	/// <summary>
	/// currentLane indexes Splines; currentArea indexes the per-area segment arrays and selects
	/// sky, district announcement and common materials.
	/// </summary>
	private		int									currentLane = INITIAL_LANE;
	private		int									currentArea = INITIAL_AREA;
	/// <summary>
	/// Counts queued segments to drive DetermineNextSegmentTypes, and in tutorial mode also chooses
	/// which tutorial object SpawnObstacle hands out.
	/// </summary>
	private		int									segmentCount = 0;
	/// <summary>
	/// branchLeftArea and branchRightArea are the area indices a branch leads to; branchL and
	/// branchR are the district numbers sent to the HUD.
	/// </summary>
	private		int									branchLeftArea = 0;	// left area
	private		int									branchRightArea = 0;	// right area
	private		int									branchL = 0;
	private		int									branchR = 0;

	// For debug spawning only
	private		bool								debugSegmentSet = false;
	/// <summary>
	/// When debugSegmentSet is true, the next DetermineNextSegmentTypes pass gives one slot
	/// debugSegmentType and debugPowerUpSet, then clears the flag. SpawnObstacle uses this to queue
	/// a branch when the tutorial ends.
	/// </summary>
	private		bool								debugPowerUpSet = false;
	private		SegmentType							debugSegmentType = SegmentType.NONE;

	// For tutorial spawning only
	private		bool								spawnTutorialSegments = false;
	/// <summary>
	/// segmentCount value at which tutorial spawning stops.
	/// </summary>
	private		int									numTutorialSegments = 6;
	/// <summary>
	/// Counts SpawnCollectible calls; every LiveTuning.LT_SPAWN_MATERIAL-th call spawns a material
	/// instead of a spark.
	/// </summary>
	private		int									SpawnTracker = 0;
	/// <summary>
	/// Added to the player's distance before choosing spark rarity, so higher attribute levels
	/// reach silver and gold sparks earlier.
	/// </summary>
	private		int									SpawnSparkDistanceAdjust = 0;


	// This is used exclusively to determine where friend spawn indicators go
	// It's sort of a secondary tracker, ignoring things like branches and bottlenecks
	// **NOTE**:  This may end up causing some indicators to be placed in the wrong
	// place after the player branches a certain way
	private float distanceSplineTrack = 0f;
	/// <summary>
	/// Index of the next entry in _player.friendDistances still waiting for a marker;
	/// checkDistanceMarkers only moves it forward.
	/// </summary>
	private int distanceIndexTrack = 0;

	/// <summary>
	/// When set, InitializeCharacter swaps the character material to an unlit mobile shader.
	/// </summary>
	private bool _oldDevice = false;
	/// <summary>
	/// Created once in Start for the registered instance and emptied in OnDestroy.
	/// </summary>
	private MessageRouter.Handler _messageHandler = null;
	/// <summary>
	/// Update runs no track logic until DelayedInitialize reaches its end and sets this.
	/// </summary>
	private bool bInitialized = false;
	private PlayerPhysics _player;

	#endregion
	#region Use this for initialization
	public static ObjectManager Instance {
		get {
			return _instance;
		}
	}
	/// <summary>
	/// Registers the singleton, caches the main camera's PlayerCamera and picks the starting area
	/// at random, before any Start runs.
	/// </summary>
	void Awake ()
	{
		_instance = this;
		_playerCamera = Camera.mainCamera.GetComponent<PlayerCamera>();

		currentArea = RoboRandom.Range(1, 4);
	}

	/// <summary>
	/// Subscribes to player action messages only once, and only on the instance that Awake
	/// registered.
	/// </summary>
	void Start()
	{
		if (null == _messageHandler && _instance == this)
		{
			_messageHandler = new MessageRouter.Handler();
			_messageHandler.AddHandler<PlayerPhysics.PlayerActionMessage>(OnMessage_PlayerAction);
		}
	}
	void OnDestroy()
	{
		if (_messageHandler != null)
		{
			_messageHandler.RemoveAll();
		}
	}
	/// <summary>
	/// Entry point for loading; the track does nothing until the coroutine it starts sets
	/// bInitialized.
	/// </summary>
	public void Initialize()
	{
		StartCoroutine( "DelayedInitialize" );
	}

	/// <summary>
	/// Requests the additive scene load and yields one frame, so a caller waiting on this coroutine
	/// resumes only in a later frame.
	/// </summary>
	IEnumerator LoadLevelAdditive(string levelName)
	{
		Application.LoadLevelAdditive(levelName);
		yield return null;
	}
	/// <summary>
	/// The order of steps matters: the character must exist before PlayerController.Instance is
	/// read, the district scenes must be loaded before InitializeAreas searches them for
	/// DistrictDirectory components, and segments, objects and friend markers must all be ready
	/// before StartSegment places the first segments and spawns their obstacles.
	/// </summary>
	IEnumerator DelayedInitialize()
	{
		// 1 - make character so loading is still animated
		InitializeCharacter();
		yield return null;

		// Place after init of characters so Awake is called before
		_player = PlayerController.Instance.playerPhysics;

		// Load district 4
		if( UnityEngine.Debug.isDebugBuild )
		{
			UnityEngine.Debug.Log("LOADING D4");
		}
		yield return StartCoroutine("LoadLevelAdditive", "District_04");

		// 3
		if( UnityEngine.Debug.isDebugBuild )
		{
			UnityEngine.Debug.Log("LOADING D5");
		}
		yield return StartCoroutine("LoadLevelAdditive", "District_05");

		// 3
		if( UnityEngine.Debug.isDebugBuild )
		{
			UnityEngine.Debug.Log("LOADING D12");
		}
		yield return StartCoroutine("LoadLevelAdditive", "District_12");

		if( UnityEngine.Debug.isDebugBuild )
		{
			UnityEngine.Debug.Log("INIT-ING SEGMENTS");
		}
		// Needs the three district scenes from the steps above; it also destroys zero-weight
		// segment objects, which the following UnloadUnusedAssets can then reclaim.
		InitializeAreas();

		yield return Resources.UnloadUnusedAssets();

		// 4
		if( UnityEngine.Debug.isDebugBuild )
		{
			UnityEngine.Debug.Log("LOADING LEVEL OBJECTS");
		}
		// Must run before StartSegment, because spawning segments asks this class for obstacles
		// from these pools.
		InitializeLevelObjects();

		// 5
		yield return null;
		if( UnityEngine.Debug.isDebugBuild )
		{
			UnityEngine.Debug.Log("CLEANING UNUSED ASSETS");
		}
		yield return Resources.UnloadUnusedAssets();

		System.GC.Collect();
		Shader.WarmupAllShaders();

		// makes the frame rate hitch. nothing we can do.
		yield return null;

		// 6
		InitializeMarkers();
		if( UnityEngine.Debug.isDebugBuild )
		{
			UnityEngine.Debug.Log("STARTING SEGMENT");
		}
		// Friend markers are handed to the player just above, before StartSegment's PrepareSegment
		// calls checkDistanceMarkers.
		StartSegment();

		// 7
		yield return null;
		if( UnityEngine.Debug.isDebugBuild )
		{
			UnityEngine.Debug.Log("STARTING THE GAME");
		}
		// The level enters PREGAME here; Update's track logic only acts once LevelManager reports
		// GAME.
		LevelManager.Instance.AttemptStateChange(LevelManager.LevelState.PREGAME);

		UIManager.Instance.DismissLoadingScreen();

		// To fix unit object spawn on start issues
		bInitialized = true;
		// Applies the sky box for the randomly chosen starting area.
		changeSkybox();

		// Set a distance adjustment based on attribute levels
		SpawnSparkDistanceAdjust = LiveTuning.LT_SPAWN_SPARK_ATTRIBUTE_ADJUST * GameManager.SaveData.GetAttributeLevel(PlayerPhysics.AttributeType.SparkValueUp);

	}
	/// <summary>
	/// Builds the distance markers shown during the run: the opponent if one is set with a positive
	/// distance, otherwise the player's own best distance, plus up to ten random friends, sorted
	/// and handed to the player.
	/// </summary>
	void InitializeMarkers()
	{
		List<PB_Score> scores = new List<PB_Score>();
		// This references the Leaderboard's list itself, so the picking loop below removes entries
		// from it.
		List<PB_Score> friendsScores = Leaderboard.FriendsDistance;

		// Place opponent (or self) in the list
		if(null != PersistentData.Opponent && PersistentData.OpponentDistance > 0)
		{
			// The opponent's name and icon are copied into a new score so the opponent object
			// itself is not added to the list.
			PB_Score newScore = new PB_Score();
			newScore.first_name = PersistentData.Opponent.first_name;
			newScore.last_name = PersistentData.Opponent.last_name;
			newScore.distance = PersistentData.OpponentDistance;
			newScore.icon_url = PersistentData.Opponent.icon_url;

			scores.Add(newScore);
			Debug.Log("Adding opponent at distance: " + newScore.distance);
		}
		else if( GameManager.SaveData.BestDistance > 0 )
		{
			// Without an opponent, the player's best distance becomes a marker named with the
			// localized word for "You" and a blank last name.
			PB_Score newScore = new PB_Score();
			newScore.first_name = UILoc.Localize("You");
			newScore.last_name = " ";
			newScore.distance = GameManager.SaveData.BestDistance;
			scores.Add(newScore);
			Debug.Log("Adding self at distance: " + newScore.distance);
		}

		// Add up to 10 random friends into the list
		if(null != friendsScores)
		{
			int ind;
			// The loop stops after 10 friends with positive distance or
			// when the list is empty. Every pick is removed from friendsScores, so no friend is
			// added twice, and the shared Leaderboard list is emptied of the picked entries.
			for(int i = 0; i < 10 && friendsScores.Count > 0 ; )
			{
				// Unity's integer Range excludes its maximum, so ind is always a valid index; a
				// friend with zero or negative distance is removed without counting toward the
				// ten.
				ind = UnityEngine.Random.Range(0, friendsScores.Count);
				if (friendsScores[ind].distance > 0)
				{
					Debug.Log("Adding Friend:" + friendsScores[ind].first_name + friendsScores[ind].last_name);
					friendsScores[ind].console();
					scores.Add(friendsScores[ind]);
					++i;
				}
				friendsScores.RemoveAt(ind);
			}
		}

		// Sort in order
		scores.Sort(delegate(PB_Score x, PB_Score y)
					{
						// Ascending distance, so the nearest marker comes first. For example
						// distances 900, 300 and 1500 end as 300, 900, 1500.
						return x.distance.CompareTo(y.distance);
					}
		);

		_player.initializeFriendDistances(scores);
	}
	/// <summary>
	/// Reads LevelSegmentDef JSON, whose "Districts" array lists areas with an "area" name, an
	/// "areaID" and per-type segment lists of weights. Each entry is matched by areaID with a
	/// DistrictDirectory found in the loaded scenes, and its segments are stored at the entry's
	/// position in the array.
	/// </summary>
	void InitializeAreas()
	{
		string path = "LevelDefs/LevelSegmentDef";
		TextAsset jsonFile = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		Dictionary<string, object> segmentObjectsData = Json.Deserialize(jsonFile.text) as Dictionary<string, object>;
		// Stops before any array is created, so nothing can spawn afterwards.
		if (segmentObjectsData == null)
		{
			Debug.LogError("Segment data not found!");
			return;
		}
		List<object> regions = segmentObjectsData["Districts"] as List<object>;
		Dictionary<string, object> regionData = null;

		// The number of JSON entries sizes every per-area array, so currentArea values index areas
		// by their position in the JSON array.
		int numAreas = regions.Count;
		runningSegments = new LevelSegment[numAreas][];
		runningWeights = new List<WeightedObject>[numAreas];
		shootingSegments = new LevelSegment[numAreas][];
		shootingWeights = new List<WeightedObject>[numAreas];
		branchingSegments = new LevelSegment[numAreas][];
		branchingWeights = new List<WeightedObject>[numAreas];
		bufferSegments = new LevelSegment[numAreas][];
		bufferWeights = new List<WeightedObject>[numAreas];
		introSegments = new LevelSegment[numAreas][];
		introWeights = new List<WeightedObject>[numAreas];

		// Tutorial arrays are only created while the tutorial is running.
		spawnTutorialSegments = GameManager.SaveData.TutorialRunning;
		if (spawnTutorialSegments)
		{
			tutorialSegments = new LevelSegment[numAreas][];
			tutorialWeights = new List<WeightedObject>[numAreas];
		}

		int areaID;
		string area, prefabPath;

		// each area will hold references to all its gameobjects while awake, so we don't download
		// all game objects at once, preventing incredible ram use
		List<GameObject> runningReferences = new List<GameObject>();
		List<GameObject> branchingReferences = new List<GameObject>();
		List<GameObject> bufferReferences = new List<GameObject>();

		// the DistrictDirectory MonoBehaviour contains references to what segments to initialize.
		Transform parent = transform.FindChild("Segments");

		// this needs to compare ints, cant hash predictably with floats
		Dictionary<int, DistrictDirectory> districtDirectories = new Dictionary<int, DistrictDirectory>();

		// Searches all loaded scenes; if two directories share a number, the one found later
		// replaces the earlier one.
		DistrictDirectory[] directories = UnityEngine.Object.FindObjectsOfType(typeof(DistrictDirectory)) as DistrictDirectory[];
		foreach (DistrictDirectory directory in directories)
		{
			districtDirectories[directory.districtNumber] = directory;
		}

		// The directory registered as 1000 supplies shooting segments from its running list and
		// intro segments from its buffer list, with the first JSON entry's SHOOTING and INTRO
		// data, all stored at index 0. The spawn pass reads shooting segments from index 0 only.
		if (districtDirectories.ContainsKey(1000))
		{
			regionData = regions[0] as Dictionary<string, object>;
			runningReferences = districtDirectories[1000].RunningSegments;
			InitializeSegments( runningReferences, regionData.ContainsKey("SHOOTING" ) ? regionData["SHOOTING"] as List<object> : null, ref shootingSegments[0], ref shootingWeights[0], parent );
			bufferReferences = districtDirectories[1000].BufferSegments;
			InitializeSegments( bufferReferences,   regionData.ContainsKey("INTRO"    ) ? regionData["INTRO"] as List<object>    : null, ref introSegments[0],	   ref introWeights[0],    parent );
			if (spawnTutorialSegments)
			{
				branchingReferences = districtDirectories[1000].BranchingSegments;
				// The same branching objects fill three tutorial slots; each call re-parents the
				// same objects and stores the same components. SpawnSegmentsToViewDistance reads
				// only tutorialSegments[0].
				InitializeSegments(branchingReferences, regionData.ContainsKey("TUTORIAL") ? regionData["TUTORIAL"] as List<object> : null, ref tutorialSegments[0], ref tutorialWeights[0], parent);
				InitializeSegments(branchingReferences, regionData.ContainsKey("TUTORIAL") ? regionData["TUTORIAL"] as List<object> : null, ref tutorialSegments[1], ref tutorialWeights[1], parent);
				InitializeSegments(branchingReferences, regionData.ContainsKey("TUTORIAL") ? regionData["TUTORIAL"] as List<object> : null, ref tutorialSegments[2], ref tutorialWeights[2], parent);
			}
		}

		for (int i = 0; i < numAreas; i++)
		{
			regionData = regions[i] as Dictionary<string, object>;
			area = regionData["area"].ToString();
			prefabPath = "Prefabs/LevelSegments/" + area + "/";
			// MiniJSON yields whole numbers as long, so the value is unboxed as long before
			// narrowing to int.
			areaID = (int)((long)regionData["areaID"]);

			// Areas with no matching directory leave their segment and weight arrays null.
			if (districtDirectories.ContainsKey(areaID) )
			{
				DistrictDirectory directory = districtDirectories[areaID];
				InitializeSegments( directory.RunningSegments,  regionData.ContainsKey("RUNNING")	? regionData["RUNNING"]  as List<object> : null, ref runningSegments[i],  ref runningWeights[i],  parent );
				InitializeSegments( directory.BranchingSegments, regionData.ContainsKey("BRANCHING")? regionData["BRANCHING"] as List<object> : null, ref branchingSegments[i], ref branchingWeights[i], parent );
				InitializeSegments( directory.BufferSegments,   regionData.ContainsKey("BUFFER")	? regionData["BUFFER"]   as List<object> : null, ref bufferSegments[i],	 ref bufferWeights[i],    parent );
			}
		}
	}
	/// <summary>
	/// Pairs the i-th JSON entry with the i-th object in segmentReferences, so the directory's list
	/// order must match the JSON order and be at least as long. Each object is reset to identity
	/// rotation, moved to the parent's position and re-parented. For weights 3, 0, 1 the result is
	/// three segments and WeightedObjects (0,3), (1,0) and (2,1), with the second object destroyed.
	/// </summary>
	void InitializeSegments(List<GameObject> segmentReferences, List<object> data, ref LevelSegment[] segments, ref List<WeightedObject> weights, Transform parent)
	{
		Dictionary<string, object> segmentData = null;
		segments = new LevelSegment[data.Count];
		weights = new List<WeightedObject>();

		// Preload each segment and pass them their level design json data
		GameObject segmentPrefab;
		int weight;
		for (int i = 0; i < data.Count; i++)
		{
			// get reference to segment prefab, later to preload for us
			segmentPrefab = segmentReferences[i];
			segmentData = data[i] as Dictionary<string, object>;

			segmentPrefab.transform.rotation = Quaternion.identity;
			segmentPrefab.transform.position = parent.position;
			segmentPrefab.transform.parent = parent;
			// The same long-then-int unboxing as for areaID; a missing "weight" key throws here.
			weight = (int)((long)segmentData["weight"]);
			segments[i] = segmentPrefab.GetComponent<LevelSegment>();
			weights.Add(new WeightedObject(i, weight));

			// If this doesnt weight a bit, destroy it to save memory
			if( weight == 0 )
			{
				// The array slot and the zero-weight entry are kept, so later indices still line
				// up with JSON positions.
				UnityEngine.Object.Destroy(segmentPrefab);
			}
		}
	}
	/// <summary>
	/// Reads LevelObjectDef JSON and fills each pool. The number of variation columns differs per
	/// pool: three for most hazards and breakables, two for lane hazards, five for targets, twelve
	/// for collectibles and one for stands and markers. The VFX list goes to EffectsManager, and
	/// tutorial objects get four columns, matching the four tutorial variations SpawnObstacle asks
	/// for.
	/// </summary>
	void InitializeLevelObjects()
	{
		string path = "LevelDefs/LevelObjectDef";
		TextAsset jsonFile = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		Dictionary<string, object> objectData = Json.Deserialize(jsonFile.text) as Dictionary<string, object>;
		if (objectData == null)
		{
			Debug.LogError("Object data not found!");
			return;
		}
		string prefabRoot = "Prefabs/LevelObjects/";
		Transform parent = transform.FindChild("LevelObjects");

		InitializeObjects(prefabRoot + "JumpHazards/",      objectData.ContainsKey("HAZARD_JUMP")		  ? objectData["HAZARD_JUMP"]	    as List<object> : null, NUM_DISTRICTS, ref hazardJumpObjs,		  parent);
		InitializeObjects(prefabRoot + "JumpSlideHazards/", objectData.ContainsKey("HAZARD_JUMP_SLIDE")	  ? objectData["HAZARD_JUMP_SLIDE"] as List<object> : null, NUM_DISTRICTS, ref hazardJumpSlideObjs, parent);
		InitializeObjects(prefabRoot + "NoJumpHazards/",    objectData.ContainsKey("HAZARD_NO_JUMP")		  ? objectData["HAZARD_NO_JUMP"]    as List<object> : null, NUM_DISTRICTS, ref hazardNoJumpObjs,	  parent);
		InitializeObjects(prefabRoot + "SlideHazards/",     objectData.ContainsKey("HAZARD_SLIDE")		  ? objectData["HAZARD_SLIDE"]	    as List<object> : null, NUM_DISTRICTS, ref hazardSlideObjs,		  parent);
		InitializeObjects(prefabRoot + "LaneHazards/",      objectData.ContainsKey("HAZARD_LANE")		  ? objectData["HAZARD_LANE"]       as List<object> : null, 2, ref hazardLaneObjs,	  parent);
		InitializeObjects(prefabRoot + "Breakables/",		objectData.ContainsKey("BREAKABLE")			  ? objectData["BREAKABLE"]	        as List<object> : null, NUM_DISTRICTS, ref breakableObjs,		  parent);
		InitializeObjects(prefabRoot + "Targets/",			objectData.ContainsKey("TARGET")			  ? objectData["TARGET"]		    as List<object> : null, 5, ref targetObjs,		  parent);
		InitializeObjects(prefabRoot + "Targets/",			objectData.ContainsKey("TARGETSTAND")		  ? objectData["TARGETSTAND"]		as List<object> : null, 1, ref targetStandObjs,	  parent);
		InitializeObjects(prefabRoot + "Collectibles/",		objectData.ContainsKey("COLLECTIBLE")		  ? objectData["COLLECTIBLE"]       as List<object> : null, 12, ref collectibleObjs,    parent);
		InitializeObjects(prefabRoot + "DistanceMarkers/",	objectData.ContainsKey("DISTANCEMARKER")	  ? objectData["DISTANCEMARKER"]    as List<object> : null, 1, ref distanceMarkerObjs, parent);
		InitializeObjects(prefabRoot + "Powerups/",			objectData.ContainsKey("POWERUP")			  ? objectData["POWERUP"]		    as List<object> : null, ref powerupObjs,		  parent);

		EffectsManager.Instance.InitializeEffects(objectData.ContainsKey("VFX")	? objectData["VFX"]			as List<object> : null, "Prefabs/VFX/");
		
		if (spawnTutorialSegments)
		{
			InitializeObjects(prefabRoot + "TutorialObjects/", objectData.ContainsKey("TUTORIAL") ? objectData["TUTORIAL"] as List<object> : null, 4, ref tutorialObjs, parent);
		}
	}
	/// <summary>
	/// Each JSON entry has an "id", a 1-based "variation", an "amount" and an optional 1-based
	/// "district". The prefab at path plus id is instantiated amount times under parent, named id,
	/// and added to the cell for that district and variation. For example district 3, variation 2,
	/// amount 4 adds four instances to objs[2,1]; without a district they go to objs[3,1].
	/// </summary>
	void InitializeObjects(string path, List<object> data, int variations, ref List<LevelObject>[,] objs, Transform parent)
	{
		// On missing data the method returns before assigning objs, so the pool keeps whatever it
		// held, which at load time is null.
		if (data == null)
		{
			Debug.LogError("Object data at " + path + " not found!");
			return;
		}

		objs = new List<LevelObject>[NUM_DISTRICTS + 1, variations]; // The + 1 is to treat any base objects as Endless Area var
		Dictionary<string, object> objData = null;
		int district;
		for (int i = 0; i < data.Count; i++)
		{
			objData = data[i] as Dictionary<string, object>;
			string id = objData["id"].ToString();
			int variation = (int)((long)objData["variation"]) - 1;
			int maxAmount = (int)((long)objData["amount"]);
			district = objData.ContainsKey("district") ? ((int)((long)objData["district"])) - 1 : NUM_DISTRICTS; // Use a modified version for array indexing
				
			GameObject objPrefab = (GameObject)Resources.Load(path + id, typeof(GameObject));
			if (objs[district, variation] == null)
			{
				objs[district, variation] = new List<LevelObject>();
			}
			for (int j = 0; j < maxAmount; j++)
			{
				GameObject obj = (GameObject)GameObject.Instantiate(objPrefab, parent.position, Quaternion.identity);
				obj.name = id;
				obj.transform.parent = parent;
				objs[district, variation].Add(obj.GetComponent<LevelObject>());
			}
		}
	}
	/// <summary>
	/// For pools without variations: data is a plain list of prefab ids and each id gets exactly
	/// one instance.
	/// </summary>
	void InitializeObjects(string path, List<object> data, ref List<LevelObject> objs, Transform parent)
	{
		if (data == null)
		{
			Debug.LogError("Object data at " + path + " not found!");
			return;
		}

		objs = new List<LevelObject>();
		for (int i = 0; i < data.Count; i++)
		{
			string id = data[i].ToString();
			GameObject objPrefab = (GameObject)Resources.Load(path + id, typeof(GameObject));
			GameObject obj = (GameObject)GameObject.Instantiate(objPrefab, parent.position, Quaternion.identity);
			obj.name = id;
			obj.transform.parent = parent;

			objs.Add(obj.GetComponent<LevelObject>());
		}
	}
	/// <summary>
	/// Loads the gender-specific character prefab "Male_01" or "Female_01" and a texture chosen by
	/// gender and district, then instantiates the character at (0, 0, -30) and applies the texture
	/// to the first SkinnedMeshRenderer found among its children.
	/// </summary>
	void InitializeCharacter()
	{
		string path = "Prefabs/Characters/";
		string texturePath = "CharacterTextures/";
		// Load gender and district specific character
		string gender = GameManager.SaveData.IsCharacterMale ? "Male_" : "Female_";
		path = path + gender + "01";
		
		int district = GameManager.SaveData.GetDistrict();
		// District numbers below 10 get a leading zero, so district 4 gives
		// "CharacterTextures/Female_04" and district 12 gives "CharacterTextures/Female_12".
		texturePath = texturePath + gender + ((district < 10) ? "0" + district : "" + district);

		Debug.Log("Initializing Character from the following paths:\n" + path + "\n" + texturePath);

		GameObject characterPrefab = (GameObject)Resources.Load(path, typeof(GameObject));
		GameObject character = (GameObject)GameObject.Instantiate(characterPrefab, new Vector3(0, 0, -30), Quaternion.identity);
		Texture characterTexture = (Texture)Resources.Load(texturePath, typeof(Texture));
		// Find the actual mesh and set the texture
		SkinnedMeshRenderer renderer = character.GetComponentInChildren<SkinnedMeshRenderer>();
		if(renderer != null && characterTexture != null)
		{
			// Reading renderer.material gives this renderer its own material instance, so the
			// texture does not change the shared material.
			renderer.material.SetTexture("_MainTex", characterTexture);
			if( _oldDevice)
			{
				renderer.material.shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
			}
		}
		else
		{
			// Logged when either the renderer or the texture is missing; the character stays in
			// the scene untextured.
			Debug.LogError("Failed to set Texture on loaded character for district: " + district);
		}
	}
	#endregion
	#region Update
	/// <summary>
	/// Drives the track only after initialization and while the level is in GAME. The test depends
	/// on direction: a forward segment ends when spline time exceeds 1, a reversed one when it
	/// drops below 0, and the branch change point is mirrored the same way.
	/// </summary>
	void Update ()
	{
		if( bInitialized && LevelManager.State == LevelManager.LevelState.GAME )
		{
			// check the track status
			if (segmentsReversed[0])
			{
				if (_player.SplineTime < 0f)
				{
					NextSegment();
					_player.ChangeSpline(visibleSegmentTypes[0], visibleSegments[0].Splines[currentLane], true, segmentsReversed[0]);
				}
				else if (!nextSegmentReady && visibleSegmentTypes[0] == SegmentType.BRANCHING && _player.SplineTime < 1.0f - visibleSegments[0].SplineChange)
				{	
					// With a SplineChange of 0.7, a reversed branching segment prepares once the
					// player's time drops below 0.3, the same point a forward segment reaches at
					// 0.7.
					PrepareSegment();
					// Once the branch target and next segments are decided, the player no longer
					// needs to slow down.
					_player.BranchSlowDown = false;
				}
			}
			else
			{
				if (_player.SplineTime > 1f)
				{
					// After a shooting segment we need to spawn a Buffer after it
					if( visibleSegments[0].type == SegmentType.SHOOTING )
					{
						// new area!
						changeSkybox();
						enterDistrict();
						// despawn the bufferless shooting segment
						visibleSegments[0].Despawn();
						visibleSegments[0] = bufferShootingSegment;
						_player.ChangeSpline(SegmentType.BUFFER, bufferShootingSegment.Splines[currentLane], true, segmentsReversed[0]);
						// Clearing the buffer lets the next shooting segment spawn its own buffer.
						bufferShootingSegment = null;
					}
					else
					{
						// NextSegment can change currentLane by mirroring it or forcing MIDDLE, so
						// the player's spline must be set after it returns.
						NextSegment();
						_player.ChangeSpline(visibleSegmentTypes[0], visibleSegments[0].Splines[currentLane], true, segmentsReversed[0]);
					}
				}
				else if (!nextSegmentReady && (visibleSegmentTypes[0] == SegmentType.BRANCHING) && (_player.SplineTime > visibleSegments[0].SplineChange))
				{
					PrepareSegment();
					_player.BranchSlowDown = false;
				}
			}
		}

		if( _player )
		{
			// Runs in every state once the player is known, so the sky follows the player even
			// outside GAME.
			skyBox.transform.position = new Vector3( _player.transform.position.x, 0, _player.transform.position.z);
		}
	}
	#endregion
	#region next spawnings/loadings
	/// <summary>
	/// Started by name from NextSegment after a shift that left no branching segment and no buffer;
	/// it fills the freed slot half a second later.
	/// </summary>
	IEnumerator changeSplineDelay()
	{
		yield return new WaitForSeconds(0.5f);
		PrepareSegment();
	}
	/// <summary>
	/// Places the first intro segment at the origin, unreversed, and lets PrepareSegment fill the
	/// rest. Because slot 0 is INTRO, PrepareSegment spawns a buffer first; slots 1 and 2 become
	/// RUNNING, slot 1 chains off the buffer unreversed and slot 2, following a running segment, is
	/// spawned reversed.
	/// </summary>
	void StartSegment()
	{
		segmentIndices[0] = new KeyValuePair<SegmentType, int>(SegmentType.INTRO, 0);
		segmentIndices[1] = new KeyValuePair<SegmentType, int>(SegmentType.INTRO, 0);
		visibleSegments[0] = introSegments[0][0];
		visibleSegments[0].Spawn(Vector3.zero, Quaternion.identity, false, false);
		// Starts the friend-marker distance with the intro's middle-lane length.
		distanceSplineTrack += visibleSegments[0].Splines[(int)ObjectManager.SegmentLane.MIDDLE].Length;

		visibleSegmentTypes[0] = SegmentType.INTRO;

		// in case we spawn a branching/shooting
		PrepareSegment();

		// The player starts on the current lane of the intro segment, moving forward.
		_player.ChangeSpline(visibleSegmentTypes[0], visibleSegments[0].Splines[currentLane], false, false);
	}
	/// <summary>
	/// Decides which slots to refill, then handles the case where slot 0 is branching by choosing
	/// the destination area from the lane and spawning that area's buffer. It then spawns the new
	/// segments, marks the next segment ready and spawns obstacles and friend markers for slot 1.
	/// </summary>
	void PrepareSegment()
	{
		// the furthest segment that is visible and unchanged will not need to be reset
		int furthestSegIndex;
		bool bUsePowerup = false;
		bool bUsePreviousSegments = false;

		DetermineNextSegmentTypes(out furthestSegIndex, out bUsePowerup, out bUsePreviousSegments);

		// We now know what segments we're going to load and other random utilities that
		// may apply to the next sections

		// We're going to be branching so lets select the next area and lane we'll be in
		if( visibleSegmentTypes[0] == SegmentType.BRANCHING )
		{
			// On a branch, the left lane leads to branchLeftArea and the right lane to
			// branchRightArea; from the middle lane a random side is chosen and the player is
			// forced onto it.
			if( currentLane == (int)SegmentLane.LEFT )
			{
				currentArea = branchLeftArea;
			}
			else if( currentLane == (int)SegmentLane.MIDDLE )
			{
				// Unity's Range(0, 2) returns 0 or 1, so a roll of 1 sends the player left (-1)
				// and a roll of 0 sends them right (+1).
				int dir = UnityEngine.Random.Range(0, 2) > 0 ? -1 : 1;

				if( dir == -1 )
				{
					currentArea = branchLeftArea;
				}
				else
				{
					currentArea = branchRightArea;
				}

				// Branching segments are never spawned reversed, so a direction of -1 moves the
				// player from MIDDLE to LEFT, matching the area chosen above.
				AttemptMove(dir, true);
			}
			else
			{
				currentArea = branchRightArea;
			}

			// currentArea already holds the destination here, so both the sky and the buffer
			// spawned next come from the area being entered.
			changeSkybox();
			// we need a bufferSegment after a branching for transitionning to new areas
			SpawnBufferSegment();
			
			// Forces a full collection of all generations at every branch.
			System.GC.Collect(2, System.GCCollectionMode.Forced);
		}
		// after an intro we always will have a buffer segment before the running
		else if( visibleSegmentTypes[0] == SegmentType.INTRO )
		{
			SpawnBufferSegment();
		}

		// Spawn the next segment into present based on the segment types we have (along with a new position and orientation)
		SpawnSegmentsToViewDistance(furthestSegIndex, bUsePreviousSegments, bUsePowerup);

		// The next segment is ready whether or not we branched
		nextSegmentReady = true;
		
		// 1 - Obstacle Conversion
		if (visibleSegments[1] != null)
		{
			// Slot 1 gets its obstacles now; NextSegment does the same for slot 2 just before each
			// shift.
			visibleSegments[1].SpawnObstacles();
			checkDistanceMarkers(1);
		}
	}
	/// <summary>
	/// Step 1 finds the first slot to refill: it moves past filled, non-branching slots and stops
	/// just after the first branching one, which is kept. Slots RUNNING, BRANCHING, RUNNING give
	/// index 2, so only slot 2 is replaced; three filled non-branching slots give 3, and nothing is
	/// queued. An empty slot 0 gives -1 and every out value stays false.
	/// </summary>
	void DetermineNextSegmentTypes(out int FurthestVisibleSegmentIndex, out bool bUsePowerup, out bool bUsePreviousSegments)
	{
		FurthestVisibleSegmentIndex = -1;
		bUsePowerup = false;
		bUsePreviousSegments = false;

		// 1 - Determine the furthest visible running segment in our array
		for( int i = 0; i < visibleSegments.Length; i++ )
		{
			bool bStopSearch = true;

			if( visibleSegments[i] != null && visibleSegmentTypes[i] != SegmentType.NONE )
			{
				FurthestVisibleSegmentIndex = i + 1;

				if( visibleSegmentTypes[i] != SegmentType.BRANCHING )
				{
					bStopSearch = false;
				}

			}

			if( bStopSearch )
			{
				break;
			}
		}

		// if there are no visible segments, this is our initial run
		if (FurthestVisibleSegmentIndex < 0)
		{
			return;
		}

		// 2 - Loop through the queue and determine what the next type of segment is
		for( int ctr = FurthestVisibleSegmentIndex; ctr < visibleSegments.Length; ctr++ )
		{
			// despawn whatever we havegot at this spot in the queue
			segmentCount++;	// A segment is "pending" to be loaded in that following spot, so increment

			// The slot's old reference is dropped here; the segment it held is not despawned by
			// this method.
			visibleSegments[ctr] = null;

			// Segment numbers dictate what is loaded next

			if (debugSegmentSet == false)
			{
				if (segmentCount == GAMEPLAY_CHANGE_SHOOTING)
				{
					visibleSegmentTypes[ctr] = SegmentType.SHOOTING;
					bUsePreviousSegments = true;
					// After the reset the counter reaches GAMEPLAY_CHANGE_POWER two segments
					// later.
					segmentCount = 1; // kinda lame way to avoid a special case of sequential mutations which is very unlikely
				}
				else if (segmentCount == GAMEPLAY_CHANGE_BRANCH)
				{
					visibleSegmentTypes[ctr] = SegmentType.BRANCHING;
					bUsePreviousSegments = true;
					// Computes the branch targets from the area the player is in when the branch
					// is queued.
					pickDistrict();
				}
				else if (segmentCount == GAMEPLAY_CHANGE_POWER)
				{
					visibleSegmentTypes[ctr] = SegmentType.RUNNING;
					// bUsePowerup is passed to every segment spawned in this pass, not only to
					// this slot.
					bUsePowerup = true;
					bUsePreviousSegments = false;
				}
				else
				{
					visibleSegmentTypes[ctr] = SegmentType.RUNNING;
				}
			}
			else
			{
				// The forced type is used for one slot only; later slots in the same pass go back
				// to the counter rules.
				visibleSegmentTypes[ctr] = debugSegmentType;
				debugSegmentSet = false;
				bUsePowerup = debugPowerUpSet;

				if ((visibleSegmentTypes[ctr] == SegmentType.BRANCHING) || (visibleSegmentTypes[ctr] == SegmentType.SHOOTING))
				{
					bUsePreviousSegments = true;
				}

			}
		}
		// 3 - adjust our area
		if (visibleSegmentTypes[0] == SegmentType.BRANCHING)
		{
			// Recomputes the branch targets from currentArea as it stands when the branching
			// segment reaches slot 0.
			pickDistrict();
		}
     

	}
	/// <summary>
	/// For each slot from furthestSegIndex onward, picks a segment by weight from the pool for the
	/// slot's type and current area, then places it so the start of its spline meets the end of the
	/// previous spline. Running segments alternate reversed and forward, except in slot 0 or after
	/// a shooting, branching or intro segment, where they start forward.
	/// </summary>
	void SpawnSegmentsToViewDistance(int furthestSegIndex, bool bUsePrevious, bool bPowerup)
	{
		for (int i = furthestSegIndex; i < visibleSegments.Length; i++)
		{
			Quaternion newOrientation = new Quaternion(0, 0, 0, 0);
			Vector3 newPosition = Vector3.zero;
			Vector3 head = Vector3.zero;
			Vector3 tail = Vector3.zero;

			// get the order in which we spawn new segments based on the upcoming types
			LevelSegment[] superQueue;		// This is the full set of segments we may select
			List<WeightedObject> objs;
			switch (visibleSegmentTypes[i])
			{
				case SegmentType.RUNNING:
					superQueue = runningSegments[currentArea];
					objs = runningWeights[currentArea];

					// If the previous segment forced this one's orientation, keep it that way
					if (i == 0 ||
						visibleSegmentTypes[i - 1] == SegmentType.SHOOTING ||
						visibleSegmentTypes[i - 1] == SegmentType.BRANCHING ||
						visibleSegmentTypes[i - 1] == SegmentType.INTRO)
					{
						segmentsReversed[i] = false;
					}
					else
					{
						segmentsReversed[i] = (i == 0) ? false : !segmentsReversed[i - 1];
					}
					break;

				case SegmentType.SHOOTING:
					superQueue = shootingSegments[0];	// Assume every district has the same shooting, and only use the first
					objs = shootingWeights[0];
					segmentsReversed[i] = false;
					break;

				case SegmentType.BRANCHING:
					superQueue = branchingSegments[currentArea];
					objs = branchingWeights[currentArea];
					segmentsReversed[i] = false;
					break;

				case SegmentType.BUFFER:
					superQueue = bufferSegments[currentArea];
					objs	   = bufferWeights[currentArea];
					segmentsReversed[i] = false;
					break;

				default:
					// INTRO is only placed by StartSegment; reaching this branch ends the whole
					// pass, leaving later slots as they are.
					if (visibleSegmentTypes[i] == SegmentType.NONE)
					{
						return; // hmm, impossible
					}
					Debug.LogError("INCORRECT SEGMENT TYPE");
					return;
			}

			// In tutorial mode every slot becomes an unreversed running segment from the tutorial
			// pool, with no powerups and no repeat exclusion.
			if (spawnTutorialSegments)
			{
				visibleSegmentTypes[i] = SegmentType.RUNNING;
				superQueue = tutorialSegments[0];
				objs = tutorialWeights[0];
				segmentsReversed[i] = false;
				bPowerup = false;
				bUsePrevious = false;
			}

			// It's possible we spawn the segment type that was just spawned previously,
			// so this evaluation will try to prevent it unless it's endless mode
			List<WeightedObject> availableObjs = new List<WeightedObject>(objs);
			// Unless repeats are allowed, the segments of the same type already visible are taken
			// out of the candidates. With running segments 4 and 7 visible, both are removed
			// before the draw.
			if (!bUsePrevious)
			{
				for (int ctr = 0; ctr < visibleSegments.Length; ctr++)
				{
					if (segmentIndices[ctr].Key == visibleSegmentTypes[i])
					{
						// The bounds check skips empty slots, whose index is -1.
						if (segmentIndices[ctr].Value >= 0 && segmentIndices[ctr].Value < objs.Count)
						{
							availableObjs.Remove(objs[segmentIndices[ctr].Value]);
						}
					}
				}
			}
			// If every candidate was removed or the pool is empty, the slot is cleared and the
			// pass stops, leaving later slots untouched.
			if (availableObjs.Count == 0)
			{
				Debug.LogError("ERR: attempted to select new segment from a list of zero size.");
				visibleSegmentTypes[i]	= SegmentType.NONE;
				visibleSegments[i]		= null;
				segmentIndices[i]		= new KeyValuePair<SegmentType, int>(SegmentType.NONE, -1);
				segmentsReversed[i]		= false;
				return;
			}
			// Spawn the segment. Pick it, set its location for visual use, and position track at 0,0,0
			int selectedSegmentIndex = (int)Functions.Choose(availableObjs).obj;
			{
				segmentIndices[i] = new KeyValuePair<SegmentType, int>(visibleSegmentTypes[i], selectedSegmentIndex);
				visibleSegments[i] = superQueue[selectedSegmentIndex];
				// At the origin a node's Position minus transform.position is the node's offset
				// inside the segment, so newPosition = tail - offset puts that node exactly on
				// tail. A tail at (0, 0, 100) and a start node at (0, 0, -5) give a position of
				// (0, 0, 105).
				visibleSegments[i].transform.position		= Vector3.zero;
				visibleSegments[i].transform.rotation		= new Quaternion(0, 0, 0, 0);

				// A branching segment is joined on the player's own lane; all other types are
				// joined on the middle lane.
				int currSegChoice = (visibleSegmentTypes[i] == SegmentType.BRANCHING) ? currentLane : (int)SegmentLane.MIDDLE;

				Spline prevSpline;
				// The first new segment chains off a pending buffer rather than off the previous
				// slot.
				if (bufferSegment != null && i == furthestSegIndex)
				{
					prevSpline = bufferSegment.Splines[currSegChoice];
				}
				else if (bufferShootingSegmentInsert && (i == furthestSegIndex))
				{
					// The shooting buffer is used as the previous spline once, then the flag is
					// cleared.
					prevSpline = bufferShootingSegment.Splines[currSegChoice];
					bufferShootingSegmentInsert = false;
				}
				else
				{
					// When no buffer is pending, slot i-1 is the segment kept in the queue, or the
					// segment placed earlier in this same loop.
					prevSpline = visibleSegments[i - 1].Splines[currSegChoice];
				}

				bool reversePrevSegment = (i > 0) ? segmentsReversed[i - 1] : false;
				// After a reversed segment, the left and right lanes of a branching segment swap,
				// so the branch is joined on the mirrored lane.
				if (reversePrevSegment && visibleSegmentTypes[i] == SegmentType.BRANCHING)
				{
					if (currSegChoice == (int)SegmentLane.LEFT)
					{
						currSegChoice = (int)SegmentLane.RIGHT;
					}
					else if (currSegChoice == (int)SegmentLane.RIGHT)
					{
						currSegChoice = (int)SegmentLane.LEFT;
					}
				}
				Spline currSpline = visibleSegments[i].Splines[currSegChoice]; 

				// A reversed previous segment ends at node 0; otherwise it ends at node
				// SegmentCount, the last node.
				if (reversePrevSegment)
				{
					tail = prevSpline.SegmentNodes[0].Position;
				}
				else
				{
					tail = prevSpline.SegmentNodes[prevSpline.SegmentCount].Position;
				}

				
				if (segmentsReversed[i] )
				{
					newOrientation = new Quaternion(0, 180, 0, 0);
					// For a reversed segment its last node is lined up instead, with that node's x
					// mirrored before the offset is taken.
					head = currSpline.SegmentNodes[currSpline.SegmentCount].Position;
					head.x *= -1;
					newPosition = tail - (head - visibleSegments[i].transform.position);
					newPosition.z += 200;
				}
				else
				{
					newPosition = tail - (currSpline.SegmentNodes[0].Position - visibleSegments[i].transform.position);
				}
			}


			// Place the segment spline into worldspace based on the previous
			visibleSegments[i].Spawn(newPosition, newOrientation, bPowerup, segmentsReversed[i]);

			// A shooting segment gets its buffer right away, placed at the end of its middle lane.
			if (visibleSegments[i].type==SegmentType.SHOOTING)
			{
				SpawnBufferPostShootingSegment(i);
			}
		}
	}
	/// <summary>
	/// Picks a weighted buffer from the current area and places its start at the end of slot 0's
	/// spline, on the player's lane when slot 0 is branching and on the middle lane otherwise. It
	/// refuses when a buffer is already pending, so a second one cannot replace it before
	/// NextSegment uses it.
	/// </summary>
	void SpawnBufferSegment()
	{
		if (bufferSegment != null)
		{
			Debug.LogError("ERR: Attempted to load two buffer segments within our segment array");
			return;
		}

		List<WeightedObject> objs = new List<WeightedObject>(bufferWeights[currentArea]);
		int selectedSegmentIndex = (int)Functions.Choose(objs).obj;

		bufferSegment = bufferSegments[currentArea][selectedSegmentIndex];

		Vector3 position		= Vector3.zero;
		Quaternion orientation	= new Quaternion(0, 0, 0, 0);
		int currSegChoice = (visibleSegmentTypes[0] == SegmentType.BRANCHING) ? currentLane : (int)SegmentLane.MIDDLE;

		// The refSegment is the segment we are placing the buffer infront of
		Spline refSpline = visibleSegments[0].Splines[currSegChoice];

		// WARNING: Since im smart, I will hardcode a way for buffers + soon to be removed tutorial segments
		Spline bufferSpline = bufferSegment.Splines[currSegChoice];
		// In the tutorial, once more than two segments are counted, the buffer is joined to the
		// end of slot 2's middle lane instead.
		if( spawnTutorialSegments & segmentCount > 2 )
		{
			refSpline = visibleSegments[2].Splines[(int)SegmentLane.MIDDLE];
			bufferSpline = bufferSegment.Splines[(int)SegmentLane.MIDDLE];
		}

		// Buffers are always spawned forward, with no powerups.
		position = refSpline.SegmentNodes[refSpline.SegmentCount].Position - (bufferSpline.SegmentNodes[0].Position - bufferSegment.transform.position);
		bufferSegment.Spawn(position, orientation, false, false);

		// The buffer's length is added to the friend-marker distance, since it adds track that is
		// not in a queue slot.
		distanceSplineTrack += bufferSegment.Splines[(int)SegmentLane.MIDDLE].Length;
	}
	/// <summary>
	/// Does the same as SpawnBufferSegment for the segment in slot index, always on the middle
	/// lane, and flags the buffer so the next spawn pass chains from it.
	/// </summary>
	void SpawnBufferPostShootingSegment(int index)
	{
		if (bufferShootingSegment != null)
		{
			Debug.LogError("ERR: Attempted to load two buffer segments within our segment array");
			return;
		}

		List<WeightedObject> objs = new List<WeightedObject>(bufferWeights[currentArea]);
		int selectedSegmentIndex = (int)Functions.Choose(objs).obj;

		bufferShootingSegment = bufferSegments[currentArea][selectedSegmentIndex];
		bufferShootingSegmentInsert = true;

		Vector3 position = Vector3.zero;
		Quaternion orientation = new Quaternion(0, 0, 0, 0);
		int currSegChoice = (int)SegmentLane.MIDDLE;

		// The refSegment is the segment we are placing the buffer infront of
		Spline refSpline = visibleSegments[index].Splines[currSegChoice];
		Spline bufferSpline = bufferShootingSegment.Splines[currSegChoice];

		position = refSpline.SegmentNodes[refSpline.SegmentCount].Position - (bufferSpline.SegmentNodes[0].Position - bufferShootingSegment.transform.position);
		bufferShootingSegment.Spawn(position, orientation, false, false);

		distanceSplineTrack += bufferShootingSegment.Splines[(int)SegmentLane.MIDDLE].Length;
	}
	void PrintSegmentDebugInfo()
	{
	}
	/// <summary>
	/// Leaving a buffer announces the area just entered. Slot 0 is despawned, slot 2 gets its
	/// obstacles, and then either the queue shifts forward or the pending buffer takes slot 0
	/// without a shift. Camera, HUD and audio follow the new slot 0, and the next refill is
	/// scheduled only when no branching segment is queued.
	/// </summary>
	void NextSegment()
	{
		if (visibleSegmentTypes[0] == SegmentType.BUFFER)
		{
			enterDistrict();
		}

		// Handle the processing of the next segment. That is, despawning and swapping the segment
		// at the top, with the best possible segment chosen ahead of time (or just chosen)
		// safety Check 1: If a spawn is attempted on the same active segment, just despawn
		visibleSegments[0].Despawn();

		// Remember whether the leaving segment was reversed, so the lane can be mirrored after the shift
		bool bWasReversed = segmentsReversed[0];
		// Set false when a branching segment remains in the queue; the refill is then left to
		// Update, which calls PrepareSegment when the player passes the branch's change point.
		bool bCleanEndingFlag = true;

		// Look ahead at best segment choice chosen in such directions
		if( visibleSegments[2] != null )
		{
			visibleSegments[2].SpawnObstacles();
		}
		
		if (bufferSegment == null)
		{
			// shift the queue up and determine whether nextSegReady is a glitched true set by branching
			for (int i = 0; i < visibleSegments.Length; i++)
			{
				bool bShift = (i < visibleSegments.Length - 1);

				visibleSegments[i]			= (bShift) ? visibleSegments[i + 1] : null;
				visibleSegmentTypes[i]		= (bShift) ? visibleSegmentTypes[i + 1] : SegmentType.NONE;
				segmentIndices[i]			= (bShift) ? segmentIndices[i + 1] : new KeyValuePair<SegmentType, int>(SegmentType.NONE, -1);
				segmentsReversed[i]			= (bShift) ? segmentsReversed[i + 1] : false;

				// Tested on each slot after it has shifted, so any branching segment in the new
				// queue clears the flag.
				if (visibleSegmentTypes[i] == SegmentType.BRANCHING)
				{
					bCleanEndingFlag = false;
				}
			}

			// Run a check if the player's lane needs a direction change
			if (bWasReversed != segmentsReversed[0])
			{
				if (currentLane == (int)SegmentLane.LEFT)
				{
					currentLane = (int)SegmentLane.RIGHT;
				}
				else if (currentLane == (int)SegmentLane.RIGHT)
				{
					currentLane = (int)SegmentLane.LEFT;
				}
			}

			// Enable targeting
			if (visibleSegmentTypes[0] == SegmentType.SHOOTING)
			{
				// Shooting segments are entered on the middle lane; the HUD gets area 0 and the
				// current arrow type and count, and the shooting sky is applied.
				currentLane = (int)SegmentLane.MIDDLE;
				TargetManager.Instance.EnableTargets(true);
				skyBox.GetComponent<MeshRenderer>().material = skyShooting;
				Welderix.Util.MessageRouter.Instance.SendMessage(new PanelHUD.AreaUpdate(new Welderix.Util.Message.Header(), 0));
				TargetManager.ArrowType currentArrowType = TargetManager.getArrowType();
				int currentArrowCount = TargetManager.Instance.getNumArrows();
				Welderix.Util.MessageRouter.Instance.SendMessage(new PlayerPhysics.UpdateArrowMessage(new Welderix.Util.Message.Header(), currentArrowType, currentArrowCount));

				AudioManager.Instance.PlayAudio(AudioManager.SourceType.ENVIRONMENT, "enterShooting", false, 1f);
			}

			if (visibleSegmentTypes[0] == SegmentType.BRANCHING)
			{
				AudioManager.Instance.PlayAudio(AudioManager.SourceType.ENVIRONMENT, "enterBranching", false, 1f);
			}
			// Cleared only after a real shift; a buffer taking slot 0 keeps the previous value.
			nextSegmentReady = false;
		}
		else
		{
			visibleSegments[0] = bufferSegment;
			visibleSegmentTypes[0] = SegmentType.BUFFER;
		}

		// Acctions to take if the segment swaps in to a new state, but only if we were previously running
		switch (visibleSegmentTypes[0])
		{
			// The HUD shows the two district numbers the branch leads to.
			case SegmentType.BRANCHING:
				pickDistrict();
				_playerCamera.AttemptStateChange(PlayerCamera.CameraState.BRANCHING, false);
				Welderix.Util.MessageRouter.Instance.SendMessage(new PanelHUD.BranchUpdate(new Welderix.Util.Message.Header(), branchL, branchR));
				break;
			case SegmentType.RUNNING:
			case SegmentType.BUFFER:
				// The ground camera is skipped while the player is sliding.
				if (!_player.IsPhysicsStateFlagSet(PlayerPhysics.PhysicsStateFlags.Sliding))
				{
					_playerCamera.AttemptStateChange(PlayerCamera.CameraState.GROUND, false);
				}
				break;
		}

		// Shortcut for segment swaps
		if (bCleanEndingFlag)
		{
			// A buffer that was just moved into slot 0 is cleared without a refill, because its
			// following segments were spawned along with it; only a plain shift schedules
			// PrepareSegment.
			if (bufferSegment == null)
			{
				StartCoroutine("changeSplineDelay");
			}
			bufferSegment = null;
		}
	}
	
	/// <summary>
	/// Estimates where slot segmentIndex starts as the player's UnitDistance plus the full
	/// middle-lane lengths of the earlier slots, then places markers for each friend distance
	/// within that segment. A segment starting at 500 and 100 long puts a friend at 530 at spline
	/// time 0.3, or 0.7 if the segment is reversed.
	/// </summary>
	public void checkDistanceMarkers(int segmentIndex)
	{
		if (visibleSegments[segmentIndex] == null)
		{
			return;
		}

		float lengthAhead = 0f;
		for (int i = 0; i < segmentIndex; i++)
		{
			if (visibleSegments[i] != null)
			{
				lengthAhead += visibleSegments[i].Splines[(int)ObjectManager.SegmentLane.MIDDLE].Length;
			}
		}

		// Recomputed from the player's distance on every call, so earlier additions to
		// distanceSplineTrack do not build up across calls.
		distanceSplineTrack = _player.UnitDistance + lengthAhead;
		float prevSplineTrack = distanceSplineTrack;
		distanceSplineTrack += visibleSegments[segmentIndex].Splines[(int)ObjectManager.SegmentLane.MIDDLE].Length;

		float currSplineTime = 0;
		for (int j = distanceIndexTrack; j < _player.friendDistances.Count; ++j)
		{
			if (_player.friendDistances[j].distance > prevSplineTrack && _player.friendDistances[j].distance <= distanceSplineTrack)
			{
				currSplineTime = (_player.friendDistances[j].distance - prevSplineTrack) / visibleSegments[segmentIndex].Splines[(int)ObjectManager.SegmentLane.MIDDLE].Length;
				if (segmentsReversed[segmentIndex])
				{
					currSplineTime = 1.0f - currSplineTime;
				}
				// Branching and shooting segments get no markers, but their in-range friends still
				// advance distanceIndexTrack.
				if (visibleSegmentTypes[segmentIndex] != SegmentType.BRANCHING && visibleSegmentTypes[segmentIndex] != SegmentType.SHOOTING)
				{
					// A marker is placed on each outer lane, with the side offset swapped on
					// reversed segments.
					if (!segmentsReversed[segmentIndex])
					{
						SpawnDistanceMarker(visibleSegments[segmentIndex].Splines[(int)SegmentLane.LEFT].GetPositionOnSpline(currSplineTime), true);
						SpawnDistanceMarker(visibleSegments[segmentIndex].Splines[(int)SegmentLane.RIGHT].GetPositionOnSpline(currSplineTime), false);
					}
					else
					{
						SpawnDistanceMarker(visibleSegments[segmentIndex].Splines[(int)SegmentLane.LEFT].GetPositionOnSpline(currSplineTime), false);
						SpawnDistanceMarker(visibleSegments[segmentIndex].Splines[(int)SegmentLane.RIGHT].GetPositionOnSpline(currSplineTime), true);
					}
				}
				++distanceIndexTrack;
			}
		}
	}

	/// <summary>
	/// dir is a step of one lane, negated on reversed segments. The move is accepted when the
	/// closest point on the target lane is horizontally within range, and committed when it is also
	/// vertically close, the player is in the air at or above it, or forceMove is set. From MIDDLE
	/// on a reversed segment, dir +1 targets LEFT.
	/// </summary>
	public bool AttemptMove(int dir, bool forceMove = false)
	{
		// We have to account for animations to match where the player's animation is facing
		int nextSplineIndex;
		if (segmentsReversed[0])
		{
			nextSplineIndex = currentLane - dir;
		}
		else
		{
			nextSplineIndex = currentLane + dir;
		}

		// Invalid spline indicies shouldnt be used for checking
		if (nextSplineIndex < 0 ||
			nextSplineIndex > 2)
		{
			// Moves off either outer lane fail without animation or sound.
			return false;
		}

		// Determine the next spot on the spline we are checking against
		Spline currentSpline	= visibleSegments[0].Splines[currentLane];
		Spline nextSpline		= visibleSegments[0].Splines[nextSplineIndex];

		Vector3 currentPoint	= currentSpline.GetPositionOnSpline(_player.SplineTime);
		// The player moves to the nearest point on the target spline, which can have a different
		// spline time from the current one.
		float nextTime			= nextSpline.GetClosestPointParam(currentPoint, 4);
		Vector3 nextPoint		= nextSpline.GetPositionOnSpline(nextTime);

		Vector3 deltaVector		= currentPoint - nextPoint;
		bool bPassedXMin		= Mathf.Abs(deltaVector.x) < X_DISTANCE_THRESHOLD;
		bool bPassedYMin		= Mathf.Abs(deltaVector.y) <= Y_DISTANCE_THRESHOLD;
		bool bInAirJumpCase		= (deltaVector.y >= 0) && _player.isInAir;

		// The animation and sound play whenever the horizontal check passes, even if the vertical
		// check then fails and the method returns false.
		if (bPassedXMin || forceMove)
		{
			// Animate Here
			_player.GetComponent<PlayerAnimation>().Play_Switch(dir);
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_ACTION, "lanechange", false, 1f);

			if (bPassedYMin || bInAirJumpCase || forceMove)
			{
				_player.Spline = nextSpline;
				_player.SplineTime = nextTime;
				currentLane = nextSplineIndex;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Sets the lane directly with no distance checks; the player's spline time is left unchanged
	/// on the new spline.
	/// </summary>
	public void ForceLaneSwitch(int lane)
	{
		_player.Spline = visibleSegments[0].Splines[lane];
		currentLane = lane;
		_player.GetComponent<PlayerAnimation>().Play_Switch(lane);
		AudioManager.Instance.PlayAudio(AudioManager.SourceType.PLAYER_ACTION, "lanechange", false, 1f);
	}

	/// <summary>
	/// Called when a branch is queued, when it reaches slot 0 and when NextSegment makes it the
	/// current segment; PrepareSegment reads the area fields to choose where the player goes next.
	/// </summary>
	void pickDistrict()
	{
		// Each area branches to the other two. branchLeftArea and branchRightArea are area
		// indices, while branchL and branchR are the district numbers shown in the HUD.
		switch (currentArea)
		{
			case 1:
				branchLeftArea = 2;
				branchRightArea = 3;
				branchL = 5;
				branchR = 12;
				break;
			case 2:
				branchLeftArea = 1;
				branchRightArea = 3;
				branchL = 4;
				branchR = 12;
				break;
			case 3:
				branchLeftArea = 1;
				branchRightArea = 2;
				branchL = 4;
				branchR = 5;
				break;
			// Any area outside 1 to 3 sets all four to zero, and a branch then leads to area index
			// 0.
			default:
				branchLeftArea = 0;
				branchRightArea = 0;
				branchL = 0;
				branchR = 0;
				break;
		}
	}

	/// <summary>
	/// Outside the tutorial, applies the sky for currentArea when it differs from the one on the
	/// renderer, and then clears the HUD's branch display with zeros.
	/// </summary>
	void changeSkybox()
	{
		if (!spawnTutorialSegments)
		{
			switch (currentArea)
			{
				case 1:
					if (skyBox.GetComponent<MeshRenderer>().material != skyD4)
					{
						skyBox.GetComponent<MeshRenderer>().material = skyD4;
						Welderix.Util.MessageRouter.Instance.SendMessage(new PanelHUD.BranchUpdate(new Welderix.Util.Message.Header(), 0, 0));
					}
					break;
				case 2:
					if (skyBox.GetComponent<MeshRenderer>().material != skyD5)
					{
						skyBox.GetComponent<MeshRenderer>().material = skyD5;
						Welderix.Util.MessageRouter.Instance.SendMessage(new PanelHUD.BranchUpdate(new Welderix.Util.Message.Header(), 0, 0));
					}
					break;
				case 3:
					if (skyBox.GetComponent<MeshRenderer>().material != skyD12)
					{
						skyBox.GetComponent<MeshRenderer>().material = skyD12;
						Welderix.Util.MessageRouter.Instance.SendMessage(new PanelHUD.BranchUpdate(new Welderix.Util.Message.Header(), 0, 0));
					}
					break;
			}
		}
	}

	/// <summary>
	/// Outside the tutorial, announces district 4, 5 or 12 for areas 1, 2 and 3 and plays the
	/// matching sound; other area values do nothing.
	/// </summary>
	void enterDistrict()
	{
		if (!spawnTutorialSegments)
		{
			switch (currentArea)
			{
				case 1:
					Welderix.Util.MessageRouter.Instance.SendMessage(new PanelHUD.AreaUpdate(new Welderix.Util.Message.Header(), 4));
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.ENVIRONMENT, "enter4", false, 1f);
					break;
				case 2:
					Welderix.Util.MessageRouter.Instance.SendMessage(new PanelHUD.AreaUpdate(new Welderix.Util.Message.Header(), 5));
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.ENVIRONMENT, "enter5", false, 1f);
					break;
				case 3:
					Welderix.Util.MessageRouter.Instance.SendMessage(new PanelHUD.AreaUpdate(new Welderix.Util.Message.Header(), 12));
					AudioManager.Instance.PlayAudio(AudioManager.SourceType.ENVIRONMENT, "enter12", false, 1f);
					break;
			}
		}
	}
	/// <summary>
	/// Tutorial objects live in the no-district row; type picks the column. The first inactive
	/// object is spawned and returned, or null when all are in use.
	/// </summary>
	public LevelObject SpawnTutorialObject(Vector3 pos, int type)
	{
		LevelObject[] objs = tutorialObjs[NUM_DISTRICTS, type].ToArray(); // Base objects have a default int value to treat them as endless mode content
		for (int i = 0; i < objs.Length; i++)
		{
			if (!objs[i].Active)
			{
				objs[i].Spawn(pos, Quaternion.identity);
				return objs[i];
			}
		}
		Debug.LogError("Not enough tutorial objects to spawn!");
		return null;
	}
	/// <summary>
	/// Markers are placed 2.5 to the chosen side and 3.5 above the spline point, using the first
	/// inactive marker of the single pool column.
	/// </summary>
	public LevelObject SpawnDistanceMarker(Vector3 pos, bool isLeft)
	{
		LevelObject[] objs = distanceMarkerObjs[NUM_DISTRICTS, 0].ToArray();
		if (isLeft)
			pos.x -= 2.5f;
		else
			pos.x += 2.5f;
		pos.y += 3.5f;
		
		for (int i = 0; i < objs.Length; i++)
		{
			if (!objs[i].Active)
			{
				objs[i].Spawn(pos, Quaternion.identity);
				return objs[i];
			}
		}
		Debug.LogError("Not enough Distance Markers to spawn!");
		return null;
	}
	/// <summary>
	/// Only column 0 of the no-district row is used.
	/// </summary>
	public LevelObject SpawnTarget(Vector3 pos)
	{
		LevelObject[] objs = targetObjs[NUM_DISTRICTS, 0].ToArray();
		for (int i = 0; i < objs.Length; i++)
		{
			if (!objs[i].Active)
			{
				objs[i].Spawn(pos, Quaternion.identity);
				return objs[i];
			}
		}
		Debug.LogError("Not enough targets to spawn!");
		return null;
	}
	public LevelObject SpawnTargetStand(Vector3 pos)
	{
		LevelObject[] objs = targetStandObjs[NUM_DISTRICTS, 0].ToArray();
		for (int i = 0; i < objs.Length; i++)
		{
			if (!objs[i].Active)
			{
				objs[i].Spawn(pos, Quaternion.identity);
				return objs[i];
			}
		}
		Debug.LogError("Not enough target stands to spawn!");
		return null;
	}
	/// <summary>
	/// Picks uniformly from every pooled powerup and spawns it without checking whether it is
	/// already active; nothing is returned.
	/// </summary>
	public void SpawnPowerup(Vector3 pos)
	{
		if (powerupObjs.Count <= 0)
		{
			Debug.Log("Not enough powerups to spawn");
			return;
		}
		LevelObject powerup = powerupObjs[RoboRandom.Range(0, powerupObjs.Count)];
		powerup.Spawn(pos, Quaternion.identity);
	}
	/// <summary>
	/// Outside the tutorial, spawns a bronze, silver or gold spark by distance, or every Nth call a
	/// material, using the first inactive object of that kind. Weights rise linearly from a start
	/// to an end distance and are capped at the end weight; with a silver range of 1000 to 3000 and
	/// a distance of 3000, the factor is 1 and the silver weight equals its end value.
	/// </summary>
	public LevelObject SpawnCollectible(Vector3 pos)
	{
		// no spark spawning in tut mode, i shouldnt have used this for trigger boxes lul
		if (spawnTutorialSegments)
		{
			return null;
		}
		LevelObject[] objs = null;
		SpawnTracker++;
		Collectible.CollectibleType spawnType = Collectible.CollectibleType.SPARK_BRONZE;

		// Determine what spawn probability we should use based on distance traveled
		float silverWeight = 0.0f;
		float goldWeight = 0.0f;

		int dist = _player.getDistance() + SpawnSparkDistanceAdjust;
		
		if (dist > LiveTuning.LT_SPAWN_GOLD_DISTANCE_START)
		{
			float distFactor = 1.0f - (LiveTuning.LT_SPAWN_GOLD_DISTANCE_END - dist) / (LiveTuning.LT_SPAWN_GOLD_DISTANCE_END - LiveTuning.LT_SPAWN_GOLD_DISTANCE_START);
			goldWeight = LiveTuning.LT_SPAWN_GOLD_WEIGHT_START + distFactor * (LiveTuning.LT_SPAWN_GOLD_WEIGHT_END - LiveTuning.LT_SPAWN_GOLD_WEIGHT_START);
			if (goldWeight >= LiveTuning.LT_SPAWN_GOLD_WEIGHT_END)
			{
				goldWeight = LiveTuning.LT_SPAWN_GOLD_WEIGHT_END;
			}
		}

		// The spark roll happens only inside this block, so below the silver start distance every
		// spark is bronze even if a gold weight was set.
		if (dist > LiveTuning.LT_SPAWN_SILVER_DISTANCE_START)
		{
			float distFactor = 1.0f - (LiveTuning.LT_SPAWN_SILVER_DISTANCE_END - dist) / (LiveTuning.LT_SPAWN_SILVER_DISTANCE_END - LiveTuning.LT_SPAWN_SILVER_DISTANCE_START);
			silverWeight = LiveTuning.LT_SPAWN_SILVER_WEIGHT_START + distFactor * (LiveTuning.LT_SPAWN_SILVER_WEIGHT_END - LiveTuning.LT_SPAWN_SILVER_WEIGHT_START);
			if (silverWeight >= LiveTuning.LT_SPAWN_SILVER_WEIGHT_END)
			{
				silverWeight = LiveTuning.LT_SPAWN_SILVER_WEIGHT_END;
			}

			// With a gold weight of 0.1 and a silver weight of 0.2, a roll of 0.05 gives gold,
			// 0.25 gives silver and 0.5 stays bronze.
			float rand = RoboRandom.Range(0.0f, 1.0f);
			if (rand < goldWeight)
			{
				spawnType = Collectible.CollectibleType.SPARK_GOLD;
			}
			else if (rand < goldWeight + silverWeight)
			{
				spawnType = Collectible.CollectibleType.SPARK_SILVER;
			}
		}

		// See if we roll for crafting!  Roll every nth element, simulate the same material get.
		// Material spawn probability is based on tuning file.

		if (SpawnTracker %LiveTuning.LT_SPAWN_MATERIAL == 0)
		{
			spawnType = GetRandMaterial();
		}

		switch (spawnType)
		{
			case Collectible.CollectibleType.SPARK_BRONZE:
				// Collectible variations index the shared row in the order bronze, silver, gold,
				// then the nine materials, which matches the 12 variations
				// allocated at load time.
				objs = collectibleObjs[NUM_DISTRICTS, 0].ToArray();
				break;
			case Collectible.CollectibleType.SPARK_SILVER:
				objs = collectibleObjs[NUM_DISTRICTS, 1].ToArray();
				break;
			case Collectible.CollectibleType.SPARK_GOLD:
				objs = collectibleObjs[NUM_DISTRICTS, 2].ToArray();
				break;
			case Collectible.CollectibleType.MATERIAL_BREAD:
				objs = collectibleObjs[NUM_DISTRICTS, 3].ToArray();
				break;
			case Collectible.CollectibleType.MATERIAL_WOOD:
				objs = collectibleObjs[NUM_DISTRICTS, 4].ToArray();
				break;
			case Collectible.CollectibleType.MATERIAL_METAL:
				objs = collectibleObjs[NUM_DISTRICTS, 5].ToArray();
				break;
			case Collectible.CollectibleType.MATERIAL_NET:
				objs = collectibleObjs[NUM_DISTRICTS, 6].ToArray();
				break;
			case Collectible.CollectibleType.MATERIAL_SOLENOID:
				objs = collectibleObjs[NUM_DISTRICTS, 7].ToArray();
				break;
			case Collectible.CollectibleType.MATERIAL_COAL:
				objs = collectibleObjs[NUM_DISTRICTS, 8].ToArray();
				break;
			case Collectible.CollectibleType.MATERIAL_PRIMROSE:
				objs = collectibleObjs[NUM_DISTRICTS, 9].ToArray();
				break;
			case Collectible.CollectibleType.MATERIAL_RUE:
				objs = collectibleObjs[NUM_DISTRICTS, 10].ToArray();
				break;
			case Collectible.CollectibleType.MATERIAL_KATNISS:
				objs = collectibleObjs[NUM_DISTRICTS, 11].ToArray();
				break;
			// Unmapped types spawn nothing.
			default:
				return null;
		}

		// Searched in pool order, so the first inactive object is reused.
		for (int i = 0; i < objs.Length; i++)
		{
			if (!objs[i].Active)
			{
				objs[i].Spawn(pos, Quaternion.identity);
				return objs[i];
			}
		}
		Debug.LogError("Not enough " + spawnType + " to spawn!");
		return null;
	}

	/// <summary>
	/// Common and uncommon materials depend on currentArea; the three rare ones are picked
	/// uniformly by rarePick, which is drawn on every call. With percents 60, 30 and 10, a roll
	/// below 60 is common, below 90 uncommon and otherwise rare. An area outside 1 to 3 leaves
	/// bread for common and uncommon rolls.
	/// </summary>
	public Collectible.CollectibleType GetRandMaterial()
	{
		Collectible.CollectibleType spawnType = Collectible.CollectibleType.MATERIAL_BREAD;



		int rarePick = RoboRandom.Range(0, 3);
		// rarityRoll is drawn across the sum of the three percents, so they act as relative weights and
		// need not add to 100. Common and uncommon materials depend on currentArea; rare ones are
		// picked uniformly by rarePick.
		float rarityRoll = RoboRandom.Range(0.0f, (LiveTuning.LT_SPAWN_COMMON_PERCENT + LiveTuning.LT_SPAWN_UNCOMMON_PERCENT + LiveTuning.LT_SPAWN_RARE_PERCENT));
		if (rarityRoll < LiveTuning.LT_SPAWN_COMMON_PERCENT)
		{
			switch (currentArea)
			{
				case 1:
					spawnType = Collectible.CollectibleType.MATERIAL_BREAD;
					break;
				case 2:
					spawnType = Collectible.CollectibleType.MATERIAL_METAL;
					break;
				case 3:
					spawnType = Collectible.CollectibleType.MATERIAL_WOOD;
					break;

			}
		}
		else if (rarityRoll < LiveTuning.LT_SPAWN_COMMON_PERCENT + LiveTuning.LT_SPAWN_UNCOMMON_PERCENT)
		{
			switch (currentArea)
			{
				case 1:
					spawnType = Collectible.CollectibleType.MATERIAL_NET;
					break;
				case 2:
					spawnType = Collectible.CollectibleType.MATERIAL_SOLENOID;
					break;
				case 3:
					spawnType = Collectible.CollectibleType.MATERIAL_COAL;
					break;
			}
		}
		else
		{
			switch (rarePick)
			{
				case 0:
					spawnType = Collectible.CollectibleType.MATERIAL_RUE;
					break;
				case 1:
					spawnType = Collectible.CollectibleType.MATERIAL_PRIMROSE;
					break;
				case 2:
					spawnType = Collectible.CollectibleType.MATERIAL_KATNISS;
					break;
			}
		}

		return spawnType;
	}

	/// <summary>
	/// A slide-break action grants one random material directly through a message, with no
	/// collectible object spawned; any unmapped result stays Bread.
	/// </summary>
	private void OnMessage_PlayerAction(PlayerPhysics.PlayerActionMessage msg)
	{
		if (msg.Action == PlayerPhysics.ActionType.SLIDE_BREAK)
		{
			Collectible.CollectibleType mat = GetRandMaterial();
			Craft.MaterialType matType = Craft.MaterialType.Bread;
			if (mat == Collectible.CollectibleType.MATERIAL_BREAD)
			{
				matType = Craft.MaterialType.Bread;
			}
			else if (mat == Collectible.CollectibleType.MATERIAL_WOOD)
			{
				matType = Craft.MaterialType.Wood;
			}
			else if (mat == Collectible.CollectibleType.MATERIAL_METAL)
			{
				matType = Craft.MaterialType.Metal;
			}
			else if (mat == Collectible.CollectibleType.MATERIAL_NET)
			{
				matType = Craft.MaterialType.Net;
			}
			else if (mat == Collectible.CollectibleType.MATERIAL_SOLENOID)
			{
				matType = Craft.MaterialType.Solenoid;
			}
			else if (mat == Collectible.CollectibleType.MATERIAL_COAL)
			{
				matType = Craft.MaterialType.Coal;
			}
			else if (mat == Collectible.CollectibleType.MATERIAL_KATNISS)
			{
				matType = Craft.MaterialType.Katniss;
			}
			else if (mat == Collectible.CollectibleType.MATERIAL_PRIMROSE)
			{
				matType = Craft.MaterialType.Primrose;
			}
			else if (mat == Collectible.CollectibleType.MATERIAL_RUE)
			{
				matType = Craft.MaterialType.Rue;
			}

			MessageRouter.Instance.SendMessage(new PlayerPhysics.CollectMaterialMessage(new Welderix.Util.Message.Header(), matType, 1));
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.MATERIAL, "collectBonus", false, 1f);
		}
	}
	// Grab both district variation and base district object lists
	LevelObject[] GetCurrentLevelObjects(int district, int variant, ref List<LevelObject>[,] objTypeList)
	{
		// Grab both objects lists
		List<LevelObject> specificObjs = null;
		// Merges the district's own objects, placed first, with the no-district objects for the
		// same variant. district is 1-based, so area 2 reads row 1. Two district objects and three
		// shared ones give a five-entry array with the district's first; null comes back when both
		// cells are empty.
		List<LevelObject> endlessObjs = objTypeList[NUM_DISTRICTS, variant];
		LevelObject[] currLevelObjs = null;

		int totalToTest = (endlessObjs != null) ? endlessObjs.Count : 0;
		// Only districts 1 to NUM_DISTRICTS have their own row; any other value uses the shared
		// row alone.
		bool isValidDistrict = (district > 0 && district <= NUM_DISTRICTS);
		bool bDistrictObjectsFound = true;

		// If we are passed a valid district number, then get those objects and store them in place
		if (isValidDistrict && bDistrictObjectsFound)
		{
			specificObjs = objTypeList[district-1, variant];
			bDistrictObjectsFound = (specificObjs != null);
			if (bDistrictObjectsFound)
			{
				totalToTest += specificObjs.Count;
			}
		}

		// Merge the lists depending on if they exist
		if (totalToTest > 0)
		{
			currLevelObjs = new LevelObject[totalToTest];
			int numCopied = 0;

			// District specific objects are copied first
			if (isValidDistrict && bDistrictObjectsFound)
			{
				Array.Copy(specificObjs.ToArray(), 0, currLevelObjs, numCopied, specificObjs.Count);
				numCopied = specificObjs.Count;
			}
			// Copy the base district objects to our master list. These dont exist sometimes
			if (endlessObjs != null)
			{
				Array.Copy(endlessObjs.ToArray(), 0, currLevelObjs, numCopied, endlessObjs.Count);
			}
		}

		return currLevelObjs;
	}
	// Sending object type and position
	public LevelObject SpawnObstacle(ObstacleType type, Vector3 pos, Quaternion rot)
	{
		// If we are tutorial mode, trick the spawning instead with tutorial objects
		if (spawnTutorialSegments)
		{
			// In the tutorial the obstacle type is ignored and the tutorial column is chosen by
			// segmentCount: below 3 gives 0, 3 and 4 give 1, 5 gives 2, and 6 or more gives 3.
			int tutVar = 0;
			// 0 - Spawn LOCAL INTRO OBJECTS
			if (segmentCount < 3)
			{
				tutVar = 0; // do nothing
			}
			else if (segmentCount < 5)
			{
				tutVar = 1; // A bottom jump
			}
			else if (segmentCount < 6)
			{
				tutVar = 2; // A top slide
			}
			else
			{
				tutVar = 3; // Intro the powerup obstacle
			}
			
			// At the last tutorial segment, tutorial spawning ends and the next
			// DetermineNextSegmentTypes pass is made to queue a branching segment without
			// powerups; this call still returns a tutorial object.
			if (segmentCount == numTutorialSegments && spawnTutorialSegments)
			{
				debugSegmentSet = true;
				debugPowerUpSet = false;
				debugSegmentType = SegmentType.BRANCHING;
				spawnTutorialSegments = false;
			}
			return SpawnTutorialObject(pos, tutVar);
		}
		// Collect all the base object variations and merge them into an array
		LevelObject[] objs = null;
		LevelObject obj = null;

		// The area value is passed as the 1-based district, so areas 1 to 3 read district rows 0
		// to 2.
		int currLevelForSpawn = currentArea;

		switch (type)
		{
			case ObstacleType.HAZARD_JUMP_1:			objs = GetCurrentLevelObjects(currLevelForSpawn, 0,  ref hazardJumpObjs);		break;
			case ObstacleType.HAZARD_JUMP_2:			objs = GetCurrentLevelObjects(currLevelForSpawn, 1,  ref hazardJumpObjs);		break;
			case ObstacleType.HAZARD_JUMP_3:			objs = GetCurrentLevelObjects(currLevelForSpawn, 2,  ref hazardJumpObjs);		break;
			case ObstacleType.HAZARD_JUMP_SLIDE_1:		objs = GetCurrentLevelObjects(currLevelForSpawn, 0,  ref hazardJumpSlideObjs);	break;
			case ObstacleType.HAZARD_JUMP_SLIDE_2:		objs = GetCurrentLevelObjects(currLevelForSpawn, 1,  ref hazardJumpSlideObjs);	break;
			case ObstacleType.HAZARD_JUMP_SLIDE_3:		objs = GetCurrentLevelObjects(currLevelForSpawn, 2,  ref hazardJumpSlideObjs);  break;
			case ObstacleType.HAZARD_NO_JUMP_1:			objs = GetCurrentLevelObjects(currLevelForSpawn, 0,  ref hazardNoJumpObjs);		break;
			case ObstacleType.HAZARD_NO_JUMP_2:			objs = GetCurrentLevelObjects(currLevelForSpawn, 1,  ref hazardNoJumpObjs);		break;
			case ObstacleType.HAZARD_NO_JUMP_3:			objs = GetCurrentLevelObjects(currLevelForSpawn, 2,  ref hazardNoJumpObjs);		break;
			case ObstacleType.HAZARD_SLIDE_1:			objs = GetCurrentLevelObjects(currLevelForSpawn, 0,  ref hazardSlideObjs);		break;
			case ObstacleType.HAZARD_SLIDE_2:			objs = GetCurrentLevelObjects(currLevelForSpawn, 1,  ref hazardSlideObjs);		break;
			case ObstacleType.HAZARD_SLIDE_3:			objs = GetCurrentLevelObjects(currLevelForSpawn, 2,  ref hazardSlideObjs);		break;
			case ObstacleType.HAZARD_LANE_1:			objs = GetCurrentLevelObjects(currLevelForSpawn, 0,  ref hazardLaneObjs);		break;
			case ObstacleType.HAZARD_LANE_2:			objs = GetCurrentLevelObjects(currLevelForSpawn, 1,  ref hazardLaneObjs);		break;
			case ObstacleType.BREAKABLE_1:				objs = GetCurrentLevelObjects(currLevelForSpawn, 0,  ref breakableObjs);		break;
			case ObstacleType.BREAKABLE_2:				objs = GetCurrentLevelObjects(currLevelForSpawn, 1,  ref breakableObjs);		break;
			case ObstacleType.BREAKABLE_3:				objs = GetCurrentLevelObjects(currLevelForSpawn, 2,  ref breakableObjs);		break;

			default: return null;
		}

		if (objs == null)
		{
			return null;
		}

		// Pool indices from RoboRandom, shuffled, are tried in turn, so the object chosen from the
		// pool varies from one spawn to the next; the first inactive one is spawned.
		int[] testedGameObjIndices = RoboRandom.SampleRemove(objs.Length, objs.Length, false);
		RoboRandom.Shuffle(testedGameObjIndices);

		for (int i = 0; i < testedGameObjIndices.Length; i++)
		{
			obj = objs[testedGameObjIndices[i]];
			if (!obj.Active)
			{
				obj.Spawn(pos, rot);
				return obj;
			}
		}
		Debug.LogError("Not enough " + type + " to spawn!");
		return null;
	}
	#endregion
}
