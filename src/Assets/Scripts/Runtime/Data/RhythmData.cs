using System;
using System.Collections.Generic;
using UnityEngine;

// 노트 하나의 정보 (SongDB 가 복사, 수정 후 다시 저장)
[Serializable]
public struct NoteData
{
    public NoteType noteType;
    public NoteKey noteKey;
    public int noteDuration;
    public double startTime;
    public double startPerfectTime;
    public double endPerfectTime;
}

// 곡 정보
[Serializable]
public class SongData
{
    public int index;
    public int songStartIdx;
    public string songName;
    public StageCategoryType stageCategoryType;
    public List<SongDifficulty> difficultyList = new List<SongDifficulty>();
    public List<int> bpmList = new List<int>();
}

// 판정별 시간 범위(초, 앞뒤), 점수, 체력 변화 (JudgeType 순서)
[Serializable]
public class JudgeData
{
    public double judgeTime;
    public int score;
    public int hpChange;
}

// 지역별 배경 레이어 이미지
[Serializable]
public class MapBackgroundData
{
    public StageCategoryType category;
    public List<Sprite> layerSprites = new List<Sprite>();
}
