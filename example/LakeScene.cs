using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds the lake scene with the game's own components, wired and valued as the editor would hold
/// them; the engine's scene files are not written. Current is the scene last built.
/// </summary>
public class LakeScene
{
    public const string Name = "Lake";
    public static LakeScene Current { get; private set; }

    public GameObject Rig, Boat, Water, MessagePanel;
    public Player Player;
    public GameManager GameManager;
    public UIManager UIManager;
    public FishSpawner Spawner;
    public Text Timer;
    public Image TeleportFader;
    public Blur Blur;
    public FishingLine Line;

    public static void Register() { Host.RegisterScene(Name, () => Current = new LakeScene()); }

    static GameObject Make(string name, GameObject parent, Vector3 localPosition, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    LakeScene()
    {
        GameManager = Make("GameManager", null, Vector3.zero, typeof(GameManager)).GetComponent<GameManager>();
        GameManager.maxTimeLimitInSec = 120;

        Water = Make("Water", null, Vector3.zero, typeof(BoxCollider), typeof(MeshFilter), typeof(Renderer), typeof(WaveMaker));
        Water.tag = "Environment";
        BoxCollider waterBox = Water.GetComponent<BoxCollider>();
        waterBox.center = new Vector3(0, -0.5f, 0);
        waterBox.size = new Vector3(400, 1, 400);
        // A flat grid; z is the height WaveMaker moves.
        var grid = new Vector3[121];
        for (int i = 0; i < grid.Length; i++) grid[i] = new Vector3(i % 11 * 20 - 100, i / 11 * 20 - 100, 0);
        Water.GetComponent<MeshFilter>().mesh = new Mesh { vertices = grid };

        // The player's rig: the boat and the camera ride on it, and a teleport moves it.
        Rig = Make("Player", null, Vector3.zero, typeof(AudioSource));
        Boat = Make("Boat", Rig, Vector3.zero, typeof(BoxCollider), typeof(Renderer), typeof(Waves));
        Boat.tag = "Boat";
        BoxCollider boatBox = Boat.GetComponent<BoxCollider>();
        boatBox.center = new Vector3(0, 0.25f, 0);
        boatBox.size = new Vector3(2.5f, 1, 5);
        Waves waves = Boat.GetComponent<Waves>();
        waves.amplitude = 0.05f;
        waves.frequency = 0.5f;

        GameObject camera = Make("Main Camera", Rig, new Vector3(0, 2, 0), typeof(Camera), typeof(AudioSource), typeof(Blur), typeof(Player));
        camera.tag = "MainCamera";
        Blur = camera.GetComponent<Blur>();
        GameObject pointer = Make("BobberPointer", camera, Vector3.zero);
        pointer.transform.localRotation = Quaternion.Euler(-30, 0, 0);
        GameObject rodCamera = Make("Rod Camera", camera, Vector3.zero, typeof(Camera));
        GameObject pitch = Make("PitchPivot", camera, new Vector3(0.4f, -0.6f, 0.5f));
        GameObject yaw = Make("YawPivot", pitch, Vector3.zero);
        GameObject rod = Make("Rod", yaw, Vector3.zero, typeof(Rod), typeof(Animator), typeof(Renderer));
        GameObject tip = Make("RodTip", rod, new Vector3(0, 1.2f, 1.2f), typeof(FishingLine), typeof(LineRenderer), typeof(AudioSource));
        Line = tip.GetComponent<FishingLine>();
        GameObject bobberGraphic = Make("BobberGraphic", tip, new Vector3(0, -0.3f, 0), typeof(Renderer));
        GameObject music = Make("Music", null, Vector3.zero, typeof(AudioSource));

        Spawner = Make("FishSpawner", null, new Vector3(0, -0.5f, 0), typeof(FishSpawner)).GetComponent<FishSpawner>();
        Spawner.fishPrefab = MakeFish();
        Spawner.FishCount = 30;
        Spawner.minFishLength = 5;
        Spawner.maxFishLength = 30;
        Spawner.spawnRangeMin = 10;
        Spawner.spawnRange = 20;
        Spawner.fishTypeNames = new[] { "Bass", "Trout", "Perch", "Pike", "Catfish" };

        Canvas();

        Player = camera.GetComponent<Player>();
        Player.gameManager = GameManager;
        Player.CastChargeTime = 2;
        Player.reelForce = 6;
        Player.BobberPointer = pointer.transform;
        Player.rodCamera = rodCamera.GetComponent<Camera>();
        Player.myLine = Line;
        Player.PitchPivot = pitch.transform;
        Player.YawPivot = yaw.transform;
        Player.CastingBobber = MakeBobber();
        Player.BobberGraphic = bobberGraphic;
        Player.TeleportFader = TeleportFader;
        Player.snd_FishHooked = Clip("FishHooked");
        Player.snd_FishCaught = Clip("FishCaught");
        Player.snd_FishBiting = Clip("FishBiting");
        Player.defaultMusic = Clip("DefaultMusic");
        Player.fishOnLineMusic = Clip("FishOnLineMusic");
        Player.musicAudioSource = music.GetComponent<AudioSource>();
        rod.GetComponent<Rod>().myPlayer = Player;
    }

    Bobber MakeBobber()
    {
        GameObject root = Make("Bobber", null, Vector3.zero, typeof(Rigidbody), typeof(SphereCollider), typeof(AudioSource), typeof(Bobber));
        root.tag = "Bobber";
        root.GetComponent<SphereCollider>().radius = 0.1f;
        var body = root.GetComponent<Rigidbody>();
        body.mass = 0.05f;
        // The bobber floats upright: it may move, but only a fling lets it turn.
        body.constraints = RigidbodyConstraints.FreezeRotation;
        var bobber = root.GetComponent<Bobber>();
        bobber.rigidBody = body;
        bobber.Bobber_Model = Make("Bobber_Model", root, Vector3.zero, typeof(Renderer)).transform;
        bobber.splash = Make("Splash", root, Vector3.zero);
        bobber.splash.SetActive(false);
        bobber.idleRipples = Make("IdleRipples", root, Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        bobber.movingRipples = Make("MovingRipples", root, Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        bobber.smallSplash = Make("SmallSplash", root, Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        bobber.FishModel = Make("FishModel", root, Vector3.zero);
        Host.MakePrefab(root);
        return bobber;
    }

    Fish MakeFish()
    {
        GameObject root = Make("Fish", null, Vector3.zero, typeof(SphereCollider), typeof(Fish));
        root.tag = "Fish";
        var trigger = root.GetComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 4;
        var fish = root.GetComponent<Fish>();
        fish.swimSpeed = 2;
        fish.FishLost = Clip("FishLost");
        fish.fishModel = Make("FishModel", root, Vector3.zero, typeof(Renderer));
        fish.SurfaceCircle = Make("SurfaceCircle", root, new Vector3(0, 0.5f, 0), typeof(Renderer));
        Host.MakePrefab(root);
        return fish;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        Text label = Make(name, parent, Vector3.zero, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    void Canvas()
    {
        GameObject canvas = Make("Canvas", null, Vector3.zero, typeof(RectTransform), typeof(UIManager), typeof(GameMessageDisplay));
        UIManager = canvas.GetComponent<UIManager>();

        GameObject fishing = Make("UI_Fishing", canvas, Vector3.zero, typeof(RectTransform));
        Timer = Label("Timer", fishing);
        Timer.gameObject.AddComponent<UI_Timer>();
        UIManager.hintMessageText = Label("Hint", fishing);
        UIManager.HookingRing = Make("HookingRing", fishing, Vector3.zero, typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
        UIManager.HookingRing.gameObject.SetActive(false);

        GameObject paused = Make("UI_Paused", canvas, Vector3.zero, typeof(RectTransform));
        Label("Title", paused, "Paused");
        Label("ResumeButton", paused, "Resume");
        paused.SetActive(false);

        GameObject ended = Make("UI_Ended", canvas, Vector3.zero, typeof(RectTransform));
        UIManager.totalFishCaught = Label("TotalFishCaught", ended);
        UIManager.totalScoreText = Label("Score", ended);
        Label("RestartButton", ended, "Restart");
        Label("QuitButton", ended, "Quit");
        ended.SetActive(false);

        UIManager.UI_Fishing = fishing;
        UIManager.UI_Paused = paused;
        UIManager.UI_Ended = ended;

        MessagePanel = Make("MessagePanel", canvas, Vector3.zero, typeof(RectTransform), typeof(Image));
        var panelRect = MessagePanel.GetComponent<RectTransform>();
        panelRect.anchoredPosition = new Vector2(-20, 300);
        panelRect.sizeDelta = new Vector2(400, 80);
        var display = canvas.GetComponent<GameMessageDisplay>();
        display.Panel = MessagePanel;
        display.messageLabel = Label("MessageLabel", MessagePanel);
        MessagePanel.SetActive(false);

        TeleportFader = Make("TeleportFader", canvas, Vector3.zero, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        TeleportFader.color = Color.clear;
    }
}
