/*
 * Tests the game end to end by driving the static engine one fixed frame at a time, loading
 * scenes, pressing keys and reading back scene objects, saves and prefs. Each test starts from the
 * constructor's state: the victory scene is loaded and a fresh temporary data folder is in place.
 * Play writes a save for the wanted level, sets the continue flag and loads the play scene with
 * the launchers' own timings cleared. Launch and Press then feed balls and hits through the
 * keyboard, and Run advances time so timers, tweens and fades can be checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Every Engine.Frame in these tests advances by this many seconds, so one second is 60 frames.
    /// </summary>
    const float Step = 1 / 60f;

    /// <summary>
    /// Scene registration runs once, before any test, because the static world keeps it.
    /// </summary>
    static GameTests() => Scenes.Register();

    public GameTests()
    {
        // The victory scene starts nothing, so no scene of an earlier test runs on.
        Load("Victory");
        // A new temporary folder per test keeps save files and prefs.txt from one test out of the
        // next.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
    }

    static void Run(float seconds)
    {
        // Rounding turns a duration into whole frames, e.g. 0.45 s is 27 frames and 6.5 s is 390,
        // so float error cannot drop the last frame.
        for (int i = 0; i < Math.Round(seconds / Step); i++)
            Engine.Frame(Step);
    }

    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        // One frame after loading lets the new scene's objects start before any Find.
        Engine.Frame(Step);
    }

    /// <summary>Starts the play scene from a saved level. Balls come from Tab alone, since the
    /// launchers' own timings run on the wall clock.</summary>
    static LevelManager Play(int savedLevel, int continueFlag = 1)
    {
        var data = new SceneData { Level = savedLevel };
        // Init runs before saving, as in the save round-trip test.
        data.Init();
        SceneDataWriter.Save(data.SavePath, data);
        // ContinueFlag 1 resumes the saved level; 0 starts a new game, as the level-advance test
        // uses.
        PlayerPrefs.SetInt("ContinueFlag", continueFlag);
        Load("NoteGenerator");
        foreach (var launcher in Find<BaseController>().Launchers)
            launcher.Timings.Clear();
        // This frame runs the scene's first update with the timings already empty.
        Engine.Frame(Step);
        return Find<LevelManager>();
    }

    /// <summary>Launches with Tab and returns the lane's new ball once it is in the hit zone.</summary>
    static ScoreCollider Launch(int lane)
    {
        Engine.Press(KeyCode.Tab);
        // Two frames let the launched ball register before it is looked up by lane.
        Run(2 * Step);
        var ball = BallRegistry.BallElements.Last(b => b.EnableNumber == lane);
        // Waits at most 60 frames, one second, for Activation; the ball is returned even if it
        // never activates.
        for (int i = 0; i < 60 && !ball.Activation; i++)
            Engine.Frame(Step);
        return ball;
    }

    static void Press(int key)
    {
        // Digit keys follow Alpha0, so lane 1 presses Alpha1.
        Engine.Press(KeyCode.Alpha0 + key);
        Engine.Frame(Step);
    }

    /// <summary>
    /// Launcher activity in array order, compared against expected per-level patterns.
    /// </summary>
    static bool[] Active(LaunchScore[] launchers) => launchers.Select(l => l.gameObject.activeSelf).ToArray();

    [Fact]
    public void SaveRoundTripsAndMissingOrBadFilesLoadAsNull()
    {
        var data = new SceneData { Level = 4, ScoreTotal = 1234 };
        data.Init();
        data.BestScores[2] = 900;
        SceneDataWriter.Save(data.SavePath, data);

        var loaded = SceneDataWriter.Load<SceneData>(data.SavePath);
        Assert.Equal((4, 1234, 900), (loaded.Level, loaded.ScoreTotal, loaded.BestScores[2]));
        // A path with no file and a file that is not a save both load as null.
        Assert.Null(SceneDataWriter.Load<SceneData>(data.SavePath + ".missing"));
        File.WriteAllText(data.SavePath, "not a save");
        Assert.Null(SceneDataWriter.Load<SceneData>(data.SavePath));
    }

    [Fact]
    public void BestScoreKeepsTheFirstThenOnlyAStrictlyHigherOneAndSavesEachChange()
    {
        // Instance is cleared so no manager from an earlier test is in place when the new one is
        // added.
        GameManagerScript.Instance = null;
        var manager = new GameObject("GameManager").AddComponent<GameManagerScript>();
        var raised = new List<int>();
        GameManagerScript.BestScoreChanged handler = raised.Add;
        GameManagerScript.OnBestScoreChanged += handler;
        foreach (var score in new[] { 500, 500, 400, 700 })
            manager.Data.CheckBestScore(1, score);
        GameManagerScript.OnBestScoreChanged -= handler;

        // Of 500, 500, 400, 700 only the first 500 and the strictly higher 700 raise the event.
        Assert.Equal(new[] { 500, 700 }, raised);
        Assert.Equal(700, SceneDataWriter.Load<SceneData>(manager.Data.SavePath).BestScores[1]);
    }

    [Fact]
    public void MultiplierIsCappedHeldHalfASecondThenDrainsToZero()
    {
        var multiplier = new GameObject("Multiplier").AddComponent<ScoreMultiplier>();
        for (int i = 0; i < 7; i++)
            multiplier.AddMultiplier();
        // Seven adds stop at the cap of 5.
        Assert.Equal(5, multiplier.Multiplier);
        Run(0.45f);
        Assert.Equal(5, multiplier.Multiplier);
        Run(1.05f);
        // After 1.5 s in all, the value is near 4: held for the first half second, then down about
        // one per second.
        Assert.InRange(multiplier.Multiplier, 3.9f, 4.1f);
        Run(5);
        Assert.Equal(0, multiplier.Multiplier);
        multiplier.AddMultiplier();
        // Reset clears a freshly added multiplier at once.
        multiplier.ResetMultiplier();
        Assert.Equal(0, multiplier.Multiplier);
    }

    [Fact]
    public void MenuRestoresTheSavedVolumeAndSavesANewOneInDecibels()
    {
        PlayerPrefs.SetFloat("Volume", 0.25f);
        PlayerPrefs.Save();
        // The stored volume 0.25 is expected on the slider and as -60 dB in the mixer.
        Load("MainMenu");
        Engine.Frame(Step);
        var menu = Find<UIManager>();
        Assert.Equal(0.25f, menu.VolumeSlider.value);
        Assert.True(menu.Mixer.GetFloat("Volume", out var decibels));
        Assert.Equal(-60, decibels);

        menu.ChangedVolume(0.5f);
        menu.Mixer.GetFloat("Volume", out decibels);
        // Changing to 0.5 gives -40 dB, and prefs.txt gets a tab-separated Volume line.
        Assert.Equal((0.5f, -40f), (menu.VolumeSlider.value, decibels));
        Assert.Contains("Volume\t0.5", File.ReadAllLines(Path.Combine(Application.persistentDataPath, "prefs.txt")));
    }

    [Fact]
    public void MenuButtonsSwitchPanelsAndPlayOrContinueTheGame()
    {
        Load("MainMenu");
        var menu = Find<UIManager>();
        menu.PressButton("Settings");
        Assert.Equal((false, true), (menu.PanelMain.activeSelf, menu.PanelSettings.activeSelf));
        menu.PressButton("Back");
        Assert.Equal((true, false), (menu.PanelMain.activeSelf, menu.PanelSettings.activeSelf));

        // Play should write ContinueFlag 0 and Continue 1, and both should reach the play scene
        // after a frame.
        foreach (var (button, flag) in new[] { ("Play", 0), ("Continue", 1) })
        {
            Load("MainMenu");
            Find<UIManager>().PressButton(button);
            Engine.Frame(Step);
            Assert.Equal((flag, "NoteGenerator"), (PlayerPrefs.GetInt("ContinueFlag"), Engine.Scene));
        }
    }

    [Fact]
    public void SavedLevelSetsUpItsLaunchersTargetTextsAndMusic()
    {
        var level = Play(4);
        // Level 4 should turn on only the first three of six launchers and set a target of 1800.
        Assert.Equal(new[] { true, true, true, false, false, false }, Active(level.LaunchControl.Launchers));
        Assert.Equal(1800, GameManagerScript.Instance.DataTemp.TargetScore);
        var ui = level.UIManagerPlayElement;
        Assert.Equal(("LEVEL 4", "NEED SCORE: 1800", "SCORE: 0"), (ui.LevelText.text, ui.NeedScoreText.text, ui.ScoreText.text));
        // The music starts after a short wait; level 4 uses clip index 2.
        Run(0.6f);
        Assert.Same(level.LevelAudioClips[2], level.AudioSourceElement.clip);
        Assert.True(level.AudioSourceElement.isPlaying);
    }

    [Fact]
    public void HitScoresWithLevelBonusAndMultiplierAndTheBallGoes()
    {
        Play(3);
        var ball = Launch(1);
        var multiplier = GameManagerScript.Instance.Multiplier;
        // Multiplier 1 with a one-second delay keeps it from draining before the hit.
        multiplier.Multiplier = 1;
        multiplier.Delay = 1;
        // The expected score is the ball's base score less what 200 per second takes over one
        // frame, times 1.2 for level 3, times the multiplier of 2 after the hit; e.g. a base of
        // 1000 gives (1000 - 3.33) * 1.2 * 2, about 2392, and ±1 covers float rounding.
        int expected = (int)((ball.BaseScore - 200 * Step) * 1.2f * 2);
        Press(1);

        Assert.InRange(GameManagerScript.Instance.DataTemp.Score, expected - 1, expected + 1);
        Assert.Equal(2, multiplier.Multiplier);
        Run(0.3f);
        // Unity's bool operator reports a destroyed object as false.
        Assert.False(ball);
        Assert.DoesNotContain(ball, BallRegistry.BallElements);
    }

    [Fact]
    public void MissCostsAHundredAndResetsTheMultiplier()
    {
        Play(1);
        GameManagerScript.Instance.DataTemp.Score = 500;
        var ball = Launch(1);
        GameManagerScript.Instance.Multiplier.Multiplier = 3;
        // A five-second delay means the multiplier cannot drain to zero on its own, so only the
        // miss can reset it.
        GameManagerScript.Instance.Multiplier.Delay = 5;
        Run(0.6f);

        // No key is pressed, so after 0.6 s the ball counts as a miss: 500 drops to 400.
        Assert.Equal(400, GameManagerScript.Instance.DataTemp.Score);
        Assert.Equal(0, GameManagerScript.Instance.Multiplier.Multiplier);
        Run(0.2f);
        Assert.False(ball);
    }

    [Fact]
    public void WrongKeyCostsAHundredFlooredAtZero()
    {
        Play(1);
        var run = GameManagerScript.Instance.DataTemp;
        run.Score = 150;
        GameManagerScript.Instance.Multiplier.Multiplier = 2;
        // Key 2 with the only ball lane unused is a wrong key: 150 drops to 50 and the multiplier
        // resets.
        Press(2);
        Assert.Equal(50, run.Score);
        Assert.Equal(0, GameManagerScript.Instance.Multiplier.Multiplier);
        // With no ball in lane 1 this also counts as wrong, and 50 less 100 floors at 0.
        Press(1);
        Assert.Equal(0, run.Score);
    }

    [Fact]
    public void NewGameWonAdvancesOneLevelAndPlayLevelSetsUpTheNext()
    {
        // A new game ignores the saved level 5; one hit clears level 1 and winning moves
        // Data.Level to 2.
        var level = Play(5, continueFlag: 0);
        Launch(1);
        Press(1);
        Run(6.5f);
        var ui = level.UIManagerPlayElement;
        Assert.True(ui.SuccessPanel.activeSelf);
        Assert.Equal(2, GameManagerScript.Instance.Data.Level);

        ui.PlayLevel();
        Engine.Frame(Step);
        // PlayLevel saves level 2 and sets up its single second launcher with a target of 150.
        Assert.Equal(2, SceneDataWriter.Load<SceneData>(GameManagerScript.Instance.Data.SavePath).Level);
        Assert.Equal(new[] { false, true, false, false, false, false }, Active(level.LaunchControl.Launchers));
        Assert.Equal(150, GameManagerScript.Instance.DataTemp.TargetScore);
        Assert.False(ui.SuccessPanel.activeSelf);
    }

    [Fact]
    public void LevelWithTargetMissedShowsFailureAndKeepsTheLevel()
    {
        var level = Play(2);
        // With no hits for 6.5 s the target is missed, and the level stays at 2.
        Run(6.5f);
        Assert.Equal((false, true), (level.UIManagerPlayElement.SuccessPanel.activeSelf, level.UIManagerPlayElement.FailPanel.activeSelf));
        Assert.Equal(2, GameManagerScript.Instance.Data.Level);
    }

    [Fact]
    public void BestScoreIsTheRunScoreAfterTwoHits()
    {
        var level = Play(1);
        Launch(1);
        Press(1);
        Launch(1);
        Press(1);
        var manager = GameManagerScript.Instance;
        // After two hits on level 1 the best score should track the run score, and the text should
        // show it.
        Assert.Equal(manager.DataTemp.Score, manager.Data.BestScores[1]);
        Assert.Equal("BEST SCORE: " + manager.DataTemp.Score, level.UIManagerPlayElement.BestScoreText.text);
    }

    [Fact]
    public void LevelElevenLoadsVictoryAndRestartReturnsToTheMenu()
    {
        Play(11);
        // Level 11 goes straight to the victory scene during Play.
        Assert.Equal("Victory", Engine.Scene);
        Find<GameRestarterScript>().RestartGame();
        Engine.Frame(Step);
        Assert.Equal("MainMenu", Engine.Scene);
    }

    [Fact]
    public void PauseOpensThePanelWithATweenAndCloseResumes()
    {
        var ui = Play(1).UIManagerPlayElement;
        ui.PressButton("Pause");
        Assert.Equal(GameManagerScript.GameModes.Pause, GameManagerScript.Instance.GameMode);
        // Pause should show the panel at scale 0, growing to 1 within 0.6 s.
        Assert.Equal((true, 0f), (ui.PausePanel.activeSelf, ui.PausePanel.transform.localScale.x));
        Run(0.6f);
        Assert.Equal(1, ui.PausePanel.transform.localScale.x);

        ui.PressButton("Close");
        Assert.Equal(GameManagerScript.GameModes.Play, GameManagerScript.Instance.GameMode);
        Assert.False(ui.PausePanel.activeSelf);
    }

    [Fact]
    public void MenuTitleBouncesBetweenItsScales()
    {
        Load("MainMenu");
        var title = Find<BounceUI>();
        var scales = new List<float>();
        // Thirty frames cover half a second of the title's bounce.
        for (int i = 0; i < 30; i++)
        {
            Engine.Frame(Step);
            scales.Add(title.transform.localScale.x);
        }
        Assert.Equal((4, 2), (scales.Max(), scales.Min()));
        // The title should reach scale 2 before its last frame at scale 4, and it should turn
        // about z.
        Assert.True(scales.IndexOf(2) < scales.LastIndexOf(4));
        Assert.True(title.transform.eulerAngles.z > 0);
    }

    [Fact]
    public void PlaySceneVisualsTurnJitterShrinkAndFade()
    {
        var level = Play(1);
        var shown = level.Background.Backgrounds.Single(b => b.activeSelf);
        var floor = Find<FuzzyTexture>().GetComponent<Renderer>().material;
        // The floor texture should rest at a scale of (3, 1) before any ball is highlighted.
        Assert.Equal(new Vector2(3, 1), floor.mainTextureScale);

        Engine.Press(KeyCode.Tab);
        Run(2 * Step);
        var ball = BallRegistry.BallElements.Single();
        ball.ShowHighlight.SetActive(true);
        Run(0.2f);
        // While the highlight is on, the floor should jitter within x 3–4 and y 40–50, and the
        // background and ring should turn and shrink.
        Assert.InRange(floor.mainTextureScale.x, 3, 4);
        Assert.InRange(floor.mainTextureScale.y, 40, 50);
        Assert.True(shown.transform.eulerAngles.z > 0 && level.Background.transform.eulerAngles.y > 0);
        Assert.InRange(Find<IndicatorRingScript>().transform.localScale.x, 0.01f, 0.99f);

        Run(0.3f);
        var sprites = ball.ShowHighlight.GetComponent<FadeDeath>().Sprites;
        var icon = sprites.Single(s => s.name == "MusicIcon");
        // Half a second in, the non-icon sprite should be near half alpha, and the icon should
        // match the ball's blue.
        Assert.InRange(sprites.Single(s => s != icon).color.a, 0.4f, 0.6f);
        Assert.Equal(ball.MeshRendererElement.material.color.b, icon.color.b);
        Assert.Equal(sprites[0].color.a, sprites[1].color.a);

        Run(0.55f);
        // The highlight should be destroyed by now while the ball stays.
        Assert.False(ball.ShowHighlight);
        Assert.True(ball);
        Run(0.5f);
        Assert.Equal(new Vector2(3, 1), floor.mainTextureScale);
    }
}
