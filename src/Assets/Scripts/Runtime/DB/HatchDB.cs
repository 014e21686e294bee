/*
 * Holds the three hatch tables as a scene singleton; each SetUp reloads all three from JSON
 * resources and replaces the lists, and a missing asset gives an empty list.
 */
using System.Collections.Generic;
using CAH.Data.SpreadSheets;
using Newtonsoft.Json;
using UnityEngine;

public class HatchDB : Singleton<HatchDB>, IDBSetUp
{
    public List<HatchProbData> hatchProbDataList = new List<HatchProbData>();
    public List<NormalHatchData> normalHatchDataList = new List<NormalHatchData>();
    public List<SpecialHatchData> specialHatchDataList = new List<SpecialHatchData>();

    /// <summary>
    /// Unity calls this private Awake, so it must pass to base.Awake to claim the instance.
    /// </summary>
    private void Awake()
    {
        base.Awake();
    }

    public void SetUp()
    {
        hatchProbDataList = LoadList<HatchProbData>("HatchProbData");
        normalHatchDataList = LoadList<NormalHatchData>("NormalHatchData");
        specialHatchDataList = LoadList<SpecialHatchData>("SpecialHatchData");
    }

    private static List<T> LoadList<T>(string path)
    {
        TextAsset json = Resources.Load<TextAsset>(path);
        return json != null ? JsonConvert.DeserializeObject<List<T>>(json.text) : new List<T>();
    }
}
