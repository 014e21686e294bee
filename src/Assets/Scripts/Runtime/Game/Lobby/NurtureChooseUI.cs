/*
 * Runs the lobby's egg-choice popup. OpenUI goes straight to nurture if the player is already
 * raising an egg of a known type. Otherwise it clears the choice, refreshes each slot's count and
 * shows itself. Slots call ChooseNurture. DecideNurture spends one egg of the chosen type, marks
 * an egg as being raised and starts nurture. Example: with eggCounts {0, 2, 1}, choosing the type
 * whose value is 1 lowers that count to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class NurtureChooseUI : MonoBehaviour
{
    public List<NurtureSlot> nurtureSlots;
    NurtureType nurtureType;
    
    public void SetUp()
    {
        // Clears the choice so DecideNurture does nothing until a slot is clicked again.
        nurtureType = NurtureType.None;
    }

    public void OpenUI()
    {
        if (GameManager.instance != null && GameManager.instance.playerData.isRaisingEgg && GameManager.instance.playerData.nurtureType != NurtureType.None)
        {
            LobbyManager.instance.StartNurture(GameManager.instance.playerData.nurtureType);
            return;
        }

        SetUp();

        if (nurtureSlots != null)
        {
            foreach (var slot in nurtureSlots)
            {
                if (slot != null)
                {
                    slot.SetUp();
                }
            }
        }
        
        this.gameObject.SetActive(true);
    }
    
    public void CloseUI()
    {
        this.gameObject.SetActive(false);
    }
    
    public void ChooseNurture(NurtureType nurtureType)
    {
        this.nurtureType = nurtureType;
    }

    public void DecideNurture()
    {
        // With no choice, or with no GameManager, nothing happens. The choice is not cleared after
        // a successful start.
        if (nurtureType == NurtureType.None) return;

        if (GameManager.instance != null)
        {
            int idx = (int)nurtureType;
            // eggCounts is indexed by the NurtureType value, so a type outside the array is
            // ignored without a log.
            if (idx >= 0 && idx < GameManager.instance.playerData.eggCounts.Length)
            {
                if (GameManager.instance.playerData.eggCounts[idx] > 0)
                {
                    GameManager.instance.playerData.eggCounts[idx] -= 1;
                    GameManager.instance.playerData.isRaisingEgg = true;
                    LobbyManager.instance.StartNurture(nurtureType);
                }
                else
                {
                    Debug.Log("해당 알이 부족합니다!");
                }
            }
        }
    }
}
