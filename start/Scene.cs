// The start: it plays the engine's part and no more. It builds in code the scene that the scripts
// expect, as the scene file would set it, calls the player's Init() as the game's start does, then
// steps the frames and takes typed commands, one a line, in place of touches and tilt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Scene
{
    /// <summary>
    /// Shown at start and for any line that matches no command, or whose argument is wrong.
    /// </summary>
    private const string Help = "commands: run SECONDS, tilt X, accel on|off, fire on|off, hit back|side|wall, bullet DAMAGE, again, fps, heyzap";

    /// <summary>
    /// Posted is static and stays registered on the shared center, so it writes through the scene
    /// built last. Each Build reassigns this.
    /// </summary>
    private static Scene current;

    public GameObject Player;
    public PlayerControls Controls;
    public GameObject Plane;
    public DebugMode DebugPanel;
    public readonly List<string> Log = new List<string>();
    /// <summary>
    /// Null by default, so a scene built in a test only fills Log. Main switches it to the console.
    /// </summary>
    public TextWriter Out = TextWriter.Null;

    /// <summary>
    /// Handed to each enemy that Hit makes. EnemyBehaviour.Destroyed instantiates it, which shows
    /// in the log as "spawned EnemyExplosion(Clone)".
    /// </summary>
    private Transform enemyExplosion;

    static void Main()
    {
        Scene scene = Build();
        scene.Out = Console.Out;
        scene.Write(Help);
        scene.Write(scene.State());
        string line;
        // Reads until end of input, when ReadLine gives null.
        while ((line = Console.ReadLine()) != null)
            scene.Command(line);
    }

    /// <summary>
    /// A new scene, with the player's Init() called and the first frame stepped, so every Start
    /// has run.
    /// </summary>
    public static Scene Build()
    {
        // Float parsing in Command and the float text in Posted then use '.' on every machine, so
        // "tilt 0.5" reads the same everywhere.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Frame's lists and clock are static, so the previous scene's objects, coroutines and time
        // must be cleared before a new one is built.
        Frame.Reset();
        Scene scene = current = new Scene();
        foreach (NotificationType type in Enum.GetValues(typeof(NotificationType)))
        {
            // The center is one static instance shared by every scene. Removing before adding
            // keeps exactly one Posted per type, however many times Build runs.
            NotificationCenter.defaultCenter.removeListener(Posted, type);
            NotificationCenter.defaultCenter.addListener(Posted, type);
        }
        Frame.spawned = o => scene.Write("spawned " + o.name + " at " + o.transform.position);

        GameObject player = scene.Player = new GameObject("Player");
        Rigidbody body = player.AddComponent<Rigidbody>();
        body.useGravity = false;
        // With gravity off and every position axis frozen, Rigidbody.Move leaves the car still
        // until these settings are changed.
        body.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
        player.AddComponent<BoxCollider>();
        player.AddComponent<AudioSource>().Play();
        player.AddComponent<Renderer>();

        PlayerControls controls = scene.Controls = player.AddComponent<PlayerControls>();
        controls.GameCamera = Place("Main Camera", null, new Vector3(0, 4, -10)).AddComponent<Camera>();
        // At the origin: the test expects the car at exactly (0, 0, 0) once the intro is over.
        controls.GamePlayPosition = new GameObject("GamePlayPosition").transform;
        // 15 units behind the play position. After 5 of the intro's seconds the test expects z
        // between -14 and -1.
        controls.StartPosition = Place("StartPosition", null, new Vector3(0, 0, -15)).transform;
        controls.Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        controls.Engine = Place("Engine", player, new Vector3(-0.5f, 0, -2)).AddComponent<ParticleEmitter>();
        controls.SecondEngine = Place("SecondEngine", player, new Vector3(0.5f, 0, -2)).AddComponent<ParticleEmitter>();
        controls.Fire = Place("Fire", player, Vector3.zero).AddComponent<ParticleEmitter>();
        controls.LeftFire = Place("LeftFire", player, new Vector3(-1, 0, 1)).AddComponent<ParticleSystem>();
        controls.RightFire = Place("RightFire", player, new Vector3(1, 0, 1)).AddComponent<ParticleSystem>();
        // The guns start off, so State reports "guns off" until "fire on".
        controls.LeftFire.enableEmission = controls.RightFire.enableEmission = false;
        controls.character = Place("Character", player, new Vector3(0, 0.5f, 0));
        controls.CharacterRoll = true;
        controls.ShadowTexture = Place("ShadowTexture", player, new Vector3(0, -0.5f, 0));
        // Plain objects that serve as prefabs. Instantiate copies them under names ending in
        // "(Clone)", which the tests count in the log.
        controls.ExplosionPrefab = new GameObject("Explosion").transform;
        controls.HitSoundPrefab = new GameObject("HitSound").transform;
        controls.WaterSplashPrefab = new GameObject("WaterSplash");
        controls.PlayerExplodeWhenDead = true;
        scene.enemyExplosion = new GameObject("EnemyExplosion").transform;

        // Turned so that its local z, along which it drifts, points to world -x.
        scene.Plane = Place("BackgroundPlane", null, new Vector3(5, -2, 20));
        scene.Plane.transform.rotation = Quaternion.Euler(0, -90, 0);
        // Added after the turn, so the plane's start is (5, -2, 20). The plane test expects it to
        // come back there.
        scene.Plane.AddComponent<BackgroundPlanes>();

        scene.DebugPanel = new GameObject("DebugPanel").AddComponent<DebugMode>();
        scene.DebugPanel.FPSCounter = new GameObject("FPSCounter");
        // Hidden until the "fps" command toggles it.
        scene.DebugPanel.FPSCounter.SetActive(false);

        controls.Init();
        Frame.Step(1 / 60f);
        return scene;
    }

    private static GameObject Place(string name, GameObject parent, Vector3 position)
    {
        // The parent is set after the position, and the parent setter keeps world position. The
        // given position is therefore in world space. For example, the engine stays at (-0.5, 0,
        // -2) while the car is at the origin.
        GameObject o = new GameObject(name);
        o.transform.position = position;
        if (parent != null)
            o.transform.parent = parent.transform;
        return o;
    }

    private static void Posted(Notification note)
    {
        // Bool notes print " on" or " off", float and vector notes print their value, and bullet
        // notes print both points. A base note prints its type alone, for example "posted
        // OnIntroDone".
        string value = note is BoolNotification b ? (b.varBool ? " on" : " off")
            : note is FloatNotification f ? " " + f.varFloat
            : note is Vector3Notification v ? " " + v.varVector3
            : note is BulletNotification s ? " " + s.firstPoint + " " + s.secondPoint : "";
        current.Write("posted " + note.type + value);
    }

    public void Command(string line)
    {
        // Runs of spaces are dropped, and words after the second are ignored.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0] : "", arg = words.Length > 1 ? words[1] : "";
        float number;
        // "on" and "off" are the only words accepted for accel and fire.
        bool isNumber = float.TryParse(arg, out number), onOff = arg == "on" || arg == "off";

        // Seconds become a count of 1/60 s frames, rounded. For example, "run 0.5" steps 30 frames
        // and "run 5.9" steps 354.
        if (verb == "run" && isNumber)
            for (int i = 0; i < Math.Round(number * 60); i++)
                Frame.Step(1 / 60f);
        else if (verb == "tilt" && isNumber)
            Input.acceleration = new Vector3(number, 0, 0);
        else if ((verb == "accel" || verb == "fire") && onOff)
            NotificationCenter.defaultCenter.postNotification(new BoolNotification(verb == "accel" ? NotificationType.OnTouchedScreenAccel : NotificationType.OnTouchedScreenFire, arg == "on"));
        else if (verb == "hit" && (arg == "back" || arg == "side" || arg == "wall"))
            Hit(arg);
        else if (verb == "bullet" && isNumber)
            Controls.ReceiveDamageByBullet(number, Player.transform.position);
        else if (verb == "again")
            NotificationCenter.defaultCenter.postNotification(new Notification(NotificationType.OnPressedPlayAgain));
        else if (verb == "fps")
            DebugPanel.ToggleFPS();
        else if (verb == "heyzap")
            DebugPanel.ActivateMediationHeyzap();
        else
        {
            // Returns before State, so a rejected line prints only the help.
            Write(Help);
            return;
        }
        Write(State());
    }

    // An enemy car touching the player from behind (contact normal -z) or from the side (+x), or a wall.
    public GameObject Hit(string kind)
    {
        // "back" gives -z, while "side" and "wall" both give +x. The other object is placed 2
        // units along the normal from the car, and the contact point 1 unit along it.
        Vector3 normal = kind == "back" ? new Vector3(0, 0, -1) : new Vector3(1, 0, 0);
        GameObject other = Place(kind == "wall" ? "Wall" : "Enemy", null, Player.transform.position + normal * 2);
        other.AddComponent<BoxCollider>();
        // A wall stays untagged and gets no EnemyBehaviour. Only the enemy has the "Enemy" tag and
        // can be thrown off and destroyed.
        if (kind != "wall")
        {
            other.tag = "Enemy";
            other.AddComponent<EnemyBehaviour>().ExplosionPrefab = enemyExplosion;
        }
        // Delivered to the car's behaviours as a physics contact would be. The object is returned
        // so tests can follow its movement and removal.
        Player.SendMessage("OnCollisionEnter", new Collision(other, new ContactPoint(Player.transform.position + normal, normal)));
        return other;
    }

    public string State()
    {
        // One line with the car's position and life, collider, renderer, engines, guns, plane,
        // panel and FPS counter.
        return "player " + Player.transform.position + " life " + Controls.PlayerLife
            + " collider " + (Player.GetComponent<Collider>().enabled ? "on" : "off")
            + " renderer " + (Player.GetComponent<Renderer>().enabled ? "shown" : "hidden")
            + " engines " + (Controls.Engine.emit && Controls.SecondEngine.emit ? "on" : "off")
            + " guns " + (Controls.LeftFire.enableEmission && Controls.RightFire.enableEmission ? "on" : "off")
            + " plane " + Plane.transform.position
            + " panel " + (DebugPanel.gameObject.activeSelf ? "shown" : "hidden")
            + " fps " + (DebugPanel.FPSCounter.activeSelf ? "shown" : "hidden");
    }

    private void Write(string line)
    {
        // Everything is kept in Log, whether or not Out prints it.
        Log.Add(line);
        Out.WriteLine(line);
    }
}
