// The saved spreadsheets and JSON tables through the game's own loading (GameManager's wake, the DB set-ups),
// and a cell that does not parse.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void SavedTablesFillTheDBs()
    {
        // Game.Start resets the host, registers the scenes, loads StartScene, seeds Random and
        // steps one frame, so the tables below are read as the game itself loaded them.
        Game.Start();
        Assert.Equal("리듬 스카이", TextDB.instance.uiTextDict[LanguageType.Korean]["start_title"]);
        Assert.Equal("The Rhythm Sky", TextDB.instance.uiTextDict[LanguageType.English]["start_title"]);
        Assert.Equal(40, TextDB_Sheet.CreatureNameTextData.CreatureNameTextDataList.Count);
        Assert.Equal(5, TextDB_Sheet.MiniGameInfoTextData.MiniGameInfoTextDataList.Count);

        // The nurture-side tables are checked only after entering NurtureScene with an egg being
        // raised and stepping two frames, the same entry the nurture tests use.
        GameManager.instance.playerData.isRaisingEgg = true;
        GameManager.instance.EnterNurture(NurtureType.Life);
        Host.Step(2);

        // The list is indexed by the MiniGameType value, so its row order must follow that enum:
        // the Breath row rewards Life and costs Blue.
        NurtureData breath = NurtureDB.instance.nurtureDataList[(int)MiniGameType.Breath];
        Assert.Equal(5, NurtureDB.instance.nurtureDataList.Count);
        Assert.Equal(NurtureStatType.Life, breath.rewardType);
        Assert.Equal(CurrencyType.Blue, breath.costType);
        Assert.Equal(5, breath.rewardCnt.Count);
        // Only the order of the judge weights is pinned: Perfect is the maximum and Miss is
        // lighter than Good, whatever the values are.
        Assert.Equal(MinigameDB.instance.GetMaxJudgeWeight(), MinigameDB.instance.GetJudgeWeight(MiniGameGrade.Perfect));
        Assert.True(MinigameDB.instance.GetJudgeWeight(MiniGameGrade.Miss) < MinigameDB.instance.GetJudgeWeight(MiniGameGrade.Good));

        Assert.Equal(40, CreatureDB.instance.creatureDataList.Count);
        Assert.Equal("새싹토끼", CreatureDB.instance.creatureDataList[1].name);
        Assert.Equal(4, HatchDB.instance.hatchProbDataList.Count);
        Assert.Equal(25, HatchDB.instance.normalHatchDataList.Count);
        Assert.Equal(5, HatchDB.instance.specialHatchDataList.Count);
    }

    [Fact]
    public void ACellThatDoesNotParseFailsTheTable()
    {
        // The table is keyed by sheet name, then by a "column : type" header holding one cell per
        // row; "x" under an int column cannot parse.
        var jsonObject = new Dictionary<string, Dictionary<string, List<string>>>
        {
            ["MinigameData"] = new Dictionary<string, List<string>>
            {
                ["index : int"] = new List<string> { "x" },
                ["grade : string"] = new List<string> { "Perfect" },
                ["weight : float"] = new List<string> { "1" },
            },
        };
        // The count is taken before the load so the test can show a failed load leaves the
        // existing list as it was.
        int count = MinigameDB_Sheet.MinigameData.GetList().Count;

        // A cell that fails to parse makes both results null instead of a partial table.
        var (list, map) = MinigameDB_Sheet.MinigameData.CommonLoad(jsonObject, true);

        Assert.Null(list);
        Assert.Null(map);
        Assert.Equal(count, MinigameDB_Sheet.MinigameData.GetList().Count);
    }
}
