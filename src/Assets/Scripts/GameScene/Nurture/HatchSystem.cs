using UnityEngine;
using CAH.Data.SpreadSheets;

public class HatchSystem : MonoBehaviour
{
    public CreatureData hatchResult;

    public void SetUp()
    {

    }

    /// <summary>
    /// Rolls a rank, then resolves it to a creature index. Special and Myth drop to lower ranks
    /// when their stat conditions fail. Only Egg and Normal outcomes increment eggCounts. The
    /// result is kept in hatchResult and is null when nothing matches.
    /// </summary>
    public CreatureData GetHatch()
    {
        HatchRank result = GetHatchRank();
        // 1. 최종적으로 등록될 크리쳐 고유 인덱스 (기본값 -1)
        int finalCreatureIdx = -1;

        // 현재 플레이어의 성장 타입을 가져옴
        NurtureType pType = GameManager.instance.playerData.nurtureType;

        // 2. 각 진화 단계별 정확한 고유 인덱스 찾기
        switch (result)
        {
            case HatchRank.Egg:
                // Egg increments eggCounts at the player's nurture type index. Normal outcomes
                // below use the chosen stat type index instead.
                GameManager.instance.playerData.eggCounts[(int)pType]++;
                finalCreatureIdx = FindCreatureIdxByRank(pType, HatchRank.Egg);
                break;

            case HatchRank.Normal:
                // 스탯 비율에 따라 어떤 계열의 일반 진화체가 나올지 결정 (Life, Passion 등)
                NurtureStatType normalStatType = GetNormalCreatureType();
                GameManager.instance.playerData.eggCounts[(int)normalStatType]++;
                finalCreatureIdx = GetNormalIdx(pType, normalStatType);
                break;

            case HatchRank.Special:
                // 특별 조건을 만족해 특별 진화체를 시도할 때
                if (CheckSpecialCondition())
                {
                    // A Special or Myth success leaves eggCounts unchanged.
                    finalCreatureIdx = GetSpecialMythIdx(pType, true);
                    Debug.Log("특별 진화체 획득 성공!");
                }
                else
                {
                    // 조건 실패 시 보정: 일반 진화체로 하향되어 결과 반환
                    Debug.Log("특별 조건 미달성: 일반 진화체로 하향됩니다.");
                    NurtureStatType fallbackStatType = GetNormalCreatureType();
                    GameManager.instance.playerData.eggCounts[(int)fallbackStatType]++;
                    finalCreatureIdx = GetNormalIdx(pType, fallbackStatType);
                }
                break;

            case HatchRank.Myth:
                // 신화 조건(특별 조건 + 최소 스탯 달성) 충족 시
                if (CheckMythCondition())
                {
                    finalCreatureIdx = GetSpecialMythIdx(pType, false); // 신화 인덱스
                    Debug.Log("신화 진화체 획득 성공!");
                }
                else if (CheckSpecialCondition())
                {
                    // 신화 최소 스탯은 못 채웠지만 특별 기준은 넘긴 경우
                    Debug.Log("신화 조건 미달성: 특별 진화체로 하향됩니다.");
                    finalCreatureIdx = GetSpecialMythIdx(pType, true); // 특별 인덱스
                }
                else
                {
                    // 둘 다 조건 미달이면 최종 일반 진화체로 하향
                    Debug.Log("신화, 특별 조건 미달성: 일반 진화체로 하향됩니다.");
                    NurtureStatType fallbackStatType = GetNormalCreatureType();
                    GameManager.instance.playerData.eggCounts[(int)fallbackStatType]++;
                    finalCreatureIdx = GetNormalIdx(pType, fallbackStatType);
                }
                break;
        }

        // 3. CreatureDB에서 최종 인덱스와 일치하는 데이터 반환
        if (finalCreatureIdx != -1 && CreatureDB.instance != null)
        {
            foreach (CreatureData data in CreatureDB.instance.creatureDataList)
            {
                if (data.index == finalCreatureIdx)
                {
                    hatchResult = data; // 글로벌 저장
                    return data;        // HatchProgressUI 반환
                }
            }
        }

        // 혹시 모를 인덱스 유실 시 주종 및 등급으로 최끝단 폴백 검색
        if (CreatureDB.instance != null)
        {
            // This matches on the rolled rank, not the downgraded one. A Myth roll that fell to
            // Normal and found no index returns the first Myth creature of this type.
            foreach (CreatureData data in CreatureDB.instance.creatureDataList)
            {
                if (data.nurtureType == pType && data.hatchRank == result)
                {
                    hatchResult = data;
                    return data;
                }
            }
        }

        // Cleared so callers never read the previous hatch after a failed lookup.
        hatchResult = null;
        return null; 
    }

    // 인덱스를 DB에서 조회하는 헬퍼 메서드들
    private int GetNormalIdx(NurtureType nType, NurtureStatType sType)
    {
        if (HatchDB.instance != null && HatchDB.instance.normalHatchDataList != null)
        {
            foreach (NormalHatchData nd in HatchDB.instance.normalHatchDataList)
            {
                if (nd.nurtureType == nType && nd.nurtureStatType == sType)
                    return nd.creatureIdx;
            }
        }
        // -1 sends GetHatch to its rank-based search.
        return -1;
    }

    private int GetSpecialMythIdx(NurtureType nType, bool isSpecial)
    {
        if (HatchDB.instance != null && HatchDB.instance.specialHatchDataList != null)
        {
            foreach (SpecialHatchData sd in HatchDB.instance.specialHatchDataList)
            {
                // The first row for this nurture type wins, and later rows with the same type are
                // ignored.
                if (sd.nurtureType == nType)
                    return isSpecial ? sd.specialIdx : sd.mythIdx;
            }
        }
        return -1;
    }

    private int FindCreatureIdxByRank(NurtureType nType, HatchRank rank)
    {
        if (CreatureDB.instance != null)
        {
            foreach (CreatureData cd in CreatureDB.instance.creatureDataList)
            {
                if (cd.nurtureType == nType && cd.hatchRank == rank)
                    return cd.index;
            }
        }
        return -1;
    }
    /// <summary>
    /// Myth needs the Special condition plus the own-type stat reaching minStat. Only the first
    /// special row for the type is read, because of the break below.
    /// </summary>
    public bool CheckMythCondition()
    {
        if (CheckSpecialCondition())
        {
            int pStat = GameManager.instance.playerData.eggStats[(int)GameManager.instance.playerData.nurtureType];
            foreach (SpecialHatchData sdata in HatchDB.instance.specialHatchDataList)
            {
                if (sdata.nurtureType == GameManager.instance.playerData.nurtureType)
                {
                    if (pStat >= sdata.minStat)
                        return true;
                    break;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// The own-type stat must be strictly higher than each of the other four. A tie fails: stats
    /// {10,10,0,0,0} with type 0 return false, and all zeros return false.
    /// </summary>
    public bool CheckSpecialCondition()
    {
        int pStat = GameManager.instance.playerData.eggStats[(int)GameManager.instance.playerData.nurtureType];

        for (int i = 0; i < 5; i++)
        {
            if (i != (int)GameManager.instance.playerData.nurtureType && GameManager.instance.playerData.eggStats[i] >= pStat)
                return false;
        }
        return true;
    }



    public int GetStatSum()
    {
        int result = 0;

        for (int i = 0; i < 5; i++)
        {
            result += GameManager.instance.playerData.eggStats[i];
        }

        return result;
    }

    /// <summary>
    /// Bands are half-open [min, max), and the first band that contains TotalEggStats is used. With
    /// no match, row 0 applies.
    /// </summary>
    public HatchRank GetHatchRank()
    {
        if (HatchDB.instance == null || HatchDB.instance.hatchProbDataList.Count == 0)
        {
            Debug.LogError("HatchDB is not assigned or prob data is empty!");
            // A missing or empty table gives Normal rather than throwing.
            return HatchRank.Normal; // 기본값 보전
        }

        HatchProbData probData = null;

        // 1. 플레이어의 Total 스탯 합계에 맞는 확률 구간 찾기
        foreach (HatchProbData data in HatchDB.instance.hatchProbDataList)
        {
            if (GameManager.instance.playerData.TotalEggStats >= data.min && GameManager.instance.playerData.TotalEggStats < data.max)
            {
                probData = data;
                break;
            }
        }

        // 맞는 구간이 없으면 0구간(기본값) 적용
        if (probData == null)
        {
            probData = HatchDB.instance.hatchProbDataList[0];
        }

        // 2. 0~99 사이의 무작위 숫자 추출 (확률 연산)
        int roll = Random.Range(0, 100);
        int accumulated = 0;

        // 3. 확률 범위 검사 (0:Egg, 1:Normal, 2:Special, 3:Myth)
        for (int i = 0; i < 4; i++)
        {
            int currentProb = probData.probs[i];

            // 확률값이 0인 경우 건너뜀
            if (currentProb == 0) continue;

            // With probs {50,30,15,5}, rolls 0-49 give Egg, 50-79 Normal, 80-94 Special and 95-99
            // Myth. If a row sums to under 100, the leftover rolls reach the Egg return at the
            // end.
            accumulated += currentProb;

            // roll 수치가 누적 확률 구간 내부에 들어오면 해당 등급 리턴
            if (roll < accumulated)
            {
                return (HatchRank)i;
            }
        }

        // 유실 방지를 위한 최하위 폴백 리턴 (0 Egg)
        return HatchRank.Egg;
    }

    /// <summary>
    /// Picks a stat type weighted by its share of the egg stats. With stats {30,10,0,60,0} and a
    /// total of 100, rolls 0-29 give Life, 30-39 Passion and 40-99 Wisdom.
    /// </summary>
    public NurtureStatType GetNormalCreatureType()
    {
        // No stats gained means TotalEggStats is 0, so stat selection stays uniform random
        if (GameManager.instance.playerData.TotalEggStats == 0)
        {
            // Uniform over the five types, 0..4.
            return (NurtureStatType)Random.Range(0, 5);
        }

        // If TotalEggStats exceeds the sum of eggStats, the extra rolls fall through to Life.
        int roll = Random.Range(0, GameManager.instance.playerData.TotalEggStats);

        int accumulated = 0;

        for (int i = 0; i < 5; i++)
        {
            int stat = GameManager.instance.playerData.eggStats[i];

            if (stat == 0)
                continue;

            accumulated += stat;

            if (roll < accumulated)
                return (NurtureStatType)i;
        }

        // Fallback if no stat range was hit
        return NurtureStatType.Life;
    }
}
