/*
 * Runs one rhythm stage. SetUp copies the chosen song and difficulty from GameManager, looks up
 * that song's timing notes in SongDB and readies NoteManager, the background and the notes. Update
 * then adds frame time to currentTime until isRhythmFinish is set, and then finishes once: it
 * stops the notes, hides the reward slots, grants rewards if HP is above zero and shows the result
 * panel. TryHit and TryRelease take a lane key, find the first matching note in NoteManager's
 * active list and pass its index and currentTime to JudgeManager.
 */
using System.Collections.Generic;
using UnityEngine;

// 곡 선택, 진행 시간, 입력 판정 연결, 종료 후 보상
public class RhythmManager : Singleton<RhythmManager>, IGameSetUp
{
    [Header("Now Song")]
    public int nowSongIdx;
    public SongDifficulty nowSongDifficulty;
    public StageCategoryType stageCategoryType;
    public List<TimingNoteData> nowSongDataList = new List<TimingNoteData>();

    public double currentTime;
    public bool isRhythmFinish;
    public int laneCnt = 4; // 레인 수 (D F J K)

    [Header("Scene")]
    public BackGroundSystem backGroundSystem;

    [Header("Result")]
    public GameObject resultPanel;
    public List<RewardSlot> rewardSlotList; // 0: 꽃, 1: 알

    /// <summary>
    /// Gates Update, TryHit and TryRelease. It becomes true only at the end of SetUp and false in
    /// FinishRhythm, so FinishRhythm runs once per SetUp.
    /// </summary>
    private bool isPlaying;

    /// <summary>
    /// Hides Singleton.Awake, which is not virtual. Calling base.Awake keeps the instance
    /// registration; without it, instance would stay null and duplicates would not be destroyed.
    /// </summary>
    private void Awake()
    {
        base.Awake();
    }

    public void SetUp()
    {
        // 곡 선택 후 NoteManager 가 곡 정보를 읽도록 순서 유지
        nowSongIdx = GameManager.instance.nowSongIdx;
        nowSongDifficulty = GameManager.instance.nowSongDifficulty;

        SongData songData = SongDB.instance.songDataList[nowSongIdx];
        stageCategoryType = songData.stageCategoryType;

        // Both songStartIdx and difficulty must match. If Find returns null, the stage runs with
        // an empty note list instead of throwing.
        SongNoteDataList songNoteData = SongDB.instance.songNoteDataList.Find(data => data.songStartIdx == songData.songStartIdx && data.songDifficulty == nowSongDifficulty);
        nowSongDataList = songNoteData != null ? songNoteData.timingNotes : new List<TimingNoteData>();

        isRhythmFinish = false;
        if (resultPanel != null)
            resultPanel.SetActive(false);

        NoteManager.instance.SetUp();

        if (backGroundSystem != null)
        {
            backGroundSystem.SetUp(stageCategoryType);
            backGroundSystem.StartBackGroundMove();
        }

        NoteManager.instance.StartSongNote();
        isPlaying = true;
    }

    private void Update()
    {
        if (!isPlaying)
            return;

        if (isRhythmFinish)
        {
            FinishRhythm();
            return;
        }

        // Time.deltaTime is scaled time, so a changed Time.timeScale speeds up or slows down the
        // song clock too.
        currentTime += Time.deltaTime;
    }

    // 해당 레인에서 아직 누르지 않은 첫 노트 판정 시작
    public void TryHit(NoteKey key)
    {
        if (!isPlaying)
            return;

        List<Note> noteList = NoteManager.instance.activeNoteList;
        // Takes the first note in list order with this key that is not yet hit. The index passed
        // refers to activeNoteList as it is at this moment.
        for (int i = 0; i < noteList.Count; i++)
        {
            if (noteList[i].noteData.noteKey == key && !noteList[i].isHitStart)
            {
                JudgeManager.instance.TryJudgeStart(currentTime, i);
                return;
            }
        }
    }

    // 해당 레인에서 누르고 있는 롱노트 판정 종료
    public void TryRelease(NoteKey key)
    {
        if (!isPlaying)
            return;

        List<Note> noteList = NoteManager.instance.activeNoteList;
        for (int i = 0; i < noteList.Count; i++)
        {
            // Ends the first note on this lane that was hit. The check is on isHitStart alone, not
            // on the note type.
            if (noteList[i].noteData.noteKey == key && noteList[i].isHitStart)
            {
                JudgeManager.instance.TryJudgeEnd(currentTime, i);
                return;
            }
        }
    }

    private void FinishRhythm()
    {
        isPlaying = false;
        NoteManager.instance.StopSongNote();

        foreach (var slot in rewardSlotList)
            slot.gameObject.SetActive(false);

        // A run that ends with no HP gets no reward, but the result panel below is shown either
        // way.
        if (PlayerManager.instance.characterData.Hp > 0)
        {
            GiveReward();
        }

        if (resultPanel != null)
            resultPanel.SetActive(true);
    }

    // 점수로 꽃, Perfect 개수로 알 확률, 최고 카테고리 클리어 시 다음 카테고리 해금
    private void GiveReward()
    {
        PlayerData playerData = GameManager.instance.playerData;
        int category = (int)stageCategoryType;

        int score = PlayerManager.instance.characterData.Score;
        // Ranges are inclusive at both ends, and the first matching row wins because of the break.
        foreach (var reward in RhythmDB_Sheet.RhythmRewardSetting.RhythmRewardSettingList)
        {
            if (score >= reward.scoreMin && score <= reward.scoreMax)
            {
                // Random.Range with ints excludes its upper bound, so the +1 makes flowerMax
                // reachable; with flowerMin 2 and flowerMax 4 the result is 2, 3 or 4.
                int flowerCnt = Random.Range(reward.flowerMin, reward.flowerMax + 1);
                // The currency index is the stage category index, because CurrencyType and
                // StageCategoryType list their colours in the same order.
                playerData.currencies[category] += flowerCnt;
                ShowReward(0, RewardType.Flower, flowerCnt);
                break;
            }
        }

        int perfectCnt = JudgeManager.instance.judgeCntList[(int)JudgeType.Perfect];
        foreach (var grade in RhythmDB_Sheet.RhythmGradeSetting.RhythmGradeSettingList)
        {
            if (perfectCnt >= grade.perfectMin && perfectCnt <= grade.perfectMax)
            {
                // Random.value lies in [0, 1], so a rewardProb of 0.3 gives an egg about 30% of
                // the time.
                if (Random.value < grade.rewardProb)
                {
                    playerData.eggCounts[category] += 1;
                    ShowReward(1, RewardType.Egg, 1);
                }
                break;
            }
        }

        // Unlocks only when the highest unlocked category is cleared. With highestUnlockedStageIdx
        // 1, clearing Red (1) raises it to 2, but clearing Blue (0) changes nothing; Yellow (4)
        // stops it from going past 4.
        if (category == GameManager.instance.highestUnlockedStageIdx && category < (int)StageCategoryType.Yellow)
            GameManager.instance.highestUnlockedStageIdx++;
    }

    private void ShowReward(int slotIdx, RewardType type, int cnt)
    {
        rewardSlotList[slotIdx].gameObject.SetActive(true);
        // The cast depends on RewardItemType and StageCategoryType sharing the same order.
        rewardSlotList[slotIdx].SetUp(type, (RewardItemType)stageCategoryType, cnt);
    }

    public void ReturnToLobby()
    {
        GameManager.instance.EnterLobby();
    }
}
