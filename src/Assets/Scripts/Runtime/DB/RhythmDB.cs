/*
 * Rhythm settings and per-judgement data as a scene singleton, filled from the sheet by SetUp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RhythmDB : Singleton<RhythmDB>, IDBSetUp
{
    public float firstCountDown;
    public int bitWidth;
    public List<JudgeData> judgeDataList = new List<JudgeData>(); // JudgeType 순서

    [Header("Reward Sprites (RewardItemType 순서)")]
    public List<Sprite> eggSpriteList;
    public List<Sprite> flowerSpriteList;

    private void Awake()
    {
        base.Awake();
    }

    public void SetUp()
    {
        List<RhythmDB_Sheet.RhythmSetting> list = RhythmDB_Sheet.RhythmSetting.RhythmSettingList;

        judgeDataList.Clear();
        // One default entry per JudgeType, six in all, so each row lands at its enum index; a
        // judgement with no row stays zeroed, and a repeated one keeps the last row.
        for (int i = 0; i < Enum.GetValues(typeof(JudgeType)).Length; i++)
            judgeDataList.Add(new JudgeData());

        foreach (var data in list)
        {
            JudgeType judgeType = (JudgeType)Enum.Parse(typeof(JudgeType), data.judgeType);
            judgeDataList[(int)judgeType] = new JudgeData
            {
                judgeTime = data.judgeTime,
                score = data.score,
                hpChange = data.hpChange,
            };
        }

        // Beat width and first countdown come from the first row only; an empty sheet leaves them
        // unchanged.
        if (list.Count > 0)
        {
            bitWidth = list[0].bitWidth;
            firstCountDown = list[0].firstCountDown;
        }
    }
}
