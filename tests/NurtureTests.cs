// Nurture (issue 6) played through the program's NurtureScene: the main screen, the popup and its payment, the five
// mini games and their grading, the judge texts, the result (achievement, rank, reward, retry, return), the way back.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NurtureTests
{
    // Starts the game and enters NurtureScene raising an egg, as the lobby's DecideBtn does; one of each currency.
    public static PlayerData Enter(NurtureType type = NurtureType.Life, Action<PlayerData> setUp = null, int seed = 1)
    {
        Game.Start(seed);
        PlayerData data = GameManager.instance.playerData;
        data.isRaisingEgg = true;
        data.currencies = new[] { 1, 1, 1, 1, 1 };
        setUp?.Invoke(data);
        GameManager.instance.EnterNurture(type);
        Host.Step(2);
        return data;
    }

    public static string Txt(string name) => Game.Named(name).GetComponent<TextMeshProUGUI>().text;
    public static float FillOf(string name) => Game.Named(name).GetComponent<Image>().fillAmount;
    /// <summary>
    /// A missing object counts as inactive instead of throwing.
    /// </summary>
    public static bool Active(string name) => Game.Named(name)?.activeInHierarchy == true;

    /// <summary>
    /// Fails after maxFrames instead of waiting forever.
    /// </summary>
    private static void Until(Func<bool> done, int maxFrames = 3000)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < maxFrames, "timed out");
            Host.Step();
        }
    }

    internal static void Play(int game)
    {
        Game.Click($"MiniGameBtn{game}");
        Game.Click("MiniGamePlayPanel");
    }

    // Waits for the result and checks its counts of Miss, Good, Great, Perfect.
    internal static void ResultCounts(params int[] counts)
    {
        Until(() => Active("MiniGameResultUI"));
        // Counts are given in the order Miss, Good, Great, Perfect.
        Assert.Equal(counts.Select(c => c.ToString()), new[] { "Miss", "Good", "Great", "Perfect" }.Select(g => Txt($"ResultCount{g}")));
    }

    /// <summary>
    /// The judge text is the grade upper-cased, e.g. "PERFECT", on the last active JudgeTxt_
    /// object.
    /// </summary>
    static void Judged(MiniGameGrade grade) => Assert.Equal(grade.ToString().ToUpper(), Host.Objects.Last(o => o.name.StartsWith("JudgeTxt_")
        && o.activeInHierarchy).GetComponent<TextMeshProUGUI>().text);

    [Theory, InlineData(true), InlineData(false)]
    public void MainScreenShowsStatsCurrenciesAndTheEgg(bool raising)
    {
        Enter(NurtureType.Passion, d => { d.isRaisingEgg = raising; d.eggStats = new[] { 1, 2, 3, 4, 5 }; d.currencies = new[] { 6, 7, 8, 9, 10 }; });

        Assert.Equal(raising, Active("NurtureMainPanel"));
        Transform eggParent = Game.Named("EggParent").transform;
        Assert.Equal(raising ? 1 : 0, eggParent.childCount);
        if (!raising) return;
        Assert.Equal("egg_Passion", eggParent.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Scenes.Stats.Select(s => Txt($"Stat{s}")));
        Assert.Equal(3 / 999f, FillOf("StatEmotionFill"), 5);
        Assert.Equal(new[] { "6", "7", "8", "9", "10" }, Scenes.Categories.Select(c => Txt($"Currency{c}")));
    }

    [Theory, InlineData(1), InlineData(0)]
    public void PopupShowsTheGameAndPlayPaysOrIsRefused(int red)
    {
        // Warmth costs one of currency index 1; with 1 it is paid down to 0 and starts, with 0 it
        // is refused and stays 0.
        PlayerData data = Enter(setUp: d => d.currencies[1] = red);
        Game.Click("MiniGameBtn1");
        Assert.Equal("온도 조절", Txt("PopupTitle"));
        Assert.Equal("token_Warmth", Game.Named("PlayCostIcon").GetComponent<Image>().sprite.name);
        Assert.Equal("1", Txt("PlayCost"));
        Assert.Equal("열정", Txt("PlayRewardInfo"));
        Assert.Equal("+1~5", Txt("PlayRewardValue"));
        Assert.Equal("egg_Life", Game.Named("PopupEggImg").GetComponent<Image>().sprite.name);

        Game.Click("MiniGamePlayPanel");
        bool starts = red > 0;
        Assert.Equal(0, data.currencies[1]);
        Assert.Equal(starts, Active("WarmthMiniGame"));
        Assert.Equal(starts, Active("MiniGameUI"));
        Assert.Equal(!starts, Active("MiniGamePopup"));
        Assert.Equal(!starts, Active("NurtureMainUI"));
        if (starts) Assert.Equal("온기 나누기", Txt("MiniGameTitle"));
    }

    // Breath: presses when the shrinking circle is about to pass the given scale (circles 4 wide; perfect ring 0.5,
    // great 0.75, good 1), or at once when none: during the wait the circle is too big, a Miss.
    [Fact]
    public void BreathGradesTheCircleSizeAgainstThePerfectRing()
    {
        Enter();
        Play(0);
        Transform circle = Game.Find<BreathMiniGame>().shrinkingCircle;
        // A null scale presses at once.
        var tries = new (float? scale, MiniGameGrade grade)[] { (0.6f, MiniGameGrade.Perfect), (0.74f, MiniGameGrade.Great), (0.95f, MiniGameGrade.Good), (null, MiniGameGrade.Miss) };
        for (int t = 0; t < tries.Length; t++)
        {
            float prev = circle.localScale.x;
            while (tries[t].scale is float target)
            {
                Host.Step();
                float now = circle.localScale.x, step = prev - now;
                prev = now;
                // Stops when one more step would take the circle to the target or below, so the
                // press lands just before it passes.
                if (step > 0f && now - step <= target) break;
            }
            Game.Press(KeyCode.Space);
            Judged(tries[t].grade);
            // Each judged press fills one more gauge.
            Assert.Equal(t + 1, Enumerable.Range(0, 4).Count(i => FillOf($"Gauge{i}") == 1f));
        }
        ResultCounts(1, 1, 1, 1);
        // (1 + 0.8 + 0.5 + 0) / 4 = 57.5 %, rank C.
        Assert.Equal("57.5%", Txt("ResultValue"));
        Assert.Equal("C", Txt("ResultRank"));
    }

    // Warmth: holds Space until the arrow is the given distance below the target band's centre (half height 1).
    [Fact]
    public void WarmthGradesTheArrowsDistanceToTheBand()
    {
        Enter();
        Play(1);
        WarmthMiniGame game = Game.Find<WarmthMiniGame>();
        foreach ((float below, MiniGameGrade grade) in new[] { (0f, MiniGameGrade.Perfect), (0.2f, MiniGameGrade.Great), (0.4f, MiniGameGrade.Good), (0.8f, MiniGameGrade.Miss) })
        {
            // The arrow rises while Space is held, so releasing at the target leaves it "below"
            // under the band's centre.
            float target = game.judgementArea.position.y - below;
            Host.Hold(KeyCode.Space);
            Until(() => game.playArrow.position.y >= target);
            Host.Release(KeyCode.Space);
            // One frame after release lets the judgement show.
            Host.Step();
            Judged(grade);
        }
        ResultCounts(1, 1, 1, 1);
    }

    // Singing: presses when one note alone will be at the given x (the judge area at 0, half width 1), once with no
    // note in reach (the oldest is a Miss); the rest pass by as Misses while the time gauges fill.
    [Fact]
    public void SingingGradesTheNearestNoteAndMissesThoseThatPass()
    {
        Enter();
        Play(2);
        SingingMiniGame game = Game.Find<SingingMiniGame>();
        // Distance a note moves in one frame at 60 fps; Next gives each note's x after the coming
        // frame.
        float dx = game.tuneMoveSpeed / 60f;
        List<Transform> Tunes() => game.GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith("Tune")).ToList();
        List<float> Next() => Tunes().Where(t => t.gameObject.activeSelf).Select(t => t.position.x + dx).ToList();

        foreach ((float at, MiniGameGrade grade) in new[] { (-0.25f, MiniGameGrade.Great), (-0.45f, MiniGameGrade.Good), (-0.03f, MiniGameGrade.Perfect), (-3f, MiniGameGrade.Miss) })
        {
            // Waits until exactly one note will land in [at, at + dx) and no other within 0.5 of
            // the judge area.
            Until(() => Next() is var xs && xs.Count(x => x >= at && x < at + dx) == 1 && xs.Count(x => Math.Abs(x) <= 0.5f && !(x >= at && x < at + dx)) == 0);
            int active = Next().Count;
            Game.Press(KeyCode.Space);
            Judged(grade);
            Assert.True(Next().Count < active);
        }
        Until(() => Active("MiniGameResultUI"));
        // Every note but the three hits ends as a Miss, the pressed Miss among them.
        ResultCounts(Tunes().Count - 3, 1, 1, 1);
        Assert.Equal(1f, game.timeGauge.fillAmount);
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(1f, FillOf($"Gauge{i}")));
    }

    // Reading: watches the flashes, then repeats their onsets with the given extra frames per interval (3 presses: short).
    [Fact]
    public void ReadingGradesTheRepeatedIntervals()
    {
        Enter();
        Play(3);
        GameObject prompt = Game.Find<ReadingMiniGame>().promptIndicator;
        foreach ((int presses, int[] extra, MiniGameGrade grade) in new[] { (4, new[] { 0, 0, 0 }, MiniGameGrade.Perfect), (4, new[] { 0, 10, 0 }, MiniGameGrade.Great), (4, new[] { 0, 0, 18 }, MiniGameGrade.Good), (3, new[] { 0, 0, 0 }, MiniGameGrade.Miss) })
        {
            List<int> onsets = new List<int>();
            bool was = false;
            // Records the first frame of each of four flashes.
            for (int frame = 0; onsets.Count < 4; frame++, Host.Step())
            {
                if (prompt.activeSelf && !was) onsets.Add(frame);
                was = prompt.activeSelf;
            }
            Host.Wait(1.3f);
            for (int i = 0; i < presses; i++)
            {
                Host.Press(KeyCode.Space);
                // Presses are spaced by the watched intervals plus the extra frames; after the
                // last press one frame is enough.
                Host.Step(i < 3 ? onsets[i + 1] - onsets[i] + extra[i] : 1);
            }
            Until(() => Host.Objects.Any(o => o.name.StartsWith("JudgeTxt_") && o.activeInHierarchy));
            Judged(grade);
        }
        ResultCounts(1, 1, 1, 1);
    }

    // Reading started again mid-pattern: only the new round's flashes show, each flashDuration long.
    [Fact]
    public void ReadingStartedAgainMidPatternStopsTheOldFlashes()
    {
        Enter();
        Play(3);
        ReadingMiniGame game = Game.Find<ReadingMiniGame>();
        // 30 frames in, the pattern is under way when it is started again.
        Host.Step(30);
        game.StartMiniGame();
        List<int> flashes = new List<int> { 0 };
        for (int frame = 0; frame < 200; frame++, Host.Step())
            if (game.promptIndicator.activeSelf) flashes[^1]++; else if (flashes[^1] > 0) flashes.Add(0);
        Assert.Equal(4, flashes.Count(f => f > 0));
        // No flash may outlast flashDuration in frames, rounded up; an old flash carried over
        // would.
        Assert.All(flashes, f => Assert.True(f <= Math.Ceiling(game.flashDuration / Host.FrameStep)));
    }

    // Blessing: 6, 4 and 3 presses in the first three seconds, then none: graded each second; the blessing gauge fills.
    [Fact]
    public void BlessingGradesEachSecondsPresses()
    {
        Enter();
        Play(4);
        Assert.True(Active("gauge_full"));
        foreach (int presses in new[] { 6, 4, 3 })
        {
            // 5 + 2 frames per Press + (55 − 2 × presses) = 60 frames, one second at 60 fps.
            Host.Step(5);
            for (int i = 0; i < presses; i++) Game.Press(KeyCode.Space);
            Host.Step(55 - 2 * presses);
        }
        // 6 + 4 + 3 = 13 presses against a full gauge of 120.
        Assert.Equal(13 / 120f, FillOf("gauge_full"), 5);
        Assert.Equal("13", Txt("PressCount"));
        // The three pressed seconds give one Perfect, Great and Good; the other 12 seconds are
        // Misses.
        ResultCounts(12, 1, 1, 1);
    }

    // No press at all: four Misses, 0 %, rank D and its reward; Retry pays again (or is refused), Return shows the stats.
    [Fact]
    public void ResultRewardsTheRankRetriesAndReturns()
    {
        // Two of currency 0 pay for the first play and one retry, so the second retry is refused.
        PlayerData data = Enter(setUp: d => d.currencies[0] = 2);
        Play(0);
        ResultCounts(4, 0, 0, 0);
        Assert.Equal(("0.0%", "D", "+5", "x1", "숨 불어넣기 결과"), (Txt("ResultValue"), Txt("ResultRank"), Txt("ResultRewardS"), Txt("ResultToken"), Txt("ResultTitle")));
        // Rank D adds 1 to Life, and the play is counted.
        Assert.Equal((1, 1), (data.eggStats[0], data.playedMiniGameCount));
        Assert.False(Active("MiniGameUI"));

        Game.Click("ReTryBtn");
        Assert.Equal(0, data.currencies[0]);
        Assert.True(Active("BreathMiniGame") && Active("MiniGameUI") && !Active("MiniGameResultUI"));
        ResultCounts(4, 0, 0, 0);
        Game.Click("ReTryBtn");
        // A refused retry leaves the result on screen.
        Assert.True(Active("MiniGameResultUI") && !Active("BreathMiniGame"));

        Game.Click("ReturnBtn");
        Assert.True(Active("NurtureMainPanel") && Active("NurtureMainObjects") && !Active("MiniGameResultUI"));
        // Two plays at rank D: Life 0 + 1 + 1 = 2.
        Assert.Equal("2", Txt("StatLife"));
        Assert.Equal("0", Txt("CurrencyBlue"));
    }

    // Achievement: weighted grades (Perfect 1, Great .8, Good .5, Miss 0; None left out) over the best; rank by threshold.
    [Theory]
    [InlineData("Perfect,Perfect,Perfect,Great", "95.0%", MiniGameRank.S)]
    [InlineData("None,Perfect", "100.0%", MiniGameRank.S)]
    [InlineData("Good,Miss,Miss,Good", "25.0%", MiniGameRank.D)]
    [InlineData("Perfect,Great,Great,Great,Good,Good,Good,Good,Good,Good,Good,Good,Good,Good", "60.0%", MiniGameRank.B)]
    public void AchievementPicksTheRankAndItsReward(string grades, string percent, MiniGameRank rank)
    {
        PlayerData data = Enter();
        MiniGameResultUI result = Game.Find<MiniGameResultUI>();
        // The result UI is shown and set up directly, without playing a game.
        result.gameObject.SetActive(true);
        result.SetUp(MiniGameType.Reading, grades.Split(',').Select(Enum.Parse<MiniGameGrade>).ToList());
        Assert.Equal((percent, rank.ToString()), (Txt("ResultValue"), Txt("ResultRank")));
        // Reading rewards Wisdom with the rank's value plus one.
        Assert.Equal((int)rank + 1, data.eggStats[(int)NurtureStatType.Wisdom]);
    }

    [Fact]
    public void ReturnGoesToTheLobby()
    {
        Enter();
        Game.Click("LobbyReturnBtn");
        Host.Step();
        Assert.Equal("LobbyScene", Host.SceneName);
    }
}
