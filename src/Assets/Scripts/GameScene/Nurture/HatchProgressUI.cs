/*
 * Runs the timed hatching animation that plays between raising an egg and showing its result.
 * StartHatching resets the screen and launches HatchingRoutine, which asks HatchSystem for the
 * result before any animation plays. The routine then plays two prefab effect steps and a black
 * silhouette of the result creature while driving progressFill from 0 to 0.33, then 0.66, then 1.
 * The silhouette is borrowed from ObjectPoolManager under the creature key and is handed back when
 * its step ends, while effect instances stay until the next StartHatching clears them. At the end
 * the screen deactivates itself and passes the same result to HatchResultUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HatchProgressUI : MonoBehaviour
{
    [Header("Progress UI")]
    public Image progressFill;     // 어두워진 알 이미지 Filled
    public Image eggImg;                    // 실제 알 이미지 스프라이트
    public Transform effectRoot;            // 진화 과정 연출 시 쓸 것

    [Header("Next UI Reference")]
    public HatchResultUI resultUI;          // 결과 UI

    [Header("System")]
    public HatchSystem hatchSystem;         // 현재 알의 HatchResultCreature를 가져올 시스템

    [Header("Effects")]
    public GameObject hatch1EffectPrefab;
    public GameObject hatch2EffectPrefab;
    public float hatch1Duration = 1.25f;
    public float hatch2Duration = 1.25f;
    public float silhouetteDuration = 0.6f;
    public float silhouetteScale = 108f;

    /// <summary>
    /// Effect instances spawned by PlayEffectStep; they are not removed when the routine ends, only
    /// by ClearEffects at the start of the next hatch.
    /// </summary>
    readonly List<GameObject> activeEffectObjects = new List<GameObject>();
    /// <summary>
    /// Pooled silhouette object and the key it was fetched with; the key decides whether
    /// ClearSilhouette returns it to the pool or destroys it.
    /// </summary>
    GameObject currentSilhouetteObject;
    string currentSilhouetteKey;

    public void StartHatching()
    {
        gameObject.SetActive(true);
        if (NurtureManager.instance != null)
            NurtureManager.instance.SetNurtureMainObjectsVisible(false);

        // References are resolved before SetEggImage so that a missing eggImg can first be found
        // by name in the hierarchy.
        ResolveReferences();
        SetEggImage();
        // Clearing here removes leftovers from an earlier hatch, including the effect instances
        // that the previous run left in place.
        ClearEffects();
        ClearSilhouette();

        if (progressFill != null)
            progressFill.fillAmount = 0f;

        StartCoroutine(HatchingRoutine());
    }

    IEnumerator HatchingRoutine()
    {
        // The result is rolled once, before any animation, so the silhouette and the result screen
        // show the same creature; GetHatch can also change the player's egg counts, so it runs
        // once per hatch.
        CreatureData resultData = hatchSystem != null ? hatchSystem.GetHatch() : null;

        yield return PlayEffectStep(hatch1EffectPrefab, hatch1Duration, 0f, 0.33f);
        yield return PlayEffectStep(hatch2EffectPrefab, hatch2Duration, 0.33f, 0.66f);
        yield return PlaySilhouetteStep(resultData, 0.66f, 1f);

        // No yield follows, so ShowResult below still runs in this same resume even though
        // deactivating the object stops its coroutines.
        gameObject.SetActive(false);

        if (resultUI != null)
            resultUI.ShowResult(resultData);
    }

    IEnumerator PlayEffectStep(GameObject effectPrefab, float duration, float fillFrom, float fillTo)
    {
        // Without a prefab the bar jumps straight to fillTo, and the step still waits its full
        // duration so the total timing stays the same.
        if (effectPrefab == null)
        {
            UpdateProgress(fillTo);
            yield return new WaitForSeconds(duration);
            yield break;
        }

        Transform parent = effectRoot != null ? effectRoot : transform;
        GameObject effectInstance = Instantiate(effectPrefab, parent);
        effectInstance.transform.localPosition = Vector3.zero;
        effectInstance.transform.localRotation = Quaternion.identity;
        effectInstance.transform.localScale = Vector3.one;
        // Tracked so that ClearEffects can destroy it when the next hatch starts.
        activeEffectObjects.Add(effectInstance);

        yield return AnimateProgress(duration, fillFrom, fillTo);
    }

    IEnumerator PlaySilhouetteStep(CreatureData resultData, float fillFrom, float fillTo)
    {
        ShowSilhouette(resultData);
        yield return AnimateProgress(silhouetteDuration, fillFrom, fillTo);
        ClearSilhouette();
    }

    IEnumerator AnimateProgress(float duration, float fillFrom, float fillTo)
    {
        float timer = 0f;
        // The 0.01 floor keeps timer / safeDuration from dividing by zero when duration is 0 or
        // negative. Example: with duration 1.25 and fill going from 0 to 0.33, after 0.5 s t is
        // 0.4 and the fill is 0.132.
        float safeDuration = Mathf.Max(0.01f, duration);

        while (timer < safeDuration)
        {
            timer += Time.deltaTime;
            float t = Mathf.Clamp01(timer / safeDuration);
            UpdateProgress(Mathf.Lerp(fillFrom, fillTo, t));
            yield return null;
        }

        UpdateProgress(fillTo);
    }

    void UpdateProgress(float value)
    {
        if (progressFill != null)
            progressFill.fillAmount = Mathf.Clamp01(value);
    }

    void ShowSilhouette(CreatureData resultData)
    {
        ClearSilhouette();

        // With no result, no key or no pool, nothing is shown and the egg image stays visible.
        if (resultData == null || string.IsNullOrEmpty(resultData.key) || ObjectPoolManager.instance == null)
            return;

        Transform silhouetteParent = ResolveSilhouetteRoot();
        currentSilhouetteObject = ObjectPoolManager.instance.GetObject(resultData.key, silhouetteParent);
        if (currentSilhouetteObject == null)
            return;

        currentSilhouetteKey = resultData.key;
        currentSilhouetteObject.transform.localPosition = Vector3.zero;
        currentSilhouetteObject.transform.localRotation = Quaternion.identity;
        // The default silhouetteScale of 108 gives a local scale of 108 on every axis.
        currentSilhouetteObject.transform.localScale = Vector3.one * silhouetteScale;

        // Every sprite, including those on inactive children, is tinted black and raised to
        // sorting order 100.
        SpriteRenderer[] spriteRenderers = currentSilhouetteObject.GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].color = Color.black;
            spriteRenderers[i].sortingOrder = 100;
        }

        // The egg image is hidden only after a silhouette was actually placed.
        if (eggImg != null)
            eggImg.enabled = false;
    }

    void ClearSilhouette()
    {
        // The egg image is re-enabled even when there was no silhouette, so calling this at
        // startup also undoes any earlier hidden state.
        if (eggImg != null)
            eggImg.enabled = true;

        if (currentSilhouetteObject == null)
        {
            currentSilhouetteKey = null;
            return;
        }

        // Sprites are set back to white so the pooled object is not handed out black the next
        // time.
        SpriteRenderer[] spriteRenderers = currentSilhouetteObject.GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0; i < spriteRenderers.Length; i++)
            spriteRenderers[i].color = Color.white;

        // The object is returned under the key it was fetched with; without a pool or a key it is
        // destroyed instead.
        if (ObjectPoolManager.instance != null && !string.IsNullOrEmpty(currentSilhouetteKey))
            ObjectPoolManager.instance.ReturnObject(currentSilhouetteKey, currentSilhouetteObject);
        else
            Destroy(currentSilhouetteObject);

        currentSilhouetteObject = null;
        currentSilhouetteKey = null;
    }

    void ClearEffects()
    {
        for (int i = 0; i < activeEffectObjects.Count; i++)
        {
            if (activeEffectObjects[i] != null)
                Destroy(activeEffectObjects[i]);
        }

        activeEffectObjects.Clear();
    }

    void ResolveReferences()
    {
        if (eggImg == null)
        {
            Transform eggTransform = FindDeepChild(transform, "EggImg");
            if (eggTransform != null)
                eggImg = eggTransform.GetComponent<Image>();
        }

        if (effectRoot == null)
        {
            // With no explicit effectRoot, effects go under the egg image, else under a child
            // named MainPanel, else under this object; the return only ends this branch.
            if (eggImg != null)
            {
                effectRoot = eggImg.transform;
                return;
            }

            Transform mainPanel = FindDeepChild(transform, "MainPanel");
            effectRoot = mainPanel != null ? mainPanel : transform;
        }
    }

    Transform ResolveSilhouetteRoot()
    {
        // Using effectRoot's parent makes the silhouette a sibling of effectRoot; the fallbacks
        // are effectRoot itself and then this object.
        if (effectRoot != null && effectRoot.parent != null)
            return effectRoot.parent;

        if (effectRoot != null)
            return effectRoot;

        return transform;
    }

    void SetEggImage()
    {
        if (eggImg == null || GameManager.instance == null || NurtureDB.instance == null)
            return;

        // The nurture type is used directly as an index into the egg sprites; an out-of-range
        // value leaves the current sprite unchanged.
        int nurtureType = (int)GameManager.instance.playerData.nurtureType;
        if (nurtureType >= 0 && NurtureDB.instance.miniGamePopUpEggSprites != null && nurtureType < NurtureDB.instance.miniGamePopUpEggSprites.Length)
        {
            eggImg.enabled = true;
            eggImg.sprite = NurtureDB.instance.miniGamePopUpEggSprites[nurtureType];
        }
    }

    static Transform FindDeepChild(Transform parent, string childName)
    {
        if (parent == null)
            return null;

        // Breadth-first search that checks parent itself first and returns the shallowest child
        // whose name matches.
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(parent);

        while (queue.Count > 0)
        {
            Transform current = queue.Dequeue();
            if (current.name == childName)
                return current;

            for (int i = 0; i < current.childCount; i++)
                queue.Enqueue(current.GetChild(i));
        }

        return null;
    }

}
