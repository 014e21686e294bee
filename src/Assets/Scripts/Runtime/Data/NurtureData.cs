using System.Collections.Generic;

// 미니게임 하나의 보상과 비용 (MiniGameType 순서)
public class NurtureData
{
    public NurtureStatType rewardType;
    public List<int> rewardCnt = new List<int>(); // MiniGameRank 순서
    public CurrencyType costType;
    public int playCost;
    public int autoCost;
}
