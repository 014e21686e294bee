using System;
using System.Collections.Generic;

namespace CAH.Data.SpreadSheets
{
    // 능력치 합계 구간 [min, max) 별 부화 확률 (Egg, Normal, Special, Myth 퍼센트)
    [Serializable]
    public class HatchProbData
    {
        public int min;
        public int max;
        public List<int> probs = new List<int>();
    }

    // 알 종류와 능력치 계열별 일반 진화체 인덱스
    [Serializable]
    public class NormalHatchData
    {
        public NurtureType nurtureType;
        public NurtureStatType nurtureStatType;
        public int creatureIdx;
    }

    // 알 종류별 특별, 신화 진화체 인덱스와 신화 최소 능력치
    [Serializable]
    public class SpecialHatchData
    {
        public NurtureType nurtureType;
        public int specialIdx;
        public int mythIdx;
        public int minStat;
    }
}
