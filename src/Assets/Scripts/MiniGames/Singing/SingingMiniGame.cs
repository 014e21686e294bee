/*
 * Runs a timed rhythm round: tunes spawn at random intervals for sessionDuration seconds and slide
 * right at a fixed speed. Each Space press grades the tune nearest the judgement area, and a tune
 * that reaches the right edge counts as a Miss. StartMiniGame resets state and starts GameRoutine,
 * which starts SpawnRoutine and then, every frame, advances the clock, gauge and tunes and reads
 * input. The two routines share isSpawningComplete and activeTunes, and the round ends only after
 * spawning has stopped and every active tune has been resolved. Grades collect in gradeHistory and
 * go to the result UI after resultDelay seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SingingMiniGame : MonoBehaviour
{
    [Header("Common")]
    public MiniGameType miniGameType;

    public MiniGameUI miniGameUI;

    /// <summary>
    /// Seconds between the last tune resolving and the result screen appearing.
    /// </summary>
    public float resultDelay = 2f;
    /// <summary>
    /// Length of the spawning window, not of the whole round: tunes already on screen when it ends
    /// still travel and are graded. It is also the divisor for the time gauge.
    /// </summary>
    [Header("Session")]
    public float sessionDuration = 15f;
    /// <summary>
    /// Bounds, in seconds, of the random wait after each spawn; Random.Range on floats can return
    /// either bound.
    /// </summary>
    public float minSpawnDelay = 0.1f;
    public float maxSpawnDelay = 2f;

    /// <summary>
    /// Local x positions where tunes appear and where they expire as a Miss. With the defaults a
    /// tune covers 9 units at 4 units per second, so it stays on screen for 2.25 seconds.
    /// </summary>
    [Header("Movement")]
    public float tuneStartX = -4.5f;
    public float tuneEndX = 4.5f;
    public float tuneMoveSpeed = 4f;

    /// <summary>
    /// Grade bands as fractions of the judgement sprite's half-width. JudgeTune checks them
    /// narrowest first, so Perfect should stay the smallest.
    /// </summary>
    [Header("Judge Bands")]
    public float goodHalfWidthNormalized = 0.5f;
    public float greatHalfWidthNormalized = 0.3f;
    public float perfectHalfWidthNormalized = 0.12f;

    /// <summary>
    /// Optional scene references; ResolveReferences looks up any that are left empty by child name
    /// on each start.
    /// </summary>
    [Header("Scene Refs")]
    public Transform tuneTemplate;
    public Transform judgementArea;
    public Image timeGauge;
    public Transform timeGaugeBar;

    private bool isPlaying;
    /// <summary>
    /// Set by SpawnRoutine once it stops. GameRoutine finishes only when this is set and
    /// activeTunes is also empty.
    /// </summary>
    private bool isSpawningComplete;
    private float elapsedSessionTime;
    private Coroutine gameCoroutine;

    private readonly List<MiniGameGrade> gradeHistory = new List<MiniGameGrade>();
    /// <summary>
    /// activeTunes holds tunes that are on screen and not yet graded. spawnedTunes holds every
    /// instance created this round, including the template, so ResetTuneObjects can clean them up.
    /// </summary>
    private readonly List<Transform> activeTunes = new List<Transform>();
    private readonly List<Transform> spawnedTunes = new List<Transform>();
    private SpriteRenderer judgementAreaRenderer;
    /// <summary>
    /// Bar scale captured at start, used when the gauge is driven by scaling instead of an Image
    /// fill.
    /// </summary>
    private Vector3 timeGaugeInitialScale = Vector3.one;

    /// <summary>
    /// Entry point; calling it again mid-round stops the previous GameRoutine and rebuilds the tune
    /// pool. Because activeTunes is cleared first, leftovers from a previous round are hidden or
    /// destroyed through spawnedTunes in ResetTuneObjects.
    /// </summary>
    public void StartMiniGame()
    {
        if (miniGameUI != null)
        {
            miniGameUI.SetUp((int)miniGameType);
            miniGameUI.ResetGauge();
        }

        gradeHistory.Clear();
        activeTunes.Clear();
        elapsedSessionTime = 0f;
        isPlaying = true;
        isSpawningComplete = false;

        if (gameCoroutine != null)
            StopCoroutine(gameCoroutine);

        // References must be resolved before CacheInitialState reads the gauge and before
        // ResetTuneObjects repositions the template.
        ResolveReferences();
        CacheInitialState();
        ResetTuneObjects();

        gameCoroutine = StartCoroutine(GameRoutine());
    }

    /// <summary>
    /// Prefers the "_2" child names and falls back to the plain ones. timeGauge and timeGaugeBar
    /// search the same names, so when that object has an Image both point to it and UpdateTimeGauge
    /// uses only the fill.
    /// </summary>
    private void ResolveReferences()
    {
        if (tuneTemplate == null)
            tuneTemplate = FindDeepChild(transform, "Tune");

        if (judgementArea == null)
        {
            judgementArea = FindDeepChild(transform, "Judgment_area_2");
            if (judgementArea == null)
                judgementArea = FindDeepChild(transform, "Judgment_area");
        }

        if (judgementArea != null)
        {
            // JudgeTune needs this renderer for the band widths; without it every press grades as
            // Miss.
            judgementAreaRenderer = judgementArea.GetComponent<SpriteRenderer>();
        }

        if (timeGauge == null)
        {
            timeGauge = FindDeepChildComponent<Image>(transform, "Progress_gauge_2");
            if (timeGauge == null)
                timeGauge = FindDeepChildComponent<Image>(transform, "Progress_gauge");
        }

        if (timeGaugeBar == null)
        {
            timeGaugeBar = FindDeepChild(transform, "Progress_gauge_2");
            if (timeGaugeBar == null)
                timeGaugeBar = FindDeepChild(transform, "Progress_gauge");
        }
    }

    /// <summary>
    /// Forces the Image into a left-to-right horizontal fill that starts empty, whatever its setup
    /// in the scene.
    /// </summary>
    private void CacheInitialState()
    {
        if (timeGaugeBar != null)
            timeGaugeInitialScale = timeGaugeBar.localScale;

        if (timeGauge != null)
        {
            timeGauge.type = Image.Type.Filled;
            timeGauge.fillMethod = Image.FillMethod.Horizontal;
            timeGauge.fillOrigin = (int)Image.OriginHorizontal.Left;
            timeGauge.fillClockwise = false;
            timeGauge.fillAmount = 0f;
        }
    }

    /// <summary>
    /// The template is the first spawned instance, so it is hidden and kept while every clone is
    /// destroyed. The template is then parked at tuneStartX and hidden until CreateTuneInstance
    /// reuses it.
    /// </summary>
    private void ResetTuneObjects()
    {
        for (int i = 0; i < activeTunes.Count; i++)
        {
            if (activeTunes[i] != null)
                activeTunes[i].gameObject.SetActive(false);
        }

        activeTunes.Clear();

        for (int i = spawnedTunes.Count - 1; i >= 0; i--)
        {
            Transform tuneInstance = spawnedTunes[i];
            if (tuneInstance == null)
                continue;

            if (tuneInstance == tuneTemplate)
            {
                tuneInstance.gameObject.SetActive(false);
            }
            else
            {
                Destroy(tuneInstance.gameObject);
            }
        }

        spawnedTunes.Clear();
        
        if (tuneTemplate != null)
        {
            Vector3 localPosition = tuneTemplate.localPosition;
            localPosition.x = tuneStartX;
            tuneTemplate.localPosition = localPosition;
            tuneTemplate.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each frame runs time, gauge, movement and then input, so a tune that crossed tuneEndX this
    /// frame is already a Miss before the press is judged.
    /// </summary>
    private IEnumerator GameRoutine()
    {
        Coroutine spawnCoroutine = StartCoroutine(SpawnRoutine());
        while (isPlaying)
        {
            elapsedSessionTime += Time.deltaTime;
            UpdateTimeGauge();
            UpdateActiveTunes();

            if (Input.GetKeyDown(KeyCode.Space))
            {
                HandleInput();
            }

            // elapsedSessionTime keeps growing past sessionDuration while the remaining tunes
            // finish; the gauge stays clamped at full.
            if (isSpawningComplete && activeTunes.Count == 0)
                break;

            yield return null;
        }

        if (spawnCoroutine != null)
            StopCoroutine(spawnCoroutine);

        // Skips GameOver when something else has already ended the round by clearing isPlaying.
        if (isPlaying)
            GameOver(true);
    }

    /// <summary>
    /// The first tune spawns immediately. The time check runs only after each wait, so a tune can
    /// spawn just before sessionDuration. Example: with 2-second waits, tunes appear at roughly 0,
    /// 2, ... 14, and spawning stops after the wait that ends near 16.
    /// </summary>
    private IEnumerator SpawnRoutine()
    {
        while (isPlaying && elapsedSessionTime < sessionDuration)
        {
            Transform tuneInstance = CreateTuneInstance();
            SpawnTune(tuneInstance);

            yield return new WaitForSeconds(Random.Range(minSpawnDelay, maxSpawnDelay));
        }

        isSpawningComplete = true;
    }

    /// <summary>
    /// Returns null when no template exists, which SpawnTune ignores. The first call of a round
    /// reuses the template itself, and each later call clones it under the same parent, so a
    /// resolved tune is never reused within the round.
    /// </summary>
    private Transform CreateTuneInstance()
    {
        if (tuneTemplate == null)
            return null;

        Transform tuneInstance;
        if (spawnedTunes.Count == 0)
        {
            tuneInstance = tuneTemplate;
        }
        else
        {
            // Clones copy the template's current local position, so y and z come from it while
            // SpawnTune resets x.
            tuneInstance = Instantiate(tuneTemplate, tuneTemplate.parent);
        }

        spawnedTunes.Add(tuneInstance);
        return tuneInstance;
    }

    /// <summary>
    /// Puts the instance at tuneStartX, shows it and registers it as active so UpdateActiveTunes
    /// starts moving it.
    /// </summary>
    private void SpawnTune(Transform tuneInstance)
    {
        if (tuneInstance == null)
            return;

        Vector3 startPosition = tuneInstance.localPosition;
        startPosition.x = tuneStartX;
        tuneInstance.localPosition = startPosition;
        tuneInstance.gameObject.SetActive(true);

        activeTunes.Add(tuneInstance);
    }

    /// <summary>
    /// Walks backwards because ResolveTune removes entries during the loop. Destroyed tunes are
    /// dropped without a grade. Movement uses local x, while judging uses world x.
    /// </summary>
    private void UpdateActiveTunes()
    {
        for (int i = activeTunes.Count - 1; i >= 0; i--)
        {
            Transform activeTune = activeTunes[i];
            if (activeTune == null)
            {
                activeTunes.RemoveAt(i);
                continue;
            }

            Vector3 localPosition = activeTune.localPosition;
            localPosition.x += tuneMoveSpeed * Time.deltaTime;
            activeTune.localPosition = localPosition;

            if (localPosition.x >= tuneEndX)
            {
                ResolveTune(activeTune, MiniGameGrade.Miss);
            }
        }
    }

    /// <summary>
    /// Among tunes inside the Good band, resolves the one whose world x is closest to the judgement
    /// area's centre. If none qualifies, the press still costs a Miss on activeTunes[0]. That is
    /// the oldest tune still on screen, because tunes are appended when spawned and removed in
    /// place. A press with no active tunes does nothing.
    /// </summary>
    private void HandleInput()
    {
        Transform bestTune = null;
        MiniGameGrade bestGrade = MiniGameGrade.Miss;
        float bestDistance = float.MaxValue;

        for (int i = 0; i < activeTunes.Count; i++)
        {
            Transform activeTune = activeTunes[i];
            MiniGameGrade grade = JudgeTune(activeTune);
            if (grade == MiniGameGrade.Miss)
                continue;

            float distance = Mathf.Abs(activeTune.position.x - judgementArea.position.x);
            if (distance < bestDistance)
            {
                bestDistance = distance;
                bestTune = activeTune;
                bestGrade = grade;
            }
        }

        if (bestTune != null)
        {
            ResolveTune(bestTune, bestGrade);
            return;
        }

        if (activeTunes.Count > 0)
        {
            ResolveTune(activeTunes[0], MiniGameGrade.Miss);
        }
    }

    /// <summary>
    /// Example: a sprite half-width of 1 with the default fractions gives Perfect up to 0.12, Great
    /// up to 0.3 and Good up to 0.5 from the centre. A tune 0.25 away grades Great, and one 0.6
    /// away is a Miss.
    /// </summary>
    private MiniGameGrade JudgeTune(Transform activeTune)
    {
        if (activeTune == null || judgementArea == null || judgementAreaRenderer == null)
            return MiniGameGrade.Miss;

        float distance = Mathf.Abs(activeTune.position.x - judgementArea.position.x);
        float fullHalfWidth = judgementAreaRenderer.bounds.extents.x;
        float goodHalfWidth = fullHalfWidth * goodHalfWidthNormalized;
        float greatHalfWidth = fullHalfWidth * greatHalfWidthNormalized;
        float perfectHalfWidth = fullHalfWidth * perfectHalfWidthNormalized;

        if (distance <= perfectHalfWidth)
            return MiniGameGrade.Perfect;
        if (distance <= greatHalfWidth)
            return MiniGameGrade.Great;
        if (distance <= goodHalfWidth)
            return MiniGameGrade.Good;

        return MiniGameGrade.Miss;
    }

    /// <summary>
    /// Removing the tune from activeTunes before hiding it means each tune is graded once. Hidden
    /// tunes stay in spawnedTunes until the next ResetTuneObjects.
    /// </summary>
    private void ResolveTune(Transform activeTune, MiniGameGrade grade)
    {
        if (activeTune == null)
            return;

        activeTunes.Remove(activeTune);
        activeTune.gameObject.SetActive(false);

        MiniGameJudgeFeedback.ShowJudge(grade, transform);
        gradeHistory.Add(grade);
    }

    /// <summary>
    /// Example: 6 of 15 seconds gives t = 0.4; with four gauge images the progress is 1.6, so image
    /// 0 is full, image 1 is at 0.6 and images 2 and 3 are empty. A zero or negative
    /// sessionDuration shows the gauge full.
    /// </summary>
    private void UpdateTimeGauge()
    {
        float t = sessionDuration > 0f
            ? Mathf.Clamp01(elapsedSessionTime / sessionDuration)
            : 1f;

        if (timeGauge != null)
        {
            timeGauge.fillAmount = t;
        }

        if (timeGaugeBar != null && timeGauge == null)
        {
            Vector3 scale = timeGaugeInitialScale;
            // Floors the height at 0.01 so the bar never collapses to zero scale at t = 0.
            scale.y = Mathf.Max(0.01f, timeGaugeInitialScale.y * t);
            timeGaugeBar.localScale = scale;
        }

        if (miniGameUI == null || miniGameUI.gaugeImages == null || miniGameUI.gaugeImages.Length == 0)
            return;

        float gaugeProgress = t * miniGameUI.gaugeImages.Length;
        for (int i = 0; i < miniGameUI.gaugeImages.Length; i++)
        {
            if (miniGameUI.gaugeImages[i] == null)
                continue;

            miniGameUI.gaugeImages[i].fillAmount = Mathf.Clamp01(gaugeProgress - i);
        }
    }

    /// <summary>
    /// Depth-first: each child is checked, then its whole subtree, before the next sibling. When
    /// names repeat, the first match in that order wins.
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

    private static T FindDeepChildComponent<T>(Transform parent, string childName) where T : Component
    {
        Transform child = FindDeepChild(parent, childName);
        return child != null ? child.GetComponent<T>() : null;
    }

    /// <summary>
    /// With false it closes at once and shows no results; with true it waits through
    /// ShowResultDelay. Any tune still on screen is hidden without a grade.
    /// </summary>
    private void GameOver(bool isCompleted)
    {
        isPlaying = false;

        if (gameCoroutine != null)
        {
            StopCoroutine(gameCoroutine);
            gameCoroutine = null;
        }

        for (int i = 0; i < activeTunes.Count; i++)
        {
            if (activeTunes[i] != null)
                activeTunes[i].gameObject.SetActive(false);
        }
        activeTunes.Clear();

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
    /// Runs as its own coroutine on this component, so stopping gameCoroutine does not affect it.
    /// Deactivating this object is its last step.
    /// </summary>
    private IEnumerator ShowResultDelay()
    {
        yield return new WaitForSeconds(resultDelay);

        // Passes the grades collected this round. The result UI is reached through
        // MiniGameManager.instance, which must exist at this point.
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
