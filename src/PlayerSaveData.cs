/*
 * Keeps one player's persistent progress in memory: coins, district, best and lifetime stats,
 * tutorial flags, an inventory of counts, crafting state and achievement flags. Gameplay code
 * changes it through methods such as AddCoins, AddMaterial, AddArrows, IncreaseAttribute and
 * updateScoreData, and several of them push achievement progress to AchievementManager. PackObject
 * flattens the fields into a string-keyed dictionary, and Save turns that into MiniJSON text,
 * writes it to a local file and, when the player is logged in, sends it to the online profile.
 * Load reads the local file back, and LoadFromCloudString takes text already fetched elsewhere;
 * both go through UnpackObject, which only overwrites fields whose keys are present.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;

/// <summary>
/// Each instance starts from SetDefaults. Later loads overlay the saved keys on those defaults, so
/// a save missing a key keeps the default value for it.
/// </summary>
public class PlayerSaveData {
	
	/// <summary>
	/// Both SaveStringToBinary and LoadFromLocalBinary join this name to
	/// Application.persistentDataPath, so each device holds one save file.
	/// </summary>
	private const string SAVE_FILE_NAME = "save";
	
	/// <summary>
	/// Caps the attribute level that IncreaseAttribute stores as an inventory count. It raises a
	/// level only while the count is below 5.
	/// </summary>
	private const int MAX_ATTRIB_LEVEL		= 5;
	/// <summary>
	/// The balance set by both SetDefaults and ResetData.
	/// </summary>
	private const int COIN_START_AMOUNT		= 1000;

	/// <summary>
	/// PackObject stores this with DateTime.ToString(), and UnpackObject reads it back with
	/// DateTime.Parse.
	/// </summary>
	private DateTime _timeStampCreation;
	/// <summary>
	/// An empty string means no owner is stored yet. SetOwner and Compare only react when this is
	/// non-empty and differs from another id.
	/// </summary>
	private string _fbOwner = string.Empty;
	private int _coins;
	/// <summary>
	/// -1 marks "not chosen". GetDistrict checks for any negative value before returning it.
	/// </summary>
	private int _district;
	private bool _bIsMale;

	/// <summary>
	/// Per-run records. updateScoreData raises them only when a run beats them, and
	/// ClearAllAcheivementData or the reset paths set them back to zero.
	/// </summary>
	private int _bestDistance;
	private int _bestSparks;
	private int _bestSparkAmt;
	private int _bestScore;
	private int _bestScoreFreeRun;
	/// <summary>
	/// Counts up one per AddGamesFreeArrowCount call until ResetGamesFreeArrowCount zeroes it. It
	/// is saved and restored like the other ints.
	/// </summary>
	private int _gamesUntilFreeArrows;

	/// <summary>
	/// Every tutorial flag starts true in SetDefaults, and ResetData leaves them unchanged.
	/// PackObject and UnpackObject each map every flag to its own key.
	/// </summary>
	private bool _tutorialWelcome;
	private bool _tutorialRunning;
	private bool _tutorialShooting;
	private bool _tutorialStumbleBees;
	private bool _tutorialShield;
	private bool _tutorialMagnet;
	private bool _tutorialSpeedBurst;
	private bool _tutorialMultiplier;
	private bool _tutorialBranching;
	private bool _tutorialSpinMiniGame;
	
	private bool _tutorialCreateMatch;
	
	private bool _tutorialArrowCraft;
	private bool _tutorialArrowCraftForce;
	private bool _tutorialArrowCraftBuyNow;
	private bool _tutorialArrowCraftFinished;
	
	private bool _tutorialAttributeCraft;
	private bool _tutorialAttributeCraftForce;
	private bool _tutorialAttributeCraftBuyNow;
	private bool _tutorialAttributeCraftFinished;
	
	private bool _loginFBCoinBonus;
	
	/// <summary>
	/// Holds counts for every material, attribute and arrow enum member, keyed by the enum's
	/// runtime type name, a dash and the member name. For a nested enum the .NET type name uses
	/// '+', so a material key looks like "Craft+MaterialType-Wood".
	/// </summary>
	private Dictionary<string, int> _inventory;
	
	/// <summary>
	/// Crafting start or finish times per item. UnpackObject rebuilds the keys from their enum
	/// names with Enum.Parse and the values with DateTime.Parse.
	/// </summary>
	private Dictionary<TargetManager.ArrowType, DateTime> _arrowCrafting;
	private Dictionary<PlayerPhysics.AttributeType, DateTime> _attribCrafting;

	/// <summary>
	/// AddToCraftHistory, IncreaseAttribute and AddArrows only append a blueprint that
	/// List.Contains does not already find, so the list holds no duplicates by Equals.
	/// </summary>
	private List<Craft.Blueprint> _craftHistory;

	private List<TargetManager.ArrowType> _arrowReady;
	private List<PlayerPhysics.AttributeType> _attribReady;
	
	/// <summary>
	/// The reset paths make these flag arrays three long, except the two match arrays, which are
	/// five long. UnpackObject instead sizes each array to the saved list, so a save can change
	/// their lengths.
	/// </summary>
	private bool[] _ach_Single_Score		= new bool[3];
	private bool[] _ach_Single_Spark		= new bool[3];
	private bool[] _ach_Single_Distance		= new bool[3];
	
	private bool[] _ach_Total_Score			= new bool[3];
	private bool[] _ach_Total_Spark			= new bool[3];
	private bool[] _ach_Total_Distance		= new bool[3];
	private bool[] _ach_Total_Target		= new bool[3];
	private bool[] _ach_Total_Materials		= new bool[3];
	private bool[] _ach_Total_Craft_Arrows	= new bool[3];
	private bool[] _ach_Total_Craft_Attribute = new bool[3];
	private bool[] _ach_Total_Match			= new bool[5];
	private bool[] _ach_Total_Match_Win		= new bool[5];
	
	/// <summary>
	/// Lifetime totals. UpdateAllAchievements divides them by the LiveTuning thresholds to report
	/// fractional progress.
	/// </summary>
	private int _total_Score 				= 0;
	private int _total_Spark 				= 0;
	private int _total_Distance 			= 0;
	private int _total_Target 				= 0;
	private int _total_Match 				= 0;
	private int _total_Match_Win 			= 0;
	private int _total_Materials 			= 0;
	private int _total_Craft_Arrows 		= 0;
	private int _total_Craft_Attribute 		= 0;
	
	/// <summary>
	/// Static, so it switches inventory logging on or off for every instance at once.
	/// </summary>
	public static bool bDebugSaveData 		= false;
	
	/// <summary>
	/// Per-run material counters. AddMaterial raises them, updateScoreData sums them into
	/// _total_Materials, and ResetCollectedMaterialCount or printMaterialDebug(true) zeroes them.
	/// They are never saved.
	/// </summary>
	private int debugKatnissCollect;
	private int debugPrimroseCollect;
	private int debugRueCollect;
	private int debugDaisyCollect;
	private int debugDandelionCollect;
	private int debugWoodCollect;
	private int debugBreadCollect;
	private int debugMetalCollect;
	private int debugNetCollect;
	private int debugSolenoidCollect;
	private int debugCoalCollect;
	
	
	/// <summary>
	/// Stamps the creation time before SetDefaults. SetDefaults does not touch the timestamp, so
	/// the stamp survives.
	/// </summary>
	public PlayerSaveData() {
		_timeStampCreation = DateTime.UtcNow;
		SetDefaults();
	}

	// events
	public static event Action CoinsUpdatedEvent;
	/// <summary>
	/// These events are static, so one handler hears changes from every instance. AddArrows raises
	/// all three arrow events together, whatever arrow type was added.
	/// </summary>
	public static event Action RueArrowsUpdatedEvent;
	public static event Action PrimroseArrowsUpdatedEvent;
	public static event Action KatnissArrowsUpdatedEvent;

	/// <summary>
	/// These properties return the live collections, not copies. Callers that add or remove entries
	/// change what the next Save writes.
	/// </summary>
	public Dictionary<TargetManager.ArrowType, DateTime> ArrowCrafting {
		get { return _arrowCrafting; }
	}
	public Dictionary<PlayerPhysics.AttributeType, DateTime> AttribCrafting {
		get { return _attribCrafting; }
	}
	public List<TargetManager.ArrowType> ArrowReady {
		get { return _arrowReady; }
	}
	public List<PlayerPhysics.AttributeType> AttribReady {
		get { return _attribReady; }
	}		
	
	// -- Tutorial Tracking
	public bool TutorialWelcome {
		get { return _tutorialWelcome; }
		set { _tutorialWelcome = value; }
	}
	public bool TutorialRunning {
		get { return _tutorialRunning; }
		set { _tutorialRunning = value; }
	}
	public bool TutorialShooting {
		get { return _tutorialShooting; }
		set { _tutorialShooting = value; }
	}
	public bool TutorialStumbleBees {
		get { return _tutorialStumbleBees; }
		set { _tutorialStumbleBees = value; }
	}
	public bool TutorialShield {
		get { return _tutorialShield; }
		set { _tutorialShield = value; }
	}
	public bool TutorialMagnet {
		get { return _tutorialMagnet; }
		set { _tutorialMagnet = value; }
	}
	public bool TutorialSpeedBurst {
		get { return _tutorialSpeedBurst; }
		set { _tutorialSpeedBurst = value; }
	}
	public bool TutorialMultiplier {
		get { return _tutorialMultiplier; }
		set { _tutorialMultiplier = value; }
	}
	public bool TutorialBranching {
		get { return _tutorialBranching; }
		set { _tutorialBranching = value; }
	}
	public bool TutorialSpinMiniGame {
		get { return _tutorialSpinMiniGame; }
		set { _tutorialSpinMiniGame = value; }
	}
	
	public bool TutorialCreateMatch	{
		get { return _tutorialCreateMatch; }
		set { _tutorialCreateMatch = value; }
	}
	
	public bool TutorialArrowCraft {
		get { return _tutorialArrowCraft; }
		set { _tutorialArrowCraft = value; }
	}
	public bool TutorialArrowCraftForce {
		get { return _tutorialArrowCraftForce; }
		set { _tutorialArrowCraftForce = value; }
	}
	public bool TutorialArrowCraftBuyNow {
		get { return _tutorialArrowCraftBuyNow; }
		set { _tutorialArrowCraftBuyNow = value; }
	}
	public bool TutorialArrowCraftFinished {
		get { return _tutorialArrowCraftFinished; }
		set { _tutorialArrowCraftFinished = value; }
	}
	
	public bool TutorialAttributeCraft {
		get { return _tutorialAttributeCraft; }
		set { _tutorialAttributeCraft = value; }
	}
	public bool TutorialAttributeCraftForce {
		get { return _tutorialAttributeCraftForce; }
		set { _tutorialAttributeCraftForce = value; }
	}
	public bool TutorialAttributeCraftBuyNow {
		get { return _tutorialAttributeCraftBuyNow; }
		set { _tutorialAttributeCraftBuyNow = value; }
	}
	public bool TutorialAttributeCraftFinished {
		get { return _tutorialAttributeCraftFinished; }
		set { _tutorialAttributeCraftFinished = value; }
	}
	
	public bool LoginFBCoinBonus {
		get { return _loginFBCoinBonus; }
		set { _loginFBCoinBonus = value; }
	}
	
	public bool IsCharacterMale {
		get {
			return true;
		}
		set {
			_bIsMale = true;
		}
	}
	
	/// <summary>
	/// Read-only views. The values change only through updateScoreData, UnpackObject and the reset
	/// methods.
	/// </summary>
	public int BestScore {
		get { return _bestScore; }
	}
	public int BestScoreFreeRun {
		get { return _bestScoreFreeRun; }
	}
	public int BestDistance {
		get { return _bestDistance; }
	}
	public int GamesUntilFreeArrows {
		get { return _gamesUntilFreeArrows; }
	}

	/// <summary>
	/// Builds a fresh state: new inventory, empty collections, every tutorial flag true, zeroed
	/// stats and the -1 district. NukeSaveData calls it too, so anything added here also resets
	/// there.
	/// </summary>
	private void SetDefaults() {
		InitInventory();
		
		_fbOwner = string.Empty;
		_coins = COIN_START_AMOUNT;
		_arrowCrafting = new Dictionary<TargetManager.ArrowType, DateTime>();
		_attribCrafting = new Dictionary<PlayerPhysics.AttributeType, DateTime>();
		_craftHistory = new List<Craft.Blueprint>();
		_arrowReady = new List<TargetManager.ArrowType>();
		_attribReady = new List<PlayerPhysics.AttributeType>();

		_tutorialWelcome = true;
		_tutorialRunning = true;
		_tutorialShooting = true;
		_tutorialStumbleBees = true;
		_tutorialMagnet = true;
		_tutorialShield = true;
		_tutorialSpeedBurst = true;
		_tutorialMultiplier = true;
		_tutorialBranching = true;
		_tutorialSpinMiniGame = true;
		_tutorialCreateMatch = true;
		_tutorialArrowCraft = true;
		_tutorialArrowCraftForce = true;
		_tutorialArrowCraftBuyNow = true;
		_tutorialArrowCraftFinished = true;
		_tutorialAttributeCraft = true;
		_tutorialAttributeCraftForce = true;
		_tutorialAttributeCraftBuyNow = true;
		_tutorialAttributeCraftFinished = true;
		
		_loginFBCoinBonus = false;
		
		_ach_Single_Score		= new bool[3];
		_ach_Single_Spark		= new bool[3];
		_ach_Single_Distance	= new bool[3];
		
		_ach_Total_Score		= new bool[3];
		_ach_Total_Spark		= new bool[3];
		_ach_Total_Distance		= new bool[3];
		_ach_Total_Target		= new bool[3];
		_ach_Total_Materials	= new bool[3];
		_ach_Total_Craft_Arrows = new bool[3];
		_ach_Total_Craft_Attribute = new bool[3];
		_ach_Total_Match		= new bool[5];
		_ach_Total_Match_Win	= new bool[5];
		
		_total_Score 			= 0;
		_total_Spark 			= 0;
		_total_Distance 		= 0;
		_total_Target 			= 0;
		_total_Match 			= 0;
		_total_Match_Win 		= 0;
		_total_Materials 		= 0;
		_total_Craft_Arrows 	= 0;
		_total_Craft_Attribute 	= 0;

		_bestScore = 0;
		_bestDistance = 0;
		_bestSparks = 0;
		_bestSparkAmt = 0;
		_bestScoreFreeRun = 0;
		_gamesUntilFreeArrows = 0;
		_bIsMale = false;
		_district = -1;
	}
	
	/// <summary>
	/// Used when SetOwner detects a different owner. Unlike SetDefaults it stamps a new creation
	/// time and leaves the tutorial flags and _bIsMale as they were.
	/// </summary>
	private void ResetData() {
		_timeStampCreation = DateTime.UtcNow;
		InitInventory();
		
		_fbOwner = string.Empty;
		_coins = COIN_START_AMOUNT;
		_arrowCrafting = new Dictionary<TargetManager.ArrowType, DateTime>();
		_attribCrafting = new Dictionary<PlayerPhysics.AttributeType, DateTime>();
		_craftHistory = new List<Craft.Blueprint>();
		_arrowReady = new List<TargetManager.ArrowType>();
		_attribReady = new List<PlayerPhysics.AttributeType>();
		
		_loginFBCoinBonus = false;
		
		_ach_Single_Score		= new bool[3];
		_ach_Single_Spark		= new bool[3];
		_ach_Single_Distance	= new bool[3];
		
		_ach_Total_Score		= new bool[3];
		_ach_Total_Spark		= new bool[3];
		_ach_Total_Distance		= new bool[3];
		_ach_Total_Target		= new bool[3];
		_ach_Total_Materials	= new bool[3];
		_ach_Total_Craft_Arrows = new bool[3];
		_ach_Total_Craft_Attribute = new bool[3];
		_ach_Total_Match		= new bool[5];
		_ach_Total_Match_Win	= new bool[5];
		
		_total_Score 			= 0;
		_total_Spark 			= 0;
		_total_Distance 		= 0;
		_total_Target 			= 0;
		_total_Match 			= 0;
		_total_Match_Win 		= 0;
		_total_Materials 		= 0;
		_total_Craft_Arrows 	= 0;
		_total_Craft_Attribute 	= 0;
		
		_bestScore = 0;
		_bestDistance = 0;
		_bestSparks = 0;
		_bestSparkAmt = 0;
		_bestScoreFreeRun = 0;
		_gamesUntilFreeArrows = 0;
		_district = -1;
	}

	/// <summary>
	/// Plain increment with no cap. The caller decides when the count is high enough and then calls
	/// ResetGamesFreeArrowCount.
	/// </summary>
	public void AddGamesFreeArrowCount() {
		_gamesUntilFreeArrows++;
	}
	
	public void ResetGamesFreeArrowCount() {
		_gamesUntilFreeArrows = 0;
	}

	// Coins
	public int GetCoins() {
		return _coins;
	}
	/// <summary>
	/// Takes the absolute value, so AddCoins(-50) still adds 50. Only SpendCoins lowers the
	/// balance. Listeners are notified after each add.
	/// </summary>
	public void AddCoins (int amt) {
		_coins += Mathf.Abs(amt);
		
		if (null != CoinsUpdatedEvent) {
			CoinsUpdatedEvent();
		}
	}

	/// <summary>
	/// Deducts and notifies only when CanSpendCoins passes; otherwise it logs and returns false
	/// with the balance unchanged. For example, with 1000 coins SpendCoins(1200) fails and leaves
	/// 1000.
	/// </summary>
	public bool SpendCoins(int amt) {
		if (CanSpendCoins (amt)) {
			_coins -= amt;
			if (null != CoinsUpdatedEvent) {
				CoinsUpdatedEvent();
			}
			return true;
		} else {
			Debug.Log ("Failed to Spend "+amt+" coins, had "+_coins);
		}
		return false;
	}
	/// <summary>
	/// An inclusive check, so spending exactly the whole balance is allowed and leaves 0.
	/// </summary>
	public bool CanSpendCoins(int amt) {
		return _coins >= amt;
	}

	// District
	public int GetDistrict() {
		// While no district is set, each call picks a new random value. Random.Range with ints
		// excludes the upper bound, so the result is 1 to 12, and it is not stored, so two calls
		// can disagree.
		if (_district < 0) {
			return UnityEngine.Random.Range(1, 13);
		}
		return _district;
	}
	/// <summary>
	/// Stores the value as given, with no range check. Setting a negative value returns GetDistrict
	/// to random picks.
	/// </summary>
	public void SetDistrict(int district) {
		_district = district;
	}
	
	/// <summary>
	/// If a different non-empty owner was stored, ResetData wipes progress before the new id is
	/// kept. An empty stored owner just adopts the new id, so progress made before the first login
	/// carries over.
	/// </summary>
	public void SetOwner(string owner) {
		if( !string.IsNullOrEmpty(_fbOwner) && owner != _fbOwner ) {
			ResetData();	
		}
		_fbOwner = owner;
	}
	
	
	#region Inventory
	
	/// <summary>
	/// Replaces the whole inventory with zero counts for every member of the three enums.
	/// Dictionary.Add throws on a repeated key, and the type-name prefix keeps keys from different
	/// enums apart.
	/// </summary>
	public void InitInventory() {
		_inventory = new Dictionary<string, int>();
		
		Array values = Enum.GetValues(typeof(Craft.MaterialType));
		foreach(Craft.MaterialType type in values) {
			if(bDebugSaveData) {
				Debug.Log ("adding: "+type.GetType().ToString()+"-"+ type.ToString());
			}
			// The same key format is rebuilt by AddInventory, GetInventory and SpendInventory for
			// enum arguments, so every one of them must build it the same way.
			_inventory.Add(type.GetType().ToString()+"-"+type.ToString(), 0);	
		}
		
		values = Enum.GetValues(typeof(PlayerPhysics.AttributeType));
		foreach(PlayerPhysics.AttributeType type in values) {
			if(bDebugSaveData) {
				Debug.Log ("adding: "+type.GetType().ToString()+"-"+ type.ToString());
			}
			_inventory.Add(type.GetType().ToString()+"-"+type.ToString(), 0);	
		}
		
		values = Enum.GetValues(typeof(TargetManager.ArrowType));
		foreach(TargetManager.ArrowType type in values) {
			if(bDebugSaveData) {
				Debug.Log ("adding: "+type.GetType().ToString()+"-"+ type.ToString());
			}
			_inventory.Add(type.GetType().ToString()+"-"+type.ToString(), 0);	
		}
	}	
	
	/// <summary>
	/// Adds to the match totals, then refreshes achievements. The call passes false, false and
	/// leaves bMatch at its default true, so only the match achievements are refreshed.
	/// </summary>
	public void UpdateMatchData(int matchesToAdd, int winsToAdd) {
		_total_Match	+= matchesToAdd;
		_total_Match_Win += winsToAdd;
		UpdateAllAchievements(false, false);
	}
	
	/// <summary>
	/// Turns a 0-to-1 fraction into a percentage and clamps it. For example, 0.25 becomes 25, and
	/// the 100 passed for single-run goals becomes 10000, then 100.
	/// </summary>
	public void UpdateAchievement(string id, float progress, bool setProgress = true) {
		progress 	= Mathf.Clamp(progress * 100, 0f, 100f);
		AchievementManager.UpdateAchievementProgress(id, progress, setProgress);
	}
	
	/// <summary>
	/// Zeroes achievement flags, lifetime totals and three of the best values, then saves locally
	/// and to the cloud. Coins, inventory, _bestSparks and _bestScoreFreeRun are left as they were.
	/// </summary>
	public void ClearAllAcheivementData() {
		_ach_Single_Score		= new bool[3];
		_ach_Single_Spark		= new bool[3];
		_ach_Single_Distance	= new bool[3];
		
		_ach_Total_Score		= new bool[3];
		_ach_Total_Spark		= new bool[3];
		_ach_Total_Distance		= new bool[3];
		_ach_Total_Target		= new bool[3];
		_ach_Total_Materials	= new bool[3];
		_ach_Total_Craft_Attribute	= new bool[3];
		_ach_Total_Craft_Arrows	= new bool[3];
		_ach_Total_Match		= new bool[5];
		_ach_Total_Match_Win	= new bool[5];
		
		_bestScore				= 0;
		_bestDistance			= 0;
		_bestSparkAmt			= 0;
		
		_total_Score 			= 0;
		_total_Distance 		= 0;
		_total_Spark 			= 0;
		_total_Target 			= 0;
		_total_Materials 		= 0;
		_total_Craft_Attribute 	= 0;
		_total_Craft_Arrows 	= 0;
		_total_Match 			= 0;
		_total_Match_Win 		= 0;
		
		Save(true);
	}
	
	/// <summary>
	/// Each flag picks a group: run stats, crafting totals or match totals. Achievement ids are a
	/// prefix plus the one-based tier index, such as "totalScore1", so tier i uses threshold i of
	/// the matching LiveTuning array.
	/// </summary>
	public void UpdateAllAchievements(bool bGame=true, bool bCraft=true, bool bMatch=true) {
		float achievementProgress = 0;
		
		if(bGame) {
			// Single-run goals are all-or-nothing: a best value at or above a threshold reports
			// that tier as complete. Tiers below the threshold send nothing.
			for(int i = 0; i < LiveTuning.LT_ACH_SINGLE_SCORE.Length; i++) {
				if(_bestScore >= LiveTuning.LT_ACH_SINGLE_SCORE[i]) {
					UpdateAchievement("singleScore"+(i+1), 100);
				}
			}
			for(int i = 0; i < LiveTuning.LT_ACH_SINGLE_DISTANCE.Length; i++) {
				if(_bestDistance >= LiveTuning.LT_ACH_SINGLE_DISTANCE[i]) {
					UpdateAchievement("singleDistance"+(i+1), 100);
				}
			}
			for(int i = 0; i < LiveTuning.LT_ACH_SINGLE_SPARK.Length; i++) {
				if(_bestSparkAmt >= LiveTuning.LT_ACH_SINGLE_SPARK[i]) {
					UpdateAchievement("singleSpark"+(i+1), 100);
				}
			}
			
			for(int i = 0; i < LiveTuning.LT_ACH_TOTAL_SCORE.Length; i++) {
				// Reports the fraction toward each tier. For example, a total of 500 against a
				// threshold of 2000 gives 0.25, which UpdateAchievement reports as 25. A total
				// past the threshold clamps to 100.
				achievementProgress = (float)_total_Score / (float)(LiveTuning.LT_ACH_TOTAL_SCORE[i]);
				UpdateAchievement("totalScore"+(i+1), achievementProgress);
			}
			
			for(int i = 0; i < LiveTuning.LT_ACH_TOTAL_DISTANCE.Length; i++) {
				achievementProgress = (float)_total_Distance / (float)(LiveTuning.LT_ACH_TOTAL_DISTANCE[i]);
				UpdateAchievement("totalDistance"+(i+1), achievementProgress);
			}
			
			for(int i = 0; i < LiveTuning.LT_ACH_TOTAL_SPARK.Length; i++) {
				achievementProgress = (float)_total_Spark / (float)(LiveTuning.LT_ACH_TOTAL_SPARK[i]);
				UpdateAchievement("totalSpark"+(i+1), achievementProgress);
			}
			
			for(int i = 0; i < LiveTuning.LT_ACH_TOTAL_TARGET.Length; i++) {
				achievementProgress = (float)_total_Target / (float)(LiveTuning.LT_ACH_TOTAL_TARGET[i]);
				UpdateAchievement("totalTarget"+(i+1), achievementProgress);
			}
			
			for(int i = 0; i < LiveTuning.LT_ACH_TOTAL_MATERIALS.Length; i++) {
				achievementProgress = (float)_total_Materials / (float)(LiveTuning.LT_ACH_TOTAL_MATERIALS[i]);
				UpdateAchievement("totalMaterial"+(i+1), achievementProgress);
			}
		}
		
		if(bCraft) {
			for(int i = 0; i < LiveTuning.LT_ACH_TOTAL_CRAFT_ATTRIBUTE.Length; i++) {
				achievementProgress = (float)_total_Craft_Attribute / (float)(LiveTuning.LT_ACH_TOTAL_CRAFT_ATTRIBUTE[i]);
				UpdateAchievement("totalAttribute"+(i+1), achievementProgress);
			}
			
			for(int i = 0; i < LiveTuning.LT_ACH_TOTAL_CRAFT_ARROWS.Length; i++) {
				achievementProgress = (float)_total_Craft_Arrows / (float)(LiveTuning.LT_ACH_TOTAL_CRAFT_ARROWS[i]);
				UpdateAchievement("totalArrow"+(i+1), achievementProgress);
			}
		}
		
		if(bMatch) {
			for(int i = 0; i < LiveTuning.LT_ACH_TOTAL_MATCH.Length; i++) {
				achievementProgress = (float)_total_Match / (float)(LiveTuning.LT_ACH_TOTAL_MATCH[i]);
				UpdateAchievement("totalMatch"+(i+1), achievementProgress);
			}
			
			for(int i = 0; i < LiveTuning.LT_ACH_TOTAL_MATCH_WIN.Length; i++) {
				achievementProgress = (float)_total_Match_Win / (float)(LiveTuning.LT_ACH_TOTAL_MATCH_WIN[i]);
				UpdateAchievement("totalMatchWin"+(i+1), achievementProgress);
			}
		}
	}
	
	/// <summary>
	/// Call once at the end of a run. It adds the run to the lifetime totals, raises any beaten
	/// bests, adds the collected materials, refreshes only the game achievements and saves locally
	/// and to the cloud.
	/// </summary>
	public void updateScoreData(int score, int distance, int sparkAmt, int sparkScore, int targetAmt) {
		//Add our total values
		_total_Score 			+= score;
		_total_Distance 		+= distance;
		_total_Spark 			+= sparkAmt;
		_total_Target 			+= targetAmt;
	
		//compare best score
		if(score > _bestScore) {
			_bestScore = score;
		}
		
		//compare best distance
		if(distance > _bestDistance) {
			_bestDistance = distance;
		}
		
		//compare best sparks
		if(sparkScore > _bestSparks) {
			_bestSparks = sparkScore;
		}
		
		//compare best spark amt if it has been more collected in a run
		if(sparkAmt > _bestSparkAmt) {
			_bestSparkAmt = sparkAmt;
		}
		
		// Sums the per-run counters filled by AddMaterial. They are not cleared here, so
		// ResetCollectedMaterialCount must run between runs, or the next call counts the same
		// materials again.
		int plantTotal = debugKatnissCollect + debugPrimroseCollect + debugRueCollect + debugDaisyCollect + debugDandelionCollect;
		int arrowTotal = debugNetCollect + debugSolenoidCollect + debugCoalCollect;
		int produceTotal = debugWoodCollect + debugBreadCollect + debugMetalCollect;
		
		int runTotal = plantTotal + arrowTotal + produceTotal;

		_total_Materials += runTotal;
		
		UpdateAllAchievements(true, false, false);
		Save();
	}
	
	/// <summary>
	/// Adds to the persistent inventory and to the per-run counter for the material. Materials with
	/// no case here still reach the inventory but not _total_Materials.
	/// </summary>
	public void AddMaterial(Craft.MaterialType material, int amt) {
		AddInventory(material, amt);
		
		switch(material) {
		case Craft.MaterialType.Katniss:
			debugKatnissCollect += amt;
			break;
		case Craft.MaterialType.Primrose:
			debugPrimroseCollect += amt;
			break;
		case Craft.MaterialType.Rue:
			debugRueCollect += amt;
			break;
		case Craft.MaterialType.Wood:
			debugWoodCollect += amt;
			break;
		case Craft.MaterialType.Bread:
			debugBreadCollect += amt;
			break;
		case Craft.MaterialType.Metal:
			debugMetalCollect += amt;
			break;
		case Craft.MaterialType.Net:
			debugNetCollect += amt;
			break;
		case Craft.MaterialType.Solenoid:
			debugSolenoidCollect += amt;
			break;
		case Craft.MaterialType.Coal:
			debugCoalCollect += amt;
			break;
		}
		
	}
	/// <summary>
	/// Returns -1 when the material has no inventory key, as GetInventory does.
	/// </summary>
	public int GetMaterialCount(Craft.MaterialType material) {
		return GetInventory(material);
	}
	/// <summary>
	/// Succeeds only if the stored count is positive and covers amt, as checked in SpendInventory.
	/// </summary>
	public bool SpendMaterial(Craft.MaterialType material, int amt) {
		return SpendInventory(material, amt);
	}

	/// <summary>
	/// List.Contains compares with the Blueprint's Equals.
	/// </summary>
	public bool HasCrafted(Craft.Blueprint item) {
		return _craftHistory.Contains(item);
	}
	public void AddToCraftHistory(Craft.Blueprint item) {
		if (!_craftHistory.Contains(item)) {
			_craftHistory.Add(item);
		}
	}
	public bool isArrowReady(TargetManager.ArrowType item) {
		return _arrowReady.Contains(item);
	}
	public bool isAttribReady(PlayerPhysics.AttributeType item) {
		return _attribReady.Contains(item);
	}
	
	/// <summary>
	/// The attribute level is its inventory count, raised by 1 only while below MAX_ATTRIB_LEVEL.
	/// For example, level 4 becomes 5 and counts as one crafted attribute, while level 5 stays 5.
	/// </summary>
	public void IncreaseAttribute(PlayerPhysics.AttributeType attrib) {
		if (GetInventory(attrib.GetType().ToString()+"-"+attrib.ToString()) < MAX_ATTRIB_LEVEL) {
			AddInventory(attrib.GetType().ToString()+"-"+attrib.ToString(), 1);
			_total_Craft_Attribute++;
			UpdateAllAchievements(false, true, false);
			
			// Gets the blueprint for the level just reached, after the increment, so the history
			// records the new level.
			Craft.Attribute a = Craft.GetBlueprint(attrib, GetAttributeLevel(attrib));

			if(!_craftHistory.Contains(a)) { 
				_craftHistory.Add(a);
			}
		} else if (bDebugSaveData) {	
			Debug.Log(attrib.ToString()+" is already at MAX LEVEL");
		}
	}
	public int GetAttributeLevel(PlayerPhysics.AttributeType attrib) {
		return GetInventory(attrib);
	}

	/// <summary>
	/// Counts amt toward the crafted-arrow total before adding to inventory, and amt is not checked
	/// for sign. The arrow's blueprint is added to the history the first time.
	/// </summary>
	public void AddArrows(TargetManager.ArrowType arrow, int amt) {
		_total_Craft_Arrows += amt;
		UpdateAllAchievements(false, true, false);
		
		AddInventory(arrow, amt);
		
		Craft.Arrow a = Craft.GetBlueprint(arrow);
		if(!_craftHistory.Contains(a)) {
			_craftHistory.Add(a);
		}
		
		if (null != RueArrowsUpdatedEvent) {
			RueArrowsUpdatedEvent();
		}
		if (null != PrimroseArrowsUpdatedEvent) {
			PrimroseArrowsUpdatedEvent();
		}
		if (null != KatnissArrowsUpdatedEvent) {
			KatnissArrowsUpdatedEvent();
		}		
	}
	
	public int GetArrowCount(TargetManager.ArrowType arrow) {
		return GetInventory(arrow);
	}
	public bool SpendArrow(TargetManager.ArrowType arrow, int amt=1) {
		return SpendInventory(arrow, amt);	
	}
	
	//Convenience functions to make it cleaner
	private void AddInventory(Enum item, int amt) {
		// Builds the same key as InitInventory, so a nested enum's key contains '+'.
		AddInventory(item.GetType().ToString()+"-"+item.ToString(), amt);
	}
	/// <summary>
	/// An unknown key is ignored, logged only when bDebugSaveData is set, so callers get no sign
	/// that nothing was added.
	/// </summary>
	private void AddInventory(string item, int amt) {
		if(_inventory.ContainsKey(item)) {
			_inventory[item] += amt;
		} else if (bDebugSaveData) {
			Debug.LogWarning("Inventory not set to handle: " + item + "\nPlease check InitInventory()");	
		}
	}
	
	private int GetInventory(Enum item) {
		return GetInventory(item.GetType().ToString()+"-"+item.ToString());
	}
	/// <summary>
	/// Returns -1 for an unknown key. Callers such as IncreaseAttribute compare this number
	/// directly, so -1 counts as below any positive level.
	/// </summary>
	private int GetInventory(string item) {
		if(_inventory.ContainsKey(item)) {
			return _inventory[item];	
		} else if (bDebugSaveData) {
			Debug.LogWarning("Inventory not set to handle: " + item + "\nPlease check InitInventory()");	
		}
		
		return -1;
	}
	
	private bool SpendInventory(Enum item, int amt=1) {
		return SpendInventory(item.GetType().ToString()+"-"+item.ToString(), amt);
	}
	/// <summary>
	/// Returns false, with no change, for unknown keys and for counts that are zero or below amt.
	/// For example, a count of 3 with amt 5 fails, and a count of 0 with amt 0 also fails.
	/// </summary>
	private bool SpendInventory(string item, int amt=1) {
		if(_inventory.ContainsKey(item)) {
			if(_inventory[item] > 0 && _inventory[item] >= amt) {
				_inventory[item] -= amt;
				return true;
			}
		} else if (bDebugSaveData) {
			Debug.LogWarning("Inventory not set to handle: " + item + "\nPlease check InitInventory()");	
		}
		
		return false;
	}
	
	#endregion
	
	/// <summary>
	/// With reset true it zeroes the same counters as ResetCollectedMaterialCount. With false it
	/// does nothing.
	/// </summary>
	public void printMaterialDebug(bool reset=false) {
		if(reset) {
			debugKatnissCollect 	= 0;	
			debugPrimroseCollect 	= 0;	
			debugRueCollect 		= 0;	
			debugDaisyCollect 		= 0;	
			debugDandelionCollect 	= 0;	
			debugWoodCollect 		= 0;	
			debugBreadCollect 		= 0;	
			debugMetalCollect 		= 0;	
			debugNetCollect 		= 0;	
			debugSolenoidCollect 	= 0;	
			debugCoalCollect 		= 0;	
		}
	}
	
	/// <summary>
	/// Returns 0 for any material without a case, including any type whose counter is never raised
	/// by AddMaterial.
	/// </summary>
	public int GetCollectedMaterialCount(Craft.MaterialType t) {
		switch(t) {
		case Craft.MaterialType.Bread:
			return debugBreadCollect;
		case Craft.MaterialType.Coal:
			return debugCoalCollect;
		case Craft.MaterialType.Katniss:
			return debugKatnissCollect;
		case Craft.MaterialType.Metal:
			return debugMetalCollect;
		case Craft.MaterialType.Net:
			return debugNetCollect;
		case Craft.MaterialType.Primrose:
			return debugPrimroseCollect;
		case Craft.MaterialType.Rue:
			return debugRueCollect;
		case Craft.MaterialType.Solenoid:
			return debugSolenoidCollect;
		case Craft.MaterialType.Wood:
			return debugWoodCollect;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Zeroes every per-run material counter, so the next updateScoreData counts only materials
	/// collected afterward.
	/// </summary>
	public void ResetCollectedMaterialCount() {
		debugKatnissCollect = 0;
		debugPrimroseCollect = 0;  
		debugRueCollect = 0;   
		debugDaisyCollect = 0; 
		debugDandelionCollect = 0; 
		debugWoodCollect = 0;  
		debugBreadCollect = 0; 
		debugMetalCollect = 0;
		debugNetCollect = 0;   
		debugSolenoidCollect = 0;	
		debugCoalCollect = 0;  	
	}
	
	// Saving & Loading
	public void Save(bool saveToCloud = true) {
		// Save to SerialBinary first
		var saveData = MiniJSON.Json.Serialize(PackObject());
		// Serializes once and writes the same text locally, then to the cloud. If the local write
		// throws, the cloud step is not reached.
		SaveStringToBinary(saveData);		
		if(saveToCloud) SaveStringToCloud(saveData);
	}
	
	/// <summary>
	/// Sends the current state to the profile without touching the local file.
	/// </summary>
	public void SaveToCloud() {
		var saveData = MiniJSON.Json.Serialize(PackObject());
		SaveStringToCloud(saveData);
	}
	
	/// <summary>
	/// FileMode.Create truncates an existing file, so each save fully replaces the last one.
	/// GameFormatter writes the JSON string as one serialized object, which LoadFromLocalBinary
	/// reads back.
	/// </summary>
	private void SaveStringToBinary(string packedJSON) {
		// Save to local path
		Stream stream = File.Open(Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME), FileMode.Create);	
		Welderix.Util.GameFormatter formatter = new Welderix.Util.GameFormatter();
		formatter.Serialize(stream, packedJSON);				
		stream.Close();
	}
		
	private void SaveStringToCloud(string packedJSON) {
		// Save to cloud
		 if(GameManager.LoginStatus != GameManager.LOGIN_NONE) {
			Hashtable attributes = new Hashtable();
			attributes.Add("save_data", packedJSON);
			PlayblazerManager.Instance.UpdateProfile(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, attributes);
		}
	}
	
	/// <summary>
	/// Each key here must match the key UnpackObject reads, or that field silently resets to its
	/// default on load. The collections are added by reference, so MiniJSON serializes their
	/// contents at the moment Save runs.
	/// </summary>
	public Dictionary<string, System.Object> PackObject() {
		
		var dict = new Dictionary<string, System.Object>();
		
		// Member Data
		dict.Add("timeStampCreated",			_timeStampCreation.ToString());
		dict.Add("fbOwner",						_fbOwner);
		dict.Add("coins",						_coins);
		dict.Add("bestDistance",				_bestDistance);
		dict.Add("bestScore",					_bestScore);
		dict.Add("bestScoreFreeRun",			_bestScoreFreeRun);
		dict.Add("gamesUntilFreeArrows",		_gamesUntilFreeArrows);
		dict.Add("bestSparks",					_bestSparks);
		dict.Add("bestSparkAmt",				_bestSparkAmt);
		
		dict.Add("tutorialWelcome",				_tutorialWelcome);
		dict.Add("tutorialRunning",				_tutorialRunning);
		dict.Add("tutorialShooting",			_tutorialShooting);
		dict.Add("tutorialStumbleBees",			_tutorialStumbleBees);
		dict.Add("tutorialShield",				_tutorialShield);
		dict.Add("tutorialMagnet",				_tutorialMagnet);
		dict.Add("tutorialSpeedBurst",			_tutorialSpeedBurst);
		dict.Add("tutorialMultiplier",			_tutorialMultiplier);
		dict.Add("tutorialBranching",			_tutorialBranching);
		dict.Add("tutorialSpinMiniGame",		_tutorialSpinMiniGame);
		
		dict.Add("tutorialCreateMatch",			_tutorialCreateMatch);
		
		dict.Add("tutorialArrowCraft",			_tutorialArrowCraft);
		dict.Add("tutorialArrowCraftForce",		_tutorialArrowCraftForce);
		dict.Add("tutorialArrowCraftBuyNow",	_tutorialArrowCraftBuyNow);
		dict.Add("tutorialArrowCraftFinished",	_tutorialArrowCraftFinished);
		
		dict.Add("tutorialAttributeCraft",				_tutorialAttributeCraft);
		dict.Add("tutorialAttributeCraftForce",			_tutorialAttributeCraftForce);
		dict.Add("tutorialAttributeCraftBuyNow",		_tutorialAttributeCraftBuyNow);
		dict.Add("tutorialAttributeCraftFinished",		_tutorialAttributeCraftFinished);
		
		dict.Add("loginFBCoinBonus",			_loginFBCoinBonus);

		dict.Add("isMale",						_bIsMale);
		dict.Add("district",					_district);
		dict.Add("inventory",					_inventory);
		dict.Add("arrowCrafting",				_arrowCrafting);
		dict.Add("attribCrafting",				_attribCrafting);
		dict.Add("craftHistory", 				_craftHistory);
		dict.Add("arrowReady",					_arrowReady);
		dict.Add("attribReady",					_attribReady);
	
		dict.Add("achSingleScore",				_ach_Single_Score);
		dict.Add("achSingleSpark",				_ach_Single_Spark);
		dict.Add("achSingleDistance",			_ach_Single_Distance);

		dict.Add("achTotalScore",				_ach_Total_Score);
		dict.Add("achTotalSpark",				_ach_Total_Spark);
		dict.Add("achTotalDistance",			_ach_Total_Distance);
		dict.Add("achTotalTarget",				_ach_Total_Target);
		dict.Add("achTotalMaterials",			_ach_Total_Materials);
		dict.Add("achTotalCraftArrows",			_ach_Total_Craft_Arrows);
		dict.Add("achTotalCraftAttribute",		_ach_Total_Craft_Attribute);
		dict.Add("achTotalMatch",				_ach_Total_Match);
		dict.Add("achTotalMatchWin",			_ach_Total_Match_Win);
		
		dict.Add("totalScore",					_total_Score);
		dict.Add("totalSpark",					_total_Spark);
		dict.Add("totalDistance",				_total_Distance);
		dict.Add("totalTarget",					_total_Target);
		dict.Add("totalMatch",					_total_Match);
		dict.Add("totalMatchWin",				_total_Match_Win);
		dict.Add("totalMaterials",				_total_Materials);
		dict.Add("totalCraftArrows",			_total_Craft_Arrows);
		dict.Add("totalCraftAttribute",			_total_Craft_Attribute);
		
		return dict;
	}
	
	
	/// <summary>
	/// Reads only the local file. Cloud data arrives as text through LoadFromCloudString.
	/// </summary>
	public void Load () {
		LoadFromLocalBinary();
	}
	
	private void LoadFromLocalBinary() {
		Stream stream = null;
		try {  
			// A missing or unreadable file throws here. The catch logs it and leaves the current
			// state, usually the defaults, in place.
			stream = File.Open(Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME), FileMode.Open);
			Welderix.Util.GameFormatter formatter = new Welderix.Util.GameFormatter();
			
			string packedJSON = (string)formatter.Deserialize(stream);
			stream.Close();
			// A non-object result becomes null through the cast, so UnpackObject's first
			// ContainsKey throws and the catch handles it.
			Dictionary<string, System.Object>  data = Json.Deserialize(packedJSON) as Dictionary<string, System.Object>;
			UnpackObject(data);
			Debug.Log ("SaveData Load Success");
		} catch (Exception e) {
			if(stream != null) stream.Close();
			Debug.Log (e.ToString());
		}
	}
	
	/// <summary>
	/// Returns false on any exception. Fields that UnpackObject assigned before the failing key
	/// keep their new values, so a failed load can leave mixed state.
	/// </summary>
	public bool LoadFromCloudString(string packedJSON) {	
		try {
			var dict 			= Json.Deserialize(packedJSON) as Dictionary<string, System.Object>;	
			UnpackObject(dict);
			return true;
		} catch(System.Exception e) {
			UnityEngine.Debug.LogWarning("Failed to load cloud data.  " + e.ToString());
		}
		
		return false;
	}
	
	/// <summary>
	/// Updates only the keys that are present. MiniJSON parses JSON integers as long, which is why
	/// each number is cast through long to int.
	/// </summary>
	public void UnpackObject(Dictionary<string, System.Object> data) {
		
		if(data.ContainsKey("timeStampCreated"))	_timeStampCreation = DateTime.Parse(data["timeStampCreated"] as string);
		if(data.ContainsKey("fbOwner"))				_fbOwner = data["fbOwner"] as String;
		if(data.ContainsKey("coins"))				{ 
			_coins = (int)(long)data["coins"];
			Debug.Log("########### coins" + _coins);
		}
		if(data.ContainsKey("bestDistance"))		_bestDistance = (int)(long)data["bestDistance"];
		if(data.ContainsKey("bestScore"))			_bestScore = (int)(long)data["bestScore"];
		if(data.ContainsKey("bestScoreFreeRun"))	_bestScoreFreeRun = (int)(long)data["bestScoreFreeRun"];
		if(data.ContainsKey("gamesUntilFreeArrows"))		_gamesUntilFreeArrows = (int)(long)data["gamesUntilFreeArrows"];
		if(data.ContainsKey("bestSparks"))			_bestSparks = (int)(long)data["bestSparks"];
		if(data.ContainsKey("bestSparkAmt"))		_bestSparkAmt = (int)(long)data["bestSparkAmt"];
		
		if(data.ContainsKey("tutorialWelcome"))		 		_tutorialWelcome = (bool)data["tutorialWelcome"];
		if(data.ContainsKey("tutorialRunning"))		 		_tutorialRunning = (bool)data["tutorialRunning"];
		if(data.ContainsKey("tutorialShooting"))	 		_tutorialShooting = (bool)data["tutorialShooting"];
		if(data.ContainsKey("tutorialStumbleBees"))	 		_tutorialStumbleBees = (bool)data["tutorialStumbleBees"];
		if(data.ContainsKey("tutorialShield"))		 		_tutorialShield = (bool)data["tutorialShield"];
		if(data.ContainsKey("tutorialMagnet"))		 		_tutorialMagnet = (bool)data["tutorialMagnet"];
		if(data.ContainsKey("tutorialSpeedBurst"))	 		_tutorialSpeedBurst = (bool)data["tutorialSpeedBurst"];
		if(data.ContainsKey("tutorialMultiplier"))	 		_tutorialMultiplier = (bool)data["tutorialMultiplier"];
		if(data.ContainsKey("tutorialBranching"))	 		_tutorialBranching = (bool)data["tutorialBranching"];
		if(data.ContainsKey("tutorialSpinMiniGame")) 		_tutorialSpinMiniGame = (bool)data["tutorialSpinMiniGame"];		
		
		if(data.ContainsKey("tutorialCreateMatch"))			_tutorialCreateMatch = (bool)data["tutorialCreateMatch"];			
		
		if(data.ContainsKey("tutorialArrowCraft"))			_tutorialArrowCraft = (bool)data["tutorialArrowCraft"];			
		if(data.ContainsKey("tutorialArrowCraftForce"))		_tutorialArrowCraftForce = (bool)data["tutorialArrowCraftForce"];			
		if(data.ContainsKey("tutorialArrowCraftBuyNow"))	_tutorialArrowCraftBuyNow = (bool)data["tutorialArrowCraftBuyNow"];			
		if(data.ContainsKey("tutorialArrowCraftFinished"))	_tutorialArrowCraftFinished = (bool)data["tutorialArrowCraftFinished"];			
		if(data.ContainsKey("tutorialAttributeCraft")) 		_tutorialAttributeCraft = (bool)data["tutorialAttributeCraft"];			
		if(data.ContainsKey("tutorialAttributeCraftForce")) 	_tutorialAttributeCraftForce = (bool)data["tutorialAttributeCraftForce"];			
		if(data.ContainsKey("tutorialAttributeCraftBuyNow"))	_tutorialAttributeCraftBuyNow = (bool)data["tutorialAttributeCraftBuyNow"];			
		if(data.ContainsKey("tutorialAttributeCraftFinished")) _tutorialAttributeCraftFinished = (bool)data["tutorialAttributeCraftFinished"];	
		
		if(data.ContainsKey("loginFBCoinBonus"))			_loginFBCoinBonus = (bool)data["loginFBCoinBonus"];
		
		if(data.ContainsKey("isMale"))				_bIsMale = (bool)data["isMale"];
		if(data.ContainsKey("district"))			_district = (int)(long)data["district"];
		
		// Replaces the inventory wholesale with the saved keys. Enum members with no saved key get
		// no entry, so their lookups return -1 and their adds are ignored.
		if (data.ContainsKey("inventory")) {
			_inventory = new Dictionary<string, int>();
			Dictionary<string,System.Object> inv = data["inventory"] as Dictionary<string,System.Object>;
			foreach(KeyValuePair<string,System.Object> item in inv) {
				_inventory.Add(item.Key, (int)(long)item.Value);	
			}
		}
		
		if (data.ContainsKey("arrowCrafting")) {
			_arrowCrafting = new Dictionary<TargetManager.ArrowType, DateTime>();
			Dictionary<string,System.Object> arr = data["arrowCrafting"] as Dictionary<string,System.Object>;
			foreach(KeyValuePair<string,System.Object> item in arr) {
				// Enum.Parse matches the saved member name. An unknown name throws and aborts the
				// rest of the unpack.
				_arrowCrafting.Add((TargetManager.ArrowType) Enum.Parse(typeof(TargetManager.ArrowType), item.Key), DateTime.Parse(item.Value as string));	
			}
		}

		if (data.ContainsKey("attribCrafting")) {
			_attribCrafting = new Dictionary<PlayerPhysics.AttributeType, DateTime>();
			Dictionary<string,System.Object> att = data["attribCrafting"] as Dictionary<string,System.Object>;
			foreach(KeyValuePair<string,System.Object> item in att) {
				_attribCrafting.Add((PlayerPhysics.AttributeType) Enum.Parse(typeof(PlayerPhysics.AttributeType), item.Key), DateTime.Parse(item.Value as string));	
			}
		}
		
		// Rebuilds the ready list from saved enum names, keeping their order. The values must be
		// strings, or the cast throws.
		if(data.ContainsKey("arrowReady")) {
			var arr = data["arrowReady"] as List<object>;
			_arrowReady = new List<TargetManager.ArrowType>();
			for(int i = 0; i < arr.Count; i++) {
				_arrowReady.Add ( (TargetManager.ArrowType)Enum.Parse(typeof(TargetManager.ArrowType), (string)arr[i]));
				Debug.Log ("HERE: " + _arrowReady[i].ToString() + " |  " + arr[i].ToString());
			}
		}
		
		if(data.ContainsKey("attribReady")) {
			var arr = data["attribReady"] as List<object>;
			_attribReady = new List<PlayerPhysics.AttributeType>();
			for(int i = 0; i < arr.Count; i++) {
				_attribReady.Add ( (PlayerPhysics.AttributeType)Enum.Parse(typeof(PlayerPhysics.AttributeType), (string)arr[i]) );
			}
		}
		
		List<object> tempList;
		
 		// Each flag array takes the saved list's length instead of the default size, and every
 		// element must be a JSON boolean.
 		if(data.ContainsKey("achSingleScore")) {
			tempList = data["achSingleScore"] as List<object>;
			_ach_Single_Score = new bool[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				_ach_Single_Score[i] = (bool)tempList[i];
			}
			tempList.Clear();
		}
		if(data.ContainsKey("achSingleSpark")) {
			tempList = data["achSingleSpark"] as List<object>;
			_ach_Single_Spark = new bool[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				_ach_Single_Spark[i] = (bool)tempList[i];
			}
			tempList.Clear();
		}
		if(data.ContainsKey("achSingleDistance")) {
			tempList = data["achSingleDistance"] as List<object>;
			_ach_Single_Distance = new bool[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				_ach_Single_Distance[i] = (bool)tempList[i];
			}
			tempList.Clear();
		}
		if(data.ContainsKey("achTotalScore")) {
			tempList = data["achTotalScore"] as List<object>;
			_ach_Total_Score = new bool[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				_ach_Total_Score[i] = (bool)tempList[i];
			}
			tempList.Clear();
		}
		if(data.ContainsKey("achTotalSpark")) {
			tempList = data["achTotalSpark"] as List<object>;
			_ach_Total_Spark = new bool[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				_ach_Total_Spark[i] = (bool)tempList[i];
			}
			tempList.Clear();
		}
		if(data.ContainsKey("achTotalDistance")) {
			tempList = data["achTotalDistance"] as List<object>;
			_ach_Total_Distance = new bool[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				_ach_Total_Distance[i] = (bool)tempList[i];
			}
			tempList.Clear();
		}
		if(data.ContainsKey("achTotalTarget")) {
			tempList = data["achTotalTarget"] as List<object>;
			_ach_Total_Target = new bool[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				_ach_Total_Target[i] = (bool)tempList[i];
			}
			tempList.Clear();
		}
		if(data.ContainsKey("achTotalMaterials")) {
			tempList = data["achTotalMaterials"] as List<object>;
			_ach_Total_Materials = new bool[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				_ach_Total_Materials[i] = (bool)tempList[i];
			}
			tempList.Clear();
		}
		if(data.ContainsKey("achTotalCraftArrows")) {
			tempList = data["achTotalCraftArrows"] as List<object>;
			_ach_Total_Craft_Arrows = new bool[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				_ach_Total_Craft_Arrows[i] = (bool)tempList[i];
			}
			tempList.Clear();
		}
		if(data.ContainsKey("achTotalCraftAttribute")) {
			tempList = data["achTotalCraftAttribute"] as List<object>;
			_ach_Total_Craft_Attribute = new bool[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				_ach_Total_Craft_Attribute[i] = (bool)tempList[i];
			}
			tempList.Clear();
		}
		if(data.ContainsKey("achTotalMatch")) {
			tempList = data["achTotalMatch"] as List<object>;
			_ach_Total_Match = new bool[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				_ach_Total_Match[i] = (bool)tempList[i];
			}
			tempList.Clear();
		}
		if(data.ContainsKey("achTotalMatchWin")) {
			tempList = data["achTotalMatchWin"] as List<object>;
			_ach_Total_Match_Win = new bool[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				_ach_Total_Match_Win[i] = (bool)tempList[i];
			}
			tempList.Clear();
		}
		
		// Lifetime totals come last, after the arrays, so a failure in an earlier section leaves
		// them unchanged.
		if(data.ContainsKey("totalScore"))				_total_Score = (int)(long)data["totalScore"];
		if(data.ContainsKey("totalSpark"))				_total_Spark = (int)(long)data["totalSpark"];
		if(data.ContainsKey("totalDistance"))			_total_Distance = (int)(long)data["totalDistance"];
		if(data.ContainsKey("totalTarget"))				_total_Target = (int)(long)data["totalTarget"];
		if(data.ContainsKey("totalMaterials"))			_total_Materials = (int)(long)data["totalMaterials"];
		if(data.ContainsKey("totalCraftArrows"))		_total_Craft_Arrows = (int)(long)data["totalCraftArrows"];
		if(data.ContainsKey("totalCraftAttribute"))		_total_Craft_Attribute = (int)(long)data["totalCraftAttribute"];
		if(data.ContainsKey("totalMatch"))				_total_Match = (int)(long)data["totalMatch"];
		if(data.ContainsKey("totalMatchWin"))			_total_Match_Win = (int)(long)data["totalMatchWin"];
			
	}
	
	/// <summary>
	/// Returns -1 at once when both saves have owners and the owners differ. Otherwise it compares
	/// lifetime distance only, giving 1 when this save's distance is at least the other's and -1
	/// when it is less, so a tie counts for this save and 0 is never returned.
	/// </summary>
	public int Compare(PlayerSaveData otherSave) {
		int result = 0;
		
		
		if(!string.IsNullOrEmpty(_fbOwner) && !string.IsNullOrEmpty(otherSave._fbOwner)
			&& _fbOwner != otherSave._fbOwner) {
			return -1;	
		}
		
		if (_total_Distance >= otherSave._total_Distance) {
			result++;
		} else if (_total_Distance < otherSave._total_Distance) {
			result--;
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns every field to SetDefaults values, tutorial flags included, stamps a new creation
	/// time, then saves locally and to the cloud.
	/// </summary>
	public void NukeSaveData() {
		SetDefaults();
		_timeStampCreation = DateTime.UtcNow;
		Save();
	}
}
