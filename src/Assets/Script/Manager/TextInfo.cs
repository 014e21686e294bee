/*
 * Sets one TextMeshProUGUI label from the current language's UI text table by key and registers it
 * with TextSystem so later language changes reach it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TextInfo : MonoBehaviour
{
    public string key;

    TextMeshProUGUI txt;

    private void Start()
    {
        txt = GetComponent<TextMeshProUGUI>();

        TextSystem.instance.AddText(this);

        // If the language table or key is missing, the label keeps its existing text.
        if(TextDB.instance.uiTextDict.ContainsKey(TextSystem.instance.nowLanguageType))
        {
            Dictionary<string, string> uiTextDict = TextDB.instance.uiTextDict[TextSystem.instance.nowLanguageType];
            string content;
            if (key != null && uiTextDict.TryGetValue(key, out content))
            {
                UpdateText(content);
            }
        }
    }

    public void UpdateText(string content)
    {
        // The component is fetched again on each call, so this works even if txt is not yet
        // assigned.
        txt = GetComponent<TextMeshProUGUI>();

        txt.text = content;
    }
}
