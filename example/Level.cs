using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects that the game's scene and prefabs would hold, with their fields set
/// as the Inspector would. Placeholders stand for art: no meshes, no sound files.
/// </summary>
public static class Level
{
    /// <summary>
    /// The collider keeps its unit size, so the scale alone sets the box's extent: size (10, 1, 1)
    /// gives a 10 by 1 by 1 solid.
    /// </summary>
    public static GameObject Box(string name, string tag, Vector3 position, Vector3 size)
    {
        var box = new GameObject(name) { tag = tag };
        box.transform.position = position;
        box.transform.localScale = size;
        box.AddComponent<BoxCollider>();
        return box;
    }

    public static PlayerBehaviour Player(Vector3 position)
    {
        var player = Box("Player", "Player", position, Vector3.one);
        // The collider is 2 tall on a unit scale. At position y = 1 it spans y 0 to 2, so it
        // stands on the floors, whose tops are at y 0.
        player.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        player.AddComponent<Rigidbody>();
        player.AddComponent<AudioSource>();
        var model = new GameObject("Model");
        model.transform.SetParent(player.transform);
        model.AddComponent<Animator>();

        var behaviour = player.AddComponent<PlayerBehaviour>();
        behaviour.isActive = true;
        behaviour.runVelocityScale = 5;
        behaviour.jumpImpulseScale = 7;
        behaviour.forceDownScale = 5;
        behaviour.hookForceScale = 10;
        behaviour.hookAttachDistance = 1;
        behaviour.hookAttachMaxDuration = 2;
        behaviour.hookMaxDistance = 15;
        behaviour.hookCooldownDuration = 0.5f;
        behaviour.rotationSpeed = 720;
        behaviour.jumpSfx = new AudioClip { name = "Jump" };
        behaviour.hookSfx = new AudioClip { name = "Hook" };
        return behaviour;
    }

    /// <summary>A minigame prefab whose rings' colliders stand out at radius 1, 2, ...</summary>
    public static GameObject Minigame(int rings)
    {
        var ringPrefabs = new GameObject[rings];
        for (int i = 0; i < rings; i++)
        {
            ringPrefabs[i] = new GameObject("Ring" + i);
            var arc = ringPrefabs[i].AddComponent<BoxCollider>();
            // Ring i's arc sits i + 1 above its pivot, in steps of layersDistance 1: ring 0 at 1,
            // ring 1 at 2.
            arc.center = new Vector3(0, i + 1, 0);
            arc.size = new Vector3(1, 0.2f, 0.2f);
            ringPrefabs[i].AddComponent<Renderer>().material = new Material { name = "Ring" };
            // Host.Set names the field as a string, so each name here must match the component's
            // field exactly.
            Host.Set(ringPrefabs[i].AddComponent<MinigameTargetMaterialChange>(), "hitMaterial", new Material { name = "Hit" });
            Host.Prefab(ringPrefabs[i]);
        }
        var cursor = new GameObject("Cursor");
        var center = new GameObject("Centre");
        Host.Prefab(cursor);
        Host.Prefab(center);

        var minigame = new GameObject("Minigame");
        var controller = minigame.AddComponent<MinigameController>();
        minigame.AddComponent<MinigameCooldownView>();
        Host.Set(controller, "targetPrefabs", ringPrefabs);
        Host.Set(controller, "cursorPrefab", cursor);
        Host.Set(controller, "centerPrefab", center);
        Host.Set(controller, "layersDistance", 1);
        Host.Set(controller, "targetAngularSpeed", 90);
        Host.Set(controller, "cursorAngularSpeed", 90);
        Host.Set(controller, "hitKey", KeyCode.Space);
        Host.Set(controller, "hitCooldownTime", 0.3f);
        Host.Set(controller, "hitDuration", 0.1f);
        // Set from the same count as targetPrefabs, so the two always agree here.
        Host.Set(controller, "targetsCount", rings);
        Host.Prefab(minigame);
        return minigame;
    }

    public static HackedScript Terminal(string name, Vector3 position)
    {
        // Height 2 at y = 1 puts the terminal on the floor, from y 0 to 2. At z = 2 its box spans
        // z 1.5 to 2.5, clear of the player's z -0.5 to 0.5.
        var terminal = Box(name, "Hack", position, new Vector3(1, 2, 1));
        // Kinematic, so the physics step neither drops it by gravity nor pushes it out of other
        // colliders.
        terminal.AddComponent<Rigidbody>().isKinematic = true;
        return terminal.AddComponent<HackedScript>();
    }

    /// <summary>The main track waits inactive for SoundManager to turn it on; the others play muted.</summary>
    static Transform Track(string name, bool main)
    {
        var track = new GameObject(name);
        track.SetActive(!main);
        track.AddComponent<AudioSource>().mute = !main;
        return track.transform;
    }

    /// <summary>Scene 1: floors and a wall, a terminal that powers a laser and a lamp, the end terminal, the player.</summary>
    public static void Build()
    {
        for (int i = 0; i < 3; i++)
        {
            // Floors centred at x 0, 10 and 20, each 10 wide, make one surface from x -5 to 25
            // with its top at y 0.
            Box("Floor" + i, "Floor", new Vector3(i * 10, -0.5f, 0), new Vector3(10, 1, 1));
        }
        // Spans x 25 to 26 and y 0 to 10, standing right at the floors' far end.
        Box("Wall", "Wall", new Vector3(25.5f, 5, 0), new Vector3(1, 10, 1));

        var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        sound.mainTrack = Track("MainTrack", true);
        sound.alarmTrack = Track("AlarmTrack", false);
        sound.turretTrack = Track("TurretTrack", false);
        sound.laserTrack = Track("LaserTrack", false);
        sound.platformTrack = Track("PlatformTrack", false);

        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.winUI = new GameObject("WinUI");
        // Starts hidden. The end terminal's OnActivate is wired to gameManager.Win below.
        gameManager.winUI.SetActive(false);

        var laser = new GameObject("Laser").AddComponent<Laser>();
        // The beam spans y 6 to 10 at x 12, above the 2-unit height of a player standing on the
        // floor.
        laser.LaserObject = Box("Beam", "Untagged", new Vector3(12, 8, 0), new Vector3(0.2f, 4, 1));
        // A trigger, so overlaps send OnTriggerEnter instead of pushing bodies out.
        laser.LaserObject.GetComponent<BoxCollider>().isTrigger = true;
        laser.LaserObject.AddComponent<LaserDamager>();
        laser.Power = true;
        laser.RateOfFire = 1;
        laser.TimeToFire = 0.5f;

        var lamp = new GameObject("Lamp").AddComponent<LightBehaviour>();
        lamp.Power = true;
        lamp.lights = new[] { lamp.gameObject.AddComponent<Light>() };
        lamp.gameObject.AddComponent<Renderer>();
        lamp.onMaterial = new Material { name = "LampOn" };
        lamp.offMaterial = new Material { name = "LampOff" };

        var terminal = Terminal("Terminal", new Vector3(8, 1, 2));
        // One activation powers both the laser and the lamp.
        terminal.ToPower = new PowerScript[] { laser, lamp };
        terminal.OnActivate.AddListener(sound.StartLaser);
        var endTerminal = Terminal("EndTerminal", new Vector3(16, 1, 2));
        endTerminal.OnActivate.AddListener(gameManager.Win);

        var player = Player(new Vector3(0, 1, 0));
        var hookLine = new GameObject("HookLine");
        hookLine.transform.SetParent(player.transform);
        Host.Set(player.gameObject.AddComponent<PlayerHookRenderer>(), "hookLine", hookLine.transform);
        var hack = player.gameObject.AddComponent<HackScript>();
        var minigame = Minigame(1);
        // Both entries refer to the same prefab.
        hack.Minigame = new[] { minigame, minigame };
        hack.hackSpawner = new GameObject("HackSpawner");
        // At y 100 it is far above the level, whose highest box, the wall, tops out at y 10.
        hack.hackSpawner.transform.position = new Vector3(0, 100, 0);
        hack.HackUI = new GameObject("HackUI");
        hack.ButtonPrompt = new GameObject("ButtonPrompt");
        hack.EndTerminal = endTerminal.gameObject;
        hack.Hack = KeyCode.E;

        // Camera.main finds the camera by this tag.
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        var follow = camera.AddComponent<CameraController>();
        follow.Player = player.gameObject;
        // The camera sits 2 above the player and 10 behind it along z.
        follow.Offset = new Vector3(0, 2, -10);
        follow.FollowSpeed = 5;

        new GameObject("LifePoints").AddComponent<Text>().gameObject.AddComponent<PlayerLifePointsUI>();
    }
}
