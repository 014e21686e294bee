using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class CreatureDB : Singleton<CreatureDB>, IDBSetUp
{
    public List<CreatureData> creatureDataList = new List<CreatureData>();

    private void Awake()
    {
        base.Awake();
    }

    public void SetUp()
    {
        TextAsset json = Resources.Load<TextAsset>("CreatureData");
        creatureDataList = json != null ? JsonConvert.DeserializeObject<List<CreatureData>>(json.text) : new List<CreatureData>();

        // NOTE: 이름은 현재 언어의 TextDB 값으로 교체
        if (TextDB.instance != null && TextSystem.instance != null)
            TextDB.instance.UpdateAllTextLanguage();
    }
}
