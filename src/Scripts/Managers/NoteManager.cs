/*
 * Times and spawns the notes of the current song. SetUp reads the BPM for the chosen song and
 * difficulty, derives note speed and travel time, and then has SongDB build the song data.
 * StartSongNote runs one coroutine per lane; each waits on RhythmManager.currentTime and spawns
 * that lane's notes through NoteSpawner into activeNoteList. Notes leave that list through
 * DeleteNote, which is used for judging, misses and StopSongNote. When four lane coroutines have
 * finished and no active notes remain, the rhythm is flagged as finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// 노트 스폰 위치, 기타 노트에 대한 정보, 
public class NoteManager : Singleton<NoteManager>, IGameSetUp
{
    [Header("First Count Down")]
    public float firstCountDown = 3.0f; // 처음 시작 3초 대기

    // inspector에서 설정
    public NoteSpawner noteSpawner;
    public float bpm; // 노트 생성 BPM
    public double distance; // 노트 이동 거리
    public float beatWidth; // 박자 당 길이 = BitWidth
    public float noteSpeed; // 노트 스피드 => noteSpeed =  bpm / 60 * BitWidth
    public List<Note> activeNoteList; // 실행 중인 Note 리스트
    public List<GameObject> spawnPointList; // NoteSpawner에서 넣어줌
    public double timingValue; // 노트 평균 도달 시간


    private List<Coroutine> noteCoroutineList = new List<Coroutine>();
    private int noteFinishCnt;

    public void SetUp()
    {
        // BPM, NoteSpeed 세팅
        bpm = SongDB.instance.songDataList[RhythmManager.instance.nowSongIdx].bpmList[(int)RhythmManager.instance.nowSongDifficulty];
        beatWidth = RhythmDB.instance.bitWidth;
        firstCountDown = RhythmDB.instance.firstCountDown; // 최초 대기 시간 동기화
        noteFinishCnt = 0;

        // Speed in units per second. For example, bpm 120 and beatWidth 2 give 120 / 60 * 2 = 4.
        noteSpeed = (this.bpm / 60) * this.beatWidth;

        // 초기 생성 지점에서 판정 지점까지 이동하는 시간(초) 계산
        double distanceY = Mathf.Abs(JudgeManager.instance.judgePointList[(int)NoteKey.D].transform.position.y - spawnPointList[(int)NoteKey.D].transform.position.y);
        // Travel time from spawn to judge line, measured on lane D and used for all lanes. A
        // 12-unit gap at speed 4 gives 3 seconds. Both point lists must already be filled.
        timingValue = distanceY / noteSpeed;

        noteSpawner.SetUp();
        // Runs last, after noteSpeed and timingValue are set.
        SongDB.instance.SetSongData(); // 노트 generation 메서드 실행
    }

    private IEnumerator SongNoteCoroutine(NoteKey noteKey)
    {
        for(int i=0; i<RhythmManager.instance.nowSongDataList.Count; i++)
        {
            // Rows are walked in order. FindIndex returns the first match, so only the first note
            // of this lane in each row is spawned.
            bool hasNote = RhythmManager.instance.nowSongDataList[i].noteDataList.Any(n => n.noteKey == noteKey);
            int noteIdx = RhythmManager.instance.nowSongDataList[i].noteDataList.FindIndex(n => n.noteKey == noteKey);
            
            if(hasNote)
            {                        
                NoteData noteData = RhythmManager.instance.nowSongDataList[i].noteDataList[noteIdx];

                    // Each row waits for its startTime in turn, so a row with an earlier start
                    // that comes later in the list still waits behind earlier rows.
                    yield return new WaitUntil(() => 
                        {
                            return RhythmManager.instance.currentTime >= noteData.startTime;
                        });
                    
                    Note note = noteSpawner.SpawnNote(noteData);
                    if(note != null) activeNoteList.Add(note);
            }
        }

        // This counter is shared by all lane coroutines and reset in SetUp.
        noteFinishCnt++;
        // Once four lanes are done, this waits until every active note has been judged or deleted.
        if(noteFinishCnt == 4)
        {
            yield return new WaitUntil(() => activeNoteList.Count == 0);
            RhythmManager.instance.isRhythmFinish = true;
        }

        yield return null;
    }
    
    public void StartSongNote()
    {        
        // The song clock is reset before the lane coroutines start, so startTime comparisons begin
        // from zero.
        RhythmManager.instance.currentTime = 0;
        
        for(int i = 0; i<RhythmManager.instance.laneCnt; i++)
        {
            // The handles are kept so StopSongNote can stop every lane coroutine.
            noteCoroutineList.Add(StartCoroutine(SongNoteCoroutine((NoteKey)i)));
        }
    }

    public void StopSongNote()
    {
        // Coroutine 종료
        for(int i = 0; i < noteCoroutineList.Count; i++)
        {
            StopCoroutine(noteCoroutineList[i]);
        }
        // Clearing the handles keeps a later stop from touching coroutines that have already
        // ended.
        noteCoroutineList.Clear();

        // The loop runs backwards because DeleteNote removes entries and shifts later indices.
        for(int i = activeNoteList.Count - 1; i >= 0; i--)
        {
            DeleteNote(i);
        }
    }

    public void SetUpNoteList(){}

    public void DeleteNote(int noteIdx)
    {
        // An index outside the list is ignored.
        if(noteIdx < 0 || noteIdx >= activeNoteList.Count)
        {
            return;
        }

        DeleteNote(activeNoteList[noteIdx]);
    }

    public void DeleteNote(Note note)
    {
        if(note == null)
        {
            return;
        }

        // Setting isJudge makes the note's MoveNote coroutine exit on its next step.
        note.isJudge = true;
        activeNoteList.Remove(note);

        if(ObjectPoolManager.instance != null)
        {
            // The note goes back to the pool under the "RhythmNote" key. Without a pool manager,
            // the object is destroyed.
            ObjectPoolManager.instance.ReturnObject("RhythmNote", note.gameObject, Vector3.zero);
        }
        else
        {
            Destroy(note.gameObject);
        }
    }
}
