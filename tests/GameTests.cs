/*
 * xUnit tests play the game only through Program.Run commands, the same text a player types, then
 * read the fields of GameMainLoop, the hero and the emojis to check movement, letters, delivery,
 * the countdown and the camera keys. The constructor reloads scene 0 before each test, which
 * clears the engine stub's objects, coroutines and trigger pairs; the game clock is not reset.
 * Because tests share that static state, they run one at a time. Ask and Holder turn waiting into
 * bounded loops of commands, since emojis move and write letters at random.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// A fresh emoji must stand within 0.1 of one of these five points.
    /// </summary>
    static readonly Vector2[] SpawnPoints = { new Vector2(-6, -1.6f), new Vector2(1.6f, 19), new Vector2(22, 17), new Vector2(32, 5), new Vector2(12, 0) };

    public GameTests()
    {
        // LoadScene leaves Time untouched, and the camera test ends at scale 0, under which frames
        // add no time.
        Time.timeScale = 1;
        Program.Start();
    }

    static GameMainLoop Loop => GameObject.Find("GameLoop").GetComponent<GameMainLoop>();
    static HeroBehaviour Hero => GameObject.Find("Hero").GetComponent<HeroBehaviour>();
    static LittleEmojiBehaviour[] Emojis => Engine.Objects.Select(o => o.GetComponent<LittleEmojiBehaviour>()).Where(e => e != null).ToArray();
    static string PanelText => Loop.text.text;

    static bool OnMap(Vector2 p) => p.x >= -7 && p.x <= 39 && p.y >= -1 && p.y <= 27;

    static string ScreenPoint(Vector2 world)
    {
        // This is the inverse of the stub's ScreenToWorldPoint, and the cast drops the camera's z:
        // with the camera at (5, 0), world point (4, 3) is written -1 3, with a dot for decimals
        // under any locale.
        Vector2 p = world - (Vector2)Camera.main.transform.position;
        return FormattableString.Invariant($"{p.x} {p.y}");
    }

    /// <summary>Takes the hero next to the emoji, then clicks it; another emoji on the same spot may answer first, so it tries again.</summary>
    static void Ask(LittleEmojiBehaviour emoji)
    {
        // It makes at most 10 tries. Each try closes an open panel and, after the first try, waits
        // a second. It then puts the hero on the emoji and runs one frame, so the stub's trigger
        // pass sees the hero there before the click's frame.
        for (int i = 0; i < 10 && !(Loop.LetterUI.activeSelf && Loop.nowAskEmoji == emoji.gameObject); i++)
        {
            if (Loop.LetterUI.activeSelf) Program.Run("press Close");
            if (i > 0) Program.Run("wait 1");
            Hero.transform.position = emoji.transform.position;
            Program.Run("wait 0");
            Program.Run("click " + ScreenPoint(emoji.transform.position));
        }
        Assert.Same(emoji.gameObject, Loop.nowAskEmoji);
    }

    static LittleEmojiBehaviour Holder(Func<LittleEmojiBehaviour, bool> wanted)
    {
        // It waits in 5-second steps, up to 150 seconds of game time, for an emoji that holds a
        // letter and passes the filter; First throws if none does.
        for (int i = 0; i < 30 && !Emojis.Any(e => e.haveLetter && wanted(e)); i++) Program.Run("wait 5");
        return Emojis.First(e => e.haveLetter && wanted(e));
    }

    [Fact]
    public void RoundStartsWithEmojisAtTheSpawnPoints()
    {
        var emojis = Emojis;
        Assert.InRange(emojis.Length, 10, 14);
        Assert.Equal(emojis.Length, emojis.Select(e => e.m_id).Distinct().Count());
        foreach (var e in emojis)
        {
            Assert.InRange(int.Parse(e.m_id), 1, 50);
            Assert.Contains(SpawnPoints, p => Vector2.Distance(p, e.transform.position) < 0.1f);
            Assert.Equal("head/" + e.m_id, e.m_headImg.GetComponent<SpriteRenderer>().sprite.name);
        }
        Assert.Equal("0", Loop.transText.text);
        Assert.Equal("300", Loop.CountText.text);
    }

    [Fact]
    public void EmojisWanderOnTheMap()
    {
        var start = Emojis.ToDictionary(e => e, e => (Vector2)e.transform.position);
        Program.Run("wait 60");
        foreach (var e in start.Keys)
        {
            Assert.True(Vector2.Distance(start[e], e.transform.position) > 0.1f);
            Assert.True(OnMap(e.transform.position));
        }
    }

    [Fact]
    public void EmojisWriteAtMostFiveLettersToOthers()
    {
        Program.Run("wait 60");
        var holders = Emojis.Where(e => e.m_letter != null).ToArray();
        Assert.InRange(holders.Length, 1, 5);
        Assert.Equal(holders.Length, Loop.nowLetter);
        foreach (var e in holders)
        {
            var to = Emojis.Single(r => r.m_id == e.m_letter.m_to);
            Assert.NotSame(e, to);
            Assert.False(to.isFinish);
            Assert.True(e.m_letterImg.gameObject.activeSelf);
        }
    }

    [Fact]
    public void HeroWalksToTheClickedPlace()
    {
        // With the camera at its start of (0, 0), screen point 4 3 is world (4, 3); walking shows
        // after one frame and has ended within a second.
        Program.Run("click 4 3");
        Assert.True(Hero.m_ani.GetBool("iswalk"));
        Program.Run("wait 1");
        Assert.Equal(new Vector2(4, 3), (Vector2)Hero.transform.position);
        Assert.False(Hero.m_ani.GetBool("iswalk"));

        Assert.StartsWith("Can't read", Program.Run("click 4"));
        // World x -50 lies far off the map that OnMap describes, and the hero must stay where it
        // was.
        Program.Run("click -50 3");
        Program.Run("wait 1");
        Assert.Equal(new Vector2(4, 3), (Vector2)Hero.transform.position);

        // Holding D for a second must pan the camera to (5, 0), so the click at 0 3 lands on world
        // (5, 3).
        Program.Run("hold D 1");
        Program.Run("click 0 3");
        Program.Run("wait 1");
        Assert.Equal(new Vector2(5, 3), (Vector2)Hero.transform.position);
    }

    [Fact]
    public void AskingStopsAnEmojiInReachAndCloseLetsItGo()
    {
        // The farthest emoji is out of reach, so clicking it must leave the panel shut.
        var far = Emojis.OrderBy(e => Vector2.Distance(e.transform.position, Hero.transform.position)).Last();
        Program.Run("click " + ScreenPoint(far.transform.position));
        Assert.False(Loop.LetterUI.activeSelf);

        var emoji = Emojis[0];
        Ask(emoji);
        Assert.True(emoji.isAsk);
        var stands = emoji.transform.position;
        Program.Run("wait 1");
        var heroAt = Hero.transform.position;
        // While an emoji is being asked, a click must move neither the emoji nor the hero.
        Program.Run("click 0 0");
        Program.Run("wait 1");
        Assert.Equal(stands, emoji.transform.position);
        Assert.Equal(heroAt, Hero.transform.position);

        Program.Run("press Close");
        Assert.False(Loop.LetterUI.activeSelf);
        Program.Run("wait 10");
        Assert.NotEqual(stands, emoji.transform.position);
    }

    [Fact]
    public void CollectingTakesTheLetterOrSaysWhyNot()
    {
        var writer = Holder(e => true);
        var letter = writer.m_letter;
        Ask(writer);
        int held = Loop.nowLetter;
        Program.Run("press C");
        Assert.Same(letter, Hero.m_letter);
        Assert.False(writer.haveLetter);
        Assert.False(writer.m_letterImg.gameObject.activeSelf);
        Assert.Equal(held - 1, Loop.nowLetter);
        Assert.Equal("head/" + letter.m_to, Loop.target.sprite.name);

        Program.Run("press C");
        Assert.Equal("I don't have any letter", PanelText);
        Ask(Holder(e => e != writer));
        Program.Run("press C");
        Assert.Equal("You have one letter already", PanelText);
        Assert.Same(letter, Hero.m_letter);
    }

    [Fact]
    public void DeliveringFinishesTheRecipientOrSaysWhyNot()
    {
        var writer = Holder(e => true);
        Ask(writer);
        Program.Run("press D");
        Assert.Equal("You don't have any letter to me", PanelText);
        Program.Run("press C");
        var letter = Hero.m_letter;
        var recipient = Emojis.Single(e => e.m_id == letter.m_to);
        Ask(Emojis.First(e => e != recipient));
        Program.Run("press D");
        Assert.Equal("Your letter was wrongly delivered", PanelText);

        Ask(recipient);
        // Delivering may add up to four emojis.
        int before = Emojis.Length;
        Program.Run("press D");
        Assert.StartsWith("Thank you\n", PanelText);
        Assert.True(recipient.isFinish);
        Assert.True(recipient.m_heartImg.gameObject.activeSelf);
        Assert.Null(Hero.m_letter);
        Assert.Null(Loop.target.sprite);
        Assert.Equal("1", Loop.transText.text);
        Assert.InRange(Emojis.Length, before, before + 4);
        Assert.DoesNotContain(Emojis, e => e.m_letter?.m_to == recipient.m_id);
        var stands = recipient.transform.position;
        Program.Run("press Close");
        Program.Run("wait 10");
        Assert.Equal(stands, recipient.transform.position);
    }

    [Fact]
    public void CountdownEndsAtZeroAndPlayAgainStartsAFreshRound()
    {
        // 299 seconds at scale 1 leave the countdown at 1; EndImage is still hidden, so Find
        // misses it.
        Program.Run("wait 299");
        Assert.Equal("1", Loop.CountText.text);
        Assert.Equal("There is no button EndImage on the screen.", Program.Run("press EndImage"));
        Program.Run("wait 1");
        Assert.True(Loop.EndImage.gameObject.activeSelf);
        Assert.Contains("love letters:0", Loop.EndText.text);
        Program.Run("wait 5");
        Assert.Equal("0", Loop.CountText.text);

        var old = Emojis;
        Program.Run("press EndImage");
        Assert.False(Loop.EndImage.gameObject.activeSelf);
        Assert.Equal("300", Loop.CountText.text);
        // Every emoji after PlayAgain must be a new object.
        Assert.Empty(Emojis.Intersect(old));
        Assert.InRange(Emojis.Length, 10, 14);
    }

    [Fact]
    public void CameraKeysPanAndSetTheTimeScale()
    {
        // Two seconds of W must take the camera from (0, 0) to (0, 10).
        Program.Run("hold W 2");
        Assert.Equal(new Vector2(0, 10), (Vector2)Camera.main.transform.position);
        // A hold of 0 seconds still runs one frame, in which GetKeyDown sees the digit key.
        Program.Run("hold 3 0");
        Assert.Equal(3f, Time.timeScale);
        Program.Run("hold 4 0");
        Assert.Equal(0f, Time.timeScale);
        string count = Loop.CountText.text;
        // At scale 0, each frame's deltaTime is 0, so five seconds of frames must leave the
        // countdown unchanged.
        Program.Run("wait 5");
        Assert.Equal(count, Loop.CountText.text);
    }
}
