/*
 * Shows a confirmation popup before hatching an egg. OpenPopup shows itself, hides the nurture
 * scene's main objects, and fills five stat bars and labels from playerData.eggStats plus the egg
 * sprite for the current nurture type. Cancel hides the popup and brings the main objects back.
 * Hatch hides the popup and hands off to progressUI.StartHatching without restoring the main
 * objects.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HatchConfirmUI : MonoBehaviour
{
    [Header("Stats UI")]
    public Image[] statFills = new Image[5];
    public TextMeshProUGUI[] statTexts = new TextMeshProUGUI[5];

    public Image eggImg;

    [Header("Next UI Reference")]
    public HatchProgressUI progressUI;

    public void OpenPopup()
    {
        this.gameObject.SetActive(true);

        if (NurtureManager.instance != null)
            NurtureManager.instance.SetNurtureMainObjectsVisible(false);

        UpdateUI();
    }

    private void UpdateUI()
    {
        if (GameManager.instance == null)
            return;

        PlayerData data = GameManager.instance.playerData;

        RefreshEggImage(data.nurtureType);

        // Needs eggStats to hold at least five values. Shorter UI arrays or empty slots are
        // skipped.
        for (int i = 0; i < 5; i++)
        {
            if (statFills.Length > i && statFills[i] != null)
            {
                // Stats are scaled against 999, so 333 fills about a third of the bar.
                // Image.fillAmount clamps to 0–1, so anything above 999 shows a full bar.
                statFills[i].fillAmount = data.eggStats[i] / 999f;
            }

            if (statTexts.Length > i && statTexts[i] != null)
            {
                statTexts[i].text = data.eggStats[i].ToString();
            }
        }
    }

    private void RefreshEggImage(NurtureType nurtureType)
    {
        if (eggImg == null || NurtureDB.instance == null || NurtureDB.instance.miniGamePopUpEggSprites == null)
            return;

        int idx = (int)nurtureType;
        // The sprite array is indexed by the NurtureType value. An out-of-range type leaves the
        // image as it was, enabled or not.
        if (idx < 0 || idx >= NurtureDB.instance.miniGamePopUpEggSprites.Length)
            return;

        eggImg.enabled = true;
        eggImg.sprite = NurtureDB.instance.miniGamePopUpEggSprites[idx];
    }

    public void OnClickCancel()
    {
        this.gameObject.SetActive(false);

        if (NurtureManager.instance != null)
            NurtureManager.instance.SetNurtureMainObjectsVisible(true);
    }

    public void OnClickHatch()
    {
        this.gameObject.SetActive(false);

        if (progressUI != null)
            progressUI.StartHatching();
    }
}
