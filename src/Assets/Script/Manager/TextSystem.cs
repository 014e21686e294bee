/*
 * Holds the current language and re-applies text to every registered TextInfo label when the
 * language is set.
 */
using System;
using System.Collections.Generic;

public class TextSystem : DontDestroySingleton<TextSystem>, IGameSetUp
{
    public LanguageType nowLanguageType;

    public List<TextInfo> textList = new List<TextInfo>();

    private void Awake()
    {
        base.Awake();
    }

    public void SetUp()
    {
        // SetUp re-applies the stored language, refreshing TextDB and all registered labels.
        ChageLanguage(nowLanguageType);
    }

    public void AddText(TextInfo info)
    {
        if (!textList.Contains(info))
        {
            textList.Add(info);
        }
    }

    public void ChageLanguage(LanguageType type)
    {
        nowLanguageType = type;

        // TextDB is refreshed before its table for nowLanguageType is read.
        TextDB.instance.UpdateAllTextLanguage();

        if (!TextDB.instance.uiTextDict.ContainsKey(nowLanguageType))
        {
            return;
        }

        Dictionary<string, string> uiTextDict = TextDB.instance.uiTextDict[nowLanguageType];
        // Destroyed labels compare equal to null under Unity's equality and are removed here.
        textList.RemoveAll(text => text == null); // 씬이 바뀌며 파괴된 텍스트 제외

        for (int i = 0; i < textList.Count; i++)
        {
            // Labels whose key is absent from the table keep their current text.
            if (uiTextDict.ContainsKey(textList[i].key))
            {
                textList[i].UpdateText(uiTextDict[textList[i].key]);
            }
        }
    }
}
