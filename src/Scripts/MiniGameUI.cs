/*
 * Prepares the shared mini game screen for one mini game index: SetUp clears the progress gauges,
 * shows the blessing gauge only for index 4, swaps the background sprite and fills the title,
 * description and reward texts from NurtureDB. Mini games then fill one gauge per try through
 * SetGauge, and CloseMiniGameUI hides the blessing gauge along with the screen. The background
 * image is found by name when it is not assigned.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 미니게임 화면(배경, 제목, 설명, 보상)과 4개의 진행 게이지를 관리합니다.
/// 미니게임이 시작되면, 시작할 인덱스 번호를 받게됩니다.
/// 0: 숨 불어넣기 (입김 불기)
/// 1: 온기 나누기
/// 2: 노래 불러주기
/// 3: 이야기 들려주기
/// 4: 축복하기
/// </summary>
public class MiniGameUI : MonoBehaviour
{
    public Image backgroundImage;
    public Image[] gaugeImages;                  // 시도마다 채우는 진행 게이지(순서 중요)
    public Image blessingGaugeFull;              // 축복 게이지 전체(가득 찬 이미지)
    public TextMeshProUGUI miniGameTitleTxt;
    public TextMeshProUGUI miniGameDescTxt;
    public TextMeshProUGUI miniGameRewardInfoTxt;
    public TextMeshProUGUI miniGameRewardValueTxt;
    public Sprite[] miniGameBackgroundSprites;

    /// <summary>
    /// 시작하는 미니게임 번호에 따라 이미지, 타이틀, 문구 등을 변경해줍니다.
    /// </summary>
    public void SetUp(int index)
    {
        ResolveBackgroundImage();
        ResetGauge();
        // Index 4 is the blessing game, the only one that shows the blessing gauge; the gauge is
        // emptied on every setup.
        SetBlessingGaugeVisible(index == 4);
        ResetBlessingGauge();

        RefreshBackground((MiniGameType)index);

        // The index must be valid for nurtureDataList, and rewardCnt needs at least five entries
        // for the range text below.
        NurtureData nurtureData = NurtureDB.instance.nurtureDataList[index];

        if (miniGameTitleTxt != null)
            miniGameTitleTxt.text = GetMiniGameTitle((MiniGameType)index);
        if (miniGameDescTxt != null)
            miniGameDescTxt.text = GetMiniGameDescription((MiniGameType)index);
        if (miniGameRewardInfoTxt != null)
            miniGameRewardInfoTxt.text = GetRewardTypeText(nurtureData.rewardType);
        // The range uses the first and fifth reward counts; with 1 and 5 it reads +1~5.
        if (miniGameRewardValueTxt != null)
            miniGameRewardValueTxt.text = GetRewardValueTxt(nurtureData.rewardCnt[0], nurtureData.rewardCnt[4]);
    }

    /// <summary>
    /// Fills one gauge completely; idx must be within gaugeImages, which ReadingMiniGame checks
    /// before calling.
    /// </summary>
    public void SetGauge(int idx) { gaugeImages[idx].fillAmount = 1; }
    /// <summary>
    /// gaugeImages must be assigned and hold no null entries.
    /// </summary>
    public void ResetGauge() 
    { 
        foreach(var i in gaugeImages) { i.fillAmount = 0; }
    }

    /// <summary>
    /// 미니게임의 게이지와 보상 표기 등을 미니게임 번호에 맞게 초기화하고 UI를 활성화시킵니다.
    /// </summary>
    public void OpenMiniGameUI(int index)
    {
        SetUp(index);
        gameObject.SetActive(true);
        // Opening through this path also closes the mini game popup on the nurture main UI.
        NurtureManager.instance.nurtureMainUI.miniGamePopupUI.ClosePopup();
    }

    public void CloseMiniGameUI()
    {
        SetBlessingGaugeVisible(false);
        gameObject.SetActive(false);
    }

    public void ResetBlessingGauge()
    {
        if (blessingGaugeFull != null)
            blessingGaugeFull.fillAmount = 0f;
    }

    public void SetBlessingGaugeVisible(bool isVisible)
    {
        if (blessingGaugeFull != null)
            blessingGaugeFull.gameObject.SetActive(isVisible);
    }

    private string GetRewardValueTxt(int min, int max) { return $"+{min}~{max}"; }

    /// <summary>
    /// Looks for a direct child named Background, then anywhere in the subtree; if none is found
    /// the background stays as is.
    /// </summary>
    private void ResolveBackgroundImage()
    {
        if (backgroundImage != null)
            return;

        Transform backgroundTransform = transform.Find("Background");
        if (backgroundTransform == null)
            backgroundTransform = FindDeepChild(transform, "Background");

        if (backgroundTransform != null)
            backgroundImage = backgroundTransform.GetComponent<Image>();
    }

    /// <summary>
    /// Keeps the current sprite when the image, the sprite array or this type's entry is missing,
    /// so the array order must follow MiniGameType.
    /// </summary>
    private void RefreshBackground(MiniGameType type)
    {
        if (backgroundImage == null || miniGameBackgroundSprites == null)
            return;

        int backgroundIndex = (int)type;
        if (backgroundIndex < 0 || backgroundIndex >= miniGameBackgroundSprites.Length)
            return;

        Sprite backgroundSprite = miniGameBackgroundSprites[backgroundIndex];
        if (backgroundSprite == null)
            return;

        backgroundImage.sprite = backgroundSprite;
    }

    private string GetMiniGameTitle(MiniGameType type)
    {
        switch (type)
        {
            case MiniGameType.Breath: return "숨 불어넣기";
            case MiniGameType.Warmth: return "온기 나누기";
            case MiniGameType.Singing: return "노래 불러주기";
            case MiniGameType.Reading: return "이야기 들려주기";
            case MiniGameType.Blessing: return "축복하기";
            default: return type.ToString();
        }
    }

    private string GetMiniGameDescription(MiniGameType type)
    {
        switch (type)
        {
            case MiniGameType.Breath: return "줄어드는 원이 판정선에 닿을 때 스페이스바를 누르세요.";
            case MiniGameType.Warmth: return "스페이스바를 홀드해 온도를 올리고 목표 구간에서 놓으세요.";
            case MiniGameType.Singing: return "움직이는 노트가 판정선에 왔을 때 스페이스바를 누르세요.";
            case MiniGameType.Reading: return "보여준 리듬 패턴을 기억했다가 같은 간격으로 따라하세요.";
            case MiniGameType.Blessing: return "15초 동안 스페이스바를 연타해 축복 게이지를 채우세요.";
            default: return string.Empty;
        }
    }

    private string GetRewardTypeText(NurtureStatType rewardType)
    {
        switch (rewardType)
        {
            case NurtureStatType.Life: return "생명";
            case NurtureStatType.Passion: return "열정";
            case NurtureStatType.Emotion: return "감성";
            case NurtureStatType.Wisdom: return "지혜";
            case NurtureStatType.Blessing: return "축복";
            default: return rewardType.ToString();
        }
    }

    /// <summary>
    /// Depth-first search that checks each child before its descendants and returns the first name
    /// match.
    /// </summary>
    private static Transform FindDeepChild(Transform parent, string childName)
    {
        if (parent == null)
            return null;

        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == childName)
                return child;

            Transform nested = FindDeepChild(child, childName);
            if (nested != null)
                return nested;
        }

        return null;
    }
}
