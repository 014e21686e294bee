/*
 * Singleton that opens and closes the nurture scene's UI and world objects, forwards stat gains to
 * GameManager, and decides whether hatching is allowed.
 */
using UnityEngine;
using DG.Tweening;

public class NurtureManager : Singleton<NurtureManager>, IGameSetUp
{
    public GameObject nurtureMainObjects;
    public NurtureMainUI nurtureMainUI;

    private void Awake()
    {
        // Forwards to the Singleton base's Awake.
        base.Awake();
    }

    public void SetUp()
    {
        // The objects are shown before the UI fills itself and places the egg.
        OpenNurture();
        nurtureMainUI.SetUp();
    }

    public void OpenMiniGamePopup(int index)
    {
        // 미니게임 팝업창을 띄우고(OpenPopup), 선택한 인덱스(index) 정보를 넘겨줍니다.
        nurtureMainUI.miniGamePopupUI.OpenPopup(index);
    }

    public void OpenNurture()
    {
        nurtureMainUI.gameObject.SetActive(true);
        nurtureMainObjects.SetActive(true);
    }

    /// <summary>
    /// Unlike OpenNurture and CloseNurture, this tolerates a missing nurtureMainObjects.
    /// </summary>
    public void SetNurtureMainObjectsVisible(bool isVisible)
    {
        if (nurtureMainObjects != null)
        {
            nurtureMainObjects.SetActive(isVisible);
        }
    }

    public void CloseNurture()
    {
        // 미니게임 창도 닫히도록 처리
        nurtureMainUI.miniGamePopupUI.ClosePopup();

        nurtureMainObjects.SetActive(false);
        nurtureMainUI.gameObject.SetActive(false);
    }

    public void AddEggStat(NurtureStatType type, int amount)
    {
        // Gains are dropped when no GameManager exists.
        if (GameManager.instance != null)
        {
            GameManager.instance.AddEggStat(type, amount);
        }
    }

    /// <summary>
    /// Returns false without a GameManager; otherwise all three conditions must hold. For example,
    /// stats totalling 5 with zero games played still return false.
    /// </summary>
    public bool CanHatch()
    {
        if (GameManager.instance == null) return false;

        PlayerData data = GameManager.instance.playerData;

        // 종합 점수(능력치 5개 합계)가 1 이상이고, 플레이한 판수도 1번 이상이어야 함
        return data.isRaisingEgg && data.TotalEggStats >= 1 && data.playedMiniGameCount >= 1;
    }
}
