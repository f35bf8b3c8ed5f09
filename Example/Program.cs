// The start: plays the engine's part for the game's scripts, and no more. It builds the scene that the
// scripts expect (no scene file, blank art), setting serialized fields by name as the engine's loader does,
// then reads typed lines and after each prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Build fills the static fields below while the scene loads, and Do and Show read them, so both
/// need Start to have run first; a reload runs Build again and replaces them.
/// </summary>
public static class Program
{
    /// <summary>
    /// Each stepped frame lasts this long, so "wait 1" runs 60 frames and "wait 0.5" runs 30.
    /// </summary>
    const float FrameTime = 1 / 60f;
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly List<GameObject> Panels = new List<GameObject>();
    static CanvasGroup Fade;
    static Image MuteIcon;
    static Transform Player;
    /// <summary>
    /// Plays the part of the name field's submit event: "name TEXT" invokes it with TEXT, which
    /// reaches the UI manager's SetName.
    /// </summary>
    static UnityEvent<string> NameEntered;

    public static void Main(string[] args)
    {
        Start(args.Contains("--mobile"));
        Console.WriteLine(Show());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Do(line);
            Console.WriteLine(Show());
        }
    }

    /// <summary>
    /// Both frames have zero length, so time stays 0 and physics does not step; the second gives
    /// each script of the new scene its Start and first Update.
    /// </summary>
    public static void Start(bool mobile)
    {
        Application.isMobilePlatform = mobile;
        SceneManager.AddScene("Main", Build);
        SceneManager.LoadScene("Main");
        Engine.Frame(0); // loads the scene at its end
        Engine.Frame(0); // the scene's first frame
    }

    /// <summary>One typed line: a frame step or a user's action.</summary>
    public static void Do(string line)
    {
        // Only the first space splits, so the command is the first word and the rest stays whole:
        // "name A B" passes "A B". A blank line prints the help.
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                // The frame count is the seconds over FrameTime, rounded: "wait 0.1" runs 6
                // frames, anything under half a frame runs none, and a missing number throws when
                // parsed.
                for (int i = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / FrameTime); i > 0; i--) Engine.Frame(FrameTime);
                break;
            case "space":
                Input.keys.Add(KeyCode.Space);
                Engine.Frame(FrameTime);
                break;
            case "touch":
                // One new touch per number, all in the same frame and at the screen's horizontal
                // middle; with no number the empty argument fails to parse.
                foreach (string y in arg.Split(' '))
                    Input.touches.Add(new Touch { phase = TouchPhase.Began, position = new Vector2(Screen.width / 2, float.Parse(y, CultureInfo.InvariantCulture)) });
                Engine.Frame(FrameTime);
                break;
            // These call the script at once, outside any frame, as a button would; what the call
            // leaves to Update, or to a coroutine past its first yield, shows only after a later
            // wait.
            case "pause": Object.FindObjectOfType<bl_GameManager>().Pause(); break;
            case "audio": Object.FindObjectOfType<bl_GameManager>().ChangeAudio(); break;
            case "retry": Object.FindObjectOfType<bl_GameManager>().TryAgain(); break;
            case "next": Object.FindObjectOfType<bl_Tutorial>().SetDone(); break;
            case "name": NameEntered.Invoke(arg); break;
            case "menu":
                // Runs every method, on every active script, whose ContextMenu name equals the
                // whole argument, so several can run for one command and none for an unknown name.
                foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
                    foreach (MethodInfo m in b.GetType().GetMethods(Members).Where(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == arg))
                        m.Invoke(b, null);
                break;
            case "gizmos":
                foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>()) b.GetType().GetMethod("OnDrawGizmos", Members)?.Invoke(b, null);
                break;
            default: Console.WriteLine("commands: wait S, space, touch Y..., pause, audio, retry, next, name TEXT, menu NAME, gizmos"); break;
        }
    }

    /// <summary>What the screen shows.</summary>
    public static string Show()
    {
        StringBuilder s = new StringBuilder();
        bl_CameraMovement rig = Object.FindObjectOfType<bl_CameraMovement>();
        // Camera.main and the rig are looked up on each call and come back null while inactive,
        // which makes this line throw.
        s.AppendLine(string.Format(CultureInfo.InvariantCulture, "== time {0:F2}  scale {1}  fade {2:F2}  mute icon {3}  gravity {4}  camera at {5} speed {6}",
            Time.time, Time.timeScale, Fade.alpha, MuteIcon.color, Physics.gravity.y, Camera.main.transform.position, rig.MoveSpeed));
        foreach (Text t in Object.FindObjectsOfType<Text>()) s.AppendLine(t.gameObject.name + ": " + t.text.Replace("\n", " "));
        // A panel counts only if it and all its parents are active, so NewBestScoreUI is listed
        // only while GameOverUI is too.
        s.AppendLine("panels: " + string.Join(" ", Panels.Where(p => p.activeInHierarchy).Select(p => p.name)));
        s.AppendLine("levels: " + string.Join(" ", Object.FindObjectOfType<bl_ScoreManager>().Levels.Select(l => l.ScoreNeeded + "@" + l.Speed.ToString(CultureInfo.InvariantCulture))));
        // The player counts as on a platform only while parented to one; the material reports
        // _UpColor as white until it is set.
        bl_Platform on = Player.parent == null ? null : Player.parent.GetComponent<bl_Platform>();
        s.AppendLine("player " + Player.position + (on == null ? "" : " on a platform coloured " + on.GetComponent<Renderer>().material.GetColor("_UpColor")));
        bl_PlatformPointer pointer = bl_PlatformPointer.Instance;
        if (pointer.transform.parent != null) s.AppendLine("pointer at " + pointer.transform.position + " alpha " + pointer.GetComponent<Renderer>().material.GetColor("_Color").a.ToString("F2", CultureInfo.InvariantCulture));
        bl_PlatformLine ahead = LaneAhead();
        if (ahead != null)
        {
            // Each active platform prints as its world x extent, centre minus and plus half its
            // world width, in rising x: a width of 1 at x 2 gives [1.50 2.50].
            IEnumerable<string> spans = ahead.GetComponentsInChildren<bl_Platform>(false).Select(p => p.transform)
                .OrderBy(p => p.position.x).Select(p => string.Format(CultureInfo.InvariantCulture, "[{0:F2} {1:F2}]", p.position.x - p.lossyScale.x / 2, p.position.x + p.lossyScale.x / 2));
            s.AppendLine("lane ahead z " + ahead.transform.position.z.ToString("F2", CultureInfo.InvariantCulture) + " " + ahead.m_Side + ": " + string.Join(" ", spans));
        }
        return s.ToString();
    }

    /// <summary>The nearest lane in front of the player, or null.</summary>
    public static bl_PlatformLine LaneAhead()
    {
        // Lanes more than a unit beyond the player toward −z count as ahead, and the largest z is
        // nearest: with the player at z 4.25 and lanes at 3.5, 0 and −3.5, only 0 and −3.5 pass
        // and 0 wins; with none, the result is null.
        return Object.FindObjectsOfType<bl_PlatformLine>().Where(l => l.transform.position.z < Player.position.z - 1)
            .OrderBy(l => -l.transform.position.z).FirstOrDefault();
    }

    /// <summary>
    /// With worldPositionStays false the coordinates stay local: x, y and z are scaled by the
    /// parent's world scale and added to its world position; a null parent puts the object at the
    /// root.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static T Panel<T>(string name, Transform parent) where T : Component, new()
    {
        GameObject go = Make(name, parent);
        Panels.Add(go);
        return go.AddComponent<T>();
    }

    // Sets a serialized field by name, as the engine's scene loader does.
    static void Set(object target, string field, object value) { target.GetType().GetField(field, Members).SetValue(target, value); }

    static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    /// <summary>The scene the scripts expect: camera rig, UI, managers, lanes of platforms and the player.</summary>
    static void Build()
    {
        // Emptied first so that a rebuild lists only its own panels, not those of the unloaded
        // scene, which the list would still hold.
        Panels.Clear();
        GameObject rig = Make("CameraRig", null);
        GameObject shake = Make("ShakeCamera", rig.transform);
        // The camera sits 20 above the rig looking down: with orthographicSize 7 and far plane 30
        // it covers x and z ±7 around the rig and y from 19.7 down to −10.
        GameObject view = Make("Main Camera", shake.transform, 0, 20, 0);
        view.tag = "MainCamera";
        Camera camera = view.AddComponent<Camera>();
        camera.orthographicSize = 7;
        camera.farClipPlane = 30;
        Set(rig.AddComponent<bl_CameraMovement>(), "ShakeCamera", shake.transform);
        // Respawn triggers: side walls beyond the lanes' range, and one just behind the camera's view.
        foreach (float x in new[] { -9.9f, 9.9f }) Box(Make("RespawnSide", rig.transform, x, 0, -10), Vector3.zero, new Vector3(2, 10, 40), true).gameObject.tag = "Respawn";
        // As a child of the rig it moves with the camera: at rig z 0 it spans z 8 to 9, just past
        // the view's edge at 7; the side walls' inner faces sit at x ±8.9.
        Box(Make("RespawnBack", rig.transform, 0, 0, 8.5f), Vector3.zero, new Vector3(30, 10, 1), true).gameObject.tag = "Respawn";

        Transform canvas = Make("Canvas", null).transform;
        Fade = Make("Fade", canvas).AddComponent<CanvasGroup>();
        MuteIcon = Make("AudioButton", canvas).AddComponent<Image>();
        bl_GameManager game = Make("GameManager", null).AddComponent<bl_GameManager>();
        Image gameOver = Panel<Image>("GameOverUI", canvas);
        Set(game, "GameOverSound", Clip("GameOver"));
        Set(game, "FadeAlpha", Fade);
        Set(game, "InitText", Label("InitText", canvas));
        Set(game, "FinalScoreText", Label("FinalScoreText", gameOver.transform));
        Set(game, "LastBestScoreText", Label("LastBestScoreText", gameOver.transform));
        Set(game, "GameOverUI", gameOver.gameObject);
        Set(game, "NewBestScoreUI", Panel<Image>("NewBestScoreUI", gameOver.transform).gameObject);
        Set(game, "PauseImage", MuteIcon);

        bl_ScoreManager score = Make("ScoreManager", null).AddComponent<bl_ScoreManager>();
        Set(score, "ScoreText", Label("ScoreText", canvas, "SCORE: 0"));
        Set(score, "BestScoreText", Label("BestScoreText", canvas));
        Set(score, "PointSound", Clip("Point"));
        Set(score, "MaxPointSounds", Clip("MaxPoint"));
        Set(score, "NewLevelSound", Clip("NewLevel"));
        Set(score, "LevelNotifier", Make("LevelNotifier", canvas).AddComponent<Animator>());
        score.Levels.Add(new bl_ScoreManager.LevelInfo { ScoreNeeded = 0, Speed = 2 });
        score.Levels.Add(new bl_ScoreManager.LevelInfo { ScoreNeeded = 5, Speed = 2.5f });
        score.Levels.Add(new bl_ScoreManager.LevelInfo { ScoreNeeded = 15, Speed = 3 });

        bl_UIManager ui = Make("UIManager", null).AddComponent<bl_UIManager>();
        GameObject floating = Make("FloatingText", canvas);
        floating.AddComponent<Text>();
        floating.AddComponent<bl_FloatingText>();
        // Kept inactive, so its Text is never printed and its script never wakes; Instantiate
        // copies the active flag, so copies stay hidden until activated.
        floating.SetActive(false);
        Set(ui, "FloatingTextPrefab", floating);
        Set(ui, "FloatingTextPanel", Make("FloatingTextPanel", canvas).transform);
        Set(ui, "PlayerNameText", Label("PlayerNameText", canvas));
        NameEntered = new UnityEvent<string>();
        NameEntered.AddListener(ui.SetName);

        bl_Tutorial tutorial = Make("Tutorial", null).AddComponent<bl_Tutorial>();
        for (int i = 1; i <= 2; i++) tutorial.AllIndications.Add(Panel<Image>("Indication" + i, canvas).gameObject);
        tutorial.AllIndications.ForEach(g => g.SetActive(false));

        Set(Make("PlatformManager", null).AddComponent<bl_PlatformManager>(), "ColorPalette",
            new[] { new Color(0.2f, 0.6f, 1), new Color(1, 0.8f, 0.2f), new Color(0.4f, 1, 0.5f), new Color(0.8f, 0.4f, 1) });
        // One lane per speed, five in all, each with nine platforms; their places are left at the
        // origin here.
        float[] speeds = { 1.5f, 2, 1.2f, 1.8f, 1.4f };
        foreach (float speed in speeds)
        {
            GameObject line = Make("Line", null);
            line.AddComponent<bl_PlatformLine>().MoveSpeed = speed;
            Box(line, new Vector3(0, -1, 0), new Vector3(14, 0.2f, 0.5f), true);
            for (int i = 0; i < 9; i++)
            {
                GameObject platform = Make("Platform", line.transform);
                platform.AddComponent<MeshRenderer>();
                Box(platform, Vector3.zero, new Vector3(1, 0.5f, 2), false);
                // A trigger of the same size directly above the solid body: y 0.25 to 0.75 against
                // the body's −0.25 to 0.25, at scale 1.
                Box(platform, new Vector3(0, 0.5f, 0), new Vector3(1, 0.5f, 2), true);
                platform.AddComponent<bl_Platform>();
                platform.AddComponent<bl_ColliderGizmos>();
            }
        }
        Make("PlatformPointer", null, 0, -1, 0).AddComponent<MeshRenderer>().gameObject.AddComponent<bl_PlatformPointer>();

        GameObject player = Make("Player", null, 0, 0.5f, 4.25f);
        player.tag = "Player";
        player.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        // The stepped physics moves only non-kinematic bodies, so the player stays where it is
        // while this is set.
        player.AddComponent<Rigidbody>().isKinematic = true;
        player.AddComponent<BoxCollider>();
        player.AddComponent<MeshRenderer>();
        // Carries the player up and one lane, 3.5, forward under the game's gravity of 25.
        Set(player.AddComponent<bl_PlayerMovement>(), "JumpForce", new Vector3(0, 500, -218.75f));
        Player = player.transform;
    }
}
