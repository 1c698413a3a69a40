// The prefabs the start registers under their Resources paths, built on first use with the game's components.
using System;
using UnityEngine;

public static class Prefabs
{
    /// <summary>
    /// Scenes.BuildIntro loads the GameManager prefab through this same constant, so the
    /// registration key and the lookup cannot drift apart.
    /// </summary>
    public const string GameManagerPath = "Prefabs/GameManager";
    /// <summary>
    /// Scenes.Register turns off collisions between this layer and layer 11, which is the layer
    /// BuildHazard and BuildBreakable put their triggers on.
    /// </summary>
    public const int CoinMagnetLayer = 12;
    /// <summary>
    /// Prefix for every level-object path below, so a hazard registers as
    /// "Prefabs/LevelObjects/JumpHazards/JumpHazard_01".
    /// </summary>
    const string LevelObjects = "Prefabs/LevelObjects/";

    // Sound keys the code plays, per AudioGroup array of UIAudio and GlobalAudio.
    const string UISounds = "confirm craft error spin upgrade menu reeldisplay reelstop slotloop mpwin mplose scoretally scoretallysoft";
    /// <summary>
    /// Some of these keys also appear in UISounds; each array still gets its own separate groups
    /// from Sounds.
    /// </summary>
    const string UITransitionSounds = "gestureanim mplose mpwin upgrade";
    const string Music = "musicMenu musicGame";

    public static void Register()
    {
        // Only the builder delegate is stored here; no object exists until the path is asked for.
        EngineHost.RegisterPrefab(GameManagerPath, BuildGameManager);
        EngineHost.RegisterPrefab("Prefabs/PlayHavenManager", () => new GameObject("PlayHavenManager").AddComponent<PlayHaven.PlayHavenManager>().gameObject);
        EngineHost.RegisterPrefab("Audio/AudioManagerSource", BuildAudioSource);
        EngineHost.RegisterPrefab("Audio/UI_Audio", BuildUIAudio);
        EngineHost.RegisterPrefab("Audio/Global_Audio", BuildGlobalAudio);
        EngineHost.RegisterPrefab("Prefabs/Characters/Male_01", () => BuildCharacter("Male_01"));
        EngineHost.RegisterPrefab("Prefabs/Characters/Female_01", () => BuildCharacter("Female_01"));

        // Each hazard path pairs by index with the type in the next array, so the two arrays must
        // keep the same length and order.
        string[] hazards = { "JumpHazards/JumpHazard", "JumpSlideHazards/JumpSlideHazard", "NoJumpHazards/NoJumpHazard",
            "SlideHazards/SlideHazard", "LaneHazards/LaneHazard" };
        Hazard.HazardType[] types = { Hazard.HazardType.JUMP, Hazard.HazardType.JUMP_SLIDE, Hazard.HazardType.NO_JUMP,
            Hazard.HazardType.SLIDE, Hazard.HazardType.LANE };
        for (int i = 0; i < hazards.Length; i++)
        {
            // LANE hazards get two variations and the others get three, which makes 4 × 3 + 2 = 14
            // hazard prefabs.
            for (int variation = 1; variation <= (types[i] == Hazard.HazardType.LANE ? 2 : 3); variation++)
            {
                // For i = 0 and variation 1 this gives "JumpHazards/JumpHazard_01", and the object
                // built for it is named "JumpHazard_01", the part after the slash.
                string path = hazards[i] + "_0" + variation;
                // path and type are new locals on each pass, so each lambda captures its own
                // values. A C# for-loop variable is shared across passes, so reading types[i]
                // inside the lambda would see i after the loop has ended.
                Hazard.HazardType type = types[i];
                EngineHost.RegisterPrefab(LevelObjects + path, () => BuildHazard(path.Substring(path.IndexOf('/') + 1), type));
            }
        }
        for (int variation = 1; variation <= 3; variation++)
        {
            // name is a fresh local on each pass for the same reason: the lambda runs later, after
            // the loop has finished.
            string name = "Breakable_0" + variation;
            EngineHost.RegisterPrefab(LevelObjects + "Breakables/" + name, () => BuildBreakable(name));
        }
        // Each id becomes the collectible's enum value once upper-cased, for example
        // "Spark_Bronze" → SPARK_BRONZE. An id with no matching member makes Enum.Parse throw when
        // that prefab is first built.
        foreach (string id in new[] { "Spark_Bronze", "Spark_Silver", "Spark_Gold", "Material_Bread", "Material_Wood", "Material_Metal",
            "Material_Net", "Material_Solenoid", "Material_Coal", "Material_Primrose", "Material_Rue", "Material_Katniss" })
            EngineHost.RegisterPrefab(LevelObjects + "Collectibles/" + id, () => BuildCollectible(id));
        // These ids are parsed into PlayerPhysics.BonusFlags as written, with matching case, so
        // they must spell the member names exactly.
        foreach (string id in new[] { "Shield", "Magnet", "Multiplier", "SpeedBurst" })
            EngineHost.RegisterPrefab(LevelObjects + "Powerups/Powerup_" + id, () => BuildPowerup(id));
        // Each direction becomes a T_SWIPE_ member, for example "Left" → T_SWIPE_LEFT.
        foreach (string id in new[] { "Left", "Up", "Down", "Right" })
            EngineHost.RegisterPrefab(LevelObjects + "TutorialObjects/Tutorial_Swipe" + id, () => BuildTutorialObject(id));
        // Targets, stands and markers carry only their component, with no collider or mesh.
        EngineHost.RegisterPrefab(LevelObjects + "Targets/Target_01", () => new GameObject("Target_01").AddComponent<LevelObject>().gameObject);
        EngineHost.RegisterPrefab(LevelObjects + "Targets/TargetStand_01", () => new GameObject("TargetStand_01").AddComponent<LevelObject>().gameObject);
        EngineHost.RegisterPrefab(LevelObjects + "DistanceMarkers/DistanceMarker_01", () => new GameObject("DistanceMarker_01").AddComponent<DistanceMarker>().gameObject);
    }

    // The persistent managers; AchievementManager and AdManager are there before GameManager wakes.
    static GameObject BuildGameManager()
    {
        GameObject go = new GameObject("GameManager");
        go.AddComponent<AudioManager>();
        go.AddComponent<AchievementManager>();
        go.AddComponent<AdManager>();
        go.AddComponent<GameManager>();
        return go;
    }

    static GameObject BuildAudioSource()
    {
        GameObject go = new GameObject("AudioManagerSource");
        // The AudioSource sits on the same object and is handed straight to AudioManagerSource's
        // field.
        go.AddComponent<AudioManagerSource>().audioSource = go.AddComponent<AudioSource>();
        return go;
    }

    static GameObject BuildUIAudio()
    {
        GameObject go = new GameObject("UI_Audio");
        UIAudio audio = go.AddComponent<UIAudio>();
        audio._userInterfaceSFX = Sounds(UISounds);
        // An empty key string yields a zero-length array rather than a group with a blank name.
        audio._userInterfaceInGameSFX = Sounds("");
        audio._userInterfaceTransitionSFX = Sounds(UITransitionSounds);
        audio._musicSFX = Sounds(Music);
        return go;
    }

    static GameObject BuildGlobalAudio()
    {
        GameObject go = new GameObject("Global_Audio");
        GlobalAudio audio = go.AddComponent<GlobalAudio>();
        audio._playerActionSFX = Sounds("bees jump land lanechange shoot slide");
        audio._playerAmbientSFX = Sounds("bail stumble");
        audio._playerStateSFX = Sounds("beesLoop");
        audio._enviroSFX = Sounds("enter4 enter5 enter12 enterBranching enterShooting");
        audio._obstacleSFX = Sounds("targetHitDefault targetHitRue targetHitPrimrose targetHitKatniss");
        audio._collectibleSFX = Sounds("collectSparkBronze collectSparkSilver collectSparkGold");
        audio._materialSFX = Sounds("collectBonus");
        audio._powerupSFX = Sounds("collectShield collectMagnet collectMultiply collectSpeed shieldOff magnetOff multiplyOff speedOff");
        audio._footstepSFX = Sounds("footstep");
        return go;
    }

    // One group per key, holding one blank clip of that name.
    static AudioGroup[] Sounds(string keys)
    {
        // RemoveEmptyEntries drops doubled or trailing spaces, so the number of groups equals the
        // number of words.
        string[] names = keys.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        AudioGroup[] groups = new AudioGroup[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            groups[i] = new AudioGroup();
            groups[i].groupID = names[i];
            groups[i].volume = 1f;
            // Each group's single clip is loaded from Resources under "Audio/" plus the key, so
            // "jump" loads "Audio/jump".
            groups[i].clips = new AudioClip[] { (AudioClip)Resources.Load("Audio/" + names[i], typeof(AudioClip)) };
        }
        return groups;
    }

    // The runner: its clips with the events the code takes (FootStep while running, StartSession
    // at the end of the start), a kinematic body with a trigger box, the hips bone, the skinned
    // mesh and the coin magnet (off until the magnet powerup turns it on).
    static GameObject BuildCharacter(string name)
    {
        GameObject go = new GameObject(name);
        go.tag = "Player";
        Animation animation = go.AddComponent<Animation>();
        Clip(animation, "Nav_StartIdle", 1.0f, WrapMode.Loop);
        // Clip has to add Nav_StartIdle first; only then can GetClip find it and make it the
        // default clip.
        animation.clip = animation.GetClip("Nav_StartIdle");
        // FootStep fires at 0.15 s and at 0.5 s of a 0.7 s loop, which is two steps per cycle.
        Clip(animation, "Nav_F", 0.7f, WrapMode.Loop, "FootStep", 0.15f, "FootStep", 0.5f);
        // The StartSession event sits at 1.0 s, the clip's full length, so it fires as the clip
        // ends.
        Clip(animation, "Nav_Run_Start", 1.0f, WrapMode.Once, "StartSession", 1.0f);
        // ClampForever holds the last pose until another clip replaces it.
        Clip(animation, "Jump_Up", 0.5f, WrapMode.ClampForever);
        Clip(animation, "Jump_Land", 0.3f, WrapMode.Once);
        Clip(animation, "Nav_Slide", 1.0f, WrapMode.Once);
        Clip(animation, "Nav_Slide_Again", 1.0f, WrapMode.Once);
        Clip(animation, "Nav_Shooting", 0.7f, WrapMode.Loop);
        foreach (string clip in new[] { "Nav_Shoot_Left", "Nav_Shoot_Up", "Nav_Shoot_Right", "Nav_Switch_L", "Nav_Switch_R" })
            Clip(animation, clip, 0.3f, WrapMode.Once);
        foreach (string clip in new[] { "Nav_Stumble", "Nav_Stumble_Left", "Nav_Stumble_Right", "Nav_Continue_Entry" })
            Clip(animation, clip, 0.5f, WrapMode.Once);
        foreach (string clip in new[] { "Nav_Fail_Over", "Nav_Fail_Back", "Nav_Fail_Fall", "Nav_Fail_Left", "Nav_Fail_Right" })
            Clip(animation, clip, 1.0f, WrapMode.ClampForever);
        Clip(animation, "Nav_Continue_Idle", 1.0f, WrapMode.Loop);

        // Kinematic with no gravity, the body moves only when code moves it, while it still lets
        // its trigger box report contacts.
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // A centre at y = 1 with height 2 makes the box span from the feet (y = 0) to y = 2.
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(0.8f, 2, 0.8f);

        go.AddComponent<PlayerController>();
        PlayerPhysics physics = go.AddComponent<PlayerPhysics>();
        go.AddComponent<PlayerAnimation>();
        go.AddComponent<PlayerInput>();

        Scenes.Child(Scenes.Child(go, "Reference"), "Hips", new Vector3(0, 1, 0));
        Scenes.Child(go, "Mesh").AddComponent<SkinnedMeshRenderer>();

        GameObject magnet = Scenes.Child(go, "CoinMagnet");
        magnet.layer = CoinMagnetLayer;
        BoxCollider magnetBox = magnet.AddComponent<BoxCollider>();
        magnetBox.isTrigger = true;
        // The magnet box spans x −5..5 and z 0..10, so it reaches only ahead of the runner.
        magnetBox.center = new Vector3(0, 1, 5);
        magnetBox.size = new Vector3(10, 4, 10);
        magnetBox.enabled = false;
        magnet.AddComponent<CoinMagnetCollision>();
        // PlayerPhysics gets the magnet object itself, not just its collider.
        physics.coinMagnetCollision = magnet;
        return go;
    }

    // A clip of that length; events are pairs of function name and time.
    public static void Clip(Animation animation, string name, float length, WrapMode wrapMode, params object[] events)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        clip.wrapMode = wrapMode;
        // Events are read two items at a time. An odd count makes events[i + 1] go out of range,
        // and the time must be a boxed float, because an int such as 1 fails the cast.
        for (int i = 0; i < events.Length; i += 2)
        {
            AnimationEvent e = new AnimationEvent();
            e.functionName = (string)events[i];
            e.time = (float)events[i + 1];
            clip.AddEvent(e);
        }
        // The clip is stored under its name, which is what GetClip and playback by name look up.
        animation.AddClip(clip, name);
    }

    // A pooled level object on that layer with a trigger box.
    static GameObject Trigger(string name, int layer, Vector3 center, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.layer = layer;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = center;
        box.size = size;
        return go;
    }

    static GameObject BuildHazard(string name, Hazard.HazardType type)
    {
        // A box 3 tall centred at y = 1.5 stands on the ground from 0 to 3. LANE hazards are 2
        // deep and the others 0.5.
        GameObject go = Trigger(name, 11, new Vector3(0, 1.5f, 0), new Vector3(2, 3, type == Hazard.HazardType.LANE ? 2 : 0.5f));
        Hazard hazard = go.AddComponent<Hazard>();
        hazard.type = type;
        // The renderer array holds one renderer, on the "Mesh" child.
        hazard.meshRenderer = new MeshRenderer[] { Scenes.Child(go, "Mesh").AddComponent<MeshRenderer>() };
        return go;
    }

    static GameObject BuildBreakable(string name)
    {
        // A breakable uses the same layer-11 box as a non-lane hazard but has no mesh child.
        GameObject go = Trigger(name, 11, new Vector3(0, 1.5f, 0), new Vector3(2, 3, 0.5f));
        go.AddComponent<Breakable>();
        return go;
    }

    static GameObject BuildCollectible(string id)
    {
        // Collectibles sit on layer 10 with a box centred on their origin.
        GameObject go = Trigger(id, 10, Vector3.zero, new Vector3(1, 1.5f, 1));
        Collectible collectible = go.AddComponent<Collectible>();
        collectible.type = (Collectible.CollectibleType)Enum.Parse(typeof(Collectible.CollectibleType), id.ToUpperInvariant());
        collectible.mesh = Scenes.Child(go, "Mesh").AddComponent<MeshRenderer>();
        return go;
    }

    static GameObject BuildPowerup(string id)
    {
        GameObject go = Trigger("Powerup_" + id, 10, Vector3.zero, new Vector3(1.5f, 2, 1.5f));
        Powerup powerup = go.AddComponent<Powerup>();
        powerup.type = (PlayerPhysics.BonusFlags)Enum.Parse(typeof(PlayerPhysics.BonusFlags), id);
        powerup.mesh = Scenes.Child(go, "Mesh").AddComponent<MeshRenderer>();
        // The shadow is a separate child with its own renderer, kept in the powerup's shadow
        // field.
        powerup.shadow = Scenes.Child(go, "Shadow");
        powerup.shadow.AddComponent<MeshRenderer>();
        return go;
    }

    static GameObject BuildTutorialObject(string direction)
    {
        // An 8-wide box covers all three lanes, which Scenes places at x = −2.5, 0 and 2.5.
        GameObject go = Trigger("Tutorial_Swipe" + direction, 10, new Vector3(0, 1.5f, 0), new Vector3(8, 3, 1));
        go.AddComponent<TutorialObject>().tutorialType =
            (TutorialObject.swipeDirection)Enum.Parse(typeof(TutorialObject.swipeDirection), "T_SWIPE_" + direction.ToUpperInvariant());
        return go;
    }
}
