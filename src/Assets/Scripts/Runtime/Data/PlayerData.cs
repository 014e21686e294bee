using System;

// 플레이어 진행 정보 (알, 능력치, 재화)
[Serializable]
public class PlayerData
{
    public bool isRaisingEgg;
    public NurtureType nurtureType = NurtureType.None;

    public int[] eggCounts = new int[5];     // NurtureType 순서
    public int[] eggStats = new int[5];      // NurtureStatType 순서
    public int[] currencies = new int[5];    // CurrencyType 순서

    public int playedMiniGameCount;

    public int TotalEggStats
    {
        get
        {
            int sum = 0;
            foreach (int stat in eggStats)
                sum += stat;
            return sum;
        }
    }
}
