/*
 * Runs each game job through the same typed lines and frames that Program handles, then asserts on
 * the text the engine printed. The engine and the preferences are static and shared, so every test
 * first calls Begin, which points PlayerPrefs at a new temp file, seeds it and restarts the
 * program. Capture redirects Console.Out around an action. Play and JumpOnto build on Capture to
 * collect the screen that Program.Show gives after each step. Call reaches non-public methods by
 * reflection, so their rules can be tested directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of shared/JOBS.md, through the scene and frames as Example/ runs them, then the rules they rest on.</summary>
public class JobTests
{
    /// <summary>
    /// These must match the keys the game reads: Begin writes them before the scene is built, and
    /// the tests read them back afterwards.
    /// </summary>
    const string TutorialKey = "jumpbox.nornerio.tutorial";
    const string MuteKey = "jumpbox.nornerio.audiopause";

    // A new run on its own fresh preferences.
    static void Begin(bool tutorialDone = true, bool mobile = false, int best = 0, bool muted = false)
    {
        // A new empty temp file per run keeps one test's saved best, mute or tutorial flag out of
        // the next. An empty file loads as an empty dictionary.
        PlayerPrefs.path = Path.GetTempFileName();
        // When tutorialDone is false the key is left unset, so the game gets GetInt's default
        // instead.
        if (tutorialDone) PlayerPrefs.SetInt(TutorialKey, 1);
        PlayerPrefs.SetInt(bl_ScoreManager.BestScoreKey, best);
        PlayerPrefs.SetInt(MuteKey, muted ? 1 : 0);
        // Time is static, so a test that ended paused (scale 0) would otherwise freeze the next
        // one.
        Time.timeScale = 1;
        // Start comes after the preferences are written because the scene reads them while it is
        // being built.
        Program.Start(mobile);
    }

    // What the engine printed while the action ran.
    static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    // Typed lines as the program runs them, each followed by the screen it shows.
    static string Play(params string[] lines)
    {
        return Capture(() =>
        {
            foreach (string line in lines)
            {
                Program.Do(line);
                // A screen is printed after every line, so a DoesNotContain over the result checks
                // every intermediate screen, not just the last.
                Console.WriteLine(Program.Show());
            }
        });
    }

    static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }
    static Transform Player { get { return Find<bl_PlayerMovement>().transform; } }
    /// <summary>
    /// Looks up the method by name alone, including non-public instance methods such as
    /// OnTriggerEnter, and returns the boxed result, which callers cast.
    /// </summary>
    static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
    }

    // Waits until a platform of the lane ahead will be under the player when it comes down (0.78 s), jumps,
    // and returns the screen from the moment it lands.
    static string JumpOnto()
    {
        bl_PlatformLine lane = Program.LaneAhead();
        // This is how far a platform travels before the jump lands, signed by direction: Right
        // lanes move toward +x and Left lanes toward -x. At a MoveSpeed of 1.5 the shift is 1.5 ×
        // 0.78 = 1.17 toward +x.
        float shift = lane.MoveSpeed * 0.78f * (lane.m_Side == PlatformLineSide.Right ? 1 : -1);
        // Steps frames of about 1/60 s, for at most 200 (about 3.3 s), until some active
        // platform's predicted x is within 0.1 of the player. If none gets close in time, it jumps
        // anyway. Passing false skips inactive platforms.
        for (int i = 0; i < 200 && !lane.GetComponentsInChildren<bl_Platform>(false).Any(p => Math.Abs(p.transform.position.x + shift - Player.position.x) < 0.1f); i++)
            Program.Do("wait 0.0167");
        return Capture(() =>
        {
            Program.Do("space");
            // Landing is detected by the player becoming a child of a platform, capped at 100
            // frames.
            for (int i = 0; i < 100 && Player.parent == null; i++) Program.Do("wait 0.0167");
            Console.WriteLine(Program.Show());
        });
    }

    [Fact]
    public void StartScreen_FadesIn_AndRestoresTheSavedBestAndMute()
    {
        Begin(best: 7, muted: true);
        // Before any frame has run, the fade fully covers the screen. After 0.6 s it must be
        // clear.
        Assert.Contains("fade 1.00", Program.Show());
        string screen = Play("wait 0.6");
        Assert.Contains("fade 0.00", screen);
        Assert.Contains("InitText: Perfect Timing", screen);
        Assert.Contains("BestScoreText: BEST SCORE: 7", screen);
        // This is the icon colour for muted audio, restored from the seeded mute preference. The
        // same text is checked in the mute test.
        Assert.Contains("mute icon RGBA(1.000, 0.200, 0.373, 1.000)", screen);
        Assert.Contains("gravity -25", screen);
        Assert.True(AudioListener.pause);
    }

    [Fact]
    public void Jump_AtRestOnly_HidesTheStartText_AndStartsTheCamera()
    {
        Begin();
        Play("wait 0.5");
        Assert.Equal(0, Camera.main.transform.position.z);
        // The second space comes 0.2 s into the first jump, while the player is still airborne, so
        // JumpCount stays 1.
        string screen = Play("space", "wait 0.2", "space");
        Assert.DoesNotContain("InitText", screen);
        Assert.Equal(1, Find<bl_PlayerMovement>().JumpCount);
        Assert.True(Camera.main.transform.position.z < 0);
    }

    [Fact]
    public void Touch_JumpsFromTheLowerHalf_AtMostEveryFifthOfASecond()
    {
        Begin(mobile: true);
        bl_PlayerMovement player = Find<bl_PlayerMovement>();
        // A touch at y 1500 on the 1920-high screen is outside the lower half, so it must not
        // jump.
        Play("touch 1500");
        Assert.Equal(0, player.JumpCount);
        // While paused no physics step moves the body, so only the rate limit stops the other touches.
        Play("pause", "touch 100 100", "touch 100");
        Assert.Equal(1, player.JumpCount);
        // Unpausing and letting frames run lets the one counted jump hide the start text.
        Assert.DoesNotContain("InitText", Play("pause", "wait 0.3"));
    }

    [Fact]
    public void Lanes_AreLaidAlternating_TheirPlatformsSlideAndRespawn_AndPassedLanesGoToTheBack()
    {
        Begin();
        // Sorting by descending z puts the nearest lane first. The lanes are spaced 3.5 apart,
        // starting at 0.75.
        bl_PlatformLine[] lanes = Object.FindObjectsOfType<bl_PlatformLine>().OrderBy(l => -l.transform.position.z).ToArray();
        Assert.Equal(new[] { 0.75f, -2.75f, -6.25f, -9.75f, -13.25f }, lanes.Select(l => l.transform.position.z));
        Assert.Equal(new[] { "Right", "Left", "Right", "Left", "Right" }, lanes.Select(l => l.m_Side.ToString()));
        // This is the rightmost platform of the first lane, which moves right. Moving 0.75 in 0.5
        // s gives a speed of 1.5.
        Transform last = lanes[0].GetComponentsInChildren<bl_Platform>(false).Select(p => p.transform).OrderBy(p => -p.position.x).First();
        float start = last.position.x;
        Play("wait 0.5");
        Assert.Equal(start + 0.75f, last.position.x, 1);
        Play("wait 1.5");
        // After 2 s in all, the platform has reached the respawn wall and been sent back below x =
        // -5.
        Assert.True(last.position.x < -5, "the platform that met the wall is back at its lane's start");

        Play("space", "wait 4");
        // Once passed, the first lane goes behind the last one: -13.25 - 3.5 = -16.75. Its side
        // flips to Left so the lanes keep alternating after the last Right lane.
        Assert.Equal(-16.75f, lanes[0].transform.position.z);
        Assert.Equal(PlatformLineSide.Left, lanes[0].m_Side);
    }

    [Fact]
    public void Landing_ScoresByTheCentre_WithFloatingTextDipFlashPointerShakeAndSound()
    {
        Begin();
        string screen = JumpOnto();
        // The awarded points are read from the floating text, then checked against the score and
        // the sound: exactly 10 plays MaxPoint, anything else plays Point.
        Match points = Regex.Match(screen, @"FloatingText\(Clone\): \+(\d+)");
        Assert.True(points.Success, screen);
        Assert.Contains("ScoreText: SCORE: " + points.Groups[1].Value, screen);
        Assert.Contains(points.Groups[1].Value == "10" ? "sound: MaxPoint" : "sound: Point", screen);
        Assert.Contains("on a platform coloured RGBA(1.000, 1.000, 1.000, 1.000)", screen);
        Assert.Matches(@"pointer at .* alpha 0\.[89]", screen);
        Assert.True(Player.position.y < 0.5f, "the platform dips");
        Vector3 camera = Camera.main.transform.position;
        // The camera's rest x is 0 and its rest y is 20, so any offset from that shows the shake.
        Assert.True(camera.x != 0 || camera.y != 20, "the camera shakes");
    }

    [Fact]
    public void Score_SavesTheBestAtOnce_AndAPassedLevelSpeedsTheCamera()
    {
        Begin();
        bl_ScoreManager score = Find<bl_ScoreManager>();
        // The screen is appended after the capture because the save and level-up happen inside
        // SetPoint, before any frame.
        string output = Capture(() => score.SetPoint(6)) + Program.Show();
        Assert.Contains("ScoreText: SCORE: 6", output);
        Assert.Contains("BestScoreText: BEST SCORE: 6", output);
        Assert.Equal(6, PlayerPrefs.GetInt(bl_ScoreManager.BestScoreKey, 0));
        Assert.Contains("animator LevelNotifier: Show", output);
        Assert.Contains("sound: NewLevel", output);
        Assert.Equal(2.5f, Find<bl_CameraMovement>().MoveSpeed);
    }

    [Fact]
    public void Levels_TwoPassedAtOnceBothShow_AndTheLastSaysGameEnd()
    {
        Begin();
        bl_ScoreManager score = Find<bl_ScoreManager>();
        string output = Capture(() => score.SetPoint(20));
        // One SetPoint that crosses two levels plays the level sound once for each. One more point
        // past the last level logs Game End.
        Assert.Equal(2, Regex.Matches(output, "sound: NewLevel").Count);
        Assert.Equal(3f, Find<bl_CameraMovement>().MoveSpeed);
        Assert.Contains("log: Game End", Capture(() => score.SetPoint(1)));
    }

    [Fact]
    public void GameOver_WhenThePlayerLeavesTheView_ShowsTheFinalScoreOnce()
    {
        Begin(best: 50);
        // The second wait checks that the game over, once triggered, is not repeated: the sound
        // must appear exactly once.
        string output = Play("space", "wait 6", "wait 2");
        Assert.Contains("panels: GameOverUI", output);
        Assert.DoesNotContain("NewBestScoreUI", output);
        Assert.Matches(@"FinalScoreText: SCORE <size=50>\d+</size>", output);
        Assert.Contains("LastBestScoreText: BEST SCORE: <b>50</b>", output);
        Assert.Single(Regex.Matches(output, "sound: GameOver"));
        Assert.Equal(1.5f, Find<bl_CameraMovement>().ShakeAmount);
    }

    [Fact]
    public void GameOver_AfterANewBest_ShowsTheBadgeAndTheLastBest()
    {
        Begin(best: 2);
        Find<bl_ScoreManager>().SetPoint(3);
        Find<bl_GameManager>().GameOver();
        string screen = Program.Show();
        Assert.Contains("panels: GameOverUI NewBestScoreUI", screen);
        // When the best is beaten, the label switches to LAST BEST and shows the old best of 2,
        // not the new 3.
        Assert.Contains("LastBestScoreText: LAST BEST SCORE: <b>2</b>", screen);
    }

    [Fact]
    public void TryAgain_FadesToCovered_AndReloadsWithTheBestKept()
    {
        Begin();
        Play("wait 0.6");
        Find<bl_ScoreManager>().SetPoint(4);
        bl_GameManager before = Find<bl_GameManager>();
        before.GameOver();
        // At 0.2 s after retry the fade is only partly covering. The reload happens once it is
        // fully covered, within the next 0.5 s.
        Assert.Matches(@"fade 0\.[1-9]", Play("retry", "wait 0.2"));
        string screen = Play("wait 0.5");
        Assert.True(before == null, "the old scene is destroyed");
        Assert.Contains("ScoreText: SCORE: 0", screen);
        Assert.Contains("BestScoreText: BEST SCORE: 4", screen);
        // The panel list prints empty after a reload: no game-over or tutorial panel remains.
        Assert.Contains("panels: \n", screen);
        Assert.DoesNotContain("InitText", Play("space"));
    }

    [Fact]
    public void Pause_FreezesTime_AndPausesAudioUntilTheMuteChoiceIsBack()
    {
        Begin();
        Assert.Contains("scale 0", Play("pause"));
        Assert.True(AudioListener.pause);
        Assert.Contains("scale 1", Play("pause"));
        Assert.False(AudioListener.pause);
        // Unpausing restores the mute choice rather than always unpausing audio, so with mute on
        // the audio stays paused.
        Play("audio", "pause", "pause");
        Assert.True(AudioListener.pause);
    }

    [Fact]
    public void Mute_TogglesAudioAndIcon_AndIsSavedAcrossRuns()
    {
        Begin();
        string screen = Play("audio");
        Assert.Contains("mute icon RGBA(1.000, 0.200, 0.373, 1.000)", screen);
        // Nothing prints because sounds are skipped while AudioListener.pause is set.
        Assert.DoesNotContain("sound:", Capture(() => Find<bl_ScoreManager>().SetPoint(1)));
        // Restarting without Begin reuses the same preferences file, so the saved mute has to come
        // back from it.
        Program.Start(false);
        Assert.Contains("mute icon RGBA(1.000, 0.200, 0.373, 1.000)", Program.Show());
        Assert.True(AudioListener.pause);
    }

    [Fact]
    public void Tutorial_FreezesTheFirstRun_StepsThrough_AndIsSavedUntilReset()
    {
        Begin(tutorialDone: false);
        string screen = Play("wait 2.1", "space", "pause");
        Assert.Contains("panels: Indication1", screen);
        // Only the output from the last "==" onward is checked, so text from the earlier screens
        // cannot satisfy these assertions.
        Assert.Contains("InitText", screen.Substring(screen.LastIndexOf("==")));
        Assert.Contains("scale 0", screen.Substring(screen.LastIndexOf("==")));
        Assert.Contains("panels: Indication2", Play("next"));
        screen = Play("next");
        Assert.Contains("panels: \n", screen);
        Assert.Contains("scale 1", screen);
        // Finishing the last step saves the flag as 1. Reset Tutorial must remove it, which makes
        // GetInt fall back to the default of 0.
        Assert.Equal(1, PlayerPrefs.GetInt(TutorialKey, 0));
        Play("menu Reset Tutorial");
        Assert.Equal(0, PlayerPrefs.GetInt(TutorialKey, 0));
    }

    [Fact]
    public void Name_FromTheUiEvent_ShowsInCapitals()
    {
        Begin();
        Assert.Contains("PlayerNameText: BOB", Play("name bob"));
    }

    [Fact]
    public void Editor_SetupSpeedFillsTheLevels_AndGizmosDrawEachCollider()
    {
        Begin();
        Assert.Contains("levels: 0@2.5 5@4 15@5.5", Play("menu Setup Speed"));
        string gizmos = Play("gizmos");
        // Counts only green cubes 0.5 high and 2 deep, so 45 is the number of colliders drawn in
        // that shape.
        Assert.Equal(45, Regex.Matches(gizmos, @"gizmo cube at .* size \(\d.\d\d, 0.50, 2.00\) RGBA\(0.000, 1.000, 0.000, 1.000\)").Count);
    }

    [Fact]
    public void PointsByDistance_MaxAtTheCentre_LessFarther_NeverUnderOne()
    {
        Begin();
        bl_Platform platform = Find<bl_Platform>();
        // This wraps the reflective call to the private scorer, passing a landing point at the
        // given x.
        int Points(float x) { return (int)Call(platform, "CalculatePointByCenter", new Vector3(x, 0, 0)); }
        Assert.Equal(10, Points(0));
        Assert.InRange(Points(0.1f), 2, 9);
        Assert.Equal(1, Points(5));
        platform.transform.localScale = new Vector3(2, 1, 1);
        // Doubling the platform's width changes the result for an offset of 0.5 to the minimum of
        // 1.
        Assert.Equal(1, Points(0.5f));
        Assert.Contains("sound: MaxPoint", Capture(() => Find<bl_ScoreManager>().SetPoint(10)));
    }

    [Fact]
    public void Respawn_SendsAPlatformBack_ButNotTheOneCarryingThePlayer()
    {
        Begin();
        JumpOnto();
        bl_Platform carrier = Player.parent.GetComponent<bl_Platform>();
        bl_PlatformLine lane = carrier.MoveObject.parent.GetComponent<bl_PlatformLine>();
        bl_Platform other = lane.GetComponentsInChildren<bl_Platform>(false).First(p => p != carrier);
        Collider wall = Object.FindObjectsOfType<BoxCollider>().First(c => c.gameObject.name == "RespawnSide");
        float carrierX = carrier.transform.position.x;
        // The trigger is invoked directly with the wall collider. The platform carrying the player
        // must keep its x, while the other platform is sent to its lane's start: x -7 for Right
        // lanes and 7 for Left lanes.
        Call(carrier, "OnTriggerEnter", wall);
        Call(other, "OnTriggerEnter", wall);
        Assert.Equal(carrierX, carrier.transform.position.x);
        Assert.Equal(lane.m_Side == PlatformLineSide.Right ? -7 : 7, other.transform.position.x, 3);
    }
}
