/*
 * Runs a rhythm-memory mini game: each try flashes a random pattern of short and long beats, then
 * records the player's Space presses as intervals and grades how closely they repeat the beat
 * spacing. Each try's grade is stored and fills one progress gauge, and after targetTryCount tries
 * the game stops and, after resultDelay, opens the result screen with the grade history.
 * StartMiniGame begins a run, resetting the screen, the count and the history first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReadingMiniGame : MonoBehaviour
{
    [Header("Common")]
    public MiniGameType miniGameType;
    public MiniGameUI miniGameUI;

    [Header("Visuals")]
    public GameObject promptIndicator;
    public GameObject inputIndicator;

    public int targetTryCount = 4;
    public float resultDelay = 2f;               // 결과창 표시까지 대기 시간

    [Header("Settings")]
    public float shortBeat = 0.35f;
    public float longBeat = 0.7f;
    public float flashDuration = 0.18f;
    public float inputGraceTime = 1.0f;
    public float perfectTolerance = 0.12f;
    public float greatTolerance = 0.22f;
    public float goodTolerance = 0.35f;
    public int beatsPerPattern = 4;

    private int currentTryCount = 0;
    private bool isPlaying = false;
    private Coroutine gameCoroutine;
    private readonly List<MiniGameGrade> gradeHistory = new List<MiniGameGrade>();

    public void StartMiniGame()
    {
        if (miniGameUI != null)
        {
            miniGameUI.SetUp((int)miniGameType);
            miniGameUI.ResetGauge();
        }

        currentTryCount = 0;
        gradeHistory.Clear();
        isPlaying = true;

        // StopAllCoroutines also ends any pending indicator hide from the previous run.
        if (gameCoroutine != null)
            StopAllCoroutines();

        gameCoroutine = StartCoroutine(GameRoutine());
    }

    private IEnumerator GameRoutine()
    {
        // Each pass is one try: show the pattern, pause, read input, record the grade, pause;
        // GameOver, reached from OnTryComplete, clears isPlaying and stops this coroutine.
        while (isPlaying)
        {
            List<float> pattern = GeneratePattern();
            yield return StartCoroutine(PlayPattern(pattern));
            yield return new WaitForSeconds(0.35f);

            // Stays Miss unless the reading coroutine reports a grade through the callback.
            MiniGameGrade result = MiniGameGrade.Miss;
            yield return StartCoroutine(ReadPlayerPattern(pattern, grade => result = grade));

            OnTryComplete(result);
            yield return new WaitForSeconds(0.35f);
        }
    }

    private List<float> GeneratePattern()
    {
        List<float> pattern = new List<float>(beatsPerPattern);

        for (int i = 0; i < beatsPerPattern; i++)
        {
            // Short and long beats have equal chance; each value is the gap until the next beat.
            pattern.Add(UnityEngine.Random.value > 0.5f ? shortBeat : longBeat);
        }

        return pattern;
    }

    private IEnumerator PlayPattern(List<float> pattern)
    {
        SetIndicator(promptIndicator, false);

        for (int i = 0; i < pattern.Count; i++)
        {
            SetIndicator(promptIndicator, true);
            yield return new WaitForSeconds(flashDuration);
            SetIndicator(promptIndicator, false);
            // The indicator is on for flashDuration and off for the rest, so flashes start
            // pattern[i] apart; with 0.35 and 0.18 it is dark for 0.17 seconds.
            yield return new WaitForSeconds(pattern[i] - flashDuration);
        }
    }

    private IEnumerator ReadPlayerPattern(List<float> pattern, Action<MiniGameGrade> onComplete)
    {
        List<float> playerInputs = new List<float>(pattern.Count);
        float elapsed = 0f;
        float lastPressTime = 0f;
        bool hasFirstInput = false;
        // Total pattern length plus grace; beats 0.35, 0.7, 0.35, 0.7 allow 3.1 seconds, counted
        // from when reading starts, not from the first press.
        float maxDuration = GetPatternDuration(pattern) + inputGraceTime;

        SetIndicator(inputIndicator, false);

        // Stops after as many presses as beats or when time runs out; fewer presses make the try a
        // Miss.
        while (elapsed < maxDuration && playerInputs.Count < pattern.Count)
        {
            elapsed += Time.deltaTime;

            if (Input.GetKeyDown(KeyCode.Space))
            {
                SetIndicator(inputIndicator, true);
                StartCoroutine(HideIndicatorAfterDelay(inputIndicator, flashDuration));

                if (!hasFirstInput)
                {
                    // 첫 입력은 시작 시점 기준 0으로 기록해
                    // 패턴 간 간격 비교에 바로 사용할 수 있게 만든다.
                    playerInputs.Add(0f);
                    hasFirstInput = true;
                }
                else
                {
                    // Entry i is the gap between presses i-1 and i.
                    playerInputs.Add(elapsed - lastPressTime);
                }

                lastPressTime = elapsed;
            }

            yield return null;
        }

        onComplete?.Invoke(JudgePattern(pattern, playerInputs));
    }

    private IEnumerator HideIndicatorAfterDelay(GameObject indicator, float delay)
    {
        yield return new WaitForSeconds(delay);
        SetIndicator(indicator, false);
    }

    private MiniGameGrade JudgePattern(List<float> pattern, List<float> playerInputs)
    {
        if (playerInputs.Count != pattern.Count)
            return MiniGameGrade.Miss;

        int perfectCount = 0;
        int greatCount = 0;
        int goodCount = 0;

        // 첫 비트는 시작 기준 역할이므로 판정에서 제외
        for (int i = 1; i < pattern.Count; i++)
        {
            // The gap after beat i-1 is compared with the gap before press i; expected 0.35
            // against actual 0.50 differs by 0.15, a Great with default tolerances.
            float expected = pattern[i - 1];
            float actual = playerInputs[i];
            float diff = Mathf.Abs(expected - actual);

            if (diff <= perfectTolerance)
                perfectCount++;
            else if (diff <= greatTolerance)
                greatCount++;
            else if (diff <= goodTolerance)
                goodCount++;
        }

        // With four beats three gaps are judged: Perfect needs all three within perfectTolerance,
        // Great all within greatTolerance, Good at least two within goodTolerance.
        int judgedPatternCount = pattern.Count - 1;

        if (perfectCount == judgedPatternCount)
            return MiniGameGrade.Perfect;

        if (perfectCount + greatCount == judgedPatternCount)
            return MiniGameGrade.Great;

        if (perfectCount + greatCount + goodCount >= Mathf.Max(1, judgedPatternCount - 1))
            return MiniGameGrade.Good;

        return MiniGameGrade.Miss;
    }

    private float GetPatternDuration(List<float> pattern)
    {
        float total = 0f;

        for (int i = 0; i < pattern.Count; i++)
        {
            total += pattern[i];
        }

        return total;
    }

    private void SetIndicator(GameObject indicator, bool isActive)
    {
        if (indicator != null)
            indicator.SetActive(isActive);
    }

    private void OnTryComplete(MiniGameGrade grade)
    {
        MiniGameJudgeFeedback.ShowJudge(grade, transform);
        gradeHistory.Add(grade);

        // Tries beyond the gauge count still count but fill no gauge.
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
    }

    private void GameOver(bool isCompleted)
    {
        isPlaying = false;

        if (gameCoroutine != null)
        {
            StopCoroutine(gameCoroutine);
            gameCoroutine = null;
        }

        SetIndicator(promptIndicator, false);
        SetIndicator(inputIndicator, false);

        if (isCompleted)
        {
            StartCoroutine(ShowResultDelay());
        }
        else
        {
            if (miniGameUI != null)
                miniGameUI.CloseMiniGameUI();

            gameObject.SetActive(false);
        }
    }

    private IEnumerator ShowResultDelay()
    {
        yield return new WaitForSeconds(resultDelay);

        if (MiniGameManager.instance.miniGameResultUI != null)
        {
            // The result UI is activated before SetUp, which grants the reward.
            MiniGameManager.instance.miniGameResultUI.gameObject.SetActive(true);
            MiniGameManager.instance.miniGameResultUI.SetUp(miniGameType, gradeHistory);
        }

        if (miniGameUI != null)
            miniGameUI.CloseMiniGameUI();

        gameObject.SetActive(false);
    }
}
