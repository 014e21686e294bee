using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StageHitEffectData
{
    public StageCategoryType category;

    [Header("공통 타격 이펙트 (Perfect ~ Bad 공용)")]
    public GameObject hitEffect;
}

public class JudgeManager : Singleton<JudgeManager>, IGameSetUp
{
    public List<GameObject> judgePointList;
    /// <summary>
    /// Indexed by (int)JudgeType. SetUp creates five zeroed slots, so only judgments below five may
    /// be counted.
    /// </summary>
    public List<int> judgeCntList = new List<int>();

    [Header("Floating Text Effect")]
    public GameObject judgeTextPrefab;
    public GameObject characterHeadTransform;
    public GameObject judgeTxtBox;
    public float floatTextDuration = 1f;

    public List<StageHitEffectData> stageHitEffectList;
    [Header("Stage Hit Effects")]
    public float effectDestroyTime = 1f;
    public int hitEffectSortingOrder = 10; // 노트(보통 0)보다 앞에 보이도록 설정

    // 게임화면 진입
    private void Awake()
    {
        base.Awake();
    }

    public void SetUp()
    {
        judgeCntList.Clear();
        for (int i = 0; i < 5; i++)
        {
            judgeCntList.Add(0);
        }
    }

    public void SetJudgePoint()
    {

    }

    // 타격 이펙트 생성 로직
    public void SpawnHitEffect(JudgeType judge, NoteKey noteKey)
    {
        // Miss일 경우 이펙트 생성 안 함
        if (judge >= JudgeType.Miss) return; 
        
        // UI가 아니라 실제 노트 판정이 일어나는 위치를 찾아야 하므로 NoteKey 기반으로 위치 구함
        // noteKey는 0(D), 1(F), 2(J), 3(K)를 가짐
        if (noteKey == NoteKey.None) return;

        // 현재 스테이지 카테고리에 맞는 이펙트 찾기
        StageCategoryType currentCategory = RhythmManager.instance.stageCategoryType;
        StageHitEffectData targetData = null;
        
        if (stageHitEffectList != null)
        {
            foreach(var data in stageHitEffectList)
            {
                if(data.category == currentCategory)
                {
                    targetData = data;
                    break;
                }
            }
        }

        if (targetData != null && targetData.hitEffect != null)
        {
            // 해당 카테고리의 이펙트 프리팹을 가져옴
            GameObject targetEffect = targetData.hitEffect;

            // 타격 위치: 해당 키(D, F, J, K)의 판정 라인 위치
            Vector3 effectPos = judgePointList[(int)noteKey].transform.position;
            
            GameObject fxObj = Instantiate(targetEffect, effectPos, Quaternion.identity);

            // 2D 스프라이트 애니메이터/파티클 Order 설정 (노트(0)보다 앞에 나오게)
            ApplyHitEffectSorting(fxObj);

            // effectDestroyTime 뒤 파괴
            Destroy(fxObj, effectDestroyTime);
        }
    }

    /// <summary>
    /// UnTargetable skips note handling, score, HP, sound and counting. It still resets the combo
    /// below.
    /// </summary>
    public void ProcessJudgeStart(JudgeType judge, int noteIdx, NoteType noteType)
    {
        if(judge != JudgeType.UnTargetable)
        {
            #region 판정 처리
            // The key is read before DeleteNote, because the index no longer refers to this note
            // afterward.
            NoteKey noteKey = NoteManager.instance.activeNoteList[noteIdx].noteData.noteKey;

            switch (noteType)
            {
                case NoteType.Normal:
                    NoteManager.instance.activeNoteList[noteIdx].isJudge = true; // 판정 완료
                    NoteManager.instance.DeleteNote(noteIdx); // 판정 후 노트 리스트에서 삭제
                    break;
                
                case NoteType.Long:
                    // 롱노트는 누르기 판정이 나면 바로 부수지 않고 '누르고 있는 상태'로 전환
                    NoteManager.instance.activeNoteList[noteIdx].isHitStart = true;
                    NoteManager.instance.activeNoteList[noteIdx].lastTickTime = RhythmManager.instance.currentTime;
                    break;
            }

            // 데미지 수치 등은 판정 시점(시작)에만 적용
            PlayerManager.instance.SetScore(RhythmDB.instance.judgeDataList[(int)judge].score);
            PlayerManager.instance.SetHp(RhythmDB.instance.judgeDataList[(int)judge].hpChange);

            // 판정 소리 및 타격 이펙트 재생
            SoundManager.instance.SoundPlay(SoundManager.instance.noteJudge[(int)judge]);
            judgeCntList[(int)judge]++;
            SpawnHitEffect(judge, noteKey);
            #endregion
        }

        #region 콤보 관련
        // Relies on enum order. Perfect, Great and Good extend the combo, and every later type
        // resets it.
        if(judge <= JudgeType.Good)
        {
            PlayerManager.instance.characterData.AddCombo(1);
        }
        else
        {
            PlayerManager.instance.characterData.Combo = 0;
        }
        #endregion

        SpawnJudgeText(judge);

        Debug.Log($"노트 = {noteType}, 판정 = {judge}");
        Debug.Log(RhythmManager.instance.currentTime);
    }

    public void ProcessJudgeEnd(JudgeType judge, int noteIdx)
    {
        if(judge != JudgeType.UnTargetable)
        {
            #region 판정 처리
            NoteKey noteKey = NoteManager.instance.activeNoteList[noteIdx].noteData.noteKey;

            NoteManager.instance.activeNoteList[noteIdx].isJudge = true; // 판정 완료
            NoteManager.instance.DeleteNote(noteIdx); // 판정 후 노트 리스트에서 삭제
            
            // LongNote 뗐을 시 데미지 적용
            PlayerManager.instance.SetScore(RhythmDB.instance.judgeDataList[(int)judge].score);
            PlayerManager.instance.SetHp(RhythmDB.instance.judgeDataList[(int)judge].hpChange);

            judgeCntList[(int)judge]++;
            SpawnHitEffect(judge, noteKey);
            #endregion
        }

        #region 콤보 관련
        if(judge <= JudgeType.Good)
        {
            PlayerManager.instance.characterData.AddCombo(1);
        }
        else
        {
            PlayerManager.instance.characterData.Combo = 0;
            PlayerManager.instance.playerUI.SetComboTxt(PlayerManager.instance.characterData.Combo);
        }
        #endregion

        SpawnJudgeText(judge);

        Debug.Log($"판정 = {judge}");
    }

    /// <summary>
    /// Each tick counts as a full Perfect for score, HP, the Perfect count and combo. Ticks raise
    /// the Perfect count used for the egg reward.
    /// </summary>
    public void ProcessLongNoteTick(NoteKey noteKey)
    {
        // Perfect 판정을 기준으로 처리
        JudgeType tickJudge = JudgeType.Perfect;

        // 데미지 반영 (Perfect 수치만큼 회복 혹은 소모)
        PlayerManager.instance.SetScore(RhythmDB.instance.judgeDataList[(int)tickJudge].score);
        PlayerManager.instance.SetHp(RhythmDB.instance.judgeDataList[(int)tickJudge].hpChange);

        // 연출 및 카운트
        SoundManager.instance.SoundPlay(SoundManager.instance.noteJudge[(int)tickJudge]);
        judgeCntList[(int)tickJudge]++;
        SpawnHitEffect(tickJudge, noteKey);
        
        // 콤보 증가 및 텍스트 표시
        PlayerManager.instance.characterData.AddCombo(1);
        SpawnJudgeText(tickJudge);
    }


    /// <summary>
    /// Windows are checked from tightest to widest, so each judgeTime must grow from Perfect to
    /// Miss. With Perfect 0.05 and Great 0.1, a diff of -0.07 is Great. Beyond the Miss window, the
    /// result is UnTargetable.
    /// </summary>
    public JudgeType GetJudge(double timeDiff)
    {
        double absDiff = System.Math.Abs(timeDiff);

        if (absDiff <= RhythmDB.instance.judgeDataList[(int)JudgeType.Perfect].judgeTime)
        {
            return JudgeType.Perfect;
        }
        else if (absDiff <= RhythmDB.instance.judgeDataList[(int)JudgeType.Great].judgeTime)
        {
            return JudgeType.Great;
        }
        else if (absDiff <= RhythmDB.instance.judgeDataList[(int)JudgeType.Good].judgeTime)
        {
            return JudgeType.Good;
        }
        else if (absDiff <= RhythmDB.instance.judgeDataList[(int)JudgeType.Bad].judgeTime)
        {
            return JudgeType.Bad;
        }
        else if (absDiff <= RhythmDB.instance.judgeDataList[(int)JudgeType.Miss].judgeTime)
        {
            return JudgeType.Miss;
        }
        
        return JudgeType.UnTargetable;
    }

    // 노트가 키를 눌렀을 때(Start) - Normal, Long 노트 모두 이 함수 거침
    public void TryJudgeStart(double hitTime, int noteIdx)
    {
        Note note = NoteManager.instance.activeNoteList[noteIdx];
        NoteType noteType = note.noteData.noteType;
        
        // 시작 판정은 startPerfectTime을 기준
        double targetTime = note.noteData.startPerfectTime;

        // Positive means late, negative early.
        double timeDiff = hitTime - targetTime;
        JudgeType judge = GetJudge(timeDiff);

        ProcessJudgeStart(judge, noteIdx, noteType);
    }

    // 롱노트를 놓았을 때(Release)
    public void TryJudgeEnd(double hitTime, int noteIdx)
    {
        Note note = NoteManager.instance.activeNoteList[noteIdx];

        // 시작 판정에 성공하고 누르고 있는 상태일 때만 동작
        if (!note.isHitStart) return;

        // 롱노트 판정 위치는 끝나는 지점(endPerfectTime)
        double timeDiff = hitTime - note.noteData.endPerfectTime;
        JudgeType judge = GetJudge(timeDiff);
        // Any release outside the Miss window, early or late, becomes Miss, so a held long note is
        // always removed.
        if (judge == JudgeType.UnTargetable) judge = JudgeType.Miss; // 너무 일찍 떼면 미스

        ProcessJudgeEnd(judge, noteIdx);
    }

    // 판정 텍스트 생성
    public void SpawnJudgeText(JudgeType judge)
    {
        if (judgeTextPrefab != null && characterHeadTransform != null && judge != JudgeType.UnTargetable)
        {
            // 생성 위치: 캐릭터 머리 + 좌우 상하 랜덤 오프셋
            Vector3 spawnPos = characterHeadTransform.transform.position;
            spawnPos += new Vector3(
                Random.Range(-0.5f, 0.5f), 
                Random.Range(-0.2f, 0.2f), 
                0f
            );

            GameObject textObj = Instantiate(judgeTextPrefab, spawnPos, Quaternion.identity, judgeTxtBox.transform);
            // Forces unit local scale under judgeTxtBox, whatever scale the prefab has.
            textObj.transform.localScale = Vector3.one;
            
            JudgeTxt textComponent = textObj.GetComponent<JudgeTxt>();
            if (textComponent != null)
            {
                // Shows the upper-cased enum name, e.g. "PERFECT".
                textComponent.Setup(judge.ToString().ToUpper(), GetJudgeColor(judge), floatTextDuration);
            }
        }
    }

    // 판정별 색상 반환
    private Color GetJudgeColor(JudgeType judge)
    {
        switch (judge)
        {
            case JudgeType.Perfect: return Color.cyan;
            case JudgeType.Great: return Color.yellow;
            case JudgeType.Good: return Color.green;
            case JudgeType.Bad: return new Color(1f, 0.5f, 0f);
            case JudgeType.Miss: return Color.red;
            default: return Color.white;
        }
    }

    // 전체 판정 개수
    public int GetSumJudgeResult()
    {
        // Long note ticks are counted here as Perfect hits.
        int sum = 0;
        foreach (var count in judgeCntList)
        {
            sum += count;
        }
        return sum;
    }

    // 이펙트가 게임 화면 맨 앞에 보이도록 Sorting Order 조정
    private void ApplyHitEffectSorting(GameObject fxObj)
    {
        if (fxObj == null) return;
        
        // 파티클 시스템이나 SpriteRenderer 등 모든 자식에게 소팅 오더 적용
        Renderer[] renderers = fxObj.GetComponentsInChildren<Renderer>(true);
        foreach (var r in renderers)
        {
            r.sortingOrder = hitEffectSortingOrder;
        }
    }
}
