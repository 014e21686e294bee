/*
 * Shows the nurture screen for the egg being raised. It fills five stat gauges and five currency
 * labels from GameManager's player data and places the egg model chosen by the player's nurture
 * type. It also forwards the hatch and return-to-lobby buttons. SetUp refreshes the UI before
 * spawning the egg.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NurtureMainUI : MonoBehaviour
{
    [Header("Main Panels")]
    public GameObject nurtureMainPanel;

    [Header("Global UI")]
    public Button returnLobbyButton;
    public Button hatchButton;

    [Header("MiniGame Popup")]
    public MiniGamePopupUI miniGamePopupUI;

    [Header("Hatch UIs")]
    public HatchConfirmUI hatchConfirmUI;
    public GameObject nurtureEggParent;

    private GameObject currentEggObject;

    [Header("Stats UI (Life, Passion, Emotion, Wisdom, Blessing)")]
    public Image[] statFills = new Image[5];
    public TextMeshProUGUI[] statTexts = new TextMeshProUGUI[5];

    [Header("Currency UI (Blue, Red, White, Black, Yellow)")]
    public TextMeshProUGUI[] currencyTexts = new TextMeshProUGUI[5];

    public void SetUp()
    {
        UpdateAllUI();
        InstantiateEgg();
    }

    /// <summary>
    /// Replaces the previous egg model on each call. Destroy takes effect at the end of the frame,
    /// so the old and new models exist together briefly.
    /// </summary>
    private void InstantiateEgg()
    {
        // GameManager가 없거나 육아 중인 알이 없으면 실행 안 함
        if (GameManager.instance == null || !GameManager.instance.playerData.isRaisingEgg)
            return;

        // 기존에 깔려있던 이전 알 모델이 있다면 파괴
        if (currentEggObject != null)
        {
            Destroy(currentEggObject);
        }

        // 선택한 메인 재료(NurtureType)를 인덱스로 변환하여 프리팹 가져오기
        int nurtureTypeIndex = (int)GameManager.instance.playerData.nurtureType;
        // The enum value of nurtureType is the index into eggPrefabs. If the array is too short,
        // no egg is shown after the old one is destroyed.
        if (NurtureDB.instance != null && NurtureDB.instance.eggPrefabs != null && NurtureDB.instance.eggPrefabs.Length > nurtureTypeIndex)
        {
            GameObject eggPrefab = NurtureDB.instance.eggPrefabs[nurtureTypeIndex];
            if (eggPrefab != null && nurtureEggParent != null)
            {
                // 타겟 반짝반짝 알(nurtureEggParent)의 자식으로 생성
                currentEggObject = Instantiate(eggPrefab, nurtureEggParent.transform);
                // 위치와 회전, 스케일을 초기화 (localPosition)
                currentEggObject.transform.localPosition = Vector3.zero;
                currentEggObject.transform.localRotation = Quaternion.identity;
                currentEggObject.transform.localScale = Vector3.one;
            }
        }
    }

    public void UpdateAllUI()
    {
        if (GameManager.instance == null) return;

        PlayerData data = GameManager.instance.playerData;

        // The panel is hidden when no egg is being raised, and the stat labels are then left
        // unchanged.
        nurtureMainPanel.SetActive(data.isRaisingEgg);

        if (!data.isRaisingEgg) return;

        // 5가지 능력치 UI 갱신
        for (int i = 0; i < 5; i++)
        {
            // Example: a stat of 333 fills about a third of its gauge, and 999 fills it
            // completely. The loops read indices 0 to 4 of eggStats and currencies, and the UI
            // arrays are length-checked.
            if (statFills.Length > i && statFills[i] != null)
                statFills[i].fillAmount = data.eggStats[i] / 999f;

            if (statTexts.Length > i && statTexts[i] != null)
                statTexts[i].text = data.eggStats[i].ToString();
        }

        // 5가지 재화 UI 갱신
        for (int i = 0; i < 5; i++)
        {
            if (currencyTexts.Length > i && currencyTexts[i] != null)
                currencyTexts[i].text = data.currencies[i].ToString();
        }
    }

    public void OnHatchClicked()
    {
        Debug.Log("1");
        // The confirm popup opens only when NurtureManager allows hatching; otherwise the click
        // does nothing.
        if (hatchConfirmUI != null && NurtureManager.instance.CanHatch())
        {
            Debug.Log("2");
            hatchConfirmUI.OpenPopup();
        }
    }

    public void OnReturnLobbyClicked()
    {
        // Does nothing when no GameManager exists.
        if (GameManager.instance != null)
            GameManager.instance.EnterLobby();
    }
}
