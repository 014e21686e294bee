using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared flow for try-based minigames. A subclass sets gameCoroutine in OnGameStart and calls
/// CompleteTry once per judged try.
/// </summary>
public abstract class MiniGameBase : MonoBehaviour 
{
    [Header("Common")]
    public MiniGameType miniGameType;
    public MiniGameUI miniGameUI;

    protected int currentTryCount; // 현재 진행 중인 시도 횟수
    protected bool isPlaying; // 미니게임 진행 상태
    protected readonly List<MiniGameGrade> gradeHistory = new List<MiniGameGrade>();
    protected Coroutine gameCoroutine; // 게임 루프를 실행하는 코루틴

    public int targetTryCount = 4; // 미니게임이 성공적으로 완료되려면 필요한 횟수
    public float resultDelay = 2f; // ShowResultUI 지연 시간

    // 하위 클래스에서 게임 코루틴만 시작하면 마무리 작업과 미니게임 횟수 충족 처리는
    // 자동으로 처리 됩니다. StartMiniGame에서 호출됨
    protected abstract void OnGameStart();

    // miniGameUI를 설정하고 게이지를 초기화합니다.
    // StopRunningCoroutine 함수로 이전에 실행 중이던 코루틴이 있다면 중단하고, OnGameStart 함수를 호출하여 최종적으로 미니게임을 시작해요.
    public virtual void StartMiniGame()
    {
        if (miniGameUI != null)
        {
            miniGameUI.SetUp((int)miniGameType);
            miniGameUI.ResetGauge();
        }

        currentTryCount = 0;
        gradeHistory.Clear();
        isPlaying = true;

        StopRunningCoroutine();
        // Must come after StopRunningCoroutine, or the coroutine the subclass stores here would be
        // stopped at once.
        OnGameStart();
    }

    // 다음 시도가 있을 때 상태 초기화가 필요하면 여기서 처리
    protected virtual void OnPrepareNextTry()
    {
    }

    // 게임이 끝났을 때 오브젝트 정리와 같은 마무리 작업이 필요하면 여기서 처리
    protected virtual void OnGameEnded()
    {
    }

    // 판정 결과를 기록하고 다음 시도 또는 게임 종료를 공통 처리하는 함수
    protected void CompleteTry(MiniGameGrade grade)
    {
        Debug.Log($"{miniGameType} 판정 결과: {grade}");
        gradeHistory.Add(grade);
        if (miniGameUI != null && currentTryCount < miniGameUI.gaugeImages.Length)
        {
            miniGameUI.SetGauge(currentTryCount);
        }

        currentTryCount++;

        if (currentTryCount >= targetTryCount)
        {
            GameOver(true);
            return;
        }

        // Only reached when more tries remain. The final try goes to GameOver without
        // OnPrepareNextTry.
        OnPrepareNextTry();
    }

    // StopCoroutine처럼 작동하나 gameCoroutine가 비어있지 않을 때만 실행되어 불필요한 호출을 방지해요
    protected void StopRunningCoroutine()
    {
        if (gameCoroutine == null)
        {
            return;
        }

        StopCoroutine(gameCoroutine);
        gameCoroutine = null;
    }

    // 실행 중인 코루틴을 종료하고 OnGameEnded를 호출함
    // isCompleted가 true면 결과 UI를 지연 표시하고, false면 미니게임 UI를 닫은 뒤 미니 게임 게임오브젝트를 비활성화 함
    protected void GameOver(bool isCompleted)
    {
        isPlaying = false;
        StopRunningCoroutine();
        // Runs before the result delay, so objects are cleaned up while the result is still
        // pending. The object stays active until ShowResultDelay ends.
        OnGameEnded();

        if (isCompleted)
        {
            StartCoroutine(ShowResultDelay());
            return;
        }

        if (miniGameUI != null)
        {
            miniGameUI.CloseMiniGameUI();
        }

        gameObject.SetActive(false);
    }
    
    // resultDelay만큼 기다린 뒤 MiniGameResultUI의 GameObject를 활성화하고
    // 미니게임 종류와 판정 기록으로 SetUp 함수를 호출
    // 그리고 미니게임 UI를 닫고 미니게임 오브젝트를 비활성화
    protected virtual IEnumerator ShowResultDelay()
    {
        yield return new WaitForSeconds(resultDelay);

        if (MiniGameManager.instance.miniGameResultUI != null)
        {
            MiniGameManager.instance.miniGameResultUI.gameObject.SetActive(true);
            MiniGameManager.instance.miniGameResultUI.SetUp(miniGameType, gradeHistory);
        }

        if (miniGameUI != null)
        {
            miniGameUI.CloseMiniGameUI();
        }

        gameObject.SetActive(false);
    }
}
