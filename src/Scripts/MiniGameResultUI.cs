/*
 * Shows the outcome of a finished mini game and pays its reward: SetUp counts the per-try grades,
 * turns them into an achievement percentage through MinigameDB's judge weights, looks up the rank
 * for that percentage, fills the texts, token and egg sprite, then adds the rank's reward to the
 * egg stat through NurtureManager. Retry asks MiniGameManager to open the same mini game again,
 * which charges the play cost, and Return closes the mini game screens and goes back to the
 * nurture screen. Both buttons are wired by name in code.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameResultUI : MonoBehaviour
{
    [Header("Top")]
    public TextMeshProUGUI titleTxt;
    public TextMeshProUGUI rankTxt;
    public Image eggImg;

    [Header("Attempts")]
    public TextMeshProUGUI[] gradeTxt;

    [Header("Rank Rewards")]
    public TextMeshProUGUI[] rankRewardTxt;

    [Header("Retry Cost")]
    public Image tokenImg;
    public TextMeshProUGUI tokenTxt;

    [Header("Current Reward")]
    public TextMeshProUGUI resultInfoTxt;
    public TextMeshProUGUI resultValueTxt;

    /// <summary>
    /// Kept by SetUp so that Retry reopens the same mini game.
    /// </summary>
    private MiniGameType currentMiniGameType;

    private void Awake()
    {
        // Binding runs here and on every enable; BindButtons replaces each onClick event instead
        // of adding to it, so repeated calls leave one listener per button and drop any listeners
        // set in the inspector.
        BindButtons();
    }

    private void OnEnable()
    {
        BindButtons();
    }

    /// <summary>
    /// 미니게임 결과를 표시하고 랭크에 따른 보상을 지급합니다.
    /// </summary>
    public void SetUp(MiniGameType type, List<MiniGameGrade> grades)
    {
        currentMiniGameType = type;
        // The mini game type doubles as the index into nurtureDataList, so the list order must
        // match MiniGameType.
        NurtureData nurtureData = NurtureDB.instance.nurtureDataList[(int)type];
        MinigameDB minigameDb = MinigameDB.instance;

        Dictionary<MiniGameGrade, int> gradeCounts = CountGrades(grades);
        float achievementPercent = CalculateAchievementPercent(grades, minigameDb);
        MinigameRankRewardData rankData = minigameDb.GetRankData(achievementPercent);
        // With no rank row for the percentage, the result falls back to rank D.
        MiniGameRank rank = rankData != null ? rankData.rank : MiniGameRank.D;

        if (rankTxt != null)
            rankTxt.text = rank.ToString();
        if (titleTxt != null)
            titleTxt.text = GetMiniGameTitle(type) + " 결과";

        if (tokenImg != null && NurtureDB.instance.miniGamePopUpTokenSprites.Length > (int)type)
            tokenImg.sprite = NurtureDB.instance.miniGamePopUpTokenSprites[(int)type];
        if (tokenTxt != null)
            tokenTxt.text = $"x{nurtureData.playCost}";

        RefreshEggImage();

        if (gradeTxt != null)
        {
            // gradeTxt slots follow this order, so slot 0 shows Miss and slot 3 Perfect; a grade
            // that never occurred shows 0.
            MiniGameGrade[] judgeOrder =
            {
                MiniGameGrade.Miss,
                MiniGameGrade.Good,
                MiniGameGrade.Great,
                MiniGameGrade.Perfect
            };

            for (int i = 0; i < gradeTxt.Length && i < judgeOrder.Length; i++)
            {
                if (gradeTxt[i] == null) continue;

                gradeTxt[i].text = gradeCounts.TryGetValue(judgeOrder[i], out int count)
                    ? count.ToString()
                    : "0";
            }
        }

        // The rank enum value indexes rewardCnt directly, so rewardCnt needs one entry per rank in
        // enum order; this is the amount actually granted.
        int rankReward = nurtureData.rewardCnt[(int)rank];

        // Each text shows the reward for the rank at the same index, stopping at whichever list is
        // shorter.
        for (int i = 0; i < rankRewardTxt.Length && i < nurtureData.rewardCnt.Count; i++)
        {
            if (rankRewardTxt[i] == null) continue;

            rankRewardTxt[i].text = $"+{nurtureData.rewardCnt[i]}";
        }

        if (resultInfoTxt != null)
            resultInfoTxt.text = "달성률";
        if (resultValueTxt != null)
            resultValueTxt.text = $"{achievementPercent:F1}%";

        // The reward is granted here, so every call of SetUp adds the stat once more.
        NurtureManager.instance.AddEggStat(nurtureData.rewardType, rankReward);
        Debug.Log($"미니게임 결과 정산 완료! 랭크: {rank}, 달성률: {achievementPercent:F2}%, 보상: {nurtureData.rewardType} +{rankReward}");
    }

    private static Dictionary<MiniGameGrade, int> CountGrades(List<MiniGameGrade> grades)
    {
        // None entries are dropped, so the counts cover only judged tries.
        Dictionary<MiniGameGrade, int> gradeCounts = grades
            .Where(grade => grade != MiniGameGrade.None)
            .GroupBy(grade => grade)
            .ToDictionary(group => group.Key, group => group.Count());

        return gradeCounts;
    }

    /// <summary>
    /// Returns the weighted score of judged tries as a percent of the best possible score, rounded
    /// to one decimal and clamped to 0..100; empty input, no MinigameDB, a non-positive max weight
    /// or only None grades give 0.
    /// </summary>
    private static float CalculateAchievementPercent(List<MiniGameGrade> grades, MinigameDB minigameDb)
    {
        if (grades == null || grades.Count == 0 || minigameDb == null)
            return 0f;

        float maxWeight = minigameDb.GetMaxJudgeWeight();
        if (maxWeight <= 0f)
            return 0f;

        float weightedScore = 0f;
        int judgedTryCount = 0;

        foreach (MiniGameGrade grade in grades)
        {
            if (grade == MiniGameGrade.None)
                continue;

            weightedScore += minigameDb.GetJudgeWeight(grade);
            judgedTryCount++;
        }

        if (judgedTryCount == 0)
            return 0f;

        // With made-up weights: three judged tries at max weight 3 give maxScore 9; a weighted
        // score of 7 gives 777.8, plus 0.5 floored to 778, divided by 10 is 77.8%.
        float maxScore = judgedTryCount * maxWeight;
        return Mathf.Clamp(Mathf.FloorToInt(weightedScore / maxScore * 1000f + 0.5f) / 10f, 0f, 100f); // 표시하는 0.1% 단위로 반올림
    }

    public void OnClickRetry()
    {
        if (MiniGameManager.instance == null)
            return;

        // TryOpenMiniGame charges the play cost again; when it refuses, for example for lack of
        // currency, the result screen stays open.
        if (!MiniGameManager.instance.TryOpenMiniGame((int)currentMiniGameType))
            return;

        gameObject.SetActive(false);
    }

    public void OnClickReturn()
    {
        gameObject.SetActive(false);

        if (MiniGameManager.instance != null && MiniGameManager.instance.miniGameUI != null)
            MiniGameManager.instance.miniGameUI.CloseMiniGameUI();

        MiniGameManager.instance.CloseAllMiniGames();

        if (NurtureManager.instance != null)
        {
            NurtureManager.instance.OpenNurture();

            if (NurtureManager.instance.nurtureMainUI != null)
                NurtureManager.instance.nurtureMainUI.UpdateAllUI();
        }
    }

    private static string GetMiniGameTitle(MiniGameType type)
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

    private static string GetRewardTypeText(NurtureStatType rewardType)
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

    private void BindButtons()
    {
        // The true argument includes inactive children, so hidden buttons are still wired.
        Button[] buttons = GetComponentsInChildren<Button>(true);

        for (int i = 0; i < buttons.Length; i++)
        {
            Button button = buttons[i];
            if (button == null) continue;

            // Buttons are matched by exact GameObject name; other buttons keep their listeners.
            if (button.name == "ReTryBtn")
            {
                button.onClick = new Button.ButtonClickedEvent();
                button.onClick.AddListener(OnClickRetry);
                continue;
            }

            if (button.name == "ReturnBtn")
            {
                button.onClick = new Button.ButtonClickedEvent();
                button.onClick.AddListener(OnClickReturn);
            }
        }
    }

    private void ResolveEggImage()
    {
        if (eggImg != null)
            return;

        // 미니게임 결과 프리팹 내부에 배치한 이름 기준으로 찾음
        // inspector에서 직접 연결해도 되는 필드
        // 없으면 MiniGameResult 오브젝트 하위에서 자동 검색
        Transform eggTransform = transform.Find("EggImg");
        if (eggTransform == null)
            eggTransform = FindDeepChild(transform, "EggImg");

        if (eggTransform != null)
            eggImg = eggTransform.GetComponent<Image>();
    }

    private void RefreshEggImage()
    {
        ResolveEggImage();

        if (eggImg == null || NurtureDB.instance == null || NurtureDB.instance.miniGamePopUpEggSprites == null)
            return;

        // GameManager's nurture type is tried first and the player's saved type only when that
        // index is negative; an index outside the egg sprites leaves the image unchanged.
        int eggTypeIndex = GameManager.instance != null ? (int)GameManager.instance.nurtureType : -1;
        if (eggTypeIndex < 0 && GameManager.instance != null)
            eggTypeIndex = (int)GameManager.instance.playerData.nurtureType;

        if (eggTypeIndex < 0 || eggTypeIndex >= NurtureDB.instance.miniGamePopUpEggSprites.Length)
            return;

        eggImg.enabled = true;
        eggImg.sprite = NurtureDB.instance.miniGamePopUpEggSprites[eggTypeIndex];
    }

    /// <summary>
    /// Depth-first search that checks each child before its descendants, so the first match in
    /// hierarchy order wins.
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
