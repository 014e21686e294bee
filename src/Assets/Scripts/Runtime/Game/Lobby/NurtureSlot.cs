/*
 * Represents one selectable egg type. A click records this type as the pending choice on
 * LobbyManager's NurtureChooseUI. SetUp shows how many eggs of this type the player owns, read
 * from eggCounts at the type's enum value.
 */
using TMPro;
using UnityEngine;

public class NurtureSlot : MonoBehaviour
{
    public NurtureType nurtureType;
    public TextMeshProUGUI countText;

    public void OnClicked()
    {
        LobbyManager.instance.nurtureChooseUI.ChooseNurture(nurtureType);
    }

    public void SetUp()
    {
        if (GameManager.instance != null && countText != null)
        {
            int idx = (int)nurtureType;

            // If the index is out of range, the text keeps whatever it showed before.
            if (idx >= 0 && idx < GameManager.instance.playerData.eggCounts.Length)
            {
                countText.text = GameManager.instance.playerData.eggCounts[idx].ToString();
            }
        }
    }
}
