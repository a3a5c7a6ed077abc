// Scene 1, the 3D world: cameras, the player and the AI rivals (skeletons, skins, ropes, crowns),
// the level (five pattern tiers kept as prefabs, the level rules sheet), the ground, the finish, the
// buildings and the curved world. Layout: the race runs along +z; grips hang at GripY, GripSpacing apart.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VacuumShaders.CurvedWorld;

/// <summary>
/// Builds the 3D world scene in code in one pass of Build: cameras, ground, start platform, the
/// player and three AI rivals, the finish, the level and pattern managers, and the building
/// spawner, with each component's fields wired through Kit.Set. The order matters. The animator
/// controller and grip settings are made first because Skeleton and Grip read them, and each
/// character must exist before the crown lookup, camera rig and managers that point at it. The
/// private helpers each build one kind of object and return it. Tier turns pattern-building actions
/// into children of a tier container, laid out in grip spacing.
/// </summary>
public static class WorldScene
{
    // Item names the shop (ShopScene) sells; SC_CharacterSkins and RopeManager find them by these names.
    public static readonly string[] normalClothes = { "Liam_Tshirt", "Liam_Hoodie", "Liam_Suit", "Liam_Jersey" };
    public static readonly string[] headAccessories = { "Liam_Hair", "Liam_Cap", "Liam_Headphones", "Liam_Crown" };
    public static readonly string[] specialClothes = { "Robot", "Ninja", "Astronaut", "Pirate" };
    public static readonly string[] dances = { "Hip Hop Dancing (1)", "Salsa Dancing", "Robot Dancing", "Twist Dancing" };
    public static readonly string[] ropeSkins = { "noir_defaut", "rouge", "bleu", "vert", "or" };

    public static GameManager gameManager;
    public static MainCharacter player;
    public static Camera mainCamera, cinematicCamera;
    public static LevelManager levelManager;

    /// <summary>
    /// Layout constants in world units. PatternLength is two GripSpacings, so each tier pattern
    /// holds grips at local z 0 and 30 and ends one spacing after its last grip. GripY and
    /// FirstGripZ set PatternManager.firstGripPosition, and GripRange is the trigger radius of
    /// every grip.
    /// </summary>
    const float GripY = 26f, GripSpacing = 30f, GripRange = 18f, PatternLength = 60f, FirstGripZ = 25f;
    /// <summary>
    /// Shared default material: Mesh falls back to it when no material is passed, and every
    /// character body part uses it.
    /// </summary>
    static readonly Material gray = Kit.Mat("Gray", Color.gray);
    static GripSettings gripSettings;
    static RuntimeAnimatorController controller;

    public static void Build()
    {
        // The controller and grip settings must exist before any Character or Grip call, since
        // Skeleton assigns this controller and Grip reads gripSettings.
        controller = new RuntimeAnimatorController { name = "Character", animationClips = new[] { "oldDancing", "run", "jump", "fly", "rope" }.Select(Clip).ToArray() };
        gripSettings = Kit.Asset<GripSettings>("GripSettings");
        gripSettings.enabledMat = Kit.Mat("GripEnabled", Color.green);
        gripSettings.activatedMat = Kit.Mat("GripActivated", Color.yellow);
        gripSettings.disabledMat = Kit.Mat("GripDisabled", Color.white);

        mainCamera = Kit.Add<Camera>("Main Camera", null, new Vector3(0, 8.65f, -14));
        mainCamera.tag = "MainCamera";
        mainCamera.transform.rotation = Quaternion.Euler(15, 0, 0);
        cinematicCamera = Kit.Add<Camera>("Cinematic Camera");
        cinematicCamera.enabled = false;

        var ground = Mesh("Sol_100", null, new Vector3(0, -20, 0), Kit.Mat("Sol", Color.gray)).transform;
        ground.gameObject.AddComponent<Ground>();
        // The ground box is a trigger 20 high, centred 10 below the ground object. With the ground
        // at y -20 its top is at y -20, and it runs 100000 along z to cover the race.
        Box(ground, new Vector3(0, -10, 0), new Vector3(2000, 20, 100000), true);
        var start = Mesh("StartPlatform", null, Vector3.zero);
        start.gameObject.layer = Kit.EnvironementLayer;
        // Solid start box: centred at y -0.5 with height 1, its top is at y 0, and it spans z -30
        // to 10 beneath the player, who spawns at y 2.65.
        Box(start.transform, new Vector3(0, -0.5f, -10), new Vector3(10, 1, 40), false);

        player = Character<MainCharacter>("Player", new Vector3(0, 2.65f, 0), out var playerRope);
        var rig = Kit.Add<MainCamera>("CameraRig");
        Kit.Set(rig, "target", player.transform);
        Kit.Set(rig, "cam", mainCamera);
        // CameraBase sits 6 up and 14 back from the player. With the player at y 2.65 that is
        // world (0, 8.65, -14), the main camera's start position, so the rig starts where the
        // camera already is.
        Kit.Set(rig, "baseTransform", Kit.Obj("CameraBase", player.transform, new Vector3(0, 6, -14)).transform);
        Kit.Set(rig, "zoomTransform", Kit.Obj("CameraZoom", player.transform, new Vector3(0, 3, -8)).transform);
        Kit.Set(rig, "smoothTime", 0.2f);
        // Both zoom curves rise from 0 at time 0 to 1 at 0.5 and fall back to 0 at 1.
        Kit.Set(rig, "zoomCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)));
        Kit.Set(rig, "zoomCurve2", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)));
        Kit.Set(player, "mainCamera", rig);
        Kit.Set(player, "ground", ground);
        Kit.Set(player, "rope", playerRope);
        // -1 sets every bit, so the first mask shows all layers; the second clears bit 10 and
        // shows every layer but layer 10.
        player.CullingMashWithVisual = -1;
        player.CullingMaskWithoutVisual = ~(1 << 10);
        // Each speed particle object is named after the field it fills.
        foreach (var f in new[] { "speedParticles1", "speedParticles2", "speedParticles3" }) Kit.Set(player, f, Kit.Add<ParticleSystem>(f, player.transform));
        Kit.Set(player, "boostParticles", Particles("Boost", player.transform, 2));
        Kit.Set(player, "trail_speed_particles", Particles("Trail", player.transform, 3));
        // Crown is a child made by Character. Transform.Find also returns inactive children, so
        // this lookup works even though the crown starts disabled.
        player.Crown = player.transform.Find("Crown").GetComponent<MeshRenderer>();
        for (int i = 0; i < 3; i++)
        {
            // AI rivals start at the player's position. Their spawn fields step with i, so AI_1,
            // AI_2 and AI_3 get z fractions 0, 0.05 and 0.1 and heights 30, 25 and 20.
            var ai = Character<AI>("AI_" + (i + 1), player.transform.position, out var aiRope);
            Kit.Set(ai, "ground", ground);
            Kit.Set(ai, "rope", aiRope);
            Kit.Set(ai, "percentageSpawnLocationZ", 0.05f * i);
            Kit.Set(ai, "spawnLocationY", 30f - 5 * i);
            Kit.Set(ai, "minPlayerDistanceNeeded", true);
            Kit.Set(ai, "maxPatternsToPlayer", 0.5f);
            ai.Crown = ai.transform.Find("Crown").GetComponent<MeshRenderer>();
            ai.gameObject.AddComponent<SC_AI_Skin>().Li_materials = new[] { Kit.Mat("SkinA", Color.red), Kit.Mat("SkinB", Color.blue), Kit.Mat("SkinC", Color.green) };
            // The rank label hangs 3.5 above each AI.
            Kit.Ui<Text>("RankText", ai.transform).gameObject.AddComponent<LockRotationText>().transform.localPosition = new Vector3(0, 3.5f, 0);
        }

        var cine = Kit.Add<SC_CinematicCamera>("CinematicCamera");
        cine.cam_cinematic = cinematicCamera;
        cine.cam_main = mainCamera;
        var curved = Kit.Add<SC_CurvedWorldManager>("CurvedWorld");
        curved.gameObject.AddComponent<CurvedWorld_Controller>();
        curved.t_camera_target = player.transform;
        curved.ac_curve = AnimationCurve.Linear(0, 0, 1, 1);

        var rope = Kit.Add<RopeManager>("RopeManager");
        // RopeManager is given only the player's rope; each AI's rope is wired to that AI.
        rope.Rope = playerRope.gameObject;
        rope.RopeScriptableObjectManager = Kit.Asset<RopeScriptableObject>("RopeSkins");
        var tints = new[] { Color.black, Color.red, Color.blue, Color.green, Color.yellow };
        // tints is indexed alongside ropeSkins, so both arrays must keep the same length (five).
        // Only index 3 gets an animated rope.
        for (int i = 0; i < ropeSkins.Length; i++)
            rope.RopeScriptableObjectManager.RopeSkinList.Add(new RopeSkin { name = ropeSkins[i], ropeMaterial = Kit.Mat("Rope_" + ropeSkins[i], Color.white), tint = tints[i], RopeWidth = AnimationCurve.Linear(0, 1, 1, 1), RopeWidthMultiplier = 0.2f, isAnimated = i == 3, offsetSpeed = 0.5f, offsetDirection = new Vector2(1, 0) });

        gameManager = Kit.Add<GameManager>("GameManager");
        Kit.Set(gameManager, "mainCamera", rig);
        // These read LoaderScene's static materials as they stand when Build runs; Obstacle and
        // ObstacleLong use the same opaque one.
        Kit.Set(gameManager, "obstacleOpaque", LoaderScene.obstacleOpaque);
        Kit.Set(gameManager, "obstacleTransparent", LoaderScene.obstacleTransparent);
        Kit.Set(gameManager, "fadeDuration", 0.2f);
        Kit.Fill(gameManager);

        var end = Kit.Add<EndLevel>("EndLevel");
        // Finish trigger: a wall 2 deep and 400 wide, centred 150 up, so it spans y -50 to 350
        // around the EndLevel object.
        Box(end.transform, new Vector3(0, 150, 0), new Vector3(400, 400, 2), true);
        Mesh("FinishLine", end.transform, Vector3.zero);
        var landing = Mesh("LandingGround", end.transform, new Vector3(0, -21.5f, 0));
        landing.gameObject.layer = Kit.GroundLayer;
        // Solid landing strip: LandingGround is at y -21.5 and the box is 1 high, so its top is at
        // y -21, running from the finish to 1000 ahead along z.
        Box(landing.transform, new Vector3(0, 0, 500), new Vector3(400, 1, 1000), false);
        end.go_TextMesh_Prefab = Kit.Prefab(Kit.Obj("DistanceText"));
        end.go_TextMesh_Prefab.AddComponent<TextMesh>();
        // The distance text parent sits at y -21, on the landing strip's top surface, turned -90
        // degrees about y.
        end.textes_parent = Kit.Obj("Distances", end.transform, new Vector3(0, -21, 0)).transform;
        end.textes_parent.rotation = Quaternion.Euler(0, -90, 0);

        levelManager = Kit.Add<LevelManager>("LevelManager");
        Kit.Set(levelManager, "endLevel", end);
        Kit.Set(levelManager, "levelRules", Kit.Data("LevelRules.csv"));
        // Particles returns the two systems; their parent is the Fireworks holder, so the prefab
        // holds both.
        Kit.Set(levelManager, "fireWorks", Kit.Prefab(Particles("Fireworks", null, 2)[0].transform.parent));
        Kit.Set(levelManager, "coinPrefab", Kit.Prefab(Coin(null, Vector3.zero)));
        // A standalone grip built at the origin, separate from the grips inside the tiers.
        Kit.Set(levelManager, "go_ld_prefabs", new[] { Kit.Prefab(Grip(null, Vector3.zero).gameObject) });
        var coinPatterns = Kit.Asset<CoinPatterns>("CoinPatterns");
        // Each shape holds five coins placed by index. CoinsLine puts them at z -5, -2.5, 0, 2.5
        // and 5. CoinsCircle turns a point 3 up by 72 degrees per coin about x, giving five points
        // evenly round a circle of radius 3; i = 1 lands near (0, 0.93, 2.85).
        coinPatterns.patterns = new List<MovingCoins> { CoinShape("CoinsLine", i => new Vector3(0, 0, 2.5f * i - 5)), CoinShape("CoinsCircle", i => Quaternion.Euler(72 * i, 0, 0) * Vector3.up * 3) };
        Kit.Set(levelManager, "myCoinPatterns", coinPatterns);
        levelManager.levelContainer = Kit.Obj("Level").transform;

        var patterns = Kit.Add<PatternManager>("PatternManager");
        // Matches GripY and FirstGripZ, the same layout the tiers use.
        patterns.firstGripPosition = new Vector3(0, GripY, FirstGripZ);
        patterns.patternLengthZ = PatternLength;
        // Tiers hold different pattern counts: veryEasy and easy have two, the rest one, so
        // GetRandomPatternInChildren always returns the same pattern for medium, mediumHard and
        // hard. Positions inside each action are local to the pattern, whose grips sit at y 0, z 0
        // and 30. An obstacle at (0, -10, 15) therefore hangs 10 below the grips and halfway
        // between them.
        patterns.patterns = new Patterns
        {
            veryEasy = Tier("VeryEasy", p => Coins(p, 0, 1), p => Coins(p, 1)),
            easy = Tier("Easy", p => { Coins(p, 0); Obstacle(p, new Vector3(0, -10, 15)); }, p => { Coins(p, 1); Obstacle(p, new Vector3(0, -12, 45)); }),
            medium = Tier("Medium", p => { Coins(p, 0); Ring(p, new Vector3(0, -6, 45)); }),
            mediumHard = Tier("MediumHard", p => { Portal(p, new Vector3(0, 9, 12), new Vector3(0, 9, 40)); Obstacle(p, new Vector3(0, -10, 45)); }),
            hard = Tier("Hard", p => { Walkable(p, new Vector3(0, -8, 15)); ObstacleLong(p, new Vector3(0, -12, 45)); }),
        };

        Kit.Add<AiBattleManager>("AiBattleManager");
        Kit.Add<Rankings>("Rankings");
        var pouf = Kit.Add<CoinParticles>("CoinParticles");
        Kit.Set(pouf, "_poufParticles", Kit.Add<ParticleSystem>("Pouf", pouf.transform));

        var buildings = Kit.Add<BuildingsSpawner>("Buildings");
        Kit.Set(buildings, "posStartY", -20f);
        Kit.Set(buildings, "posStartZ", -50f);
        Kit.Set(buildings, "distanceFromCenterOfRoad", 40f);
        // Each tuple gives a building name and its distanceFromLastZ.
        Kit.Set(buildings, "patterns", new[] { ("Tower", 40f), ("Block", 30f) }.Select(b => Building(b.Item1, b.Item2)).ToList());
        var movement = buildings.gameObject.AddComponent<BuildingsMovement>();
        Kit.Set(movement, "movementAmplitudeRange", new Vector2(1, 4));
        Kit.Set(movement, "movementSpeedRange", new Vector2(0.5f, 1.5f));
        Kit.Set(movement, "canMovePercent", 30);
        Kit.Set(movement, "buildingMaterials", new[] { Kit.Mat("BuildingPrimary", Color.white), Kit.Mat("BuildingSecondary", Color.white) });
        // Each palette derives from one base colour. Color times float scales all four channels,
        // alpha included, so cyan gives a secondary of (0, 0.7, 0.7, 0.7).
        Kit.Set(movement, "buildingsColors", new[] { Color.cyan, Color.magenta, new Color(1, 0.6f, 0.2f) }.Select(c => new BuildingsMovement.BuildingColors { Cl_primary = c, Cl_secondary = c * 0.7f, Cl_ambiantLight = Color.gray, Cl_camera = c * 0.5f, CL_ground = c * 0.3f }).ToArray());
    }

    // A character (player or AI): tagged collider with a kinematic body, the "Liam" skeleton with its
    // mesh parts, clothes and head accessories, the special skeletons, the skins, a rope and a crown.
    static T Character<T>(string name, Vector3 position, out LineRenderer rope) where T : Character
    {
        var root = Kit.Obj(name, null, position);
        root.tag = "CollideGripAndCoin";
        root.AddComponent<SphereCollider>().radius = 1f;
        // A kinematic Rigidbody lets trigger events fire while code, not physics, moves the
        // character.
        root.AddComponent<Rigidbody>().isKinematic = true;
        var character = root.AddComponent<T>();
        var skins = root.AddComponent<SC_CharacterSkins>();
        // Liam is the current skeleton; the special skeletons built below sit beside it under the
        // same root.
        var liam = character.sc_CharSkel_current = Skeleton("Liam", root.transform);
        var mesh = Kit.Obj("Liam", liam.transform).transform;
        foreach (var part in new[] { "_Head", "_UpperBody" })
        {
            var holder = Kit.Obj(part, mesh).transform;
            // Two skinned parts per holder, named _Head0, _Head1, _UpperBody0 and _UpperBody1.
            for (int i = 0; i < 2; i++) Kit.Add<SkinnedMeshRenderer>(part + i, holder).sharedMaterial = gray;
        }
        Kit.Add<SkinnedMeshRenderer>("Liam_Pants", Kit.Obj("_LowerBody", mesh).transform).sharedMaterial = gray;
        var clothes = Kit.Obj("_Clothes", mesh).transform;
        foreach (var n in normalClothes) Kit.Add<SkinnedMeshRenderer>(n, clothes).sharedMaterial = gray;
        var stock = Kit.Obj("_HeadAccessories", mesh).transform;
        foreach (var n in headAccessories) Mesh(n, stock, Vector3.zero);
        foreach (var n in specialClothes) Skeleton(n, root.transform);
        // This path must follow the bone names Skeleton uses; renaming Hips, Spine or Head there
        // makes this Find return null.
        Kit.Set(skins, "head_accesories_parent", new[] { stock, liam.transform.Find("Hips/Spine/Head") });
        Kit.Set(skins, "t_normal_clothes_parent", clothes);
        Kit.Set(skins, "dancesAnimations", dances.Select(Clip).ToArray());
        rope = Kit.Add<LineRenderer>("Rope", root.transform);
        rope.sharedMaterial = Kit.Mat("Rope", Color.black);
        // Layers become masks by bit shift: layer n gives the single bit 1 << n.
        Kit.Set(character, "environementLayer", (LayerMask)(1 << Kit.EnvironementLayer));
        Kit.Set(character, "groundLayer", (LayerMask)(1 << Kit.GroundLayer));
        Kit.Set(character, "minMaxBounceImpulse", new Vector2(10, 40));
        var crown = Mesh("Crown", root.transform, new Vector3(0, 3, 0));
        crown.gameObject.AddComponent<CrownPositionRotation>();
        // The crown starts hidden; Build fetches it afterwards by name.
        crown.gameObject.SetActive(false);
        return character;
    }

    static SC_CharacterSkeleton Skeleton(string name, Transform parent)
    {
        // The skeleton sits 1 below the character root and Hips sits 1 above the skeleton. Hips
        // are therefore at root height, and the feet, 1 under the hips, end 1 below the root.
        var s = Kit.Add<SC_CharacterSkeleton>(name, parent, Vector3.down);
        // Every skeleton shares the one controller built at the start of Build.
        s.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
        var hips = Bone("Hips", s.transform, new Vector3(0, 1, 0));
        var spine = Bone("Spine", hips, new Vector3(0, 0.5f, 0));
        Bone("Head", spine, new Vector3(0, 0.6f, 0));
        s.t_left_shoulder = Bone("LeftShoulder", spine, new Vector3(-0.3f, 0.4f, 0));
        s.t_left_hand = Bone("LeftHand", s.t_left_shoulder, new Vector3(-0.5f, 0, 0));
        // The right hand hangs off Spine directly, with no shoulder bone, unlike the left.
        s.t_right_hand = Bone("RightHand", spine, new Vector3(0.3f, 1, 0));
        s.t_left_foot = Bone("LeftFoot", hips, new Vector3(-0.2f, -1, 0));
        s.t_right_foot = Bone("RightFoot", hips, new Vector3(0.2f, -1, 0));
        return s;
    }

    static Transform Bone(string name, Transform parent, Vector3 position)
    {
        // Each bone is a kinematic Rigidbody, so physics never moves it.
        var body = Kit.Add<Rigidbody>(name, parent, position);
        body.isKinematic = true;
        return body.transform;
    }

    /// <summary>
    /// An empty named clip, one second long.
    /// </summary>
    static AnimationClip Clip(string name) => new AnimationClip { name = name, length = 1f };

    static MeshRenderer Mesh(string name, Transform parent, Vector3 position, params Material[] mats)
    {
        var r = Kit.Add<MeshRenderer>(name, parent, position);
        // With no materials passed, the params array is empty and gray is used.
        r.sharedMaterials = mats.Length > 0 ? mats : new[] { gray };
        return r;
    }

    static BoxCollider Box(Transform t, Vector3 center, Vector3 size, bool trigger)
    {
        // Adds a new collider on each call, so one object can hold several boxes, as Obstacle
        // does.
        var box = t.gameObject.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static ParticleSystem[] Particles(string name, Transform parent, int count)
    {
        var holder = Kit.Obj(name, parent).transform;
        // Systems are named name0, name1 and so on under a holder named name.
        return Enumerable.Range(0, count).Select(i => Kit.Add<ParticleSystem>(name + i, holder)).ToArray();
    }

    // A tier container kept as a prefab: each child is one pattern, built by one of the actions.
    static Transform Tier(string name, params Action<Transform>[] builds)
    {
        var container = Kit.Obj(name).transform;
        for (int i = 0; i < builds.Length; i++)
        {
            var pattern = Kit.Obj(name + "_" + i, container).transform;
            // With PatternLength 60 and GripSpacing 30, this places grips at z 0 and 30; the
            // limiter then marks z 60.
            for (float z = 0; z < PatternLength; z += GripSpacing) Grip(pattern, new Vector3(0, 0, z));
            builds[i](pattern);
            Kit.Add<PatternLimiter>("PatternLimiter", pattern, new Vector3(0, 0, PatternLength));
        }
        Kit.Prefab(container.gameObject);
        return container;
    }

    static Grip Grip(Transform parent, Vector3 position)
    {
        var grip = Kit.Add<Grip>("Grip", parent, position);
        var sphere = grip.gameObject.AddComponent<SphereCollider>();
        sphere.radius = GripRange;
        sphere.isTrigger = true;
        Kit.Set(grip, "settings", gripSettings);
        grip.ac_grip = grip.gameObject.AddComponent<Animator>();
        // The grip mesh carries gray plus the disabled material.
        grip.main_mesh_renderers = new[] { Mesh("GripMesh", grip.transform, Vector3.zero, gray, gripSettings.disabledMat) };
        return grip;
    }

    // Coin waypoints on the flight between two grips (LevelManager puts coins on every second one).
    static void Coins(Transform pattern, params int[] slots)
    {
        // Slot s puts a waypoint 8.5 above and 11 past grip s, so slot 0 is at z 11 and slot 1 at
        // z 41.
        foreach (var s in slots) Kit.Obj("CoinWaypoint", pattern, new Vector3(0, 8.5f, s * GripSpacing + 11)).tag = "WaypointCoins";
    }

    static Coin Coin(Transform parent, Vector3 position)
    {
        var coin = Kit.Add<Coin>("Coin", parent, position);
        var sphere = coin.gameObject.AddComponent<SphereCollider>();
        sphere.radius = 1f;
        sphere.isTrigger = true;
        coin.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Kit.Mat("Coin", Color.yellow);
        return coin;
    }

    static MovingCoins CoinShape(string name, Func<int, Vector3> place)
    {
        var shape = Kit.Add<MovingCoins>(name);
        // Five coins, index 0 to 4, each placed by the shape's function.
        for (int i = 0; i < 5; i++) Coin(shape.transform, place(i));
        return Kit.Prefab(shape);
    }

    static void Obstacle(Transform pattern, Vector3 position)
    {
        var obstacle = Kit.Add<Obstacle>("Obstacle", pattern, position);
        obstacle.gameObject.layer = Kit.EnvironementLayer;
        obstacle.gameObject.AddComponent<Animator>();
        // Two boxes of the same size on one object: one trigger and one solid collider.
        Box(obstacle.transform, Vector3.zero, new Vector3(4, 1, 6), true);
        Box(obstacle.transform, Vector3.zero, new Vector3(4, 1, 6), false);
        Kit.Set(obstacle, "visualObstacles", new[] { "Bumper", "Bar" }.Select(n => Mesh(n, obstacle.transform, Vector3.zero, LoaderScene.obstacleOpaque).gameObject).ToList());
    }

    static void ObstacleLong(Transform pattern, Vector3 position)
    {
        Box(Kit.Add<ObstacleLong>("ObstacleLong", pattern, position).transform, Vector3.zero, new Vector3(4, 1, 20), true);
        // Find returns the first child named ObstacleLong, so the mesh goes on the first such
        // obstacle in the pattern.
        Mesh("ObstacleLongMesh", pattern.Find("ObstacleLong"), Vector3.zero, LoaderScene.obstacleOpaque);
    }

    static void Ring(Transform pattern, Vector3 position)
    {
        var ring = Kit.Add<Ring>("Ring", pattern, position);
        ring.gameObject.AddComponent<Animator>();
        var trigger = Kit.Add<Trigger>("RingTrigger", ring.transform);
        var sphere = trigger.gameObject.AddComponent<SphereCollider>();
        sphere.radius = 3f;
        sphere.isTrigger = true;
        // The ring's collider field holds the child Trigger, whose radius 3 sphere is the trigger
        // volume.
        Kit.Set(ring, "collider", trigger);
        Mesh("RingMesh", ring.transform, Vector3.zero);
    }

    static void Portal(Transform pattern, Vector3 position, Vector3 outPosition)
    {
        var portal = Kit.Add<portalManager>("Portal", pattern, position);
        var sphere = portal.gameObject.AddComponent<SphereCollider>();
        sphere.radius = 3f;
        sphere.isTrigger = true;
        // The exit is a sibling under the pattern, not a child of the portal. In mediumHard it
        // sits 28 ahead of the entry at z 12.
        portal.portalOut = Mesh("PortalOut", pattern, outPosition).gameObject;
        portal.smokeEffect = Kit.Add<ParticleSystem>("Smoke", portal.transform);
    }

    static void Walkable(Transform pattern, Vector3 position)
    {
        var platform = Kit.Add<walkablePlatformManager>("WalkablePlatform", pattern, position);
        platform.gameObject.layer = Kit.EnvironementLayer;
        Mesh("Floor", platform.transform, Vector3.zero);
        // Trigger volume 6 wide, 2 high and 12 long around the floor.
        Box(platform.transform, Vector3.zero, new Vector3(6, 2, 12), true);
    }

    static BuildingPattern Building(string name, float spacing)
    {
        var pattern = Kit.Asset<BuildingPattern>("BuildingPattern_" + name);
        pattern.distanceFromLastZ = spacing;
        // Each building pattern asset gets its spacing and a prefab mesh of the same name,
        // carrying a Building component.
        pattern.type = Kit.Prefab(Mesh(name, null, Vector3.zero).gameObject);
        pattern.type.AddComponent<Building>();
        return pattern;
    }
}
