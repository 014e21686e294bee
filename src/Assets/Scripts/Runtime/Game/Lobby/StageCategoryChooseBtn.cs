/*
 * Defines stage categories in the inspector and a button that unlocks by progress. A category is
 * unlocked when its enum value is 0 or at most GameManager.instance.highestUnlockedStageIdx. For
 * example, with 2, categories 0, 1 and 2 are open and 3 is locked. The lock state's int value
 * picks the button and lock sprites. Clicking an open category starts the first stage in its list
 * directly through LobbyManager.ChangeStage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
[System.Serializable]
public class StageCategoryData
{
    public StageCategoryType stageCategoryType;
    public string categoryName;
    public bool isOpened;
    public List<StageData> stageList; // 인스펙터에서 스테이지 정보를 직접 등록하도록 리스트 유지
    public StageChoosePanel linkedStagePanel; // 해당 카테고리에서 사용할 패널
}
public class StageCategoryChooseBtn : MonoBehaviour
{
    public StageCategoryData stageCategoryData;

    public Image btnImg;
    public Image lockImg;

    [Header("Sprites for Lock Type (0: Unlocked, 1: Locked)")]
    public Sprite[] btnSprites;
    public Sprite[] lockSprites;

    public StageLockType lockType = StageLockType.Locked;
    /// <summary>
    /// Runs SetUp with the inspector data. StageCategoryChoosePanel.SetUp may run it again, which
    /// only recomputes the same state.
    /// </summary>
    public void Start()
    {
        if (stageCategoryData != null)
            SetUp(stageCategoryData);
    }

    public void SetUp(StageCategoryData stageCategoryData)
    {
        this.stageCategoryData = stageCategoryData;

        int category = (int)stageCategoryData.stageCategoryType;
        // This needs GameManager.instance to exist when SetUp runs.
        if (category == 0 || category <= GameManager.instance.highestUnlockedStageIdx)
            this.lockType = StageLockType.Unlocked;
        else
            this.lockType = StageLockType.Locked;

        UpdateSprites();
    }

    private void UpdateSprites()
    {
        // The enum value is used directly as an array index, so the sprite arrays must follow the
        // enum's order.
        int index = (int)this.lockType;

        // NOTE: btn 상태에 따른 스프라이트 대체
        if (btnSprites != null && btnSprites.Length > index)
        {
            btnImg.sprite = btnSprites[index];
        }

        // NOTE: lockImg 상태에 따른 스프라이트 대체
        if (lockSprites != null && lockSprites.Length > index)
        {
            lockImg.sprite = lockSprites[index];
        }
    }

    public void StageCategoryChooseBtnClick()
    {
        if (this.lockType == StageLockType.Locked)
        {
            Debug.Log($"잠긴 스테이지입니다. (분류: {stageCategoryData?.stageCategoryType})");
            return;
        }

        // Only stageList[0] is used here; the other stages are reached through the stage panel.
        if (this.stageCategoryData != null && this.stageCategoryData.stageList != null && this.stageCategoryData.stageList.Count > 0)
        {
            LobbyManager.instance.ChangeStage(stageCategoryData.stageList[0]);
        }
        else
        {
            Debug.LogError("스테이지 정보 누락! 인스펙터의 StageList 배열에 데이터를 하나 이상 추가해주세요.");
        }
    }
}
