// The host's part: builds scene 0 in code as the engine would load it from the scene file (which is
// not written), runs the frame loop from typed commands and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Seconds each host frame lasts before the time scale is applied, so one second of commands
    /// runs 64 frames.
    /// </summary>
    public const float Step = 1f / 64;
    const string Usage = "commands: click X Y | hold KEY SECONDS (W A S D 1 2 3 4) | press NAME | wait SECONDS | quit";

    public static void Main()
    {
        Start();
        Console.WriteLine(Usage);
        Console.WriteLine(Screen());
        string line;
        // Input stops at the end of the stream or at a line that reads quit once trimmed; every
        // other line, blank ones too, goes to Run.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.WriteLine(Run(line));
    }

    /// <summary>Registers and loads scene 0, then runs its first frame.</summary>
    public static void Start()
    {
        // The builder is registered first because LoadScene calls the action stored under the
        // index; the frame after it runs every Start and a first Update, so the first screen shows
        // a round that has already started.
        Engine.Scenes[0] = BuildScene0;
        SceneManager.LoadScene(0);
        Engine.Frame(Step);
    }

    /// <summary>Carries out one typed command and returns the screen, or says why it can't.</summary>
    public static string Run(string line)
    {
        // Repeated spaces are dropped, so a blank line gives no words, FirstOrDefault gives null
        // and the default case answers.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float a = 0, b = 0;
        bool Number(int i, out float value) => float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        switch (w.FirstOrDefault())
        {
            // A case whose guard fails falls through to default, so click 4 gets the Can't read
            // answer instead of a click.
            case "click" when w.Length == 3 && Number(1, out a) && Number(2, out b):
                Input.Click(new Vector3(a, b));
                Frames(Step);
                break;
            // Digit keys get the Alpha prefix and letters are upper-cased, so 3 becomes Alpha3 and
            // d becomes D; IsDefined rejects a numeric word such as -1, which TryParse would
            // accept as a value outside the enum.
            case "hold" when w.Length == 3 && Enum.TryParse((char.IsDigit(w[1][0]) ? "Alpha" : "") + w[1].ToUpperInvariant(), out KeyCode key)
                                           && Enum.IsDefined(key) && Number(2, out a):
                Input.Hold(key, true);
                // The key counts as down only in the first of these frames, because Input.EndFrame
                // clears it, and it stays held until it is released below; hold 3 0 still runs one
                // frame.
                Frames(a);
                Input.Hold(key, false);
                break;
            case "press" when w.Length == 2:
                // Find sees only active objects, so a button under a hidden panel, or the hidden
                // EndImage, gets the no-button answer.
                var button = GameObject.Find(w[1])?.GetComponent<Button>();
                if (button == null) return "There is no button " + w[1] + " on the screen.";
                button.onClick.Invoke();
                Frames(Step);
                break;
            case "wait" when w.Length == 2 && Number(1, out a):
                Frames(a);
                break;
            default:
                return "Can't read \"" + line + "\"; " + Usage;
        }
        return Screen();
    }

    /// <summary>Runs the frames of that many seconds, one at the least.</summary>
    static void Frames(float seconds)
    {
        // The count is seconds over Step, rounded: wait 1 runs 64 frames, and wait 0 or a negative
        // time runs one; each frame advances game time by Step times the time scale.
        for (int i = Math.Max(1, (int)Math.Round(seconds / Step)); i > 0; i--) Engine.Frame(Step);
    }

    static T Add<T>(string name, GameObject parent) where T : Component
    {
        var o = new GameObject(name);
        // The parent setter keeps the world position, which for a new object is the origin.
        o.transform.parent = parent.transform;
        return o.AddComponent<T>();
    }

    static void BuildScene0()
    {
        var loop = new GameObject("GameLoop").AddComponent<GameMainLoop>();
        var canvas = new GameObject("Canvas");
        loop.LetterUI = Add<Image>("LetterUI", canvas).gameObject;
        loop.CButton = Add<Button>("C", loop.LetterUI).gameObject;
        loop.DButton = Add<Button>("D", loop.LetterUI).gameObject;
        Add<Button>("Close", loop.LetterUI).onClick.AddListener(() => loop.LetterUIContronl(false));
        loop.text = Add<Text>("Text", loop.LetterUI);
        loop.target = Add<Image>("Target", loop.LetterUI);
        loop.transText = Add<Text>("Score", canvas);
        loop.CountText = Add<Text>("Countdown", canvas);
        loop.EndImage = Add<Image>("EndImage", canvas);
        // The end image is itself a button whose press calls PlayAgain; it is hidden below, so
        // press EndImage fails until the image is shown.
        loop.EndImage.gameObject.AddComponent<Button>().onClick.AddListener(loop.PlayAgain);
        loop.EndText = Add<Text>("EndText", loop.EndImage.gameObject);
        loop.EndImage.gameObject.SetActive(false);

        var hero = new GameObject("Hero").AddComponent<HeroBehaviour>();
        hero.m_ani = hero.gameObject.AddComponent<Animator>();
        hero.gameObject.AddComponent<SpriteRenderer>();
        // The hero's collider is a trigger, so the stub's frame pairs it with every collider; with
        // an emoji collider's default radius of 0.5, the two touch when their centres are within
        // 3.5 units.
        var reach = hero.gameObject.AddComponent<Collider2D>();
        reach.isTrigger = true;
        reach.radius = 3;

        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<Mover>();
        camera.transform.position = new Vector3(0, 0, -10);

        var emoji = new GameObject("LittleEmoji") { layer = 10 }.AddComponent<LittleEmojiBehaviour>();
        emoji.m_headImg = Add<SpriteRenderer>("Head", emoji.gameObject).transform;
        emoji.m_heartImg = Add<SpriteRenderer>("Heart", emoji.gameObject).transform;
        emoji.m_letterImg = Add<SpriteRenderer>("Letter", emoji.gameObject).transform;
        emoji.m_ani = emoji.gameObject.AddComponent<Animator>();
        emoji.gameObject.AddComponent<SpriteRenderer>();
        emoji.gameObject.AddComponent<Collider2D>();
        // The emoji built here stays only as the loop's template: Prefab takes it and its children
        // out of Engine.Objects, so LoadScene never wakes it, frames never start or update it, and
        // Screen does not list it.
        loop.emojiProfeb = emoji.gameObject;
        Engine.Prefab(emoji.gameObject);
    }

    /// <summary>What the screen shows; positions are in world units, a click's screen point is a position less the camera's.</summary>
    public static string Screen()
    {
        var loop = GameObject.Find("GameLoop").GetComponent<GameMainLoop>();
        var hero = GameObject.Find("Hero").GetComponent<HeroBehaviour>();
        var s = new StringBuilder();
        s.AppendLine($"countdown {loop.CountText.text}  score {loop.transText.text}  time scale {Time.timeScale}");
        s.AppendLine($"camera {Camera.main.transform.position}  hero {hero.transform.position}{(hero.m_ani.GetBool("iswalk") ? " walking" : "")}  hero's letter {Describe(hero.m_letter)}");
        s.AppendLine(loop.LetterUI.activeSelf
            ? $"panel open on {loop.nowAskEmoji.name}: \"{loop.text.text}\"  target {loop.target.sprite?.name ?? "none"}"
            : "panel closed");
        if (loop.EndImage.gameObject.activeSelf) s.AppendLine(loop.EndText.text);
        // Inactive emojis are listed too, since Engine.Objects is not filtered by activity.
        foreach (var e in Engine.Objects.Select(o => o.GetComponent<LittleEmojiBehaviour>()).Where(e => e != null))
            s.AppendLine($"  emoji {e.m_id} at {e.transform.position}  letter {Describe(e.m_letter)}{(e.isAsk ? "  asked" : "")}{(e.isFinish ? "  finished" : "")}");
        return s.ToString().TrimEnd();
    }

    static string Describe(Letter letter) => letter == null ? "none" : "to " + letter.m_to;
}
