/*
 * Registers every prefab and scene builder with EngineHost; a builder runs when its scene loads
 * and creates that scene's objects in code. Make gives each object its name, tag and position,
 * Piece adds a trigger box and a script along the stage track, and Body builds the player prefabs.
 * Stage1 up to the last stage id share one builder, so every stage holds the same set of objects.
 * Common adds the sound manager and the colour cover to each scene; Title passes false for
 * showFirst, while Credit and the stages pass true.
 */
using UnityEngine;

/// <summary>
/// The game's scenes and prefabs, built in code as the editor's scene files would hold them: only
/// the objects, components and settings that the scripts look up or need.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Goat prefabs GoatGame1 to GoatGame21, each with mass 1 and drag 5; Title spawns all of
        // them under the same names.
        for (int i = 1; i <= 21; i++)
            EngineHost.RegisterPrefab("GoatGame" + i, Body("GoatGame" + i, 1f, 5f, true));
        // Heavy and damped, so that the drone's constant lift nearly holds it and its flight stays
        // in bounds.
        EngineHost.RegisterPrefab("DroneGame1", Body("DroneGame1", 200f, 2f, false));
        EngineHost.RegisterScene("Title", Title);
        EngineHost.RegisterScene("Credit", Credit);
        for (int n = 1; n <= PlayerPrefsMaster.MAX_STAGE_ID; n++)
            EngineHost.RegisterScene("Stage" + n, Stage);
    }

    /// <summary>
    /// Each body is Player-tagged, which is how ActiveBody finds it; only goats get the raised
    /// trigger box and an Animator, so the drone's box is solid.
    /// </summary>
    static GameObject Body(string name, float mass, float drag, bool goat)
    {
        GameObject go = Make(name, Vector3.zero, "Player");
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.mass = mass;
        body.drag = drag;
        BoxCollider box = go.AddComponent<BoxCollider>();
        if (goat) {
            // A stage starts in drone form, where the goat's collider is the trigger.
            box.center = new Vector3(0, 0.5f, 0);
            box.isTrigger = true;
            go.AddComponent<Animator>();
        }
        return go;
    }

    static GameObject Make(string name, Vector3 position, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        go.transform.position = position;
        return go;
    }

    static GameObject Spawn(string prefab, string name)
    {
        // Resources.Load takes a prefab name registered above, and the rename keeps the instance
        // under the name that GameObject.Find looks up.
        GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(prefab), Vector3.zero, Quaternion.identity);
        go.name = name;
        return go;
    }

    static void Common(bool coverFirst)
    {
        GameObject sound = Make("SoundManager", Vector3.zero);
        sound.AddComponent<AudioSource>();
        sound.AddComponent<SoundManager>();
        LayerColor cover = Make("LayerColor", Vector3.zero).AddComponent<LayerColor>();
        // The cover starts fully opaque.
        cover.a = 1f;
        cover.showFirst = coverFirst;
    }

    static void Title()
    {
        Common(false);
        SmoothOrbit orbit = Make("OrbitCamera", Vector3.zero).AddComponent<SmoothOrbit>();
        GameObject camera = Make("Main Camera", Vector3.zero);
        // Parented to the orbit rig, the camera sits 0.1 up and 0.5 back in the rig's local space.
        camera.transform.parent = orbit.transform;
        camera.transform.localPosition = new Vector3(0, 0.1f, -0.5f);
        orbit.orbitCamera = camera.transform;
        orbit.cameraOffset = new Vector3(10, 0, 0);
        for (int i = 1; i <= 21; i++)
            Spawn("GoatGame" + i, "GoatGame" + i);
        // Only the drone gets a name other than its prefab's, drone1, and it is set kinematic.
        Spawn("DroneGame1", "drone1").rigidbody.isKinematic = true;
        Make("TitleGUI", Vector3.zero).AddComponent<TitleGUI>();
    }

    static void Credit()
    {
        Common(true);
        GameObject camera = Make("Main Camera", new Vector3(0, 10, -20));
        Make("Credit", Vector3.zero).AddComponent<Credit>().forceEndDuration = 30f;
        for (int i = 1; i <= 3; i++) {
            CreditText line = Make("CreditText" + i, new Vector3(0, -100, 0)).AddComponent<CreditText>();
            line.appearance = 2 * i - 1;
            line.mainCamera = camera.transform;
        }
    }

    static T Piece<T>(string name, float x, string tag = "Untagged", bool trigger = true) where T : Component
    {
        // Every piece stands on one line at y -2, z 100, spaced along x by its caller, with a
        // trigger box unless trigger is false.
        GameObject go = Make(name, new Vector3(x, -2, 100), tag);
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        return go.AddComponent<T>();
    }

    static ParticleSystem Effect(string name)
    {
        // Effects are parked at y -50, below the ground.
        return Make(name, new Vector3(0, -50, 0)).AddComponent<ParticleSystem>();
    }

    /// <summary>One builder for Stage1..Stage4; the World script picks the stage's start.</summary>
    static void Stage()
    {
        Common(true);
        GameObject ground = Make("Ground", new Vector3(0, -3, 0), "Ground");
        BoxCollider floor = ground.AddComponent<BoxCollider>();
        // The ground sits at y -3, and its box, centred 0.45 below it and 1 tall, spans y -3.95 to
        // -2.95; the top surface at -2.95 is where Walk and WalkRepeat are placed.
        floor.center = new Vector3(0, -0.45f, 0);
        floor.size = new Vector3(1000, 1, 1000);
        GameObject pivot = Make("CameraPivot", Vector3.zero);
        GameObject camera = Make("CameraPlayer", Vector3.zero);
        camera.transform.parent = pivot.transform;
        camera.AddComponent<SmoothFollow>();
        // World wakes before Player, which needs the bodies that World places.
        Make("World", Vector3.zero).AddComponent<World>().ground = ground.transform;
        Make("PlayerObject", Vector3.zero).AddComponent<Player>().myCamera = camera.transform;
        Stick("Move", ControllerStick.StickType.Move);
        Stick("Go", ControllerStick.StickType.Go);

        for (int i = 1; i <= 2; i++)
            Piece<Coin>("Coin" + i, 10 * i, "Coins");
        for (int i = 1; i <= 3; i++)
            Piece<Key>("Key" + i, 30 + 10 * i, "Keys").id = i;
        // Marker2 is made first so that Marker1 can point to it: Marker1 at x 70 is flagged first
        // and leads to Marker2 at x 80.
        Marker second = Piece<Marker>("Marker2", 80, "Markers");
        Marker first = Piece<Marker>("Marker1", 70, "Markers");
        first.isFirstMatker = true;
        first.nextMarker = second.transform;

        Breakables breakable = Piece<Breakables>("Breakables", 90, "Breakables");
        // Gravity is off for this body, so it does not fall; it has durability 3 and separate
        // effects for damage and collapse.
        breakable.gameObject.AddComponent<Rigidbody>().useGravity = false;
        breakable.durability = 3;
        breakable.particleDamage = Effect("BreakablesDamage");
        breakable.particleCollapse = Effect("BreakablesCollapse");

        Walk walk = Make("Walk", new Vector3(100, -2.95f, 100)).AddComponent<Walk>();
        // Walk gets a gravity-free body, a capsule and an Animator whose walk state it names;
        // WalkRepeat's body keeps gravity and turns back within 10 units.
        walk.gameObject.AddComponent<Rigidbody>().useGravity = false;
        walk.gameObject.AddComponent<CapsuleCollider>();
        walk.gameObject.AddComponent<Animator>();
        walk.speed = 3;
        walk.walkStateName = "walk";
        WalkRepeat repeat = Make("WalkRepeat", new Vector3(110, -2.95f, 100)).AddComponent<WalkRepeat>();
        repeat.gameObject.AddComponent<Rigidbody>();
        repeat.gameObject.AddComponent<CapsuleCollider>();
        repeat.speed = 2;
        repeat.maxDistance = 10;

        // The cannon looks along +z.
        Piece<Canon>("Canon", 120).lookAtDirection = new Vector3(0, 0, 1);
        CanonBall ball = Make("CanonBall", new Vector3(130, 10, 100)).AddComponent<CanonBall>();
        ball.gameObject.AddComponent<Rigidbody>();
        ball.defaultVelocity = new Vector3(0, 5, 5);
        Piece<SpeedPanel>("SpeedPanel", 140).velocity = new Vector3(0, 0, 600);
        Piece<HighSpeedZone>("HighSpeedZone", 150).velocity = new Vector3(0, 0, 0.5f);
        Piece<Marilyn>("Marilyn", 160);
        Piece<InvisibleWall>("InvisibleWall", 170);
        Piece<Parachute>("Parachute", 180);
        Piece<Drug>("Drug", 190);

        NinjaFloor ninja = Piece<NinjaFloor>("NinjaFloor", 200);
        // The parent floor is a separate solid box just above the pieces' line, at y -2.5.
        ninja.parentFloor = Make("NinjaFloorParent", new Vector3(200, -2.5f, 100));
        ninja.parentFloor.AddComponent<BoxCollider>();
        SuddenWall sudden = Piece<SuddenWall>("SuddenWall", 210);
        // The wall stands 5 ahead in z, with its own solid box and a renderer.
        sudden.wall = Make("SuddenWallWall", new Vector3(210, -2, 105));
        sudden.wall.AddComponent<BoxCollider>();
        sudden.wall.AddComponent<Renderer>();
        sudden.effect = Effect("SuddenWallEffect");
        RotateRoom rotate = Piece<RotateRoom>("RotateRoom", 220);
        rotate.room = Make("RotateRoomRoom", new Vector3(220, 0, 110)).transform;
        rotate.y = true;
        rotate.speed = 90;
        Shuttle shuttle = Piece<Shuttle>("Shuttle", 230);
        shuttle.parent = Make("ShuttlePad", new Vector3(230, -2.5f, 100)).transform;
        shuttle.moveDistance = new Vector3(0, 0, 10);
        shuttle.finishVector = new Vector3(0, 5, 10);
        TriggerZoneEnable zone = Piece<TriggerZoneEnable>("TriggerZoneEnable", 240);
        zone.objects = new[] { Make("TriggerZoneEnableTarget", new Vector3(240, 0, 110)) };
        // The zone's one target starts inactive, so Show reports it gone until it is switched on;
        // the zone may both activate and deactivate it.
        zone.objects[0].SetActive(false);
        zone.allowActivate = zone.allowDeactivate = true;

        ContinuouseRotation spin = Make("ContinuouseRotation", new Vector3(250, 0, 100)).AddComponent<ContinuouseRotation>();
        spin.y = 1;
        spin.speed = 90;
        // Placed at y 40, with from set to 50, speed 5 and a 90 degree turn about y.
        EternalFall fall = Make("EternalFall", new Vector3(260, 40, 100)).AddComponent<EternalFall>();
        fall.from = 50;
        fall.speed = 5;
        fall.rotate = new Vector3(0, 90, 0);
    }

    static void Stick(string name, int type)
    {
        GameObject go = Make("Stick" + name, Vector3.zero);
        // Zero x and y scale makes GUITexture.GetScreenRect the texture's own size at the
        // bottom-left corner: a 64x64 texture gives (0, 0, 64, 64).
        go.transform.localScale = new Vector3(0, 0, 1);
        GUITexture art = go.AddComponent<GUITexture>();
        art.texture = Resources.Load<Texture>("png/stick");
        art.pixelInset = new Rect(0, 0, art.texture.width, art.texture.height);
        ControllerStick stick = go.AddComponent<ControllerStick>();
        // The type goes in as an int taken from the StickType constants.
        stick.type = type;
        stick.originalX = 40;
        stick.originalY = 40;
    }
}
