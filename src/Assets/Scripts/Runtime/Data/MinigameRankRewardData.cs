using System;

// 랭크와 그 랭크에 닿는 최소 달성률(%)
[Serializable]
public class MinigameRankRewardData
{
    public MiniGameRank rank;
    public float minPercent;
}
