// The example host: it plays the engine's part on the stand-in. It builds the build list's scenes in
// code, with just the objects that the scripts' fields need (art and music are blank placeholders),
// and runs the frame loop on lines typed at standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Registration order sets the build indices: MainMenu is 0, NoteGenerator 1 and Victory 2.
    /// Main loads index 0 first, and loading by name finds the first scene registered under that
    /// name.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("MainMenu", MainMenu);
        Engine.AddScene("NoteGenerator", NoteGenerator);
        // Victory holds only the GameRestarterScript object, which the typed Restart command looks
        // up.
        Engine.AddScene("Victory", () => Make("GameRestarter").AddComponent<GameRestarterScript>());
    }

    /// <summary>
    /// Setting parent keeps the world position, so localPosition is reset afterwards to put the
    /// object on its parent. Under a lane at x = 4 it lands at (4, 0, 0); with no parent it lands
    /// at the origin.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, params Type[] types)
    {
        var made = new GameObject(name, types);
        made.transform.parent = parent;
        made.transform.localPosition = Vector3.zero;
        return made;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component => Make(name, parent).AddComponent<T>();
    /// <summary>
    /// The RectTransform makes this a UI object, so showing or hiding it writes a line to standard
    /// output.
    /// </summary>
    static T Ui<T>(string name) where T : Component => Make(name, null, typeof(RectTransform)).AddComponent<T>();

    /// <summary>
    /// Objects start active, so a hidden panel writes its "hidden" line as it is built. A shown
    /// panel writes nothing, because SetActive with the current state returns at once.
    /// </summary>
    static GameObject Panel(string name, bool shown = false)
    {
        var panel = Make(name, null, typeof(RectTransform));
        panel.SetActive(shown);
        return panel;
    }

    /// <summary>
    /// The length is how long AudioSource.isPlaying stays true after Play, in game time; the button
    /// sounds take the 0.3-second default.
    /// </summary>
    static AudioClip Clip(string name, float length = 0.3f) => new AudioClip(name, length);

    /// <summary>The button sounds of both menus: Play, OK, Cancel and PanelChange.</summary>
    static (AudioClip, AudioClip, AudioClip, AudioClip) ButtonClips() =>
        (Clip("play"), Clip("ok"), Clip("cancel"), Clip("panel change"));

    /// <summary>
    /// The builder runs while the engine holds back Awake and OnEnable, so every field assigned
    /// here is in place before the scripts first run.
    /// </summary>
    static void MainMenu()
    {
        var ui = Add<UIManager>("UIManager");
        ui.Source = ui.gameObject.AddComponent<AudioSource>();
        (ui.Play, ui.OK, ui.Cancel, ui.PanelChange) = ButtonClips();
        ui.Mixer = new AudioMixer { name = "Mixer" };
        ui.PanelMain = Panel("PanelMain", true);
        ui.PanelSettings = Panel("PanelSettings");
        // As a child of PanelSettings, the slider is inactive in the hierarchy until that panel is
        // shown.
        ui.VolumeSlider = Make("VolumeSlider", ui.PanelSettings.transform, typeof(RectTransform)).AddComponent<Slider>();
        Make("Title", ui.PanelMain.transform, typeof(RectTransform)).AddComponent<BounceUI>();
    }

    static void NoteGenerator()
    {
        Add<GameManagerScript>("GameManager");
        Add<ScoreMultiplier>("ScoreMultiplier");
        var balls = Make("Balls").transform;
        // The prefab is made first so that every launcher can share it; Ball takes it out of the
        // scene.
        var ball = Ball();

        var control = Add<BaseController>("BaseController");
        control.FailAudioSource = control.gameObject.AddComponent<AudioSource>();
        control.FailAudioSource.clip = Clip("wrong key");
        control.Launchers = new LaunchScore[6];
        for (int i = 0; i < 6; i++)
        {
            var lane = Make("Lane" + (i + 1)).transform;
            // Lane i sits at x = 2i, so Lane1 is at 0 and Lane6 at 10; the lane's children are
            // placed relative to it.
            lane.position = new Vector3(2 * i, 0, 0);
            var launcher = Add<LaunchScore>("Launcher" + (i + 1), lane);
            // Launchers start inactive, so their Awake, OnEnable and Start wait until something
            // activates them.
            launcher.gameObject.SetActive(false);
            launcher.EnableNumber = i + 1;
            launcher.KeyPress = KeyCode.Alpha1 + i;
            // Red alternates between 0 and 1, while green rises and blue falls in fifths.
            // Launcher1 (i = 0) gets (0, 0, 1) and Launcher6 gets (1, 1, 0).
            launcher.SetColor = new Color(i % 2, i / 5.0f, 1 - i / 5.0f);
            // Each lane's three timings are 1200 apart, and each lane starts 150 later than the
            // one before: Launcher3 gets 1300, 2500 and 3700.
            launcher.Timings = new List<float> { 1000 + 150 * i, 2200 + 150 * i, 3400 + 150 * i };
            launcher.CreationPoint = Make("CreationPoint", lane);
            // The creation point is 10 above the lane and the target is 5 below it. MidPoint stays
            // at the lane's own position, between the two.
            launcher.CreationPoint.transform.localPosition = new Vector3(0, 10, 0);
            launcher.MidPoint = Make("MidPoint", lane);
            launcher.MidPoint.tag = "HitPoint";
            // MidPoint's trigger box has the default size 1 and the ball's box is 0.5. In
            // Engine.Touch they overlap while the ball is less than 0.75 from MidPoint on every
            // axis.
            launcher.MidPoint.AddComponent<Collider>().isTrigger = true;
            launcher.Target = Make("Target", lane);
            launcher.Target.transform.localPosition = new Vector3(0, -5, 0);
            launcher.ScoreParent = balls;
            launcher.Prefab = ball;
            control.Launchers[i] = launcher;
        }

        var play = Add<UIManagerPlay>("UIManagerPlay");
        play.Source = play.gameObject.AddComponent<AudioSource>();
        (play.Play, play.OK, play.Cancel, play.PanelChange) = ButtonClips();
        play.ScoreText = Ui<Text>("ScoreText");
        play.BestScoreText = Ui<Text>("BestScoreText");
        play.NeedScoreText = Ui<Text>("NeedScoreText");
        play.LevelText = Ui<Text>("LevelText");
        play.PausePanel = Panel("PausePanel");
        play.SuccessPanel = Panel("SuccessPanel");
        play.FailPanel = Panel("FailPanel");

        var background = Add<BackgroundController>("Background");
        background.Backgrounds = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            var turning = Add<SlowRotate>("Background" + (i + 1), background.transform);
            // RotationAmount is (0, 0, 10) for Background1 and (0, 0, 20) for Background2.
            turning.RotationAmount = new Vector3(0, 0, 10 * (i + 1));
            background.Backgrounds[i] = turning.gameObject;
        }
        var floor = Add<FuzzyTexture>("Floor");
        floor.gameObject.AddComponent<MeshRenderer>();
        floor.Reference = balls;
        Add<CreatorScript>("Creator");

        var level = Add<LevelManager>("LevelManager");
        level.gameObject.AddComponent<AudioSource>();
        level.StartLevel = Add<AudioSource>("StartLevel");
        level.StartLevel.clip = Clip("level start");
        // Six 5.5-second clips, music 1 to music 6, in that order in the array.
        level.LevelAudioClips = Enumerable.Range(1, 6).Select(n => Clip("music " + n, 5.5f)).ToArray();
        level.Background = background;
        level.UIManagerPlayElement = play;
        level.LaunchControl = control;
    }

    /// <summary>The ball prefab: an asset outside the scene, copied by LaunchScore.Launch.</summary>
    static GameObject Ball()
    {
        var ball = Make("Ball");
        var score = ball.AddComponent<ScoreCollider>();
        score.MeshRendererElement = ball.AddComponent<MeshRenderer>();
        ball.AddComponent<AudioSource>();
        // This is half the default collider size; NoteGenerator's MidPoint comment shows the
        // overlap it gives.
        ball.AddComponent<Collider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        score.SuccessSFX = Clip("hit");
        score.FailureSFX = Clip("miss");
        score.ShowHighlight = Make("Highlight", ball.transform);
        // FadeDeath gets two SpriteRenderers, MusicIcon and then Glow, each made as a child of
        // Highlight.
        score.ShowHighlight.AddComponent<FadeDeath>().Sprites = new[] { "MusicIcon", "Glow" }
            .Select(n => Add<SpriteRenderer>(n, score.ShowHighlight.transform)).ToArray();
        Add<IndicatorRingScript>("Ring", score.ShowHighlight.transform);
        // Highlight is hidden only after its children exist. The children stay active themselves
        // but are inactive in the hierarchy.
        score.ShowHighlight.SetActive(false);
        // Six hidden children, Number1 to Number6, sit in RefNumbers at indices 0 to 5.
        score.RefNumbers = Enumerable.Range(1, 6).Select(n => Make("Number" + n, ball.transform)).ToArray();
        foreach (var number in score.RefNumbers)
            number.SetActive(false);
        // This is called after the whole hierarchy exists, so every component under the ball
        // leaves the scene list. None of them gets Awake, Start or Update until Instantiate copies
        // it.
        Engine.Prefab(ball);
        return ball;
    }
}

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        // This only records the index; MainMenu is built at the end of the first Engine.Frame.
        SceneManager.LoadScene(0);
        // Lines are read on their own thread, so the frame loop never blocks on Console.ReadLine.
        // At end of input, CompleteAdding lets IsCompleted turn true once the queue is drained.
        // The thread runs in the background, so it doesn't keep the process alive.
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, wait = 0;
        while (!Engine.Stopped)
        {
            // Each frame sleeps about 16 ms, but the frame's deltaTime is the measured time since
            // the previous frame.
            Thread.Sleep(16);
            double now = clock.Elapsed.TotalSeconds;
            // wait counts down in real seconds. After "wait 2", about 125 frames still run before
            // the next line is taken.
            wait -= now - last;
            Engine.Frame((float)(now - last));
            last = now;
            if (wait > 0)
                continue;
            // At most one line is taken per frame. The loop ends when input is finished and
            // drained, or when Application.Quit sets Engine.Stopped.
            if (lines.TryTake(out var typed))
                wait = Command(typed.Trim());
            else if (lines.IsCompleted)
                break;
        }
    }

    /// <summary>Does what a typed line says, as a key or as the UI event of a loaded scene's button.
    /// Returns the seconds to wait before the next line.</summary>
    static float Command(string line)
    {
        // Repeated spaces are dropped. An empty line gives null, matches no case and waits 0.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "1": case "2": case "3": case "4": case "5": case "6":
                // The whole line is parsed, so typing 3 presses KeyCode.Alpha0 + 3, which is
                // Alpha3.
                Engine.Press(KeyCode.Alpha0 + int.Parse(line));
                break;
            case "Tab":
                Engine.Press(KeyCode.Tab);
                break;
            case "Play": case "Continue": case "Settings": case "Back": case "Quit":
                // FindObjectOfType sees only live components on active objects, so in a scene
                // without a UIManager the line does nothing.
                UnityEngine.Object.FindObjectOfType<UIManager>()?.PressButton(line);
                break;
            case "volume":
                // The number is parsed with the invariant culture, so "volume 0.5" uses a dot as
                // the decimal separator whatever the system's locale.
                UnityEngine.Object.FindObjectOfType<UIManager>()?.ChangedVolume(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "Pause": case "Close": case "Return":
                // The play scene's buttons go to UIManagerPlay, with the whole trimmed line as the
                // argument.
                UnityEngine.Object.FindObjectOfType<UIManagerPlay>()?.PressButton(line);
                break;
            case "PlayLevel":
                UnityEngine.Object.FindObjectOfType<UIManagerPlay>()?.PlayLevel();
                break;
            case "Restart":
                UnityEngine.Object.FindObjectOfType<GameRestarterScript>()?.RestartGame();
                break;
            case "wait":
                // "wait 1.5" returns 1.5, which Main counts down before taking the next line;
                // every other command returns 0.
                return float.Parse(words[1], CultureInfo.InvariantCulture);
        }
        return 0;
    }
}
