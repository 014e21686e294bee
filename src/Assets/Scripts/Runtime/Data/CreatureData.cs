using System;

// 부화로 태어나는 크리쳐 정보 (key: 오브젝트 풀 키)
[Serializable]
public class CreatureData
{
    public int index;
    public string key;
    public string name;
    public NurtureType nurtureType;
    public HatchRank hatchRank;
    public int newSkillPoint;
}
