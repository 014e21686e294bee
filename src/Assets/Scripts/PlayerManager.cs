/*
 * Singleton that owns the character data and the player UI, forwards setup to both, and applies
 * score and HP changes.
 */
using DG.Tweening;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class PlayerManager : Singleton<PlayerManager>, IGameSetUp
{
    // Data
    public CharacterData characterData;

    // UI
    public PlayerUI playerUI;

    private void Awake()
    {
        base.Awake();
    }

    public void SetUp()
    {
        if(playerUI != null)
        {
            // The UI is set up first, so its handlers are subscribed to characterData before
            // characterData.SetUp runs.
            playerUI.SetUp();
        }

        if(characterData != null)
        {
            characterData.SetUp();
        }
    }

    public void SetScore(int value)
    {
        // The value is added, so a negative value lowers the score.
        this.characterData.Score += value;
    }

    public void SetHp(int value)
    {
        this.characterData.Hp += value;

        if(this.characterData.Hp <= 0)
        {
            // At zero HP or below, this sets the same finish flag that NoteManager sets when all
            // lanes are done.
            RhythmManager.instance.isRhythmFinish = true;
        }
    }
}
