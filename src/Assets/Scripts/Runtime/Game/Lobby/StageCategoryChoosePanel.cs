using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Refreshes every category button, recomputing each lock state from the button's own
/// stageCategoryData; null slots are skipped.
/// </summary>
public class StageCategoryChoosePanel : MonoBehaviour
{
    public List<StageCategoryData> stageCategoryDataList;
    public List<StageCategoryChooseBtn> stageCategoryChooseBtnList;
    
    public void SetUp()
    {
        for (int i = 0; i < stageCategoryChooseBtnList.Count; i++)
        {
            if (stageCategoryChooseBtnList[i] != null)
            {
                stageCategoryChooseBtnList[i].SetUp(stageCategoryChooseBtnList[i].stageCategoryData);
            }
        }
    }
}
