/*
 * Keeps the run's score in static counters, which are fed by player action, target hit, shot
 * accuracy, spark pickup and area messages. The handlers for these messages are registered once
 * GameManager exists. Each handler scales a LiveTuning base value by SparkMultiplier, the current
 * district multiplier and any matching active bonus. It then posts a HUD ScoreUpdate carrying the
 * total from before the add, and adds the points to _scoreTotal and to a per-category tracker.
 * FinalScore adds distance and spark bonuses that are computed whenever it is read. AddCoinsEarned
 * turns the finished run into coins, saves them, and sends an analytics event.
 */
using UnityEngine;
using System.Collections.Generic;
using Robomodo.Util;

public class ScoreManager : MonoBehaviour
{
    /// <summary>
    /// These numeric values serve both as bit positions in _activeFlags and as the indices that
    /// InitializeBonus casts back to types. The values therefore have to run 0..count-1 without
    /// gaps.
    /// </summary>
    public enum BonusType
    {
        JumpAction = 0,
        SlideAction = 1,
        BreakAction = 2,
        TargetDestruction = 3,
        District04Bonus = 4,
        District05Bonus = 5,
        District12Bonus = 6,
        DistanceBonus = 7,
        SparkBonus = 8,
    }


    // Constants
    public const int ACTIVE_BONUS_COUNT = 3;


    // Members
    public static float SparkMultiplier = 1f;

    /// <summary>
    /// Actions missing from this map score 0 in GetActionValue and never count as bonus actions.
    /// </summary>
    public static readonly Dictionary<PlayerPhysics.ActionType, BonusType> ACTION_BONUS = new Dictionary<PlayerPhysics.ActionType, BonusType>
    {
        { PlayerPhysics.ActionType.JUMP_OVER, BonusType.JumpAction },
        { PlayerPhysics.ActionType.SLIDE_UNDER, BonusType.SlideAction },
        { PlayerPhysics.ActionType.SLIDE_BREAK, BonusType.BreakAction },
        { PlayerPhysics.ActionType.TARGET_HIT, BonusType.TargetDestruction }
    };

    /// <summary>
    /// Base points for the four action bonus types only, refilled from LiveTuning by
    /// RebuildCollections.
    /// </summary>
    public static Dictionary<BonusType, float> BONUS_VALUE;



    // score Trackers
    private static int scoreActionTracker = 0;
    /// <summary>
    /// Counts only actions that scored more than 0 points.
    /// </summary>
    private static int numActionTracker = 0;

    private static int scoreTargetTracker = 0;
    private static int numTargetTracker = 0;

    /// <summary>
    /// Spark points after the multipliers are applied. sparkScoreTracker below keeps the
    /// unmultiplied base values that AppliedSparkScore scales.
    /// </summary>
    private static int scoreCollectTracker = 0;
    /// <summary>
    /// Per-tier spark pickup counts for bronze, silver and gold, summed by SparkCount.
    /// </summary>
    private static int numCollectTrackerB = 0;
    private static int numCollectTrackerS = 0;
    private static int numCollectTrackerG = 0;

    private static int sparkScoreTracker = 0;

    /// <summary>
    /// Bit n is set when BonusType n is active. For example, SlideAction (1) plus District12Bonus
    /// (6) gives 2 + 64 = 66.
    /// </summary>
    private static int _activeFlags = 0;
    private static int _scoreTotal = 0;

    /// <summary>
    /// Set only by AddCoinsEarned and cleared by ResetScore.
    /// </summary>
    private static int coinsEarnedMinDistance = 0;
    private static int coinsEarnedDistance = 0;
    private static int coinsEarnedScore = 0;

    /// <summary>
    /// Instance state set by OnAreaUpdate, with at most one flag true at a time. These flags only
    /// choose the HUD bonus label.
    /// </summary>
    private bool d4ActiveBonus = false;
    private bool d5ActiveBonus = false;
    private bool d12ActiveBonus = false;
    /// <summary>
    /// Stays at 1 outside a district whose bonus is active.
    /// </summary>
    private float districtScoreBonusMultiplier = 1f;

    /// <summary>
    /// Ranks 1 to 5 with their LiveTuning weights, used to draw a rank for each active bonus.
    /// </summary>
    private static List<Helpers.WeightedObject> WEIGHTED_RANKS;
    /// <summary>
    /// ResetBonus replaces this list with a new one rather than clearing it.
    /// </summary>
    private static List<ScoreBonus> _activeBonus;

    // Event stuff
    private MessageRouter.Handler _messageHandler;


    private static ScoreManager _instance = null;


    /* ACCESSOR PROPERTIES */
    public static ScoreManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Returns the live list itself, not a copy.
    /// </summary>
    public static List<ScoreBonus> ActiveBonus
    {
        get { return _activeBonus; }
    }

    /// <summary>
    /// The running total from actions, targets, shot accuracy and sparks, without the distance and
    /// spark bonuses.
    /// </summary>
    public static int Score
    {
        get {
            return _scoreTotal;
        }
    }
    
    /// <summary>
    /// Recomputed on each read from the player's current UnitDistance.
    /// </summary>
    public static int FinalScore
    {
        get
        {
            return _scoreTotal + AppliedDistanceScore + AppliedSparkScore;
        }
    }

    public static int ActionCount
    {
        get { return numActionTracker; }
    }

    public static int ActionScore
    {
        get { return scoreActionTracker; }
    }

    public static int ArcheryCount
    {
        get { return numTargetTracker; }
    }

    public static int ArcheryScore
    {
        get { return scoreTargetTracker; }
    }

    public static int SparkCount
    {
        get { return numCollectTrackerB + numCollectTrackerS + numCollectTrackerG; }
    }

    public static int SparkScore
    {
        get { return scoreCollectTracker; }
    }

    /// <summary>
    /// The minimum-coin amount plus the distance-based and score-based coins.
    /// </summary>
    public static int CoinsEarnedTotal
    {
        get { return coinsEarnedDistance + coinsEarnedMinDistance + coinsEarnedScore; }
    }

    public static int CoinsEarnedDistance
    {
        get { return coinsEarnedDistance + coinsEarnedMinDistance; }
    }

    public static int CoinsEarnedScore
    {
        get { return coinsEarnedScore; }
    }

    /// <summary>
    /// Equals the distance travelled, scaled by the DistanceBonus value when that bonus is active,
    /// and is 0 with no PlayerController. For example, 1234 units with a bonus value of 1.5 gives
    /// 1851.
    /// </summary>
    public static int AppliedDistanceScore
    {
        get
        {
            int distanceScore = 0;

            if (PlayerController.Instance != null)
            {
                float distanceMultiplier = 1f;
                int distance = PlayerController.Instance.playerPhysics.UnitDistance;

                if (IsActiveBonus(BonusType.DistanceBonus))
                {
                    // The ScoreBonus converts to its Value through its implicit float operator.
                    distanceMultiplier = GetActiveBonus(BonusType.DistanceBonus);
                }

                distanceScore = Mathf.RoundToInt(distance * distanceMultiplier);
            }

            return distanceScore;
        }
    }

    /// <summary>
    /// Is non-zero only while SparkBonus is active. It scales the base spark total, so 200 base
    /// points with a bonus value of 0.25 give 50.
    /// </summary>
    public static int AppliedSparkScore
    {
        get
        {
            int sparkScore = 0;

            if (PlayerController.Instance != null)
            {
                float sparkBonus = 0f;

                if (IsActiveBonus(BonusType.SparkBonus))
                {
                    sparkBonus = sparkScoreTracker * GetActiveBonus(BonusType.SparkBonus);
                }

                sparkScore = Mathf.RoundToInt(sparkBonus);
            }

            return sparkScore;
        }
    }

    /* MONOBEHAVIOUR METHODS */
    private void Awake()
    {
        // A later instance destroys its own object, so only the first one subscribes to LiveTuning
        // updates and resets state.
        if (_instance)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;

            // Subscribing keeps the tables in step with later tuning changes. The immediate
            // rebuild fills WEIGHTED_RANKS and BONUS_VALUE, which InitializeBonus and
            // GetActionValue read.
            LiveTuning.LiveTuneUpdated += RebuildCollections;
            RebuildCollections();
            ResetScore();
            ResetBonus();
        }
    }

    private void Start()
    {
        StartCoroutine("DelayedStart");
    }

    private System.Collections.IEnumerator DelayedStart()
    {
        // Waits one frame per loop until GameManager exists.
        while (GameManager.Instance == null)
        {
            yield return 0;
        }

        _messageHandler = new MessageRouter.Handler();
        _messageHandler.AddHandler<PlayerPhysics.PlayerActionMessage>(OnMessage_PlayerAction);
        _messageHandler.AddHandler<PlayerPhysics.ShootTargetMessage>(OnMessage_ShootTarget);
        _messageHandler.AddHandler<PlayerPhysics.ShootPercentMessage>(OnMessage_ShootPercent);
        _messageHandler.AddHandler<PlayerPhysics.CollectSparkMessage>(OnMessage_CollectSpark);
        _messageHandler.AddHandler<PanelHUD.AreaUpdate>(OnAreaUpdate);
    }

    private void OnDestroy()
    {
        // The LiveTuning event is static, so it would otherwise keep calling into this destroyed
        // instance.
        LiveTuning.LiveTuneUpdated -= RebuildCollections;
        if (_messageHandler != null)
        {
            // _messageHandler is still null if the object is destroyed before DelayedStart gets
            // past its wait.
            _messageHandler.RemoveAll();
        }
    }

    /// <summary>
    /// Clears and refills the existing list and dictionary, so any reference already taken sees the
    /// new values. The Clear is required because Dictionary.Add throws on a key that is already
    /// present.
    /// </summary>
    private void RebuildCollections()
    {
        if (WEIGHTED_RANKS != null)
        {
            WEIGHTED_RANKS.Clear();
        }
        else
        {
            WEIGHTED_RANKS = new List<Helpers.WeightedObject>();
        }

        // A drawn rank larger than a bonus table allows is clamped later by ScoreBonus.
        WEIGHTED_RANKS.Add(new Helpers.WeightedObject(1, LiveTuning.LT_RANK_1_WEIGHT));
        WEIGHTED_RANKS.Add(new Helpers.WeightedObject(2, LiveTuning.LT_RANK_2_WEIGHT));
        WEIGHTED_RANKS.Add(new Helpers.WeightedObject(3, LiveTuning.LT_RANK_3_WEIGHT));
        WEIGHTED_RANKS.Add(new Helpers.WeightedObject(4, LiveTuning.LT_RANK_4_WEIGHT));
        WEIGHTED_RANKS.Add(new Helpers.WeightedObject(5, LiveTuning.LT_RANK_5_WEIGHT));



        if (BONUS_VALUE != null)
        {
            BONUS_VALUE.Clear();
        }
        else
        {
            BONUS_VALUE= new Dictionary<BonusType, float>();
        }

        // Bonus types not added here have no base value, so they only ever act through
        // GetActiveBonus.
        BONUS_VALUE.Add(BonusType.JumpAction, LiveTuning.LT_SCORE_JUMP);
        BONUS_VALUE.Add(BonusType.SlideAction, LiveTuning.LT_SCORE_SLIDE);
        BONUS_VALUE.Add(BonusType.BreakAction, LiveTuning.LT_SCORE_BREAK);
        BONUS_VALUE.Add(BonusType.TargetDestruction, LiveTuning.LT_SCORE_HIT_TARGET);
    }

    /// <summary>
    /// Resets first, so flags and bonuses from a previous run are dropped before new ones are
    /// drawn.
    /// </summary>
    public static void InitializeBonus()
    {
        ResetBonus();

        // This is 9 for the current enum.
        int len = System.Enum.GetNames(typeof(BonusType)).Length;
        int[] bonusOrder = RoboRandom.SampleRemove(len, len);
        RoboRandom.Shuffle(bonusOrder);

        // The first ACTIVE_BONUS_COUNT entries of the shuffled order become the active bonus
        // types.
        for (int i = 0; i < ACTIVE_BONUS_COUNT; ++i)
        {
            BonusType t = (BonusType)bonusOrder[i];
            // The rank is drawn by weight from WEIGHTED_RANKS.
            int rank = (int)Helpers.Functions.Choose<Helpers.WeightedObject>(WEIGHTED_RANKS).obj;
            _activeBonus.Add(new ScoreBonus(t, rank));

            // Marks the type in the bit set that IsActiveBonus tests.
            _activeFlags |= 1 << (int)t;
        }
    }

    /// <summary>
    /// Clears the score, count and coin trackers only; active bonuses and multipliers are left as
    /// they are.
    /// </summary>
    public static void ResetScore()
    {
        _scoreTotal = 0;

        scoreActionTracker = 0;
        numActionTracker = 0;

        scoreTargetTracker = 0;
        numTargetTracker = 0;

        scoreCollectTracker = 0;
        numCollectTrackerB = 0;
        numCollectTrackerS = 0;
        numCollectTrackerG = 0;
        
        sparkScoreTracker = 0;
        
        coinsEarnedMinDistance = 0;
        coinsEarnedDistance = 0;
        coinsEarnedScore = 0;
    }

    public static void ResetBonus()
    {
        // Gives a fresh list with capacity for the three bonuses. Lists previously returned by
        // ActiveBonus keep their old contents.
        _activeBonus = new List<ScoreBonus>(ACTIVE_BONUS_COUNT);
        _activeFlags = 0;
    }

    public static bool IsActiveBonus(BonusType t)
    {
        // For DistanceBonus (7) this tests the bit with value 128.
        return ((_activeFlags & (1 << (int)t)) != 0);
    }

    public static ScoreBonus GetActiveBonus(BonusType t)
    {
        // List.Find returns null when no bonus has this type, so callers check IsActiveBonus
        // first.
        return _activeBonus.Find((ScoreBonus b) => { return b.Type == t; });
    }

    /// <summary>
    /// Returns the rounded base value plus the bonus value truncated to int. For example, a base of
    /// 100 with an active bonus value of 25.7 gives 125.
    /// </summary>
    public static int GetActionValue(PlayerPhysics.ActionType type)
    {
        int val = 0;

        if (ACTION_BONUS.ContainsKey(type))
        {
            BonusType bt = ACTION_BONUS[type];

            if (BONUS_VALUE.ContainsKey(bt))
            {
                val = Mathf.RoundToInt(BONUS_VALUE[bt]);

                if (IsActiveBonus(bt))
                {
                    val += (int)GetActiveBonus(bt);
                }
            }
        }

        return val;
    }

    /// <summary>
    /// Same lookup as GetActionValue but without any active bonus added.
    /// </summary>
    public static int GetBaseActionValue(PlayerPhysics.ActionType type)
    {
        int val = 0;

        if (ACTION_BONUS.ContainsKey(type))
        {
            BonusType bt = ACTION_BONUS[type];

            if (BONUS_VALUE.ContainsKey(bt))
            {
                val = Mathf.RoundToInt(BONUS_VALUE[bt]);
            }
        }

        return val;
    }

    /// <summary>
    /// True only for mapped action types that have a base value and an active bonus. TARGET_HIT
    /// maps to TargetDestruction.
    /// </summary>
    public static bool isActiveActionBonus(PlayerPhysics.ActionType type)
    {   
        if (ACTION_BONUS.ContainsKey(type))
        {
            BonusType bt = ACTION_BONUS[type];

            if (BONUS_VALUE.ContainsKey(bt) && IsActiveBonus(bt))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Writes the total, distance, spark count, spark points with bonus and archery count to
    /// SaveData on every call. It returns the same sum as FinalScore.
    /// </summary>
    public static int GetFinalScore()
    {
        GameManager.SaveData.updateScoreData(Score + AppliedDistanceScore + AppliedSparkScore, PlayerController.Instance.playerPhysics.UnitDistance, SparkCount, (sparkScoreTracker + AppliedSparkScore), ArcheryCount);
        return Score + AppliedDistanceScore + AppliedSparkScore;
    }

    /// <summary>
    /// Coins are the minimum, plus a truncated share of distance, plus a truncated share of the
    /// action, spark and target trackers. For example, a minimum of 10, 1% of 2500 units (25) and
    /// 0.1% of 12000 points (12) give 47. The three coin fields are overwritten on each call.
    /// </summary>
    public void AddCoinsEarned()
    {
        coinsEarnedMinDistance = LiveTuning.LT_COINS_EARNED_MIN_VALUE;
        coinsEarnedDistance = (int)(LiveTuning.LT_COINS_EARNED_DISTANCE_PERCENT * PlayerController.Instance.playerPhysics.UnitDistance);
        coinsEarnedScore = (int)(LiveTuning.LT_COINS_EARNED_SCORE_PERCENT * (scoreActionTracker + scoreCollectTracker + scoreTargetTracker));

        int totalCoinsEarned = CoinsEarnedTotal;

        if (PersistentData.Opponent != null)  //is a multiplayer match
        {  

            // The opponent's run score, truncated to int.
            int opponentRunScore = (int)PersistentData.Opponent.rp;

            // While the match is unresolved, a strictly higher FinalScore adds the win coins; a
            // tie falls into the loss branch.
            if (GameManager.MatchmakingStatus == MatchmakingStatus.WAITING_FOR_SEND_REPLY) //is still an unresolved match
            {
                if (FinalScore > opponentRunScore) //&& just won
                {
                    totalCoinsEarned = CoinsEarnedTotal + LiveTuning.LT_COINS_EARNED_WIN;

                    GameManager.SaveData.AddCoins(totalCoinsEarned);
                }

                else  //else just lost
                {
                    totalCoinsEarned = CoinsEarnedTotal + LiveTuning.LT_COINS_EARNED_LOSS;

                    GameManager.SaveData.AddCoins(totalCoinsEarned);
                }

            }
            else //not still a match   // match has ended
            {
                // A match that has already resolved credits only the run's base coins.
                GameManager.SaveData.AddCoins(totalCoinsEarned);
            }
        }
        else //is a free run
        {
            GameManager.SaveData.AddCoins(totalCoinsEarned);
        
        }

        // Semicolon-separated fields: the score minus spark points, the spark points with the
        // spark bonus, coins credited, distance, archery count, and the final total.
        string strEventDesc = "Stats;" + (Score - SparkScore)
                            + ";" + (AppliedSparkScore + SparkScore)
                            + ";" + totalCoinsEarned
                            + ";" + PlayerController.Instance.playerPhysics.UnitDistance
                            + ";" + ArcheryCount
                            + ";" + (Score + AppliedDistanceScore + AppliedSparkScore)
                            ;
 
        // The event name depends on whether an opponent exists; both branches bump the free arrow
        // count.
        if(PersistentData.Opponent == null)
        {
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Free_Run_End", strEventDesc, string.Empty, string.Empty, string.Empty)));  
            GameManager.SaveData.AddGamesFreeArrowCount();
        }
        else
        {
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("MP_MatchEnd", strEventDesc, string.Empty, string.Empty, string.Empty)));
            GameManager.SaveData.AddGamesFreeArrowCount();
        }
        
        // Saves after the coins and counters have been updated.
        GameManager.SaveData.Save();
    }

    /// <summary>
    /// Points are round(action value × SparkMultiplier × district multiplier). For example, 125 × 2
    /// × 1.5 gives 375.
    /// </summary>
    private void OnMessage_PlayerAction(PlayerPhysics.PlayerActionMessage msg)
    {
        bool bonus = false;
        string bonusName = null;
        int points = Mathf.RoundToInt(GetActionValue(msg.Action) * SparkMultiplier * districtScoreBonusMultiplier);

        // Any action bonus, district bonus or spark multiplier above 1 plays the bonus sound and
        // bonus effect here. The plain effect further down is then skipped.
        if (isActiveActionBonus(msg.Action) || districtScoreBonusMultiplier > 1 || SparkMultiplier > 1)
        {
            AudioManager.Instance.PlayAudio( AudioManager.SourceType.USERINTERFACEINGAME, "actionBonus", false, 1f );
            
            EffectsManager.Instance.PlayScoreEffect(points, PlayerController.Instance.playerPhysics.transform, Vector3.zero, true);
            bonus = true;

            // The action bonus label takes precedence over the district label. A raised
            // SparkMultiplier alone leaves the label null.
            if (isActiveActionBonus(msg.Action))
            {
                switch (msg.Action)
                {
                    case PlayerPhysics.ActionType.JUMP_OVER:
                        bonusName = "jumpaction";
                        break;
                    case PlayerPhysics.ActionType.SLIDE_BREAK:
                        bonusName = "breakaction";
                        break;
                    case PlayerPhysics.ActionType.SLIDE_UNDER:
                        bonusName = "slideaction";
                        break;
                }
            }
            else if (districtScoreBonusMultiplier > 1) 
            {
                if (d4ActiveBonus)
                {
                    bonusName = "district04bonus";
                }
                else if (d5ActiveBonus)
                {
                    bonusName = "district05bonus";
                }
                else if (d12ActiveBonus)
                {
                    bonusName = "district12bonus";
                }
            }
        }

        // Zero points add nothing and do not count as an action. The ScoreUpdate carries the total
        // from before this add.
        if (points > 0)
        {
            MessageRouter.Instance.SendMessage(new PanelHUD.ScoreUpdate(new Message.Header(), Score, points, bonusName));
            _scoreTotal += points;
            
            if (!bonus)
            {
                EffectsManager.Instance.PlayScoreEffect(points, PlayerController.Instance.playerPhysics.transform, Vector3.zero, false); 
            }
            
            scoreActionTracker += points;
            numActionTracker += 1;
        }
    }

    private void OnMessage_ShootTarget(PlayerPhysics.ShootTargetMessage msg)
    {
        float arrowMulti = 1f;
        string bonusName = null;
        // With a streak factor of 0.1 and four consecutive hits, this gives 1 + 0.1 × 3 = 1.3. A
        // single hit gives 1.
        float hitStreakMulti = 1f + LiveTuning.LT_SCORE_HIT_STREAK_MULTIPLIER * (msg.ConsecutiveHits - 1);

        // Arrow types other than these three keep a multiplier of 1.
        if (msg.Arrow == TargetManager.ArrowType.Katniss)
        {
            arrowMulti = LiveTuning.LT_ARROW_KATNISS_MULTI;
        }
        else if (msg.Arrow == TargetManager.ArrowType.Primrose)
        {
            arrowMulti = LiveTuning.LT_ARROW_PRIMROSE_MULTI;
        }
        else if (msg.Arrow == TargetManager.ArrowType.Rue)
        {
            arrowMulti = LiveTuning.LT_ARROW_RUE_MULTI;
        }

        // The target's base value, with its bonus, times every multiplier. For example, 150 × 1 ×
        // 1 × 2 × 1.3 gives 390.
        float points = GetActionValue(PlayerPhysics.ActionType.TARGET_HIT);
        points *= SparkMultiplier * districtScoreBonusMultiplier * arrowMulti * hitStreakMulti;

        // Only TARGET_HIT gets a label from the action bonus; otherwise the district label
        // applies.
        if (isActiveActionBonus(msg.Action))
        {
            switch (msg.Action)
            {
                case PlayerPhysics.ActionType.TARGET_HIT:
                    bonusName = "targetdestruction";
                    break;
            }
        }
        else if (districtScoreBonusMultiplier > 1)
        {
            if (d4ActiveBonus)
            {
                bonusName = "district04bonus";
            }
            else if (d5ActiveBonus)
            {
                bonusName = "district05bonus";
            }
            else if (d12ActiveBonus)
            {
                bonusName = "district12bonus";
            }
        }

        int multiPoints = Mathf.RoundToInt(points);

        // Only hits worth more than 0 points are added and counted in numTargetTracker.
        if (multiPoints > 0)
        {
            MessageRouter.Instance.SendMessage(new PanelHUD.ScoreUpdate(new Message.Header(), Score, multiPoints, bonusName));
            _scoreTotal += multiPoints;
            
            scoreTargetTracker += multiPoints;
           
            numTargetTracker += 1;
        }
    }

    /// <summary>
    /// Bands are below 0.25 decent, 0.25 up to 0.5 good, 0.5 up to 1 great, and exactly 1 perfect.
    /// For example, 0.3 is good. None of the multipliers apply here, and the points go to
    /// scoreTargetTracker without counting a hit.
    /// </summary>
    private void OnMessage_ShootPercent(PlayerPhysics.ShootPercentMessage msg)
    {
        float points = 0;

        if (msg.Percent < 0.25f)
        {
            AudioManager.Instance.PlayAudio( AudioManager.SourceType.USERINTERFACEINGAME, "shootDecent", false, 1f );
            
            points += LiveTuning.LT_SCORE_HIT_BONUS_DECENT;

            MessageRouter.Instance.SendMessage(new PanelHUD.ShootingUpdate(new Message.Header(), msg));
        }
        else if (msg.Percent >= 0.25f && msg.Percent < 0.5f)
        {
            AudioManager.Instance.PlayAudio( AudioManager.SourceType.USERINTERFACEINGAME, "shootGood", false, 1f );
            
            points += LiveTuning.LT_SCORE_HIT_BONUS_GOOD;

            MessageRouter.Instance.SendMessage(new PanelHUD.ShootingUpdate(new Message.Header(), msg));
        }
        else if (msg.Percent >= 0.5f && msg.Percent < 1)
        {
            AudioManager.Instance.PlayAudio( AudioManager.SourceType.USERINTERFACEINGAME, "shootGreat", false, 1f );
            
            points += LiveTuning.LT_SCORE_HIT_BONUS_GREAT;

            MessageRouter.Instance.SendMessage(new PanelHUD.ShootingUpdate(new Message.Header(), msg));
        }
        else if (msg.Percent == 1)
        {
            AudioManager.Instance.PlayAudio( AudioManager.SourceType.USERINTERFACEINGAME, "shootPerfect", false, 1f );
            
            points += LiveTuning.LT_SCORE_HIT_BONUS_PERFECT;

            MessageRouter.Instance.SendMessage(new PanelHUD.ShootingUpdate(new Message.Header(), msg));            
        }
        else
        {
            // Any other value, such as one above 1, plays the decent sound and adds no points.
            AudioManager.Instance.PlayAudio( AudioManager.SourceType.USERINTERFACEINGAME, "shootDecent", false, 1f );
            
            MessageRouter.Instance.SendMessage(new PanelHUD.ShootingUpdate(new Message.Header(), msg));
        }

        int intPoints = Mathf.RoundToInt(points);

        if (intPoints > 0)
        {
            MessageRouter.Instance.SendMessage(new PanelHUD.ScoreUpdate(new Message.Header(), Score, intPoints, null));
            _scoreTotal += intPoints;
           
            scoreTargetTracker += intPoints;
        }
    }

    private void OnMessage_CollectSpark(PlayerPhysics.CollectSparkMessage msg)
    {
        string bonusName = null;
        // Every spark type other than silver or gold scores and counts as bronze.
        int sparkScore = LiveTuning.LT_SCORE_SPARK_BRONZE;

        if (msg.sparkType == Collectible.CollectibleType.SPARK_SILVER)
        {
            sparkScore = LiveTuning.LT_SCORE_SPARK_SILVER;
            numCollectTrackerS++;
        }
        else if (msg.sparkType == Collectible.CollectibleType.SPARK_GOLD)
        {
            sparkScore = LiveTuning.LT_SCORE_SPARK_GOLD;
            numCollectTrackerG++;
        }
        else
        {
            numCollectTrackerB++;
        }

        // For example, a gold base of 50 with SparkMultiplier 2 and district multiplier 1 gives
        // 100.
        int points = Mathf.RoundToInt(SparkMultiplier * sparkScore * districtScoreBonusMultiplier);

        // Sparks get only a district label here, because SparkBonus is applied at the end through
        // AppliedSparkScore.
        if (districtScoreBonusMultiplier > 1)
        {
            if (d4ActiveBonus)
            {
                bonusName = "district04bonus";
            }
            else if (d5ActiveBonus)
            {
                bonusName = "district05bonus";
            }
            else if (d12ActiveBonus)
            {
                bonusName = "district12bonus";
            }
        }

        // Unlike the other handlers, this sends the update and adds the points even when the
        // points are 0.
        MessageRouter.Instance.SendMessage(new PanelHUD.ScoreUpdate(new Message.Header(), Score, points, bonusName));
        _scoreTotal += points;
        
        // Stores the unmultiplied base value that AppliedSparkScore later scales.
        sparkScoreTracker += sparkScore;
        
        scoreCollectTracker += points;
        
    }

    /// <summary>
    /// Area codes 4, 5 and 12 apply their district bonus only if that bonus is active. Any other
    /// case resets the multiplier to 1, so code 5 with District05Bonus inactive gives 1.
    /// </summary>
    private void OnAreaUpdate(PanelHUD.AreaUpdate msg)
    {  
        if (IsActiveBonus(BonusType.District04Bonus) && msg.Code == 4)
        {
            districtScoreBonusMultiplier = GetActiveBonus(BonusType.District04Bonus);
            d4ActiveBonus = true;
            d5ActiveBonus = false;
            d12ActiveBonus = false;
        }
        else if (IsActiveBonus(BonusType.District05Bonus) && msg.Code == 5)
        {
            districtScoreBonusMultiplier = GetActiveBonus(BonusType.District05Bonus);
            d4ActiveBonus = false;
            d5ActiveBonus = true;
            d12ActiveBonus = false;
        }
        else if (IsActiveBonus(BonusType.District12Bonus) && msg.Code == 12)
        {
            districtScoreBonusMultiplier = GetActiveBonus(BonusType.District12Bonus);
            d4ActiveBonus = false;
            d5ActiveBonus = false;
            d12ActiveBonus = true;
        }
        else
        {
            districtScoreBonusMultiplier = 1f;
            d4ActiveBonus = false;
            d5ActiveBonus = false;
            d12ActiveBonus = false;
        }
    }

    public void printScoreDebug()
    {
    }
}
