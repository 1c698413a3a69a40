// The scenes the start registers with the engine, by index and name; each build makes the scene's root objects with the game's components.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Scenes
{
    // Spawn points of the segments: "NAME x y z" entries; a z range "20..40" puts one every 5 units.
    // {0} is the district's hazard variation, {1} its lane hazard variation.
    static readonly string[] RunningPoints = {
        "HAZARD_JUMP_{0} -2.5 0 30, HAZARD_SLIDE_{0} 2.5 0 60, COLLECTIBLE 0 1 20..40, POWERUP 0 1 80",
        "HAZARD_JUMP_SLIDE_{0} 2.5 0 30, HAZARD_LANE_{1} -2.5 0 60, COLLECTIBLE 0 1 50..70, POWERUP 0 1 80",
        "HAZARD_NO_JUMP_{0} -2.5 0 40, BREAKABLE_{0} 2.5 0 40, COLLECTIBLE 0 1 60..80, POWERUP 0 1 20",
        "HAZARD_JUMP_{0} 2.5 0 30, HAZARD_SLIDE_{0} -2.5 0 70, COLLECTIBLE 0 1 20..40, POWERUP 0 1 60",
    };
    const string BranchingPoints = "COLLECTIBLE 0 1 10..20";
    const string ShootingPoints = "TARGET_0 -5 2 35, TARGET_1 0 6 40, TARGET_2 5 2 45, TARGET_0 -5 2 55, TARGET_1 0 6 60, TARGET_2 5 2 65, "
        + "TARGETSTAND -5 0 35, TARGETSTAND 5 0 45, TARGETSTAND -5 0 55, TARGETSTAND 5 0 65";
    const string TutorialPoints = "HAZARD_JUMP_1 0 0 50";

    public static void Register()
    {
        Prefabs.Register();
        // the project's layer collision matrix: the coin magnet, on the runner's body, reaches pickups, never hazards
        Physics.IgnoreLayerCollision(Prefabs.CoinMagnetLayer, 11);
        EngineHost.RegisterScene(0, "Intro", BuildIntro);
        EngineHost.RegisterScene(1, "Main", null);
        EngineHost.RegisterScene(2, "Prototype", BuildPrototype);
        // additive district scenes, numbered as LevelSegmentDef numbers the districts
        EngineHost.RegisterScene(4, "District_04", () => BuildDistrict(4, 1, 1));
        EngineHost.RegisterScene(5, "District_05", () => BuildDistrict(5, 2, 2));
        EngineHost.RegisterScene(12, "District_12", () => BuildDistrict(12, 3, 1));
    }

    // The UI root (its camera first, so UICamera.mainCamera is there when UIManager wakes) and the
    // loader that makes the persistent managers.
    static void BuildIntro()
    {
        GameObject root = new GameObject("UI Root");
        GameObject camera = Child(root, "Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<UICamera>();
        root.AddComponent<UIRoot>().manualHeight = 1280;
        root.AddComponent<AtlasSwapper>();
        root.AddComponent<UIManager>();

        DevLoader loader = new GameObject("DevLoader").AddComponent<DevLoader>();
        loader.GameManagerPrefab = (GameObject)Resources.Load(Prefabs.GameManagerPath, typeof(GameObject));
    }

    // The gameplay scene. LevelManager comes before the chaser: its Start makes the character the
    // chaser's Start looks for.
    static void BuildPrototype()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Prefabs.Clip(camera.AddComponent<Animation>(), "Camera_Intro", 1.0f, WrapMode.Once);
        camera.AddComponent<PlayerCamera>();

        new GameObject("LevelManager").AddComponent<LevelManager>();
        new GameObject("ScoreManager").AddComponent<ScoreManager>();
        new GameObject("TargetManager").AddComponent<TargetManager>();
        new GameObject("EffectsManager").AddComponent<EffectsManager>();

        GameObject go = new GameObject("ObjectManager");
        Child(go, "Segments");
        Child(go, "LevelObjects");
        ObjectManager objects = go.AddComponent<ObjectManager>();
        objects.skyBox = new GameObject("Sky");
        objects.skyBox.AddComponent<MeshRenderer>();
        objects.skyD4 = Sky("Sky_D4");
        objects.skyD5 = Sky("Sky_D5");
        objects.skyD12 = Sky("Sky_D12");
        objects.skyShooting = Sky("Sky_Shooting");

        new GameObject("Chaser").AddComponent<ChaserController>();

        DistrictDirectory shared = Directory(1000);
        for (int i = 0; i < 2; i++) shared.RunningSegments.Add(Segment("Shooting", ObjectManager.SegmentType.SHOOTING, ShootingPoints));
        shared.BufferSegments.Add(Segment("Intro", ObjectManager.SegmentType.INTRO, ""));
        for (int i = 0; i < 4; i++) shared.BranchingSegments.Add(Segment("Tutorial", ObjectManager.SegmentType.RUNNING, TutorialPoints));
    }

    static void BuildDistrict(int number, int variation, int laneVariation)
    {
        DistrictDirectory district = Directory(number);
        foreach (string points in RunningPoints)
            district.RunningSegments.Add(Segment("Running", ObjectManager.SegmentType.RUNNING, string.Format(points, variation, laneVariation)));
        for (int i = 0; i < 2; i++) district.BranchingSegments.Add(Segment("Branching", ObjectManager.SegmentType.BRANCHING, BranchingPoints));
        for (int i = 0; i < 3; i++) district.BufferSegments.Add(Segment("Buffer", ObjectManager.SegmentType.BUFFER, ""));
    }

    static DistrictDirectory Directory(int number)
    {
        DistrictDirectory directory = new GameObject("District_" + number.ToString("00")).AddComponent<DistrictDirectory>();
        directory.districtNumber = number;
        directory.RunningSegments = new List<GameObject>();
        directory.BranchingSegments = new List<GameObject>();
        directory.BufferSegments = new List<GameObject>();
        return directory;
    }

    static Material Sky(string name)
    {
        Material sky = new Material((Shader)null);
        sky.name = name;
        return sky;
    }

    // A blank segment 100 long: three straight lane splines (a branching one spreads its outer lanes
    // to the two sides), the ground on layer 9 and the spawn points. The intro ground reaches back to
    // where the character waits.
    static GameObject Segment(string name, ObjectManager.SegmentType type, string points)
    {
        GameObject go = new GameObject(name);
        LevelSegment segment = go.AddComponent<LevelSegment>();
        segment.type = type;
        bool branching = type == ObjectManager.SegmentType.BRANCHING;
        bool intro = type == ObjectManager.SegmentType.INTRO;
        for (int lane = 0; lane < 3; lane++)
        {
            float x = (lane - 1) * 2.5f;
            GameObject spline = Child(go, "Spline_" + (ObjectManager.SegmentLane)lane);
            Child(spline, "Node_0", new Vector3(x, 0, 0));
            Child(spline, "Node_1", new Vector3(x, 0, 50));
            Child(spline, "Node_2", new Vector3(branching ? x * 12 : x, 0, 100));
            segment.Splines[lane] = spline.AddComponent<Spline>();
        }

        GameObject ground = Child(go, "Ground");
        ground.layer = 9;
        BoxCollider box = ground.AddComponent<BoxCollider>();
        box.center = new Vector3(0, -0.5f, intro ? 35 : 50);
        box.size = new Vector3(branching ? 70 : 10, 1, intro ? 130 : 100);

        GameObject spawnPoints = Child(go, "SpawnPoints");
        foreach (string entry in points.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] p = entry.Trim().Split(' ');
            string[] z = p[3].Split(new[] { ".." }, StringSplitOptions.None);
            for (float at = Number(z[0]); at <= Number(z[z.Length - 1]); at += 5)
                Child(spawnPoints, p[0], new Vector3(Number(p[1]), Number(p[2]), at));
        }
        return go;
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    public static GameObject Child(GameObject parent, string name)
    {
        return Child(parent, name, Vector3.zero);
    }

    public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = localPosition;
        return go;
    }
}
