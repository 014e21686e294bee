/*
 * Holds inspector-set egg and pop-up art and a per-mini-game reward and cost list, which SetUp
 * rebuilds from the sheet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NurtureDB : Singleton<NurtureDB>, IDBSetUp
{
    [Header("Nurture Resources (NurtureType 순서)")]
    public GameObject[] eggPrefabs;
    public Sprite[] miniGamePopUpEggSprites;
    [Header("MiniGame Token (MiniGameType 순서)")]
    public Sprite[] miniGamePopUpTokenSprites;

    public List<NurtureData> nurtureDataList = new List<NurtureData>();

    private void Awake()
    {
        base.Awake();
    }

    public void SetUp()
    {
        // Cleared first so a repeated SetUp does not append twice; list index follows sheet row
        // order, and Enum.Parse throws on an unknown stat or currency name.
        nurtureDataList.Clear();

        foreach (var data in NurtureDB_Sheet.NurtureData.NurtureDataList)
        {
            nurtureDataList.Add(new NurtureData
            {
                rewardType = (NurtureStatType)Enum.Parse(typeof(NurtureStatType), data.rewardType),
                rewardCnt = new List<int>(data.rewardCntList),
                costType = (CurrencyType)Enum.Parse(typeof(CurrencyType), data.costType),
                playCost = data.playCost,
                autoCost = data.autoCost,
            });
        }
    }
}
