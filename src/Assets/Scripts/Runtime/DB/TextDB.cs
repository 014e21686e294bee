/*
 * Loads localized UI strings and creature names from sheet lists into per-language containers.
 * Lookups then follow TextSystem.instance.nowLanguageType. SetUp runs its work once, guarded by
 * isSetUpFinish. It creates empty containers for every LanguageType, fills five languages from the
 * sheets, and, if TextSystem already exists, applies the current language to creature names at
 * once. UpdateAllTextLanguage reassigns creatureNameTexts and rewrites each CreatureDB entry's
 * name by matching its index to the sheet row order.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//갯수 한정으로 종류를 지정해서 관리해야하는 Text는 Dictionary에 Text의 종류와 값을 저장한다.
//필요할 때 Key값으로 전체 Text를 검색하여 원본 값을 반환한다.
//새로운 값이 추가되면 바로 Dictionary에 저장한다.

[System.Serializable]
public class TextData
{
    public string name;//text 이름
    public string info;//text 내용


    public TextData(string name, string info)
    {
        this.name = name;
        this.info = info;
    }
    
    public TextData()
    {
        
    }

    /// <summary>
    /// Wraps the name in a rich-text color tag, so a name "Slime" becomes
    /// &lt;color=#17CACA&gt;Slime&lt;/color&gt;.
    /// </summary>
    public string colorName
    {
        get
        {
            return "<color=#17CACA>"+name+"</color>";
        }
    }
}


/// <summary>
/// Persistent singleton; its containers are filled only by SetUp and then read by language.
/// </summary>
public class TextDB : DontDestroySingleton<TextDB>, IDBSetUp
{
    //Text객체에서 언어에 따라 다른 Text를 찾거나 현재 언어를 변경할 때 UpdateText를 실행시켜 전체 Text를 현제 언어에 맞춰 다시 불러온다.
    //Hard적인 Text는 Dictionary를 사용한다.
    public List<string> creatureNameTexts = new List<string>();
    public Dictionary<LanguageType, Dictionary<string, string>> uiTextDict = new Dictionary<LanguageType, Dictionary<string, string>>(); // UI
    private Dictionary<LanguageType, List<string>> creatureNameTextDict = new Dictionary<LanguageType, List<string>>(); // 크리쳐 이름
    public bool isSetUpFinish = false;

    public void SetUp()
    {
        if (isSetUpFinish)
            return;

        // Keys must exist first, because both fill methods skip any language that has no
        // container.
        InitDictionaryKeys();
        InitUITextDictionary();
        InitCreatureNameTextDictionary();

        isSetUpFinish = true;

        // NOTE: 이미 로드됐다면 TextSystem과 CreatureDB 초기화 다시 불러오기
        if (TextSystem.instance != null)
        {
            UpdateAllTextLanguage();
        }
    }

    public void InitDictionaryKeys()
    {
        // The loop casts 0 to Count-1 to LanguageType, so it only covers every language if the
        // enum values run from 0 with no gaps.
        for (int i = 0; i < System.Enum.GetValues(typeof(LanguageType)).Length; i++)
        {
            if (uiTextDict.ContainsKey((LanguageType)i) == false)
                uiTextDict.Add((LanguageType)i, new Dictionary<string, string>());

            if (creatureNameTextDict.ContainsKey((LanguageType)i) == false)
                creatureNameTextDict.Add((LanguageType)i, new List<string>());
        }
    }

    public void InitUITextDictionary()
    {
        for (int i = 0; i < TextDB_Sheet.UITextData.UITextDataList.Count; i++)
        {
            // Only the first row with a given key is kept in each language; later duplicates are
            // ignored. Languages other than these five keep an empty dictionary.
            if (uiTextDict.ContainsKey(LanguageType.Korean) && uiTextDict[LanguageType.Korean].ContainsKey(TextDB_Sheet.UITextData.UITextDataList[i].key) == false)
                uiTextDict[LanguageType.Korean].Add(TextDB_Sheet.UITextData.UITextDataList[i].key, TextDB_Sheet.UITextData.UITextDataList[i].contentKO);

            if (uiTextDict.ContainsKey(LanguageType.English) && uiTextDict[LanguageType.English].ContainsKey(TextDB_Sheet.UITextData.UITextDataList[i].key) == false)
                uiTextDict[LanguageType.English].Add(TextDB_Sheet.UITextData.UITextDataList[i].key, TextDB_Sheet.UITextData.UITextDataList[i].contentEN);

            if (uiTextDict.ContainsKey(LanguageType.Japan) && uiTextDict[LanguageType.Japan].ContainsKey(TextDB_Sheet.UITextData.UITextDataList[i].key) == false)
                uiTextDict[LanguageType.Japan].Add(TextDB_Sheet.UITextData.UITextDataList[i].key, TextDB_Sheet.UITextData.UITextDataList[i].contentJA);

            if (uiTextDict.ContainsKey(LanguageType.ZHCN) && uiTextDict[LanguageType.ZHCN].ContainsKey(TextDB_Sheet.UITextData.UITextDataList[i].key) == false)
                uiTextDict[LanguageType.ZHCN].Add(TextDB_Sheet.UITextData.UITextDataList[i].key, TextDB_Sheet.UITextData.UITextDataList[i].contentZHCN);

            if (uiTextDict.ContainsKey(LanguageType.ZHTW) && uiTextDict[LanguageType.ZHTW].ContainsKey(TextDB_Sheet.UITextData.UITextDataList[i].key) == false)
                uiTextDict[LanguageType.ZHTW].Add(TextDB_Sheet.UITextData.UITextDataList[i].key, TextDB_Sheet.UITextData.UITextDataList[i].contentZHTW);
        }
    }

    public void InitCreatureNameTextDictionary()
    {
        // Names are appended with no duplicate check, so list position equals sheet row position.
        // UpdateAllTextLanguage relies on this to match CreatureData.index.
        for (int i = 0; i < TextDB_Sheet.CreatureNameTextData.CreatureNameTextDataList.Count; i++)
        {
            if (creatureNameTextDict.ContainsKey(LanguageType.Korean))
                creatureNameTextDict[LanguageType.Korean].Add(TextDB_Sheet.CreatureNameTextData.CreatureNameTextDataList[i].contentKO);

            if (creatureNameTextDict.ContainsKey(LanguageType.English))
                creatureNameTextDict[LanguageType.English].Add(TextDB_Sheet.CreatureNameTextData.CreatureNameTextDataList[i].contentEN);

            if (creatureNameTextDict.ContainsKey(LanguageType.Japan))
                creatureNameTextDict[LanguageType.Japan].Add(TextDB_Sheet.CreatureNameTextData.CreatureNameTextDataList[i].contentJA);

            if (creatureNameTextDict.ContainsKey(LanguageType.ZHCN))
                creatureNameTextDict[LanguageType.ZHCN].Add(TextDB_Sheet.CreatureNameTextData.CreatureNameTextDataList[i].contentZHCN);

            if (creatureNameTextDict.ContainsKey(LanguageType.ZHTW))
                creatureNameTextDict[LanguageType.ZHTW].Add(TextDB_Sheet.CreatureNameTextData.CreatureNameTextDataList[i].contentZHTW);
        }
    }

    /// <summary>
    /// Returns an empty string, not null, for an unknown language or key. It reads
    /// TextSystem.instance, so it needs TextSystem to exist.
    /// </summary>
    public string GetUIText(string key)
    {
        // NOTE: UI Text 값 찾기 전 딕셔너리에 해당 키가 존재하는지 확인
        if (!uiTextDict.ContainsKey(TextSystem.instance.nowLanguageType)) return "";

        if (!uiTextDict[TextSystem.instance.nowLanguageType].ContainsKey(key))
        {
            return "";
        }

        return uiTextDict[TextSystem.instance.nowLanguageType][key];
    }

    // NOTE: 언어 변경될때 실행되는 함수
    public void UpdateAllTextLanguage()
    {
        // Creature 이름 Reference 갱신
        if (creatureNameTextDict.ContainsKey(TextSystem.instance.nowLanguageType))
        {
            // Assigns the same list object that the dictionary holds, not a copy, so edits through
            // creatureNameTexts change the stored names.
            creatureNameTexts = creatureNameTextDict[TextSystem.instance.nowLanguageType];

            if (CreatureDB.instance != null && CreatureDB.instance.creatureDataList != null)
            {
                foreach (CreatureData data in CreatureDB.instance.creatureDataList)
                {
                    // A creature whose index is at or past the end of the name list keeps its
                    // current name.
                    if (data.index < creatureNameTexts.Count)
                    {
                        data.name = creatureNameTexts[data.index];
                    }
                }
            }
        }
    }
}
