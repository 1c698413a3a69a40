// One test per job of a run: a free run, moves against the hazards, pickups and powerups, archery, bail and continue, pause.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunJobsTests : GameFixture
{
    static PlayerPhysics Player { get { return PlayerController.Instance.playerPhysics; } }

    // A player past the run tutorials presses the main menu's play button and waits for the run
    // to take input (the intro chaser leaves).
    static void StartFreeRun()
    {
        Assert.True(MainMenuShown);
        PlayerSaveData save = GameManager.SaveData;
        save.TutorialWelcome = save.TutorialRunning = save.TutorialShooting = save.TutorialStumbleBees = false;
        save.TutorialShield = save.TutorialMagnet = save.TutorialSpeedBurst = save.TutorialMultiplier = save.TutorialBranching = false;
        Click(Find<PanelMainFeed>().NewGameButton.gameObject);
        for (int i = 0; i < 600 && (PlayerController.Instance == null || Player.bIntro); i++) EngineHost.Step();
        Assert.Equal(LevelManager.LevelState.GAME, LevelManager.State);
        Assert.Equal(UIManager.PanelState.HUD_DEFAULT, UIManager.CurrentPanelState);
    }

    static readonly Vector2 None = Vector2.zero, Up = new Vector2(0, 1), Down = new Vector2(0, -1);

    // Runs frames until the player is at z (the run goes along +z until the first reversed segment).
    static void RunTo(float z)
    {
        for (int i = 0; i < 300 && Player.position.z < z; i++) EngineHost.Step();
    }

    // The player runs at the object at z, makes the move 3 units before it, and runs on past it.
    static void Meet(float z, Vector2 move)
    {
        RunTo(z - 3f);
        if (move != None) Swipe(move);
        RunTo(z + 4f);
    }

    // An obstacle spawned by ObjectManager 20 units ahead in the player's lane.
    static float SpawnAhead(ObjectManager.ObstacleType type)
    {
        float z = Player.position.z + 20f;
        Assert.NotNull(ObjectManager.Instance.SpawnObstacle(type, new Vector3(Player.position.x, 0f, z), Quaternion.identity));
        return z;
    }

    // One of ObjectManager's pooled powerups of that kind, placed ahead in the player's lane as SpawnPowerup places it.
    static float PowerupAhead(PlayerPhysics.BonusFlags type, float ahead = 20f)
    {
        float z = Player.position.z + ahead;
        Transform pool = ObjectManager.Instance.transform.FindChild("LevelObjects");
        Powerup powerup = Enumerable.Range(0, pool.childCount).Select(i => pool.GetChild(i).GetComponent<Powerup>())
            .First(p => p != null && p.type == type && !p.Active);
        powerup.Spawn(new Vector3(Player.position.x, 1f, z), Quaternion.identity);
        return z;
    }

    [Fact]
    public void FreeRunStreamsSegmentsAndGrowsDistanceAndScore()
    {
        StartFreeRun();
        LevelSegment intro = ObjectManager.Instance.visibleSegments[0];
        Assert.Equal(ObjectManager.SegmentType.INTRO, intro.type);
        int distance = Player.UnitDistance;

        Wait(30f);
        Assert.False(Player.isInBail);
        // the intro and the buffer after it were passed and given back; running segments came
        Assert.False(intro.gameObject.activeSelf);
        Assert.Equal(ObjectManager.SegmentType.RUNNING, ObjectManager.Instance.visibleSegments[0].type);
        Assert.True(Player.UnitDistance > distance + 250, "distance " + Player.UnitDistance);
        Assert.True(ScoreManager.SparkCount > 0 && ScoreManager.Score > 0, "score " + ScoreManager.Score);
        Assert.Contains(Player.UnitDistance.ToString("n0"), Labels("PanelHUD"));
        // the HUD tallies the points it was sent
        int shown = int.Parse(Labels("SparkCount")[0], System.Globalization.NumberStyles.AllowThousands);
        Assert.True(shown > 0 && shown <= ScoreManager.Score, "shown " + shown);
    }

    static int Materials()
    {
        return Enum.GetValues(typeof(Craft.MaterialType)).Cast<Craft.MaterialType>().Sum(m => GameManager.SaveData.GetMaterialCount(m));
    }

    [Fact]
    public void MovesAgainstEachHazardKind()
    {
        var actions = new List<PlayerPhysics.ActionType>();
        var handler = new Welderix.Util.MessageRouter.Handler();
        handler.AddHandler<PlayerPhysics.PlayerActionMessage>(m => actions.Add(m.Action));
        StartFreeRun();

        Meet(SpawnAhead(ObjectManager.ObstacleType.HAZARD_JUMP_1), Up);
        Meet(SpawnAhead(ObjectManager.ObstacleType.HAZARD_SLIDE_1), Down);
        Meet(SpawnAhead(ObjectManager.ObstacleType.HAZARD_JUMP_SLIDE_1), Down);
        Meet(SpawnAhead(ObjectManager.ObstacleType.HAZARD_NO_JUMP_1), None);
        Assert.Equal(new[] { PlayerPhysics.ActionType.JUMP_OVER, PlayerPhysics.ActionType.SLIDE_UNDER,
            PlayerPhysics.ActionType.SLIDE_UNDER, PlayerPhysics.ActionType.NO_JUMP }, actions);
        Assert.Equal(ScoreManager.GetActionValue(PlayerPhysics.ActionType.JUMP_OVER) + 2 * ScoreManager.GetActionValue(PlayerPhysics.ActionType.SLIDE_UNDER), ScoreManager.ActionScore);

        // a breakable met sliding is smashed for a material; met running, the runner stumbles and is chased
        int stock = Materials();
        Meet(SpawnAhead(ObjectManager.ObstacleType.BREAKABLE_1), Down);
        Assert.Equal(PlayerPhysics.ActionType.SLIDE_BREAK, actions.Last());
        Assert.Equal(stock + 1, Materials());
        Meet(SpawnAhead(ObjectManager.ObstacleType.BREAKABLE_1), None);
        Assert.True(Player.IsPhysicsStateFlagSet(PlayerPhysics.PhysicsStateFlags.Chased));
        Assert.False(Player.isInBail);

        // a gap is cleared in the air
        float z = Player.position.z + 20f;
        GameObject pit = new GameObject("Gap");
        pit.layer = 11;
        BoxCollider box = pit.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, 1.5f, 0f);
        box.size = new Vector3(2f, 3f, 2f);
        Gap gap = pit.AddComponent<Gap>();
        gap.type = Hazard.HazardType.GAP;
        gap.Spawn(new Vector3(Player.position.x, 0f, z), Quaternion.identity);
        Meet(z, Up);
        Wait(0.5f);
        Assert.False(Player.isInBail);

        // a lane block always fails: the shield takes it and the player dodges to another lane
        Meet(PowerupAhead(PlayerPhysics.BonusFlags.Shield), None);
        Assert.True(Player.IsBonusFlagSet(PlayerPhysics.BonusFlags.Shield));
        float x = Player.position.x;
        Meet(SpawnAhead(ObjectManager.ObstacleType.HAZARD_LANE_1), None);
        Assert.False(Player.IsBonusFlagSet(PlayerPhysics.BonusFlags.Shield));
        Wait(0.5f);
        Assert.False(Player.isInBail);
        Assert.True(Mathf.Abs(Player.position.x - x) > 2f, "x " + x + " -> " + Player.position.x);

        // jumping where a no-jump hazard forbids it bails
        Meet(SpawnAhead(ObjectManager.ObstacleType.HAZARD_NO_JUMP_1), Up);
        Assert.True(Player.isInBail);
        handler.RemoveAll();
    }

    // Back to the middle lane (the one without hazards) once the track no longer branches.
    static void KeepToMiddleLane()
    {
        LevelSegment seg = ObjectManager.Instance.visibleSegments[0];
        if (seg.type != ObjectManager.SegmentType.RUNNING && seg.type != ObjectManager.SegmentType.BUFFER) return;
        Vector3 middle = seg.Splines[1].GetPositionOnSpline(Player.SplineTime);
        float side = Vector3.Dot(Player.position - middle, Player.transform.right);
        if (Mathf.Abs(side) > 1.5f && !Player.isInAir) Swipe(side > 0 ? new Vector2(-1, 0) : new Vector2(1, 0));
    }

    [Fact]
    public void PickupsAndEachPowerup()
    {
        var started = new Dictionary<PlayerPhysics.BonusFlags, float>();
        var lasted = new Dictionary<PlayerPhysics.BonusFlags, float>();
        var handler = new Welderix.Util.MessageRouter.Handler();
        handler.AddHandler<PlayerPhysics.BonusItemMessage>(m =>
        {
            if (m.timeAmount >= 0f) started[m.bonusItem] = Time.time;
            else lasted[m.bonusItem] = Time.time - started[m.bonusItem];
        });
        StartFreeRun();

        // the four powerups in a row
        var kinds = new[] { PlayerPhysics.BonusFlags.Shield, PlayerPhysics.BonusFlags.Magnet, PlayerPhysics.BonusFlags.Multiplier, PlayerPhysics.BonusFlags.SpeedBurst };
        float z = 0f;
        for (int i = 0; i < kinds.Length; i++) z = PowerupAhead(kinds[i], 15f + 3f * i);
        RunTo(z + 2f);
        foreach (PlayerPhysics.BonusFlags kind in kinds) Assert.True(Player.IsBonusFlagSet(kind), kind + " not on");
        Assert.Equal(LiveTuning.LT_BONUS_MULTIPLIER_VALUE, ScoreManager.SparkMultiplier);
        float from = Player.position.z;
        Wait(1f);
        Assert.True(Player.position.z - from > LiveTuning.LT_BONUS_SPEED_VALUE - 2f, "speed " + (Player.position.z - from));

        // sparks in the next lane: the magnet pulls them in, the multiplier doubles them, and every
        // 20th pickup ObjectManager spawns is a crafting material, which goes to the save
        int sparks = ScoreManager.SparkCount, sparkScore = ScoreManager.SparkScore;
        int stock = Materials();
        z = Player.position.z + 15f;
        for (int i = 0; i < LiveTuning.LT_SPAWN_MATERIAL; i++)
            Assert.NotNull(ObjectManager.Instance.SpawnCollectible(new Vector3(Player.position.x + 2.5f, 1f, z + 2f * i)));
        RunTo(z + 2f * LiveTuning.LT_SPAWN_MATERIAL + 3f);
        Wait(0.5f);
        Assert.Equal(sparks + LiveTuning.LT_SPAWN_MATERIAL - 1, ScoreManager.SparkCount);
        Assert.Equal(sparkScore + (LiveTuning.LT_SPAWN_MATERIAL - 1) * LiveTuning.LT_SCORE_SPARK_BRONZE * 2, ScoreManager.SparkScore);
        Assert.Equal(stock + 1, Materials());

        // each bonus ends one second after its time is up (a new player's bonus skills are at level 0)
        Wait(12f);
        foreach (PlayerPhysics.BonusFlags kind in kinds) Assert.False(Player.IsBonusFlagSet(kind), kind + " still on");
        Assert.Equal(1f, ScoreManager.SparkMultiplier);
        float[] times = { LiveTuning.LT_BONUS_SHIELD_TIME, LiveTuning.LT_BONUS_MAGNET_TIME, LiveTuning.LT_BONUS_MULTIPLIER_TIME, LiveTuning.LT_BONUS_SPEED_TIME };
        for (int i = 0; i < kinds.Length; i++) Assert.InRange(lasted[kinds[i]], times[i] + 0.95f, times[i] + 1.1f);
        handler.RemoveAll();
    }

    // A tap in the upper part of the screen, in the left, middle or right third.
    static void Tap(int third)
    {
        Vector2 at = new Vector2(Screen.width * (third + 0.5f) / 3f, Screen.height * 0.75f);
        EngineHost.TouchBegin(at);
        EngineHost.Step();
        EngineHost.TouchEnd(at);
        EngineHost.Step();
    }

    [Fact]
    public void ArcheryHitsAndMisses()
    {
        var hits = new List<TargetManager.ArrowType>();
        var handler = new Welderix.Util.MessageRouter.Handler();
        handler.AddHandler<PlayerPhysics.ShootTargetMessage>(m => hits.Add(m.Arrow));
        GameManager.SaveData.AddArrows(TargetManager.ArrowType.Rue, 1);
        StartFreeRun();

        // the tenth segment is a shooting one; the run keeps to the middle lane, which has no hazards
        for (int i = 0; i < 30 * 120 && !Player.IsPhysicsStateFlagSet(PlayerPhysics.PhysicsStateFlags.Shooting); i++)
        {
            KeepToMiddleLane();
            EngineHost.Step();
        }
        Assert.True(Player.IsPhysicsStateFlagSet(PlayerPhysics.PhysicsStateFlags.Shooting), "no shooting segment, at " + Player.UnitDistance);
        Assert.False(Player.isInBail);

        // a tap on the left shoots the best arrow, the Rue one, at the near left target
        Tap(0);
        Assert.Equal(0, GameManager.SaveData.GetArrowCount(TargetManager.ArrowType.Rue));
        Assert.Equal(new[] { TargetManager.ArrowType.Rue }, hits);
        Assert.Equal(Mathf.RoundToInt(ScoreManager.GetActionValue(PlayerPhysics.ActionType.TARGET_HIT) * LiveTuning.LT_ARROW_RUE_MULTI), ScoreManager.ArcheryScore);
        // the next left target is still out of reach: a basic arrow misses and the streak ends
        Tap(0);
        Assert.Single(hits);
        Assert.Equal(0, Player.ConsecutiveTargets);
        // a swipe up shoots the target above
        Swipe(Up);
        Assert.Equal(new[] { TargetManager.ArrowType.Rue, TargetManager.ArrowType.Basic }, hits);
        Assert.Equal(2, ScoreManager.ArcheryCount);
        Assert.Equal(3f, Player.ArrowsShot);
        handler.RemoveAll();
    }

    [Fact]
    public void BailContinueAndRoundSummary()
    {
        StartFreeRun();
        // past the distance where a bail only offers a retry, the run meets a jump hazard without jumping
        // (the continue panel counts down meanwhile, so the test waits only until the bail)
        for (int i = 0; i < 600 && Player.UnitDistance <= LiveTuning.LT_AUTOMATIC_RESTART_DISTANCE; i++) EngineHost.Step();
        SpawnAhead(ObjectManager.ObstacleType.HAZARD_JUMP_1);
        for (int i = 0; i < 300 && !Player.isInBail; i++) EngineHost.Step();
        Assert.True(Player.isInBail);
        Wait(1.5f);
        Assert.Equal(UIManager.PanelState.CONTINUE, UIManager.CurrentPanelState);

        // continue: the rewarded video plays and the run goes on
        Click(Find<PanelContinue>().Continue.gameObject);
        Wait(0.5f);
        Assert.Equal(UIManager.PanelState.HUD_DEFAULT, UIManager.CurrentPanelState);
        Assert.False(Player.isInBail);
        int distance = Player.UnitDistance;
        Wait(8f);
        Assert.True(Player.UnitDistance > distance + 50, "distance " + Player.UnitDistance);

        // the second bail: this time the player cancels and gets the round summary
        SpawnAhead(ObjectManager.ObstacleType.HAZARD_JUMP_1);
        for (int i = 0; i < 300 && !Player.isInBail; i++) EngineHost.Step();
        Wait(1.5f);
        Assert.Equal(UIManager.PanelState.CONTINUE, UIManager.CurrentPanelState);
        int coins = GameManager.SaveData.GetCoins();
        Click(Find<PanelContinue>().Quit.gameObject);
        Assert.Equal(UIManager.PanelState.ROUND_SUMMARY, UIManager.CurrentPanelState);
        Assert.Equal(LevelManager.LevelState.ENDGAME, LevelManager.State);
        Assert.True(ScoreManager.CoinsEarnedTotal >= LiveTuning.LT_COINS_EARNED_MIN_VALUE + (int)(LiveTuning.LT_COINS_EARNED_DISTANCE_PERCENT * Player.UnitDistance));
        Assert.Equal(coins + ScoreManager.CoinsEarnedTotal, GameManager.SaveData.GetCoins());
        PlayerSaveData saved = new PlayerSaveData();
        saved.Load();
        Assert.Equal(GameManager.SaveData.GetCoins(), saved.GetCoins());

        // the total is tallied, then the button leads to the main menu
        Wait(6f);
        Assert.Contains(ScoreManager.FinalScore.ToString("n0"), Labels("TotalScore"));
        Click(Find<PanelRoundSummary>().MainButton.gameObject);
        for (int i = 0; i < 300 && !MainMenuShown; i++) EngineHost.Step();
        Assert.True(MainMenuShown);
    }

    [Fact]
    public void PauseResumeAndQuit()
    {
        StartFreeRun();
        // a spark is picked up and the HUD starts counting its points
        ObjectManager.Instance.SpawnCollectible(new Vector3(Player.position.x, 1f, Player.position.z + 10f));
        PanelHUD hud = Find<PanelHUD>();
        for (int i = 0; i < 150 && hud.getDisplayScore() == 0; i++) EngineHost.Step();
        Assert.True(hud.getDisplayScore() > 0);

        // the back key pauses: the pause menu shows and the run and its time stand still
        EngineHost.KeyDown(KeyCode.Escape);
        EngineHost.Step();
        Assert.Equal(UIManager.PanelState.PAUSE_MENU, UIManager.CurrentPanelState);
        Assert.Equal(LevelManager.LevelState.PAUSED, LevelManager.State);
        Assert.True(LevelManager.Instance.isGamePaused);
        float z = Player.position.z, time = Time.time;
        Wait(2f);
        Assert.Equal(z, Player.position.z);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(time, Time.time);

        // resume: after the restart hold the run goes on
        Click(Find<PanelPauseMenu>().ResumeButton.gameObject);
        Assert.Equal(UIManager.PanelState.HUD_DEFAULT, UIManager.CurrentPanelState);
        Assert.Equal(LevelManager.LevelState.GAME, LevelManager.State);
        Assert.False(LevelManager.Instance.isGamePaused);
        Wait(3f);
        Assert.True(Player.position.z > z + 10f, "z " + Player.position.z);

        // leaving the app pauses too; quit goes back to the main menu
        EngineHost.Focus(false);
        EngineHost.Step();
        Assert.Equal(UIManager.PanelState.PAUSE_MENU, UIManager.CurrentPanelState);
        Assert.Equal(LevelManager.LevelState.PAUSED, LevelManager.State);
        EngineHost.Focus(true);
        Click(Find<PanelPauseMenu>().QuitButton.gameObject);
        for (int i = 0; i < 300 && !MainMenuShown; i++) EngineHost.Step();
        Assert.True(MainMenuShown);
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
    }
}
