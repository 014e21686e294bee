using UnityEngine;

/// <summary>
/// 미니게임을 열고 닫는 책임을 맡는 매니저입니다.
/// 사용하는 인덱스(0~4)는 MiniGameType에 해당합니다.
/// Overlay 인스펙터에 추가한 프리팹을 인덱스 순서대로 배열에 연결해주세요.
/// 0: 숨 불어넣기 (입김 불기)
/// 1: 온기 나누기
/// 2: 노래 불러주기
/// 3: 이야기 들려주기
/// 4: 축복 하기
/// </summary>
public class MiniGameManager : Singleton<MiniGameManager>, IGameSetUp
{
    public MiniGameUI miniGameUI;                  // 미니게임 화면(제목, 설명, 진행 게이지) UI
    public MiniGameResultUI miniGameResultUI;      // 미니게임 결과 화면 매니저
    public GameObject[] miniGamePrefabs;           // 미니게임 프리팹을 인덱스 순서대로 입력

    private void Awake()
    {
        base.Awake();
    }

    public void SetUp() { }

    /// <summary>
    /// 실행 중인 미니게임 전체를 종료합니다.
    /// </summary>
    public void CloseAllMiniGames()
    {
        if (miniGamePrefabs == null) return;

        for (int i = 0; i < miniGamePrefabs.Length; i++)
        {
            if (miniGamePrefabs[i] != null)
                miniGamePrefabs[i].SetActive(false);
        }
    }

    /// <summary>
    /// 입력한 인덱스의 미니게임을 시작합니다.
    /// </summary>
    public void OpenMiniGame(int index)
    {
        // The result is discarded; callers that must know whether the cost was paid should call
        // TryOpenMiniGame.
        TryOpenMiniGame(index);
    }

    /// <summary>
    /// 입력한 인덱스의 미니게임을 시작합니다.
    /// 시작 시 미니게임 재화를 소모하며, 재화가 부족하면 시작하지 않습니다.
    /// </summary>
    public bool TryOpenMiniGame(int index)
    {
        // The same index selects the prefab here and the NurtureData row below, so both lists must
        // follow MiniGameType order.
        if (index < 0 || index >= miniGamePrefabs.Length)
        {
            Debug.LogError($"MiniGame prefab index out of range: {index}");
            return false;
        }

        if (NurtureDB.instance == null || GameManager.instance == null)
        {
            Debug.LogError("MiniGame start failed: required managers are missing.");
            return false;
        }

        if (index >= NurtureDB.instance.nurtureDataList.Count)
        {
            Debug.LogError($"MiniGame data index out of range: {index}");
            return false;
        }

        NurtureData nurtureData = NurtureDB.instance.nurtureDataList[index];
        // The play cost is taken before anything is opened; when currency is short nothing changes
        // and false is returned.
        if (!GameManager.instance.ConsumeCurrency(nurtureData.costType, nurtureData.playCost))
        {
            Debug.Log($"미니게임 재화가 부족합니다. 필요 재화: {nurtureData.costType} x{nurtureData.playCost}");
            return false;
        }

        // Everything else is closed first so only the chosen prefab stays active, and the nurture
        // screen is hidden.
        CloseAllMiniGames();
        NurtureManager.instance.CloseNurture();
        miniGameUI.SetUp(index);
        miniGameUI.gameObject.SetActive(true);
        miniGamePrefabs[index].SetActive(true);

        // The first matching component wins. Each game gets the shared miniGameUI before
        // StartMiniGame, because starting a game may call SetUp on it again.
        WarmthMiniGame warmthMiniGame = miniGamePrefabs[index].GetComponent<WarmthMiniGame>();
        if (warmthMiniGame != null)
        {
            warmthMiniGame.miniGameUI = miniGameUI;
            warmthMiniGame.StartMiniGame();
            return true;
        }

        SingingMiniGame singingMiniGame = miniGamePrefabs[index].GetComponent<SingingMiniGame>();
        if (singingMiniGame != null)
        {
            singingMiniGame.miniGameUI = miniGameUI;
            singingMiniGame.StartMiniGame();
            return true;
        }

        ReadingMiniGame readingMiniGame = miniGamePrefabs[index].GetComponent<ReadingMiniGame>();
        if (readingMiniGame != null)
        {
            readingMiniGame.miniGameUI = miniGameUI;
            readingMiniGame.StartMiniGame();
            return true;
        }

        BlessingMiniGame blessingMiniGame = miniGamePrefabs[index].GetComponent<BlessingMiniGame>();
        if (blessingMiniGame != null)
        {
            blessingMiniGame.miniGameUI = miniGameUI;
            blessingMiniGame.StartMiniGame();
            return true;
        }

        BreathMiniGame breathMiniGame = miniGamePrefabs[index].GetComponent<BreathMiniGame>();
        if (breathMiniGame != null)
        {
            breathMiniGame.miniGameUI = miniGameUI;
            breathMiniGame.StartMiniGame();
            return true;
        }

        Debug.LogError($"MiniGame component is missing on {miniGamePrefabs[index].name}");
        return false;
    }
}
