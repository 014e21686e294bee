/*
 * Runs a timed button-mashing minigame. StartMiniGame prepares the shared minigame UI, finds any
 * missing gauge objects by name, records their starting scales, clears the counters and starts a
 * coroutine that runs once per frame. Each frame the coroutine adds frame time, counts Space
 * presses into the blessing gauge, and advances the time gauges. Each whole second that passes is
 * graded from the presses made since the last grade. When elapsed time reaches duration, the game
 * ends, and after resultDelay the result UI receives the grade list and this object is
 * deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BlessingMiniGame : MonoBehaviour // 기원 미니게임
{
    [Header("Common")]
    public MiniGameType miniGameType;
    public MiniGameUI miniGameUI;

    [Header("Scene Refs")]
    public Image timeGauge;
    public Image blessingGauge;
    public TextMeshProUGUI pressCountTxt;
    public Transform timeGaugeBar;
    public Transform blessingGaugeBar;

    [Header("Settings")]
    public float duration = 15f;
    /// <summary>
    /// Caps the total press count and is the denominator for the blessing gauge fill. It is also
    /// forced to 120 on every start.
    /// </summary>
    public int maxPressCount = 120;
    [Range(0f, 1f)] public float goodRatio = 0.5f;
    [Range(0f, 1f)] public float greatRatio = 0.75f;
    /// <summary>
    /// Seconds to wait after the last grade before the result UI opens.
    /// </summary>
    public float resultDelay = 2f;

    /// <summary>
    /// Holds one grade per judged second, in order. It is cleared on each start and handed to the
    /// result UI at the end.
    /// </summary>
    private readonly List<MiniGameGrade> gradeHistory = new List<MiniGameGrade>();

    private bool isPlaying;
    private Coroutine gameCoroutine;
    private float elapsed;
    private int currentPressCount;
    /// <summary>
    /// Counts presses since the last per-second grade. Unlike currentPressCount it has no cap, so
    /// grading continues after the gauge is full.
    /// </summary>
    private int currentSecondPressCount;
    /// <summary>
    /// Counts whole seconds already graded. It runs from 0 up to floor(duration).
    /// </summary>
    private int processedSecondCount;
    /// <summary>
    /// Base scale for the blessing bar. It is used only when no fillable Image was found.
    /// </summary>
    private Vector3 blessingGaugeInitialScale = Vector3.one;
    private Vector3 timeGaugeInitialScale = Vector3.one;
    /// <summary>
    /// Borrowed from miniGameUI. These images show time progress split into consecutive segments,
    /// and the field is null when there is no UI.
    /// </summary>
    private Image[] sharedGaugeImages;

    public void StartMiniGame()
    {
        if (miniGameUI != null)
        {
            miniGameUI.SetUp((int)miniGameType);
            miniGameUI.gameObject.SetActive(true);
            miniGameUI.SetBlessingGaugeVisible(true);
            miniGameUI.ResetBlessingGauge();
            sharedGaugeImages = miniGameUI.gaugeImages;
        }
        else
        {
            sharedGaugeImages = null;
        }

        gradeHistory.Clear();
        isPlaying = true;

        // Stopping the previous loop first keeps a restart from running two loops that both count
        // presses.
        if (gameCoroutine != null)
        {
            StopCoroutine(gameCoroutine);
        }

        // The order matters. References must exist before scales are cached and images are set to
        // filled mode, and the fixed duration must be in place before ResetGame draws the gauges.
        ResolveReferences();
        ApplyRuntimeRules();
        CacheInitialState();
        ResetGame();
        gameCoroutine = StartCoroutine(GameRoutine());
    }

    /// <summary>
    /// Fills only fields that are still null, searching by object name. The blessing gauge is
    /// searched in the UI's tree before this object's tree. For the time gauge, "Progress_gauge_2"
    /// is preferred over "Progress_gauge".
    /// </summary>
    private void ResolveReferences()
    {
        if (blessingGauge == null)
        {
            if (miniGameUI != null)
            {
                blessingGauge = FindDeepChildComponent<Image>(miniGameUI.transform, "gauge_full");
            }

            if (blessingGauge == null)
            {
                blessingGauge = FindDeepChildComponent<Image>(transform, "gauge_full");
            }
        }

        if (timeGauge == null)
        {
            timeGauge = FindDeepChildComponent<Image>(transform, "Progress_gauge_2");
            if (timeGauge == null)
            {
                timeGauge = FindDeepChildComponent<Image>(transform, "Progress_gauge");
            }
        }

        if (blessingGaugeBar == null)
        {
            if (miniGameUI != null)
            {
                blessingGaugeBar = FindDeepChild(miniGameUI.transform, "gauge_full");
            }

            if (blessingGaugeBar == null)
            {
                blessingGaugeBar = FindDeepChild(transform, "gauge_full");
            }
        }

        if (timeGaugeBar == null)
        {
            timeGaugeBar = FindDeepChild(transform, "Progress_gauge_2");
            if (timeGaugeBar == null)
            {
                timeGaugeBar = FindDeepChild(transform, "Progress_gauge");
            }
        }
    }

    private void ApplyRuntimeRules()
    {
        duration = 15f;
        maxPressCount = 120;
    }

    /// <summary>
    /// Records the bar scales while they are at rest. It then switches both images to filled mode
    /// so fillAmount drives them: the blessing gauge fills radially from the top, clockwise, and
    /// the time gauge fills vertically from the bottom.
    /// </summary>
    private void CacheInitialState()
    {
        if (blessingGaugeBar != null)
        {
            blessingGaugeInitialScale = blessingGaugeBar.localScale;
        }

        if (timeGaugeBar != null)
        {
            timeGaugeInitialScale = timeGaugeBar.localScale;
        }

        if (blessingGauge != null)
        {
            blessingGauge.type = Image.Type.Filled;
            blessingGauge.fillMethod = Image.FillMethod.Radial360;
            blessingGauge.fillOrigin = (int)Image.Origin360.Top;
            blessingGauge.fillClockwise = true;
        }

        if (timeGauge != null)
        {
            timeGauge.type = Image.Type.Filled;
            timeGauge.fillMethod = Image.FillMethod.Vertical;
            timeGauge.fillOrigin = (int)Image.OriginVertical.Bottom;
            timeGauge.fillClockwise = false;
        }
    }

    private void ResetGame()
    {
        elapsed = 0f;
        currentPressCount = 0;
        currentSecondPressCount = 0;
        processedSecondCount = 0;

        if (miniGameUI != null)
        {
            miniGameUI.ResetBlessingGauge();
        }

        UpdateBlessingGauge();
        UpdateTimeGauge();
        UpdateSharedTimeGauge(0f);
    }

    private IEnumerator GameRoutine()
    {
        while (isPlaying)
        {
            // Time is accumulated from Time.deltaTime, so grading follows scaled frame time, not
            // the real clock.
            elapsed += Time.deltaTime;

            if (Input.GetKeyDown(KeyCode.Space))
            {
                // For example, at 120 presses the gauge stays full, but further presses still
                // count toward the current second's grade.
                currentPressCount = Mathf.Min(maxPressCount, currentPressCount + 1);
                currentSecondPressCount++;
                UpdateBlessingGauge();
            }

            // Grading runs before the end check, so the second that ends on the final frame is
            // graded in that frame.
            ProcessPerSecondJudge();
            UpdateTimeGauge();

            if (elapsed >= duration)
            {
                FinishGame();
                yield break;
            }

            // Yielding null runs one iteration per frame.
            yield return null;
        }
    }

    private void UpdateBlessingGauge()
    {
        // For example, 60 presses out of 120 gives a fill of 0.5.
        float progress = Mathf.Clamp01((float)currentPressCount / maxPressCount);

        if (blessingGauge != null)
        {
            blessingGauge.fillAmount = progress;
        }

        // Scaling is the fallback when only a Transform was found. Lerping from 0.01 keeps a
        // sliver visible; at progress 0.5 the bar scale is 0.505 times its initial value, and z is
        // kept unchanged.
        if (blessingGaugeBar != null && blessingGauge == null)
        {
            Vector3 scale = blessingGaugeInitialScale * Mathf.Lerp(0.01f, 1f, progress);
            scale.z = blessingGaugeInitialScale.z;
            blessingGaugeBar.localScale = scale;
        }

        if (pressCountTxt != null)
        {
            pressCountTxt.text = currentPressCount.ToString();
        }
    }

    private void UpdateTimeGauge()
    {
        // For example, 7.5 seconds elapsed out of 15 gives a fill of 0.5.
        float progress = Mathf.Clamp01(elapsed / duration);

        if (timeGauge != null)
        {
            timeGauge.fillAmount = progress;
        }

        if (timeGaugeBar != null && timeGauge == null)
        {
            Vector3 scale = timeGaugeInitialScale;
            // Only height scales with progress, never below 0.01.
            scale.y = Mathf.Max(0.01f, timeGaugeInitialScale.y * progress);
            timeGaugeBar.localScale = scale;
        }

        UpdateSharedTimeGauge(progress);
    }

    /// <summary>
    /// Spreads one progress value across the images in sequence. With 4 images and progress 0.6,
    /// the scaled value is 2.4: images 0 and 1 are full, image 2 is at 0.4, and image 3 clamps to
    /// 0. Null entries are skipped.
    /// </summary>
    private void UpdateSharedTimeGauge(float progress)
    {
        if (sharedGaugeImages == null || sharedGaugeImages.Length == 0)
        {
            return;
        }

        float scaledProgress = progress * sharedGaugeImages.Length;
        for (int i = 0; i < sharedGaugeImages.Length; i++)
        {
            if (sharedGaugeImages[i] == null)
            {
                continue;
            }

            sharedGaugeImages[i].fillAmount = Mathf.Clamp01(scaledProgress - i);
        }
    }

    /// <summary>
    /// Grades any seconds still missing until floor(duration) grades exist, so the history has a
    /// fixed length before GameOver(true) starts the result delay.
    /// </summary>
    private void FinishGame()
    {
        int totalSeconds = Mathf.FloorToInt(duration);
        while (processedSecondCount < totalSeconds)
        {
            ShowPerSecondJudge();
        }

        GameOver(true);
    }

    private void ProcessPerSecondJudge()
    {
        int totalSeconds = Mathf.FloorToInt(duration);
        // A long frame can cross several second boundaries, and each one is graded in turn. For
        // example, if processedSecondCount is 2 and elapsed jumps to 5.1, seconds 3, 4 and 5 are
        // graded. The first gets all pending presses and the other two get 0, so they are Miss.
        while (elapsed >= processedSecondCount + 1f && processedSecondCount < totalSeconds)
        {
            ShowPerSecondJudge();
        }
    }

    // 몇 초에 몇 번 쳤는지 판단
    private void ShowPerSecondJudge()
    {
        // The feedback text appears above this object or its named player child.
        MiniGameGrade grade = JudgePerSecondPressCount(currentSecondPressCount);
        MiniGameJudgeFeedback.ShowJudge(grade, transform);
        gradeHistory.Add(grade);
        currentSecondPressCount = 0;
        processedSecondCount++;
    }

    // 판정 기준. 숫자만 바꾸면 됨
    private static MiniGameGrade JudgePerSecondPressCount(int pressCount)
    {
        // For example, 5 presses fall below 6 but reach 4, giving Great, while 2 presses give
        // Miss.
        if (pressCount >= 6)
        {
            return MiniGameGrade.Perfect;
        }

        if (pressCount >= 4)
        {
            return MiniGameGrade.Great;
        }

        if (pressCount >= 3)
        {
            return MiniGameGrade.Good;
        }

        return MiniGameGrade.Miss;
    }

    /// <summary>
    /// isPlaying false ends the loop condition, and stopping the coroutine ends it directly. In
    /// this class only FinishGame calls this method, with true.
    /// </summary>
    private void GameOver(bool isCompleted)
    {
        isPlaying = false;
        if (gameCoroutine != null)
        {
            StopCoroutine(gameCoroutine);
            gameCoroutine = null;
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
        // WaitForSeconds uses scaled time.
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

        // Deactivating the GameObject also stops any coroutines still running on this component.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Breadth-first search that includes the parent itself. It returns the shallowest object with
    /// that exact name, taking the first in child order at equal depth, or null if there is none.
    /// </summary>
    private static Transform FindDeepChild(Transform parent, string childName)
    {
        if (parent == null)
        {
            return null;
        }

        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(parent);

        while (queue.Count > 0)
        {
            Transform current = queue.Dequeue();
            if (current.name == childName)
            {
                return current;
            }

            for (int i = 0; i < current.childCount; i++)
            {
                queue.Enqueue(current.GetChild(i));
            }
        }

        return null;
    }

    private static T FindDeepChildComponent<T>(Transform parent, string childName) where T : Component
    {
        Transform child = FindDeepChild(parent, childName);
        return child != null ? child.GetComponent<T>() : null;
    }
}
