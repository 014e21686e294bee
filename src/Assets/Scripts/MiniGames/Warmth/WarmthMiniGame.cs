/*
 * Plays a fixed number of hold-and-release tries. Each try moves the judgement area to a random
 * height and resets the arrow to the bottom; the arrow rises while Space is held, and releasing
 * grades how far it is from the area's centre. GameRoutine reads input each frame and hands each
 * grade to OnTryComplete. OnTryComplete records the grade, fills one gauge segment, and either
 * prepares the next try or ends the round after targetTryCount tries. Results appear after
 * resultDelay seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarmthMiniGame : MonoBehaviour
{
    [Header("Common")]
    public MiniGameType miniGameType;

    public MiniGameUI miniGameUI;

    /// <summary>
    /// Tries per round; the round ends once this many grades have been recorded.
    /// </summary>
    public int targetTryCount = 4;
    public float resultDelay = 2f;

    [Header("Movement")]
    public float judgementAreaMinY = -1.34f;
    public float judgementAreaMaxY = 1.34f;
    /// <summary>
    /// With the defaults the arrow climbs 5.5 units at 3 units per second. It reaches the cap in
    /// about 1.83 seconds and stays there while held.
    /// </summary>
    public float playArrowStartY = -3f;
    public float playArrowEndY = 2.5f;
    public float playArrowRiseSpeed = 3f;

    /// <summary>
    /// These fractions multiply the sprite's bounds extents, which is its half-height, and are
    /// checked narrowest first.
    /// </summary>
    [Header("Judge Bands")]
    [Tooltip("판정 영역 전체 높이 대비 Good 반영 비율")]
    public float goodHalfHeightNormalized = 0.5f;
    [Tooltip("판정 영역 전체 높이 대비 Great 반영 비율")]
    public float greatHalfHeightNormalized = 0.3f;
    [Tooltip("판정 영역 전체 높이 대비 Perfect 반영 비율")]
    public float perfectHalfHeightNormalized = 0.12f;

    [Header("Scene Refs")]
    public Transform judgementArea;
    public Transform playArrow;

    private int currentTryCount;
    private bool isPlaying;
    /// <summary>
    /// Set on release and cleared by PrepareNextTry in the same call chain, so it stays set only
    /// after the try that ends the round.
    /// </summary>
    private bool isInputLocked;
    /// <summary>
    /// True only after a Space press during the current try, so a key still held from the previous
    /// try does not move the arrow until it is pressed again.
    /// </summary>
    private bool isHoldingInput;
    private bool hasStartedHoldingThisTry;
    private Coroutine gameCoroutine;

    private readonly List<MiniGameGrade> gradeHistory = new List<MiniGameGrade>();
    private SpriteRenderer judgementAreaRenderer;

    /// <summary>
    /// Calling it again stops any running GameRoutine and restarts from try zero.
    /// </summary>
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
        isInputLocked = false;
        isHoldingInput = false;
        hasStartedHoldingThisTry = false;

        if (gameCoroutine != null)
            StopCoroutine(gameCoroutine);

        ResolveReferences();
        // Positions for the first try are set before GameRoutine starts reading input.
        PrepareNextTry();

        gameCoroutine = StartCoroutine(GameRoutine());
    }

    private void ResolveReferences()
    {
        if (judgementArea == null)
        {
            judgementArea = FindDeepChild(transform, "judgement_area");
            if (judgementArea == null)
                judgementArea = FindDeepChild(transform, "Judgment_area");
        }

        if (playArrow == null)
        {
            playArrow = FindDeepChild(transform, "play_arrow");
            if (playArrow == null)
                playArrow = FindDeepChild(transform, "Play_arrow");
        }

        if (judgementArea != null)
        {
            judgementAreaRenderer = judgementArea.GetComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// Clears the per-try input flags, then picks a new area height and returns the arrow to
    /// playArrowStartY. The x and z coordinates keep their current values.
    /// </summary>
    private void PrepareNextTry()
    {
        isInputLocked = false;
        isHoldingInput = false;
        hasStartedHoldingThisTry = false;

        if (judgementArea != null)
        {
            Vector3 judgementPosition = judgementArea.localPosition;
            judgementPosition.y = Random.Range(judgementAreaMinY, judgementAreaMaxY);
            judgementArea.localPosition = judgementPosition;
        }

        if (playArrow != null)
        {
            Vector3 arrowPosition = playArrow.localPosition;
            arrowPosition.y = playArrowStartY;
            playArrow.localPosition = arrowPosition;
        }
    }

    private IEnumerator GameRoutine()
    {
        while (isPlaying)
        {
            // With a missing arrow or area the routine idles every frame and the round never ends.
            if (playArrow == null || judgementArea == null)
            {
                yield return null;
                continue;
            }

            if (!isInputLocked)
            {
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    isHoldingInput = true;
                    hasStartedHoldingThisTry = true;
                }

                if (isHoldingInput && Input.GetKey(KeyCode.Space))
                {
                    Vector3 arrowPosition = playArrow.localPosition;
                    // Capping at playArrowEndY means holding longer cannot overshoot.
                    arrowPosition.y = Mathf.Min(
                        playArrow.localPosition.y + playArrowRiseSpeed * Time.deltaTime,
                        playArrowEndY
                    );
                    playArrow.localPosition = arrowPosition;
                }

                // A release counts only for a hold that began during this try. It grades the
                // height the arrow reached before the key came up.
                if (isHoldingInput && Input.GetKeyUp(KeyCode.Space))
                {
                    isHoldingInput = false;
                    isInputLocked = true;
                    OnTryComplete(JudgeCurrentPosition());
                    yield return null;
                    continue;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Example: a half-height of 1 with the defaults gives Perfect within 0.12, Great within 0.3
    /// and Good within 0.5, so an arrow 0.4 away grades Good. A missing area, arrow or renderer
    /// yields Miss.
    /// </summary>
    private MiniGameGrade JudgeCurrentPosition()
    {
        if (judgementArea == null || playArrow == null || judgementAreaRenderer == null)
            return MiniGameGrade.Miss;

        float arrowY = playArrow.position.y;
        float judgementCenterY = judgementArea.position.y;
        float fullHalfHeight = judgementAreaRenderer.bounds.extents.y;
        float distanceY = Mathf.Abs(arrowY - judgementCenterY);

        float goodHalfHeight = fullHalfHeight * goodHalfHeightNormalized;
        float greatHalfHeight = fullHalfHeight * greatHalfHeightNormalized;
        float perfectHalfHeight = fullHalfHeight * perfectHalfHeightNormalized;

        if (distanceY <= perfectHalfHeight)
            return MiniGameGrade.Perfect;
        if (distanceY <= greatHalfHeight)
            return MiniGameGrade.Great;
        if (distanceY <= goodHalfHeight)
            return MiniGameGrade.Good;

        return MiniGameGrade.Miss;
    }

    /// <summary>
    /// SetGauge receives the zero-based index of this try before the counter increments. Example:
    /// with targetTryCount 4, tries 0 to 3 fill segments 0 to 3, and the fourth grade brings the
    /// count to 4 and ends the round.
    /// </summary>
    private void OnTryComplete(MiniGameGrade grade)
    {
        MiniGameJudgeFeedback.ShowJudge(grade, transform);
        gradeHistory.Add(grade);

        // Skips the gauge when the UI has fewer images than tries, but the try still counts.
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

        PrepareNextTry();
    }

    /// <summary>
    /// With true, results are shown after a delay; with false, the UI closes and this object
    /// deactivates at once.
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
        }
        else
        {
            if (miniGameUI != null)
            {
                miniGameUI.CloseMiniGameUI();
            }

            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Waits resultDelay, shows the shared result UI with this round's grades, then closes the
    /// mini-game UI and deactivates this object.
    /// </summary>
    private IEnumerator ShowResultDelay()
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

    /// <summary>
    /// Depth-first: a child and its whole subtree are searched before the next sibling, and the
    /// first match wins.
    /// </summary>
    private static Transform FindDeepChild(Transform parent, string targetName)
    {
        if (parent == null)
            return null;

        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == targetName)
                return child;

            Transform found = FindDeepChild(child, targetName);
            if (found != null)
                return found;
        }

        return null;
    }
}
