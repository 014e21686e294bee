/*
 * Holds mini-game grading as a scene singleton: grade weights read from the sheet on SetUp, and
 * rank thresholds set in the field initializer, which GetRankData searches by percent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MinigameDB : Singleton<MinigameDB>, IDBSetUp
{
    [Header("Rank (최소 달성률 %)")]
    public List<MinigameRankRewardData> rankRewardDataList = new List<MinigameRankRewardData>
    {
        new MinigameRankRewardData { rank = MiniGameRank.D, minPercent = 0f },
        new MinigameRankRewardData { rank = MiniGameRank.C, minPercent = 40f },
        new MinigameRankRewardData { rank = MiniGameRank.B, minPercent = 60f },
        new MinigameRankRewardData { rank = MiniGameRank.A, minPercent = 80f },
        new MinigameRankRewardData { rank = MiniGameRank.S, minPercent = 95f },
    };

    private Dictionary<MiniGameGrade, float> judgeWeightDict = new Dictionary<MiniGameGrade, float>();

    private void Awake()
    {
        base.Awake();
    }

    public void SetUp()
    {
        judgeWeightDict.Clear();

        foreach (var data in MinigameDB_Sheet.MinigameData.MinigameDataList)
        {
            // Enum.Parse throws on a grade name that is not a MiniGameGrade; a repeated grade
            // keeps the last row's weight.
            judgeWeightDict[(MiniGameGrade)Enum.Parse(typeof(MiniGameGrade), data.grade)] = data.weight;
        }
    }

    public float GetJudgeWeight(MiniGameGrade grade)
    {
        return judgeWeightDict.TryGetValue(grade, out float weight) ? weight : 0f;
    }

    public float GetMaxJudgeWeight()
    {
        float max = 0f;
        foreach (float weight in judgeWeightDict.Values)
            max = Mathf.Max(max, weight);
        return max;
    }

    // 달성률이 닿는 가장 높은 랭크
    public MinigameRankRewardData GetRankData(float percent)
    {
        MinigameRankRewardData result = null;
        foreach (var data in rankRewardDataList)
        {
            // List order does not matter: 72 passes D, C and B, and B has the highest threshold,
            // so B wins; a tie goes to the later entry, and a percent below every threshold
            // returns null.
            if (percent >= data.minPercent && (result == null || data.minPercent >= result.minPercent))
                result = data;
        }
        return result;
    }
}
