/*
 * A single falling note. SetUp resets per-use state and sprite size, stretches long notes, and
 * starts MoveNote. Each frame, MoveNote moves the note down at NoteManager.noteSpeed, gives a held
 * long note a Perfect tick every second, and counts a miss once song time is 0.2 seconds past
 * endPerfectTime. isJudge is set by NoteManager.DeleteNote and stops the coroutine. JudgeManager
 * sets isHitStart and lastTickTime when a long note is first hit.
 */
using System.Collections;
using UnityEngine;

public class Note : MonoBehaviour
{
    public SpriteRenderer srNoteSprite;
    public NoteData noteData;

    public bool isJudge = false;
    public bool isHitStart = false;  // 롱노트용: 최초 판정 성공 여부
    public double lastTickTime = 0;  // 롱노트용: 마지막으로 실행한 타격 시간
    private bool isPassedPerfect = false;
    /// <summary>
    /// The miss deadline is this value plus 0.2 seconds.
    /// </summary>
    private double arriveTime;

    /// <summary>
    /// Captured the first time only and restored on every reuse from the pool.
    /// </summary>
    private Vector2 initialSpriteSize;
    private Vector3 initialSpriteLocalPosition;
    private bool isCachedInitialState = false;


    private void Awake()
    {
        CacheInitialVisualState();
    }

    private IEnumerator MoveNote()
    {
        while(true)
        {
            // A note that has been deleted or judged stops moving here.
            if(isJudge) { yield break; }

            transform.position += Vector3.down * NoteManager.instance.noteSpeed * Time.deltaTime;

            // Flips once, when the note reaches the height of lane D's judge line.
            if(!isPassedPerfect && 
                transform.position.y <= JudgeManager.instance.judgePointList[(int)NoteKey.D].transform.position.y)
            {
                isPassedPerfect = true;
            }
            
            // 롱노트 연타 판정 로직
            if (noteData.noteType == NoteType.Long && isHitStart)
            {
                // 현재 시간이 마지막 틱 시간 + 1초를 넘었는가?
                if (RhythmManager.instance.currentTime >= lastTickTime + 1.0)
                {
                    // Adding exactly 1.0 keeps ticks on a one-second grid from the hit. A hit at
                    // 5.3 ticks at 6.3, 7.3 and so on. If a frame lags more than a second, one
                    // tick per frame catches up.
                    lastTickTime += 1.0; // 틱 업데이트
                    JudgeManager.instance.ProcessLongNoteTick(noteData.noteKey); // 연타 판정 실행
                }
            }

            // 노트 미스 판정
            if(RhythmManager.instance.currentTime >= arriveTime + 0.2)
            {
                // This runs for every note type, including a long note that is still held, once
                // time reaches endPerfectTime + 0.2.
                PlayerManager.instance.SetHp(RhythmDB.instance.judgeDataList[(int)JudgeType.Miss].hpChange);
                
                // 콤보 초기화
                PlayerManager.instance.characterData.Combo = 0;
                PlayerManager.instance.playerUI.SetComboTxt(PlayerManager.instance.characterData.Combo);

                // 판정 텍스트 생성 (Miss 텍스트)
                JudgeManager.instance.SpawnJudgeText(JudgeType.Miss);

                // 노트 삭제 (놓침)
                NoteManager.instance.DeleteNote(this);
            }

            // After a miss, DeleteNote has set isJudge, so the next iteration exits.
            yield return null;
        }        
    }

    public void SetUp(NoteData noteData)
    {
        this.noteData = noteData;
        
        isJudge = false;
        isHitStart = false;
        lastTickTime = 0;
        isPassedPerfect = false;

        // 풀링으로 재사용된 노트는 이전 롱노트 길이가 남아있을 수 있어 매번 초기 상태로 복원
        CacheInitialVisualState();
        // Restored before stretching, so a reused note does not keep a previous long-note length.
        ResetVisualState();

        // 노트 타입별 비주얼 설정
        SetUpNoteBlock(noteData.noteType, noteData.noteDuration);
        // The end time is used, so a long note's miss deadline counts from its end.
        arriveTime = noteData.endPerfectTime;
        StartCoroutine(MoveNote());
    }

    public void SetUpNoteBlock(NoteType noteType, int len)
    {
        if (srNoteSprite == null) return;

        // 기본 스프라이트 높이
        float spriteHeight = initialSpriteSize.y;

        // 롱노트일 경우 지속시간(len * noteSpeed)만큼 세로(Y축) 늘리기
        if (noteType == NoteType.Long)
        {
            // Extra height is duration times noteSpeed. For example, len 2 at speed 4 adds 8 units
            // to the base height.
            float extraHeight = len * NoteManager.instance.noteSpeed;
            srNoteSprite.size = new Vector2(initialSpriteSize.x, extraHeight + spriteHeight);

            Transform spriteTransform = srNoteSprite.transform;
            Vector3 localPos = initialSpriteLocalPosition;
            // For a sprite centered on its transform, moving up by half the extra (4 units in the
            // example) keeps the bottom edge in place while the note grows upward.
            localPos.y += (extraHeight * 0.5f);
            spriteTransform.localPosition = localPos;
        }
    }

    private void CacheInitialVisualState()
    {
        // Cached only once; later calls keep the first captured values.
        if (isCachedInitialState || srNoteSprite == null) return;

        initialSpriteSize = srNoteSprite.size;
        initialSpriteLocalPosition = srNoteSprite.transform.localPosition;
        isCachedInitialState = true;
    }

    private void ResetVisualState()
    {
        if (srNoteSprite == null) return;

        srNoteSprite.size = initialSpriteSize;
        srNoteSprite.transform.localPosition = initialSpriteLocalPosition;
    }
}
