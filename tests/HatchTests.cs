// Hatching (issue 7) through the program's NurtureScene: confirm and cancel, the progress with its effects and
// silhouette, the result and the way back; the hatch rule (rank draw, conditions, fallbacks, weighted line) and CanHatch.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static NurtureTests;

public class HatchTests
{
    /// <summary>
    /// Splits on commas and parses each part, so "12,0,3,0,0" becomes [12, 0, 3, 0, 0]; a blank or
    /// non-numeric part throws and ends the test.
    /// </summary>
    static int[] Ints(string csv) => csv.Split(',').Select(int.Parse).ToArray();

    /// <summary>
    /// Stats and play count are set in the set-up callback, before EnterNurture, so the scene's
    /// first frames already see them; plays defaults to 1, which CanHatch requires.
    /// </summary>
    static PlayerData EnterWith(string stats, NurtureType type = NurtureType.Life, int plays = 1)
        => Enter(type, d => { d.eggStats = Ints(stats); d.playedMiniGameCount = plays; });

    // Refused before the first mini game (CanHatch), open after one.
    [Fact]
    public void HatchButtonOpensTheConfirmAndCancelClosesIt()
    {
        // With no mini game played, HatchBtn is refused and the confirm stays closed.
        EnterWith("12,0,3,0,0", plays: 0);
        Game.Click("HatchBtn");
        Assert.False(Active("HatchConfirmUI"));
        // Play(0) with no press ends in four Misses, rank D, whose reward adds 1 to Life: 12
        // becomes the "13" shown on the confirm, and one play is now counted.
        Play(0);
        ResultCounts(4, 0, 0, 0);
        Game.Click("ReturnBtn");

        Game.Click("HatchBtn");
        Assert.True(Active("HatchConfirmUI") && !Active("NurtureMainObjects"));
        Assert.Equal(new[] { "13", "0", "3", "0", "0" }, Scenes.Stats.Select(s => Txt($"HatchConfirm{s}")));
        // The fill is the stat over 999, so 13/999 ≈ 0.01301, compared to five decimals.
        Assert.Equal(13 / 999f, FillOf("HatchConfirmLifeFill"), 5);
        Assert.Equal("egg_Life", Game.Named("HatchConfirmEggImg").GetComponent<UnityEngine.UI.Image>().sprite.name);

        Game.Click("HatchCancelBtn");
        Assert.True(!Active("HatchConfirmUI") && Active("NurtureMainObjects"));
    }

    // Two effects, then the result's silhouette, while the fill rises; then the result with the creature from the pool.
    [Fact]
    public void HatchingPlaysTheEffectsAndShowsTheResultUntilReturn()
    {
        PlayerData data = EnterWith("120,10,0,0,0", NurtureType.Passion);
        HatchProgressUI progress = Game.Find<HatchProgressUI>();
        Game.Click("HatchBtn");
        Game.Click("HatchStartBtn");
        Assert.True(Active("HatchProgressUI") && !Active("HatchConfirmUI"));
        // Lists the effect sprites under effectRoot in hierarchy order, so the second effect must
        // be added after the first.
        string[] Effects() => progress.effectRoot.GetComponentsInChildren<SpriteRenderer>().Select(r => r.sprite.name).ToArray();
        Assert.Equal(new[] { "hatch_effect_1" }, Effects());
        Host.Wait(1.5f);
        Assert.Equal(new[] { "hatch_effect_1", "hatch_effect_2" }, Effects());
        Assert.InRange(FillOf("HatchProgressFill"), 0.34f, 0.66f);

        // The result is read while the effects still run, so the creature is already chosen before
        // its silhouette appears.
        CreatureData creature = Game.Find<HatchSystem>().hatchResult;
        Host.Wait(1.3f);
        // The silhouette is the sprite matching the creature's key under effectRoot's parent; it
        // is tinted black while the egg image is hidden.
        SpriteRenderer silhouette = progress.effectRoot.parent.GetComponentsInChildren<SpriteRenderer>().Single(r => r.sprite.name == creature.key);
        Assert.Equal(Color.black, silhouette.color);
        Assert.False(progress.eggImg.enabled);
        Assert.InRange(FillOf("HatchProgressFill"), 0.67f, 1f);

        Host.Wait(0.5f);
        Assert.True(!Active("HatchProgressUI") && Active("HatchResultUI"));
        Assert.Equal(TextDB_Sheet.CreatureNameTextData.CreatureNameTextDataList[creature.index].contentKO + " 탄생!", Txt("CreatureName"));
        // The grade text is indexed by hatchRank, so this list must keep the HatchRank order Egg,
        // Normal, Special, Myth.
        Assert.Equal(new[] { "계란", "일반", "특별", "신화" }[(int)creature.hatchRank], Txt("CreatureGrade"));
        Assert.Equal($"+{creature.newSkillPoint}", Txt("CreatureSkillPoint"));
        Assert.Equal("120", Txt("HatchResultLife"));
        Transform shown = Game.Named("CreatureBox").transform.GetChild(0);
        Assert.Equal((creature.key, Color.white, 108f), (shown.GetComponent<SpriteRenderer>().sprite.name, shown.GetComponent<SpriteRenderer>().color, shown.localScale.x));

        // Console output is swapped to capture what the encyclopedia button prints, and restored
        // in finally so a failing click cannot leave it redirected for later tests.
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try { Game.Click("EncyclopediaBtn"); } finally { Console.SetOut(console); }
        Assert.Contains("도감 기능은 현재 비활성화되어 있습니다.", log.ToString());

        Game.Click("HatchReturnBtn");
        // One extra frame lets the scene change to the lobby finish.
        Host.Step();
        Assert.Equal("LobbyScene", Host.SceneName);
        // Returning clears the raising flag, the egg stats and the play count.
        Assert.Equal((false, 0, 0), (data.isRaisingEgg, data.TotalEggStats, data.playedMiniGameCount));
    }

    // The drawn rank (one probability row forced), the conditions for Special (main stat strictly highest) and Myth
    // (and the minimum 100), each fallback, and the egg given back for Egg (its kind) and Normal (the line's kind).
    [Theory]
    [InlineData(HatchRank.Egg, NurtureType.Life, "3,0,0,0,0", HatchRank.Egg, "LifeEgg")]
    [InlineData(HatchRank.Normal, NurtureType.Life, "0,0,4,0,0", HatchRank.Normal, "LifeNormalEmotion")]
    [InlineData(HatchRank.Special, NurtureType.Emotion, "1,0,9,1,0", HatchRank.Special, "EmotionSpecial")]
    [InlineData(HatchRank.Special, NurtureType.Life, "4,4,0,0,0", HatchRank.Normal, null)]
    [InlineData(HatchRank.Myth, NurtureType.Wisdom, "0,5,0,100,0", HatchRank.Myth, "WisdomMyth")]
    [InlineData(HatchRank.Myth, NurtureType.Wisdom, "0,5,0,99,0", HatchRank.Special, "WisdomSpecial")]
    [InlineData(HatchRank.Myth, NurtureType.Blessing, "0,0,0,7,0", HatchRank.Normal, "BlessingNormalWisdom")]
    public void HatchRuleGivesTheRankOrFallsBack(HatchRank drawn, NurtureType type, string stats, HatchRank rank, string key)
    {
        PlayerData data = EnterWith(stats, type);
        // One row covers totals 0 to 100000, with 100 percent on the drawn rank and 0 on the
        // others, so the draw always gives that rank and only the conditions change the outcome:
        // Myth with Wisdom 99 misses the minimum 100 and falls to Special.
        HatchDB.instance.hatchProbDataList = new() { new() { min = 0, max = 100000, probs = Enumerable.Range(0, 4).Select(i => i == (int)drawn ? 100 : 0).ToList() } };
        // The egg counts are copied before hatching so that the expected counts start from the
        // state before the hatch.
        int[] eggs = (int[])data.eggCounts.Clone();

        CreatureData creature = Game.Find<HatchSystem>().GetHatch();
        Assert.Equal(rank, creature.hatchRank);
        Assert.Equal(type, creature.nurtureType);
        // With no key given, as for the tied "4,4" stats, the Normal line is drawn at random, so
        // only the rank and type are checked.
        if (key != null) Assert.Equal(key, creature.key);
        if (rank == HatchRank.Egg) eggs[(int)type]++;
        // A Normal key is the type, then "Normal", then the line: "BlessingNormalWisdom" minus 8
        // and 6 characters leaves "Wisdom", whose egg count goes up.
        if (rank == HatchRank.Normal) eggs[(int)Enum.Parse<NurtureStatType>(creature.key.Substring(type.ToString().Length + "Normal".Length))]++;
        Assert.Equal(eggs, data.eggCounts);
    }

    // The probability row is the one holding the total stats ([min, max)); the draw follows its percentages.
    [Theory]
    [InlineData(49, "60,40,0,0")]
    [InlineData(50, "20,60,15,5")]
    public void HatchRankFollowsTheRowOfTheTotal(int total, string percents)
    {
        // Totals 49 and 50 fall either side of a row boundary; the row is [min, max), so 50
        // already reads the next row.
        EnterWith($"{total},0,0,0,0");
        HatchSystem system = Game.Find<HatchSystem>();
        int[] counts = new int[4];
        // 2000 draws; counts[r] / 20 turns a count into a percentage, for example 1200 → 60,
        // allowed within 4 points of the row's percentage.
        for (int i = 0; i < 2000; i++) counts[(int)system.GetHatchRank()]++;
        int[] expected = Ints(percents);
        for (int r = 0; r < 4; r++) Assert.InRange(counts[r] / 20f, expected[r] - 4f, expected[r] + 4f);
    }

    // A Normal creature's line is drawn by stat weight, uniform when all stats are 0.
    [Theory]
    [InlineData("30,0,10,0,0", "75,0,25,0,0")]
    [InlineData("0,0,0,0,0", "20,20,20,20,20")]
    public void NormalLineIsDrawnByStatWeight(string stats, string percents)
    {
        EnterWith(stats);
        HatchSystem system = Game.Find<HatchSystem>();
        int[] counts = new int[5];
        // The weights are the stats over their total: 30 and 10 give 75 % and 25 %; all stats at 0
        // give 20 % each.
        for (int i = 0; i < 2000; i++) counts[(int)system.GetNormalCreatureType()]++;
        int[] expected = Ints(percents);
        for (int s = 0; s < 5; s++) Assert.InRange(counts[s] / 20f, expected[s] - 4f, expected[s] + 4f);
    }

    [Theory]
    [InlineData(true, "1,0,0,0,0", 1, true)]
    [InlineData(false, "1,0,0,0,0", 1, false)]
    [InlineData(true, "0,0,0,0,0", 1, false)]
    [InlineData(true, "0,0,0,0,1", 0, false)]
    public void CanHatchNeedsARaisingEggStatsAndAPlay(bool raising, string stats, int plays, bool can)
    {
        // The flag is set after entry, so the scene was entered raising an egg and only CanHatch
        // sees the changed value; hatching needs that flag, a non-zero stat total and at least one
        // play.
        EnterWith(stats, plays: plays).isRaisingEgg = raising;
        Assert.Equal(can, NurtureManager.instance.CanHatch());
    }
}
