// The host: does the Unity player's and the scene's part. It builds the level in code as build index 0, then plays
// it from standard input, a line at a time: [frames] [KeyCode ...] [X=dx] [Y=dy], and prints a status line after each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Each input line becomes held keys for a number of Engine.Frame calls, and then the state is read
/// back through tag searches. Start must run first, because Status looks up objects that exist only
/// once the scene has been built.
/// </summary>
public static class Level
{
    /// <summary>
    /// The controls panel from the last Build. It is kept in a field because it has no tag and
    /// starts inactive, so the tag searches that Status uses could not reach it.
    /// </summary>
    static GameObject controls;

    public static void Main(string[] args)
    {
        Start(args.Contains("vortex"));
        // Reads until end of input, where ReadLine gives null, and writes one status line per
        // input line. An exception from a bad line is not caught, so it ends the run.
        for (string line; (line = Console.ReadLine()) != null;)
            Console.WriteLine(Play(line));
    }

    /// <summary>Registers the level as build index 0 and loads it; with vortex a HandVortex stands in for the Hoover.</summary>
    public static void Start(bool vortex)
    {
        SceneManager.Register(0, () => Build(vortex));
        // LoadScene only records the builder, so the objects are made at the end of the next
        // frame.
        SceneManager.LoadScene(0);
        // This one frame builds the scene and its status line is dropped. Time.time is then 0.02,
        // so a first input line of one frame reports t=0.04. The new behaviours get Start on that
        // next frame.
        Play("1");
    }

    /// <summary>Holds the line's keys and mouse deltas for its frames, then returns the status line.</summary>
    public static string Play(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The first word, if it is an integer, is the frame count; otherwise one frame runs. For
        // example, "30 W LeftShift X=5" runs 30 frames, and an empty line runs one frame with
        // nothing held.
        int frames = words.Length > 0 && int.TryParse(words[0], out var count) ? count : 1;
        // Every word that is neither an integer nor an axis is taken as a key name. Enum.Parse is
        // case-sensitive and throws on names KeyCode lacks, so "w" fails. An integer after the
        // first word is silently dropped.
        var keys = words.Where(w => !w.Contains('=') && !int.TryParse(w, out _)).Select(Enum.Parse<KeyCode>).ToList();
        // The last X= or Y= word wins, and a missing one gives 0. Substring(2) skips the
        // one-letter axis name and the equals sign.
        float Mouse(string axis) => words.Where(w => w.StartsWith(axis + "=")).Select(w => float.Parse(w.Substring(2), CultureInfo.InvariantCulture)).LastOrDefault();
        for (int i = 0; i < frames; i++)
        {
            // The same keys and deltas go in every frame, so X=5 over 10 frames turns by 5 ten
            // times. GetKeyDown fires only on a line's first frame. A key kept held on the next
            // line gets no new press unless a line without it comes between.
            Input.Hold(keys, Mouse("X"), Mouse("Y"));
            Engine.Frame();
        }
        return Status();
    }

    static string Status()
    {
        // Throws NullReferenceException if no active object is tagged Player.
        var player = GameObject.FindGameObjectWithTag("Player").transform;
        var camera = Camera.main.transform;
        // Euler angles come back in 0 to 360. Values above 180 are shown negative, so 350 reads as
        // -10.
        float pitch = camera.localEulerAngles.x;
        // Only active objects match a tag, so the inactive Bot prefab and bullet prefabs are left
        // out of the lists and counts.
        var bots = GameObject.FindGameObjectsWithTag("Enemy").Select(bot => bot.GetComponent<Bot_Health>().botHealthText.GetComponent<Text>().text);
        return string.Format(CultureInfo.InvariantCulture, "t={0:F2} pos={1} speed={2} scaleY={3:F2} yaw={4:F1} pitch={5:F1} camera={6} {7} bots=[{8}] bullets={9} pullables={10} controls={11}",
            Time.time, player.position, player.GetComponent<PlayerController>().speed, player.localScale.y, player.localEulerAngles.y, pitch > 180 ? pitch - 360 : pitch,
            camera.localPosition, GameObject.FindGameObjectWithTag("AmmoManager").GetComponent<AmmoManager>().ammoUi.text, string.Join(",", bots),
            GameObject.FindGameObjectsWithTag("Bullet").Length, GameObject.FindGameObjectsWithTag("Pullable").Length, controls.activeInHierarchy ? "shown" : "hidden");
    }

    static void Build(bool vortex)
    {
        // A static floor 1 thick centred at y -0.5, so its top is at y 0. With no Rigidbody, it is
        // what falling bodies land on.
        var ground = new GameObject("Ground") { tag = "Ground" };
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.transform.localScale = new Vector3(100, 1, 100);
        ground.AddComponent<Collider>();

        var ammo = new GameObject("AmmoManager") { tag = "AmmoManager" };
        // Components added to an active object get Awake at once, before the fields below them are
        // set. Start comes on a later frame, after Build has finished.
        var manager = ammo.AddComponent<AmmoManager>();
        manager.ammoUi = ammo.AddComponent<Text>();
        for (int i = 0; i < 2; i++)
        {
            // Bullet prefabs stay inactive, so they get no Awake or updates and tag searches skip
            // them until Instantiate makes an active copy.
            var bullet = Prefab("Bullet" + i, "Bullet", new Vector3(0.2f, 0.2f, 0.2f));
            bullet.layer = 10;
            bullet.AddComponent<Collider>().isTrigger = true;
            var body = bullet.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.mass = 0.1f;
            bullet.AddComponent<DestroyByObject>();
            manager.ammoPrefabs.Add(bullet);
        }
        var pool = new GameObject("Pool").AddComponent<ObjectPooler>();
        pool.objectToPool = manager.ammoPrefabs[0];
        pool.amountToPool = 3;

        var player = new GameObject("Player") { tag = "Player", layer = 11 };
        // Scale 1 centred at y 0.5 puts the player's bottom on the floor's top at y 0. The first
        // physics step snaps it back to y 0.5.
        player.transform.position = new Vector3(0, 0.5f, 0);
        player.AddComponent<Rigidbody>().mass = 70;
        player.AddComponent<Collider>();
        player.AddComponent<Animator>();
        // The camera sits at the player's own position and, as a child, turns with the player's
        // yaw.
        var camera = Child(player, "Camera", new Vector3(0, 0, 0));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // Pitch goes on the camera, while the player's own MouseLook further down takes yaw. This
        // is why Status reads pitch from the camera and yaw from the player.
        camera.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseY;
        var spawn = Child(camera, "SpawnPoint", new Vector3(0, 0, 1));
        var controller = player.AddComponent<PlayerController>();
        // 1 << 11 = 2048 is the mask bit of layer 11, the player's own layer.
        controller.ignoreLayer = 1 << 11;
        controller.walkSpeed = 5;
        controller.sprintSpeed = 10;
        controller.sprintDuration = 2;
        controller.crouchSpeed = 2;
        controller.cameraShake = camera.AddComponent<CameraShake>();
        controller.idleXIntensity = controller.idleYIntensity = 0.02f;
        controller.walkXIntensity = controller.walkYIntensity = 0.1f;
        controller.runXIntensity = controller.runYIntensity = 0.2f;
        controller.idleLerpSpeed = controller.walkLerpSpeed = controller.runLerpSpeed = 25;
        controller.walkBobSpeed = 10;
        controller.runBobSpeed = 15;
        player.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseX;
        var fire = player.AddComponent<FireBullet>();
        fire.SpawnPoint = spawn;
        // Fire is private, so it is set by reflection. Mouse0 is the left mouse button.
        Serialize(fire, "Fire", new[] { KeyCode.Mouse0 });
        var thrower = player.AddComponent<ThrowGrenade>();
        thrower.SpawnPoint = spawn;
        Serialize(thrower, "Throw", new[] { KeyCode.G });
        var grenade = Prefab("VacuumGrenade", "Untagged", new Vector3(0.5f, 0.5f, 0.5f));
        grenade.AddComponent<Collider>();
        // Instantiate on this Rigidbody copies the whole grenade object and returns the copy's
        // Rigidbody.
        thrower.PrefabVacuumGrenade = grenade.AddComponent<Rigidbody>();
        var vacuum = grenade.AddComponent<Grenade>();
        vacuum.grenadeStarttime = vacuum.grenadeLifetime = vacuum.grenadeCountdown = vacuum.grenadeEndtime = 1;
        vacuum.forceSpeed = 5;
        vacuum.Particles = Prefab("Particles", "Particles", new Vector3(1, 1, 1));
        if (vortex)
        {
            var hand = Child(camera, "Hand", new Vector3(0.3f, -0.2f, 0.5f));
            hand.AddComponent<Animator>();
            var handVortex = hand.AddComponent<HandVortex>();
            handVortex.vortexPoint = handVortex.handPoint = hand.transform;
            handVortex.lerpSpeed = 2;
            handVortex.sphereSize = 4;
            handVortex.ammoManager = manager;
        }
        else
        {
            var hoover = player.AddComponent<Hoover>();
            hoover.HooverPos = Child(camera, "Nozzle", new Vector3(0, -0.2f, 0.6f)).transform;
            hoover.detectAreaPos = Child(camera, "DetectPoint", new Vector3(0, 0, 3)).transform;
            hoover.detectArea = 3;
            hoover.suckSpeed = 5;
            hoover.hooverSuckDistance = 6;
        }

        var bot = Prefab("Bot", "Enemy", new Vector3(1, 2, 1));
        bot.AddComponent<Collider>();
        var health = bot.AddComponent<Bot_Health>();
        health.botHealth = 100;
        health.bulletDamage = 25;
        // The label's local y of 0.7 is scaled by the bot's height of 2. It therefore sits 1.4
        // above the bot's centre, which is 0.4 above its top.
        health.botHealthText = Child(bot, "Label", new Vector3(0, 0.7f, 0));
        health.botHealthText.AddComponent<Text>();
        health.player = player;
        var spawner = new GameObject("BotSpawner") { tag = "BotSpawner" };
        spawner.transform.position = new Vector3(0, 1, 8);
        var botSpawner = spawner.AddComponent<Bot_Spawner>();
        botSpawner.bot = bot;
        // Called during the build, after the prefab and its label are set up and before any
        // behaviour's Start.
        botSpawner.SpawnBot();

        foreach (float x in new[] { -1.5f, 0, 1.5f })
        {
            var item = new GameObject("Item") { tag = "Pullable", layer = 9 };
            // Half-size boxes centred at y 0.25 rest on the floor, 3 units ahead of the player and
            // 1.5 apart.
            item.transform.position = new Vector3(x, 0.25f, 3);
            item.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            item.AddComponent<Rigidbody>();
            item.AddComponent<Collider>();
        }

        var canvas = new GameObject("Canvas");
        controls = Child(canvas, "Controls", new Vector3(0, 0, 0));
        controls.SetActive(false);
        canvas.AddComponent<Control_UI>().controlsUI = controls;
    }

    /// <summary>Prefabs are inactive objects that Instantiate copies.</summary>
    static GameObject Prefab(string name, string tag, Vector3 scale)
    {
        // While inactive, the object gets no Awake, no frame messages and no tag matches.
        var prefab = new GameObject(name) { tag = tag };
        prefab.SetActive(false);
        prefab.transform.localScale = scale;
        return prefab;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name);
        // The parent is set first because its setter keeps the world position. Setting
        // localPosition afterwards leaves it exactly as given, relative to the parent.
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>Sets a private [SerializeField] field, as the inspector would.</summary>
    static void Serialize(object component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
}
