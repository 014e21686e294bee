// Rhythm jobs through the start program's RhythmScene: song data, play and judges, long notes, misses,
// background, the end with its rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RhythmTests
{
    /// <summary>
    /// Lane keys are indexed by the integer value of a note's noteKey, so the order of this array
    /// decides which key hits which lane in every test below.
    /// </summary>
    private static readonly KeyCode[] Keys = { KeyCode.D, KeyCode.F, KeyCode.J, KeyCode.K };

    private static RhythmManager Rhythm => RhythmManager.instance;

    /// <summary>
    /// Starts a fresh game and sets the unlock index before entering, so the result screen reads
    /// the value the test chose. It then steps two frames so the rhythm scene has built its song
    /// and note lists before a test reads them.
    /// </summary>
    private static void EnterStage(int songIdx, int highestUnlocked = 0)
    {
        Game.Start();
        GameManager.instance.highestUnlockedStageIdx = highestUnlocked;
        GameManager.instance.EnterRhythm(songIdx, SongDifficulty.Easy);
        Host.Step(2);
    }

    // Steps until the key event of the next frame lands at time t.
    private static void StepTo(double t)
    {
        while (Rhythm.currentTime + Host.FrameStep < t - 1e-6) Host.Step();
    }

    // Plays every note of the song, each hit `offset` seconds after its perfect time.
    private static void AutoPlay(double offset)
    {
        // hold has three states: true is a long note's press-and-hold, false is its release, and
        // null is a plain tap.
        var events = new List<(double time, KeyCode key, bool? hold)>();
        foreach (NoteData note in Rhythm.nowSongDataList.SelectMany(t => t.noteDataList))
        {
            KeyCode key = Keys[(int)note.noteKey];
            if (note.noteType == NoteType.Long)
            {
                // A long note adds two events, one at its start and one at its end perfect time,
                // and offset shifts both of them.
                events.Add((note.startPerfectTime + offset, key, true));
                events.Add((note.endPerfectTime + offset, key, false));
            }
            else events.Add((note.startPerfectTime + offset, key, null));
        }
        // Events are grouped by time rounded to three decimals, so lanes that share a moment get
        // their input in the same frame rather than one frame apart. For example, 2.0001 and
        // 1.9999 both round to 2.0 and land together.
        foreach (var group in events.OrderBy(e => e.time).GroupBy(e => Math.Round(e.time, 3)))
        {
            StepTo(group.Key);
            foreach (var e in group)
            {
                if (e.hold == true) Host.Hold(e.key);
                else if (e.hold == false) Host.Release(e.key);
                else Host.Press(e.key);
            }
            // One step after each group lets the game read those inputs before StepTo moves on.
            // The closing one-second wait gives the song time to end and show its result.
            Host.Step();
        }
        Host.Wait(1f);
    }

    [Fact]
    public void SongDataLoadsEveryDifficultyWithTheCountDown()
    {
        EnterStage(0);
        // The test expects 6 songs and 18 note lists, and no list may be empty.
        Assert.Equal(6, SongDB.instance.songDataList.Count);
        Assert.Equal(18, SongDB.instance.songNoteDataList.Count);
        Assert.All(SongDB.instance.songNoteDataList, list => Assert.NotEmpty(list.timingNotes));

        NoteData first = Rhythm.nowSongDataList[0].noteDataList[0];
        // A note's perfect start is its sheet timing shifted by firstCountDown. Note speed is bpm
        // / 60 × bitWidth, so 120 bpm gives 2 × bitWidth units per second.
        Assert.Equal(SongDB_Sheet.Blue3.Blue3List[0].timing + RhythmDB.instance.firstCountDown, first.startPerfectTime, 6);
        Assert.Equal(SongDB.instance.songDataList[0].bpmList[0] / 60f * RhythmDB.instance.bitWidth, NoteManager.instance.noteSpeed, 3);
    }

    [Fact]
    public void NotesFallFromThePoolAndAHitIsJudged()
    {
        EnterStage(0);
        NoteData first = Rhythm.nowSongDataList[0].noteDataList[0];
        // One second before the first note's perfect time, exactly one note is active, and its y
        // falls from one frame to the next.
        StepTo(first.startPerfectTime - 1);
        Note note = Assert.Single(NoteManager.instance.activeNoteList);
        float y = note.transform.position.y;
        Host.Step();
        Assert.True(note.transform.position.y < y);

        StepTo(first.startPerfectTime);
        // The console is redirected only around the single press, so only its "[Sound]" lines are
        // captured; it is restored before any assert can throw.
        var sounds = new System.IO.StringWriter();
        System.IO.TextWriter console = Console.Out;
        Console.SetOut(sounds);
        Game.Press(Keys[(int)first.noteKey]);
        Console.SetOut(console);
        Assert.Contains($"[Sound] push_{first.noteKey}", sounds.ToString());
        Assert.Contains("[Sound] judge_Perfect", sounds.ToString());

        Assert.DoesNotContain(note, NoteManager.instance.activeNoteList);
        Assert.False(note.gameObject.activeSelf);
        // A Perfect on the first note is expected to show a score of 100 and a combo of 1.
        Assert.Equal("100", Game.Named("ScoreTxt").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("1", Game.Named("ComboTxt").GetComponent<TMPro.TextMeshProUGUI>().text);
        TMPro.TextMeshProUGUI judgeText = Game.Named("JudgeTxt(Clone)").GetComponent<TMPro.TextMeshProUGUI>();
        Assert.Equal("PERFECT", judgeText.text);
        // Only RGB is compared with cyan because the judge text fades; the alpha is checked on its
        // own, at 0.9 to 1 just after the hit.
        Assert.Equal(Color.cyan, new Color(judgeText.color.r, judgeText.color.g, judgeText.color.b));
        Assert.InRange(judgeText.color.a, 0.9f, 1f);
        Assert.NotNull(Game.Named("HitEffectBlue(Clone)"));
    }

    [Theory]
    [InlineData(0.05, JudgeType.Perfect)]
    [InlineData(-0.1, JudgeType.Great)]
    [InlineData(0.15, JudgeType.Good)]
    [InlineData(-0.2, JudgeType.Bad)]
    [InlineData(0.25, JudgeType.Miss)]
    [InlineData(-0.6, JudgeType.UnTargetable)]
    public void JudgeWindowsGradeTheTimeDifference(double diff, JudgeType judge)
    {
        EnterStage(0);
        Assert.Equal(judge, JudgeManager.instance.GetJudge(diff));
    }

    [Fact]
    public void AFarTooEarlyPressLeavesTheNote()
    {
        EnterStage(0);
        NoteData first = Rhythm.nowSongDataList[0].noteDataList[0];
        // Pressing 0.6 s before the perfect time, the UnTargetable difference in the table above,
        // is expected to leave the note active, add no score and spawn no hit effect.
        StepTo(first.startPerfectTime - 0.6);
        Note note = NoteManager.instance.activeNoteList[0];
        Game.Press(Keys[(int)first.noteKey]);
        Assert.Contains(note, NoteManager.instance.activeNoteList);
        Assert.Equal(0, PlayerManager.instance.characterData.Score);
        Assert.Null(Game.Named("HitEffectBlue(Clone)"));
    }

    // Enters the Blue stage and holds its first long note from its perfect start; returns the held note.
    private static Note HoldFirstLongNote(out NoteData longNote, out KeyCode key)
    {
        EnterStage(0);
        longNote = Rhythm.nowSongDataList.SelectMany(t => t.noteDataList).First(n => n.noteType == NoteType.Long);
        key = Keys[(int)longNote.noteKey];
        StepTo(longNote.startPerfectTime);
        // Hold is followed by one step so the press is read. The note returned is the first active
        // one whose isHitStart flag the hit has set.
        Host.Hold(key);
        Host.Step();
        return NoteManager.instance.activeNoteList.First(n => n.isHitStart);
    }

    [Fact]
    public void LongNoteTicksWhileHeldAndIsJudgedOnRelease()
    {
        Note note = HoldFirstLongNote(out NoteData longNote, out KeyCode key);
        int score = PlayerManager.instance.characterData.Score;

        // Holding just past one second is expected to add exactly 100 points while the note stays
        // active.
        StepTo(longNote.startPerfectTime + 1.05);
        Assert.Equal(score + 100, PlayerManager.instance.characterData.Score);
        Assert.Contains(note, NoteManager.instance.activeNoteList);

        // Releasing 0.2 s after the end perfect time removes the note. The total gain is 110, so
        // the release adds 10 on top of the 100 from holding.
        StepTo(longNote.endPerfectTime + 0.2);
        Host.Release(key);
        Host.Step();
        Assert.DoesNotContain(note, NoteManager.instance.activeNoteList);
        Assert.Equal(score + 110, PlayerManager.instance.characterData.Score);
    }

    [Fact]
    public void ALongNoteLetGoFarTooEarlyIsAMissAndTicksNoMore()
    {
        Note note = HoldFirstLongNote(out NoteData longNote, out KeyCode key);
        int score = PlayerManager.instance.characterData.Score, hp = PlayerManager.instance.characterData.Hp;

        // Letting go 0.4 s after the start is expected to leave the score unchanged, cost 10 Hp
        // and remove the note by its end time, so no further points are added.
        StepTo(longNote.startPerfectTime + 0.4);
        Host.Release(key);
        Host.Step();
        StepTo(longNote.endPerfectTime);
        Assert.DoesNotContain(note, NoteManager.instance.activeNoteList);
        Assert.Equal((score, hp - 10), (PlayerManager.instance.characterData.Score, PlayerManager.instance.characterData.Hp));
    }

    [Fact]
    public void AMissedNoteCostsHpAndResetsTheCombo()
    {
        EnterStage(0);
        NoteData first = Rhythm.nowSongDataList[0].noteDataList[0];
        // Combo is preset to 3 so that its reset to 0 can be seen on the combo text.
        PlayerManager.instance.characterData.Combo = 3;
        StepTo(first.endPerfectTime - 0.5);
        Note note = NoteManager.instance.activeNoteList[0];
        // 0.25 s past the end perfect time, the Miss difference in the judge table, the unplayed
        // note has left the active list. Hp is expected at 90, and the judge text reads MISS.
        StepTo(first.endPerfectTime + 0.25);

        Assert.DoesNotContain(note, NoteManager.instance.activeNoteList);
        Assert.Equal(90, PlayerManager.instance.characterData.Hp);
        Assert.Equal("0", Game.Named("ComboTxt").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("MISS", Game.Named("JudgeTxt(Clone)").GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    [Fact]
    public void BackgroundShowsTheCategoryLayersAndScrollsAround()
    {
        // Stage 1 is entered with unlock index 1. Layer 0 is expected to show the bg_Red_0 sprite,
        // and layer 2 is hidden.
        EnterStage(1, 1);
        Assert.Equal("bg_Red_0", Game.Named("BgTile0_0").GetComponent<SpriteRenderer>().sprite.name);
        Assert.False(Game.Named("BgTile2_0").activeSelf);

        Transform tile = Game.Named("BgTile1_0").transform;
        float x = tile.position.x;
        Host.Wait(1f);
        // Layer 1 tiles move left about 2 units per second. After 11 s in total the tile is still
        // right of -20, and its sibling stays 20 units away, so the tiles wrap instead of drifting
        // off.
        Assert.Equal(x - 2f, tile.position.x, 1);
        Host.Wait(10f);
        Assert.True(tile.position.x > -20f);
        Assert.Equal(20f, Math.Abs(Game.Named("BgTile1_1").transform.position.x - tile.position.x), 1);
    }

    [Theory]
    [InlineData(0.0, 0, 1, 2, 3, 1)]
    [InlineData(0.1, 0, 0, 1, 2, 1)]
    [InlineData(0.0, 2, 1, 2, 3, 2)]
    public void AClearGrantsTheRewardRowsAndUnlocksTheNext(double offset, int highest, int eggs, int flowerMin, int flowerMax, int unlocked)
    {
        EnterStage(0, highest);
        AutoPlay(offset);

        Assert.True(Game.Named("ResultPanel").activeSelf);
        Assert.Empty(NoteManager.instance.activeNoteList);
        PlayerData data = GameManager.instance.playerData;
        Assert.InRange(data.currencies[(int)CurrencyType.Blue], flowerMin, flowerMax);
        Assert.Equal(eggs, data.eggCounts[(int)NurtureType.Life]);
        Assert.Equal(eggs == 1, Game.Named("EggSlot").activeSelf);
        Assert.Equal(data.currencies[0].ToString(), Game.Named("FlowerSlotCnt").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("flower_Blue", Game.Named("FlowerSlotImg").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal(unlocked, GameManager.instance.highestUnlockedStageIdx);

        // Back in the lobby, the Red category lock is expected to show its open sprite.
        Game.Click("LobbyBtn");
        Assert.Equal("LobbyScene", Host.SceneName);
        Assert.Equal("lock_open", Game.Named("CategoryRedLock").GetComponent<UnityEngine.UI.Image>().sprite.name);
    }

    [Fact]
    public void HpZeroEndsTheSongWithNoReward()
    {
        EnterStage(0);
        // With no input for 20 s, every miss drains Hp to 0. That ends the song early with a
        // result panel but no flower slot, no currencies or eggs, and no change to the unlock
        // index.
        Host.Wait(20f);

        Assert.Equal(0, PlayerManager.instance.characterData.Hp);
        Assert.True(Rhythm.isRhythmFinish);
        Assert.True(Game.Named("ResultPanel").activeSelf);
        Assert.False(Game.Named("FlowerSlot").activeSelf);
        Assert.Equal(0, GameManager.instance.playerData.currencies.Sum() + GameManager.instance.playerData.eggCounts.Sum());
        Assert.Equal(0, GameManager.instance.highestUnlockedStageIdx);
    }
}
