/*
 * Keeps the creature list as a scene singleton; SetUp replaces it with the CreatureData JSON from
 * Resources, or with an empty list when that asset is absent.
 */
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
    }
}
