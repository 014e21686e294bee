/*
 * Shows score, combo and HP by handling the change events of PlayerManager's characterData.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour
{
    public TextMeshProUGUI scoreTxt;
    public TextMeshProUGUI comboTxt;
    public Image hpGauge;

    public void SetUp()
    {
        // 옵저버 패턴
        PlayerManager.instance.characterData.OnHpChanged += SetHpGauge;
        PlayerManager.instance.characterData.OnScoreChanged += SetScoreTxt;
        PlayerManager.instance.characterData.OnComboChanged += SetComboTxt;
    }

    public void SetScoreTxt(int value)
    {
        scoreTxt.text = value.ToString();
    }

    public void SetHpGauge(int value)
    {
        // The value is divided by 100, so 100 HP fills the gauge and 75 fills three quarters.
        hpGauge.fillAmount = value / 100f;
    }

    public void SetComboTxt(int value)
    {
        comboTxt.text = value.ToString();
    }

}
