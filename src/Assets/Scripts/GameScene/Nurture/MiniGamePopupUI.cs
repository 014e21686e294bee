/*
 * Drives the popup for one nurture mini game. OpenPopup stores the chosen index, casts it to
 * MiniGameType and uses that to read titles, token icons, reward ranges and costs for both play
 * and skip from NurtureDB. The index stays stored until ClosePopup resets it to -1. The play
 * button is bound by name on Awake and on each OnEnable, and it passes that index to
 * MiniGameManager through StartSelectedMiniGame.
 */
using CAH.Data.SpreadSheets;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MiniGamePopupUI : MonoBehaviour
{
    public Image eggImg;
    public TextMeshProUGUI titleTxt;

    [Header("Start Game")]
    public Image playCostIcon;
    public TextMeshProUGUI playRewardInfoText;
    public TextMeshProUGUI playRewardValueText;
    public TextMeshProUGUI startGameCostText;

    [Header("Skip Game")]
    public Image skipCostIcon;
    public TextMeshProUGUI skipRewardInfoText;
    public TextMeshProUGUI skipRewardValueText;
    public TextMeshProUGUI skipGameCostText;

    [Header("MiniGames")]
    public GameObject[] miniGamePrefabs;

    /// <summary>
    /// -1 means nothing is selected, and StartSelectedMiniGame refuses to run while this holds -1.
    /// </summary>
    int currentSelectedActionIndex = -1;

    void Awake()
    {
        BindButtons();
    }

    /// <summary>
    /// Binding again on each enable does not stack listeners, because BindButtons replaces the
    /// click event instead of adding to it.
    /// </summary>
    void OnEnable()
    {
        BindButtons();
    }

    public void SetUp(MiniGameType miniGameType)
    {
        if (titleTxt != null)
            titleTxt.text = GetMiniGameTitle(miniGameType);

        // Apart from titleTxt and eggImg, nothing used here is null-checked, so NurtureDB and
        // every text and icon reference must be set. The mini game type indexes the token sprites
        // and nurtureDataList directly.
        playCostIcon.sprite = NurtureDB.instance.miniGamePopUpTokenSprites[(int)miniGameType];
        skipCostIcon.sprite = NurtureDB.instance.miniGamePopUpTokenSprites[(int)miniGameType];

        string rewardType = GetRewardTypeText(NurtureDB.instance.nurtureDataList[(int)miniGameType].rewardType);
        playRewardInfoText.text = rewardType;
        skipRewardInfoText.text = rewardType;

        // Play shows rewardCnt[0] to rewardCnt[4] and skip shows rewardCnt[0] to rewardCnt[2].
        // With rewardCnt {1, 2, 3, 4, 5}, play reads +1~5 and skip reads +1~3, so rewardCnt needs
        // at least five entries.
        playRewardValueText.text = GetRewardValueTxt(NurtureDB.instance.nurtureDataList[(int)miniGameType].rewardCnt[0], NurtureDB.instance.nurtureDataList[(int)miniGameType].rewardCnt[4]);
        skipRewardValueText.text = GetRewardValueTxt(NurtureDB.instance.nurtureDataList[(int)miniGameType].rewardCnt[0], NurtureDB.instance.nurtureDataList[(int)miniGameType].rewardCnt[2]);

        startGameCostText.text = NurtureDB.instance.nurtureDataList[(int)miniGameType].playCost.ToString();
        skipGameCostText.text = NurtureDB.instance.nurtureDataList[(int)miniGameType].autoCost.ToString();

        if (GameManager.instance != null && eggImg != null)
        {
            // The egg sprite is chosen by GameManager's nurtureType, and an out-of-range value
            // leaves the sprite unchanged.
            int nurtureType = (int)GameManager.instance.nurtureType;
            if (nurtureType >= 0 && nurtureType < NurtureDB.instance.miniGamePopUpEggSprites.Length)
            {
                eggImg.sprite = NurtureDB.instance.miniGamePopUpEggSprites[nurtureType];
            }
        }
    }

    public string GetRewardValueTxt(int min, int max)
    {
        // For example, min 2 and max 6 give +2~6.
        return string.Format("+{0}~{1}", min, max);
    }

    static string GetMiniGameTitle(MiniGameType type)
    {
        switch (type)
        {
            case MiniGameType.Breath:
                return "숨 불어넣기";
            case MiniGameType.Warmth:
                return "온도 조절";
            case MiniGameType.Singing:
                return "악기 연주";
            case MiniGameType.Reading:
                return "책 읽기";
            case MiniGameType.Blessing:
                return "축복하기";
            default:
                // Unmapped values fall back to the enum name.
                return type.ToString();
        }
    }

    static string GetRewardTypeText(NurtureStatType rewardType)
    {
        switch (rewardType)
        {
            case NurtureStatType.Life:
                return "생명";
            case NurtureStatType.Passion:
                return "열정";
            case NurtureStatType.Emotion:
                return "감성";
            case NurtureStatType.Wisdom:
                return "지혜";
            case NurtureStatType.Blessing:
                return "축복";
            default:
                return rewardType.ToString();
        }
    }

    public void OpenPopup(int index)
    {
        gameObject.SetActive(true);
        // The raw index is kept for MiniGameManager and is also cast to MiniGameType here, so both
        // must order the games the same way for the popup to describe the game it starts.
        currentSelectedActionIndex = index;

        MiniGameType type = (MiniGameType)index;
        SetUp(type); // 파라미터로 받은 종류를 넘겨 화면 갱신
    }

    public void ClosePopup()
    {
        gameObject.SetActive(false);
        currentSelectedActionIndex = -1;
    }

    public void StartSelectedMiniGame()
    {
        if (currentSelectedActionIndex < 0)
        {
            Debug.LogError("No mini game is currently selected.");
            return;
        }

        // MiniGameManager 싱글톤 확인
        if (MiniGameManager.instance == null)
        {
            Debug.LogError("MiniGameManager is missing.");
            return;
        }

        // 인자로 아까 선택해두었던 currentSelectedActionIndex 변수를 넘겨주어 정확한 미니게임 실행
        MiniGameManager.instance.TryOpenMiniGame(currentSelectedActionIndex);
    }

    private void BindButtons()
    {
        // Inactive children are included, so the button is bound even while it is hidden.
        Button[] buttons = GetComponentsInChildren<Button>(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            Button button = buttons[i];
            if (button == null)
                continue;

            // Only the button named MiniGamePlayPanel is rebound; all other buttons keep their
            // existing listeners.
            if (button.name == "MiniGamePlayPanel")
            {
                // A fresh event drops any listeners set in the inspector or by earlier binding, so
                // StartSelectedMiniGame is attached exactly once.
                button.onClick = new Button.ButtonClickedEvent();
                button.onClick.AddListener(StartSelectedMiniGame);
            }
        }
    }
}
