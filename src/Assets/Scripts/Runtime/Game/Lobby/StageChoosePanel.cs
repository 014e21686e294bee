using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays a category's stageList onto its buttons by position.
/// </summary>
public class StageChoosePanel : MonoBehaviour
{
    public List<StageChooseBtn> stageChooseBtnList;

    public void SetUp(StageCategoryData stageCategoryData)
    {
        for (int i = 0; i < stageChooseBtnList.Count; i++)
        {
            // 스테이지 데이터가 인스펙터에서 등록된 최대 갯수(stageList.Count)를 넘지 않았을 경우에만 업데이트
            if (stageCategoryData.stageList != null && i < stageCategoryData.stageList.Count)
            {
                stageChooseBtnList[i].gameObject.SetActive(true);
                stageChooseBtnList[i].SetUp(stageCategoryData.stageList[i]);
            }
            else
            {
                stageChooseBtnList[i].gameObject.SetActive(false);
            }
        }
    }
}
