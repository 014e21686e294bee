/*
 * Keeps game-wide state on one object that survives scene loads: player progress, the chosen song
 * and egg type, and the current state. Each Enter method records its choice before loading the
 * next scene, so the choice is on the kept instance when that scene starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// StartScene 부터 유지되는 게임 전체 상태
public class GameManager : DontDestroySingleton<GameManager>
{
    public PlayerData playerData = new PlayerData();
    public GameState currentState = GameState.StartScene;
    public int highestUnlockedStageIdx;
    public NurtureType nurtureType = NurtureType.None;

    [Header("Chosen Song")]
    public int nowSongIdx;
    public SongDifficulty nowSongDifficulty;

    private void Awake()
    {
        base.Awake();

        // A duplicate returns here, so the sheet data is loaded only by the kept instance.
        if (instance != this)
            return;

        // NOTE: 시트 테이블을 한 번만 불러옴 (SongDB, TextDB 는 테이블의 리스트를 직접 읽음)
        UGS.UnityGoogleSheet.LoadAllData();
    }

    public void EnterLobby()
    {
        currentState = GameState.Lobby;
        SceneManager.LoadScene("LobbyScene");
    }

    public void EnterRhythm(int songIdx, SongDifficulty difficulty)
    {
        nowSongIdx = songIdx;
        nowSongDifficulty = difficulty;
        currentState = GameState.Rhythm;
        SceneManager.LoadScene("RhythmScene");
    }

    public void EnterNurture(NurtureType type)
    {
        nurtureType = type;
        playerData.nurtureType = type;
        currentState = GameState.Nurture;
        SceneManager.LoadScene("NurtureScene");
    }

    // 능력치를 올리고 미니게임 플레이 횟수를 센다
    public void AddEggStat(NurtureStatType stat, int amount)
    {
        playerData.eggStats[(int)stat] += amount;
        playerData.playedMiniGameCount++;
    }

    public bool ConsumeCurrency(CurrencyType type, int amount)
    {
        // With 5 held, a cost of 3 leaves 2 and returns true; a cost of 6 returns false and leaves
        // 5.
        if (playerData.currencies[(int)type] < amount)
            return false;

        playerData.currencies[(int)type] -= amount;
        return true;
    }
}
