// Lobby jobs through the start program's scenes: start, walk, map, stage categories and panel, return, nurture choice.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    /// <summary>
    /// Game.Click already steps two frames; one more lets the LobbyScene load finish.
    /// </summary>
    private static void EnterLobby()
    {
        Game.Start();
        Game.Click("StartBtn");
        Host.Step();
    }

    /// <summary>
    /// Holding right for 1.2 s brings the player from the start into the map zone; the last frame
    /// after release updates the prompt.
    /// </summary>
    private static void WalkToMap()
    {
        Host.Hold(KeyCode.RightArrow);
        Host.Wait(1.2f);
        Host.Release(KeyCode.RightArrow);
        Host.Step();
    }

    [Fact]
    public void StartShowsTitleAndEntersLobby()
    {
        Game.Start();
        Assert.Equal("리듬 스카이", Game.Named("Title").GetComponent<TMPro.TextMeshProUGUI>().text);

        Game.Click("StartBtn");
        Assert.Equal("LobbyScene", Host.SceneName);
        Assert.Equal(GameState.Lobby, GameManager.instance.currentState);
    }

    [Fact]
    public void WalkingMovesAndFlipsThePlayer()
    {
        // Half a second of walking left takes the player's x below -2 and sets flipX; D walks
        // right and clears flipX.
        EnterLobby();
        GameObject player = Game.Named("Player");

        Host.Hold(KeyCode.LeftArrow);
        Host.Wait(0.5f);
        Assert.True(player.transform.position.x < -2f);
        Assert.True(player.GetComponent<SpriteRenderer>().flipX);

        Host.Release(KeyCode.LeftArrow);
        Host.Hold(KeyCode.D);
        Host.Wait(0.2f);
        Assert.False(player.GetComponent<SpriteRenderer>().flipX);
    }

    [Fact]
    public void SpaceInTheMapZoneOpensAndClosesTheMap()
    {
        EnterLobby();
        GameObject prompt = Game.Named("SpacebarPrompt"), map = Game.Named("MapUI"), player = Game.Named("Player");
        // Space outside the map zone does not open the map.
        Game.Press(KeyCode.Space);
        Assert.False(map.activeSelf);

        WalkToMap();
        Assert.True(prompt.activeSelf);
        Game.Press(KeyCode.Space);
        // An open map hides the player, and a second Space closes the map and shows the player
        // again.
        Assert.True(map.activeSelf);
        Assert.False(player.activeSelf);
        Game.Press(KeyCode.Space);
        Assert.False(map.activeSelf);
        Assert.True(player.activeSelf);

        // Walking left for a second leaves the zone, and the prompt hides.
        Host.Hold(KeyCode.LeftArrow);
        Host.Wait(1f);
        Assert.False(prompt.activeSelf);
    }

    [Theory]
    [InlineData(0, "CategoryBlue", true)]
    [InlineData(0, "CategoryRed", false)]
    [InlineData(2, "CategoryWhite", true)]
    public void CategoryLockFollowsTheHighestUnlockedStage(int highest, string category, bool unlocked)
    {
        Game.Start();
        // Set before StartBtn, so the map reads it when it opens: index 0 unlocks Blue but not
        // Red, and 2 unlocks White.
        GameManager.instance.highestUnlockedStageIdx = highest;
        Game.Click("StartBtn");
        WalkToMap();
        Game.Press(KeyCode.Space);

        Assert.Equal(unlocked ? "lock_open" : "lock_closed", Game.Named(category + "Lock").GetComponent<UnityEngine.UI.Image>().sprite.name);
        if (!unlocked)
        {
            // "CategoryRed" becomes "StagesRed"; a locked category's stage button does not open
            // the panel.
            Game.Click(category.Replace("Category", "Stages"));
            Assert.False(Game.Named("StagePanel").activeSelf);
        }
        Game.Click(category);
        Host.Step();
        // Clicking a locked category stays in LobbyScene; an unlocked one starts RhythmScene.
        Assert.Equal(unlocked ? "RhythmScene" : "LobbyScene", Host.SceneName);
    }

    [Fact]
    public void UnlockedCategoryStartsItsFirstStage()
    {
        EnterLobby();
        WalkToMap();
        Game.Press(KeyCode.Space);
        Game.Click("CategoryBlue");

        Assert.Equal("RhythmScene", Host.SceneName);
        Assert.Equal(GameState.Rhythm, GameManager.instance.currentState);
        // Blue's first stage is the song named Blue3 on Easy.
        Assert.Equal("Blue3", SongDB.instance.songDataList[GameManager.instance.nowSongIdx].songName);
        Assert.Equal(SongDifficulty.Easy, GameManager.instance.nowSongDifficulty);
    }

    [Fact]
    public void StagePanelShowsTheCategorysStagesAndStartsOne()
    {
        Game.Start();
        // Using Yellow's enum value as the highest index unlocks every category up to Yellow.
        GameManager.instance.highestUnlockedStageIdx = (int)StageCategoryType.Yellow;
        Game.Click("StartBtn");
        WalkToMap();
        Game.Press(KeyCode.Space);
        Game.Click("StagesBlue");
        // Blue shows buttons up to StageBtn2 and no StageBtn3; Yellow shows up to StageBtn5.
        Assert.True(Game.Named("StageBtn2").activeSelf);
        Assert.False(Game.Named("StageBtn3").activeSelf);
        Game.Click("StagesYellow");
        Assert.True(Game.Named("StageBtn5").activeSelf);

        // Yellow1 and Yellow2, each Easy, Normal, Boss: the last button is Yellow2 Boss, and its notes fall
        Game.Click("StageBtn5");
        Assert.Equal("RhythmScene", Host.SceneName);
        Assert.Equal(("Yellow2", SongDifficulty.Boss), (SongDB.instance.songDataList[GameManager.instance.nowSongIdx].songName, GameManager.instance.nowSongDifficulty));
        // Keys with a positive boss duration in the first row are the keys expected among that
        // row's notes.
        List<int> boss = SongDB_Sheet.Yellow2.Yellow2List[0].bossNoteDuration;
        // Notes whose perfect time is before this are from the first row; the 3 s wait gives them
        // time to spawn, and the keys are compared in sorted order.
        double secondRow = RhythmDB.instance.firstCountDown + SongDB_Sheet.Yellow2.Yellow2List[1].timing;
        Host.Wait(3f);
        Assert.Equal(Enumerable.Range(0, 4).Where(k => boss[k] > 0), NoteManager.instance.activeNoteList
            .Where(n => n.noteData.startPerfectTime < secondRow).Select(n => (int)n.noteData.noteKey).OrderBy(k => k));
    }

    [Fact]
    public void ReturnGoesBackToStartScene()
    {
        EnterLobby();
        Game.Click("ReturnBtn");
        Assert.Equal("StartScene", Host.SceneName);
        Assert.Equal(GameState.StartScene, GameManager.instance.currentState);
    }

    [Fact]
    public void ChoosingAnEggSpendsItAndEntersNurture()
    {
        EnterLobby();
        // Passion is given two eggs; the slot shows the count before any choice.
        GameManager.instance.playerData.eggCounts[(int)NurtureType.Passion] = 2;
        Game.Click("NurtureBtn");
        Assert.Equal("2", Game.Named("SlotPassionCount").GetComponent<TMPro.TextMeshProUGUI>().text);

        Game.Click("SlotLife");
        // Deciding on the Life slot keeps the lobby, while Passion, with eggs, enters NurtureScene
        // and spends one of them.
        Game.Click("DecideBtn");
        Assert.Equal("LobbyScene", Host.SceneName);

        Game.Click("SlotPassion");
        Game.Click("DecideBtn");
        Assert.Equal("NurtureScene", Host.SceneName);
        Assert.Equal(1, GameManager.instance.playerData.eggCounts[(int)NurtureType.Passion]);
        Assert.True(GameManager.instance.playerData.isRaisingEgg);
        Assert.Equal(NurtureType.Passion, GameManager.instance.playerData.nurtureType);
    }

    [Fact]
    public void RaisingEggGoesStraightToNurtureAndCloseHides()
    {
        EnterLobby();
        Game.Click("NurtureBtn");
        Game.Click("CloseBtn");
        Assert.False(Game.Named("NurtureChooseUI").activeSelf);

        // With an egg already being raised, NurtureBtn goes straight to NurtureScene and takes
        // GameManager's nurture type from playerData.
        GameManager.instance.playerData.isRaisingEgg = true;
        GameManager.instance.playerData.nurtureType = NurtureType.Wisdom;
        Game.Click("NurtureBtn");
        Assert.Equal("NurtureScene", Host.SceneName);
        Assert.Equal(NurtureType.Wisdom, GameManager.instance.nurtureType);
    }
}
