/*
 * Runs a timing minigame: after a short wait, a circle shrinks from startScale at a random speed,
 * and the player presses Space as it passes target rings. A press compares the circle's rendered
 * width with the perfect ring's width, using the great and good rings' distances from it as
 * thresholds. A circle that shrinks below minScale without a press is graded Miss. Each result
 * shows floating text, is added to the history and fills one UI gauge slot. After targetTryCount
 * results, the circle is hidden, and two seconds later the result UI receives the history.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreathMiniGame : MonoBehaviour
{
    [Header("UI Reference")]
    public MiniGameUI miniGameUI;

    [Header("Circle Objects")]
    public Transform goodCircle;
    public Transform greatCircle;
    public Transform perfectCircle;
    public Transform shrinkingCircle;

    [Header("Game Settings")]
    public int targetTryCount = 4;
    /// <summary>
    /// Measured in scale units per second, this is the lower bound of each circle's random speed.
    /// </summary>
    public float shrinkSpeed = 1f; // 원이 줄어드는 기본 속도
    public float maxShrinkSpeedMultiplier = 5f; // 최대 속도 배율
    public float startScale = 1.15f; // 원 출발 크기
    /// <summary>
    /// A scale below this, once shrinking has begun, ends the try as a Miss.
    /// </summary>
    public float minScale = 0.2f; // 실패 기준이 되는 최소 크기
    public float preShrinkDelay = 1f; // 출발 후 줄어들기 전 대기 시간

    [Header("Judgment Settings")]
    [Tooltip("실제 월드 크기 기준 퍼펙트 허용 오차")]
    public float perfectTolerance = 0.5f;

    private readonly List<MiniGameGrade> gradeHistory = new List<MiniGameGrade>();

    // 내부 상태 변수
    private int currentTryCount = 0;
    private bool isPlaying = false;
    private float currentScale;
    private float currentShrinkSpeed;
    /// <summary>
    /// Time left before the current circle starts shrinking.
    /// </summary>
    private float currentDelayRemaining;
    private Coroutine gameCoroutine;

    public void StartMiniGame()
    {
        if (miniGameUI != null)
        {
            miniGameUI.ResetGauge();
        }

        currentTryCount = 0;
        gradeHistory.Clear();
        isPlaying = true;

        if (gameCoroutine != null)
        {
            StopCoroutine(gameCoroutine);
        }

        SpawnNewCircle();
        gameCoroutine = StartCoroutine(GameRoutine());
    }

    private void SpawnNewCircle()
    {
        currentScale = startScale;
        // With the defaults, the speed falls between 1 and 5. At speed 5 the circle goes from 1.15
        // to 0.2 in 0.19 seconds after the delay; at speed 1 it takes 0.95 seconds.
        currentShrinkSpeed = Random.Range(shrinkSpeed, shrinkSpeed * maxShrinkSpeedMultiplier);
        currentDelayRemaining = preShrinkDelay;

        if (shrinkingCircle != null)
        {
            shrinkingCircle.localScale = new Vector3(currentScale, currentScale, 1f);
            shrinkingCircle.gameObject.SetActive(true);
        }
    }

    private IEnumerator GameRoutine()
    {
        while (isPlaying)
        {
            if (shrinkingCircle != null)
            {
                // During the wait the circle stays at startScale.
                if (currentDelayRemaining > 0f)
                {
                    currentDelayRemaining -= Time.deltaTime;
                }
                else
                {
                    currentScale -= currentShrinkSpeed * Time.deltaTime;
                    shrinkingCircle.localScale = new Vector3(currentScale, currentScale, 1f);
                }

                // A press is accepted even during the wait, judged against the unshrunk size.
                // Because this is an else-if, a frame with a press never also counts a Miss.
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    CheckTiming();
                }
                else if (currentDelayRemaining <= 0f && currentScale < minScale)
                {
                    OnTryComplete(MiniGameGrade.Miss); // 원이 사라질 때까지 안 누르면 실패 처리 (1번 텀)
                }
            }

            yield return null;
        }
    }

    private void CheckTiming()
    {
        if (goodCircle == null || greatCircle == null || perfectCircle == null || shrinkingCircle == null)
        {
            return;
        }

        // The renderers are looked up on every press, so swapping sprites at runtime is picked up.
        SpriteRenderer shrinkRenderer = shrinkingCircle.GetComponent<SpriteRenderer>();
        SpriteRenderer perfectRenderer = perfectCircle.GetComponent<SpriteRenderer>();
        SpriteRenderer greatRenderer = greatCircle.GetComponent<SpriteRenderer>();
        SpriteRenderer goodRenderer = goodCircle.GetComponent<SpriteRenderer>();

        // If any renderer is missing, the press is ignored and the circle keeps shrinking until it
        // times out as a Miss.
        if (shrinkRenderer == null || perfectRenderer == null || greatRenderer == null || goodRenderer == null)
        {
            return;
        }

        // 실제 크기 기준으로 판정
        float currentRealSize = shrinkRenderer.bounds.size.x;
        float perfectRealSize = perfectRenderer.bounds.size.x;
        // For example, with a perfect width of 2, great 2.6 and good 3.2, the thresholds are 0.6
        // and 1.2. A width of 2.4 differs by 0.4, which is Perfect; 2.55 is Great; 3.0 is Good;
        // 3.5 is Miss. Because the difference is absolute, pressing after the circle passes inside
        // the ring is graded the same way.
        float currentDiff = Mathf.Abs(currentRealSize - perfectRealSize);
        float goodDiff = Mathf.Abs(goodRenderer.bounds.size.x - perfectRealSize);
        float greatDiff = Mathf.Abs(greatRenderer.bounds.size.x - perfectRealSize);

        MiniGameGrade resultGrade = MiniGameGrade.Miss;
        if (currentDiff <= perfectTolerance)
        {
            resultGrade = MiniGameGrade.Perfect;
        }
        else if (currentDiff <= greatDiff)
        {
            resultGrade = MiniGameGrade.Great;
        }
        else if (currentDiff <= goodDiff)
        {
            resultGrade = MiniGameGrade.Good;
        }

        OnTryComplete(resultGrade);
    }

    private void OnTryComplete(MiniGameGrade grade)
    {
        MiniGameJudgeFeedback.ShowJudge(grade, transform);
        gradeHistory.Add(grade);
        // A slot is filled only while the index fits the UI's gaugeImages, so a targetTryCount
        // above the slot count still completes.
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

        // The next circle starts immediately, with a fresh speed and a fresh wait.
        SpawnNewCircle();
    }

    private void GameOver(bool isCompleted)
    {
        isPlaying = false;
        if (gameCoroutine != null)
        {
            StopCoroutine(gameCoroutine);
            gameCoroutine = null;
        }

        if (shrinkingCircle != null)
        {
            // Hides the circle as soon as the game ends, before the result delay.
            shrinkingCircle.gameObject.SetActive(false);
        }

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

    private IEnumerator ShowResultDelay()
    {
        // The delay is fixed at 2 seconds here, and the result type is always Breath.
        yield return new WaitForSeconds(2f);

        if (MiniGameManager.instance.miniGameResultUI != null)
        {
            MiniGameManager.instance.miniGameResultUI.gameObject.SetActive(true);
            MiniGameManager.instance.miniGameResultUI.SetUp(MiniGameType.Breath, gradeHistory);
        }

        if (miniGameUI != null)
        {
            miniGameUI.CloseMiniGameUI();
        }

        gameObject.SetActive(false);
    }
}
