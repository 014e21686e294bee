/*
 * Builds playable note charts from generated sheet classes. SetUp first fills songDataList from
 * SongDB_Sheet.SongData.SongDataList. For each song it then uses reflection to find the sheet type
 * SongDB_Sheet.{songName}, whose static {songName}List holds rows with a timing field and up to
 * three duration fields. Each duration field that exists becomes one SongNoteDataList for one
 * difficulty. Each row becomes a TimingNoteData of up to four keyed notes, offset by
 * RhythmDB.instance.firstCountDown. SetSongData later shifts every start time by
 * NoteManager.instance.timingValue, so it changes the stored charts in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

#region Data Structs and Containers

// 비트마다 현재 어떤 키에서 몇 초 동안 눌렀는지 알려주는 타이밍 노트 데이터
[Serializable]
public class TimingNoteData
{
    public List<NoteData> noteDataList = new List<NoteData>();
}

// 특정 곡의 정보를 담는 데이터
[Serializable]
public class SongNoteDataList
{
    public int songStartIdx;
    public SongDifficulty songDifficulty;
    public StageCategoryType stageCategoryType;

    public List<TimingNoteData> timingNotes = new List<TimingNoteData>();
}

#endregion

/// <summary>
/// Scene singleton holding the song catalogue and every loaded chart. Both lists are only appended
/// to, so running SetUp again adds a second copy of each entry.
/// </summary>
public class SongDB : MonoBehaviour, IDBSetUp
{
    public static SongDB instance;

    public List<SongNoteDataList> songNoteDataList = new List<SongNoteDataList>();
    public List<SongData> songDataList = new List<SongData>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A second SongDB destroys its whole GameObject, not just this component, so the first
            // instance keeps serving.
            Destroy(gameObject);
        }
    }

    #region LoadData
    public void SetUp()
    {
        // Must run before the loop below, because the loop reads songName, songStartIdx and
        // stageCategoryType from the songDataList entries it creates.
        LoadSongData(SongDB_Sheet.SongData.SongDataList);
        
        foreach (var songData in songDataList)
            LoadSongDataDynamic(songData.songName, songData.songStartIdx, songData.stageCategoryType);
    }

    //Setting up the SongDataList.
    public void LoadSongData(List<SongDB_Sheet.SongData> list)
    {
        for(int i = 0; i < list.Count; i++)
        {
            // Enum.Parse needs songCategory and each difficulty string to match an enum member
            // name exactly; any other text throws ArgumentException and stops loading the
            // remaining rows.
            SongData songData = new SongData
            {
                index = list[i].index,
                songStartIdx = list[i].songStartIdx,
                songName = list[i].songName,
                stageCategoryType = (StageCategoryType)Enum.Parse(typeof(StageCategoryType), list[i].songCategory),
                difficultyList = ParseSongDifficulty(list[i].difficultyList),
                bpmList = list[i].bpm,
            };

            songDataList.Add(songData);
        }
    }

    /// <summary>
    /// Converts difficulty names to enum values, keeping their order and any duplicates; an empty
    /// input gives an empty list.
    /// </summary>
    public List<SongDifficulty> ParseSongDifficulty(List<string> difficultyList)
    {
        List<SongDifficulty> returnList = new List<SongDifficulty>();
        foreach(var difficulty in difficultyList)
        {
            returnList.Add((SongDifficulty)Enum.Parse(typeof(SongDifficulty), difficulty));
        }

        return returnList;
    }

    //Using reflection, load the song data in dynamic.
    public void LoadSongDataDynamic(string songNameStr, int songStartIdx, StageCategoryType stageCategoryType)
    {
        // A namespace-qualified name alone only searches the calling assembly and mscorlib, so the
        // second attempt names Assembly-CSharp explicitly.
        Type type = Type.GetType("SongDB_Sheet." + songNameStr);
        if (type == null)
        {
            type = Type.GetType("SongDB_Sheet." + songNameStr + ", Assembly-CSharp");
        }

        if (type == null)
        {
            Debug.LogError($"[SongDB] 시트 클래스를 찾을 수 없습니다: {songNameStr}");
            return;
        }

        // 1. {songName}List 필드
        FieldInfo dataListInfo = type.GetField($"{songNameStr}List", BindingFlags.Static | BindingFlags.Public);
        if (dataListInfo == null)
        {
            Debug.LogError($"[SongDB] {songNameStr}List 필드를 찾을 수 없습니다.");
            return;
        }

        // The field is read with a null target because it is static; if it is not a list, the song
        // is skipped without logging.
        IList songNoteList = dataListInfo.GetValue(null) as IList;
        if (songNoteList == null)
        {
            return;
        }

        // 2. timing
        FieldInfo timingInfo = type.GetField("timing");

        // 3. noteDuration (Timing, NormalNote, Boss)
        FieldInfo normalNoteInfo = type.GetField("normalNoteDuration");
        FieldInfo hardNoteInfo = type.GetField("hardNoteDuration");
        FieldInfo bossNoteInfo = type.GetField("bossNoteDuration");

        // The difficulty mapping is fixed here: normalNoteDuration gives Easy, hardNoteDuration
        // gives Normal and bossNoteDuration gives Boss.
        if (normalNoteInfo != null)
        {
            LoadSongDataFromReflection(songNoteList, timingInfo, normalNoteInfo, songStartIdx, SongDifficulty.Easy, stageCategoryType);
        }
        if (hardNoteInfo != null)
        {
            LoadSongDataFromReflection(songNoteList, timingInfo, hardNoteInfo, songStartIdx, SongDifficulty.Normal, stageCategoryType);
        }
        if (bossNoteInfo != null)
        {
            LoadSongDataFromReflection(songNoteList, timingInfo, bossNoteInfo, songStartIdx, SongDifficulty.Boss, stageCategoryType);
        }
    }

    //With the dataListInfo class, load the song data.
    public void LoadSongDataFromReflection(IList list, FieldInfo timingInfo, FieldInfo noteListInfo, int songStartIdx, SongDifficulty songDifficulty, StageCategoryType stageCategoryType)
    {
        // One chart per call: every row of the sheet list contributes at most one TimingNoteData,
        // in row order.
        List<TimingNoteData> newNoteList = new List<TimingNoteData>();

        for (int i = 0; i < list.Count; i++)
        {
            var data = list[i];

            double timing = Convert.ToDouble(timingInfo.GetValue(data));
            
            // 키별 노트가 담긴 리스트 추출 (List<int>)
            List<int> originalNoteList = noteListInfo.GetValue(data) as List<int>;

            // Rows whose duration field is not a List<int> are dropped. The chart is still added
            // even if every row is dropped and timingNotes ends up empty.
            if (originalNoteList != null)
            {
                // TimingNoteData 파싱 및 추가
                newNoteList.Add(ParseSongData(timing, originalNoteList));
            }
        }

        songNoteDataList.Add(new SongNoteDataList
        {
            songStartIdx = songStartIdx,
            songDifficulty = songDifficulty,
            stageCategoryType = stageCategoryType,
            timingNotes = newNoteList
        });
    }
    
    /// <summary>
    /// Needs noteList to have at least four entries, one per NoteKey 0 to 3. A value of 0 means no
    /// note. A value of 1 makes a Short note with duration 0. A value of n ≥ 2 makes a Long note
    /// lasting n-1. Example: startTime 2.5, firstCountDown 3 and value 3 give startTime 5.5,
    /// endPerfectTime 7.5 and noteDuration 2.
    /// </summary>
    public TimingNoteData ParseSongData(double startTime, List<int> noteList)
    {
        TimingNoteData timingNode = new TimingNoteData();

        for (int i = 0; i < 4; i++)
        {
            NoteData noteData = new NoteData
            {
                noteType = ChooseNoteType(noteList[i]),
                noteKey = (NoteKey)i,
                noteDuration = noteList[i] - 1,
                startTime = startTime + RhythmDB.instance.firstCountDown,
                startPerfectTime = startTime + RhythmDB.instance.firstCountDown,
                endPerfectTime = startTime + RhythmDB.instance.firstCountDown + noteList[i] - 1,
            };

            // Only real notes are kept, so a row with all zeros yields a TimingNoteData with an
            // empty noteDataList.
            if (noteData.noteType != NoteType.None)
            {
                timingNode.noteDataList.Add(noteData);
            }
        }

        return timingNode; 
    }

    //Fit the note start time according to the timing value.
    public void SetSongData()
    {
        // Each call subtracts timingValue again, so calling it twice shifts the notes twice.
        // startPerfectTime and endPerfectTime are left unchanged.
        foreach (var list in songNoteDataList)
        {
            foreach (var data in list.timingNotes)
            {
                for (int i = 0; i < data.noteDataList.Count; i++)
                {
                    NoteData temp = data.noteDataList[i];
                    temp.startTime = temp.startTime - NoteManager.instance.timingValue;
                    // The changed copy must be written back into the list. If NoteData is a
                    // struct, the list indexer returns a copy, and editing temp alone would change
                    // nothing.
                    data.noteDataList[i] = temp;
                }
            }
        }
    }

    /// <summary>
    /// Any value other than 0 or 1, including a negative one, falls to Long.
    /// </summary>
    public NoteType ChooseNoteType(int noteDuration)
    {
        switch (noteDuration)
        {
            case 0:
                return NoteType.None;
            case 1:
                return NoteType.Short;
            default:
                return NoteType.Long;
        }
    }
    #endregion
}
