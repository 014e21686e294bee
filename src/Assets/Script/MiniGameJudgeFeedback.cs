/*
 * Shows floating grade text such as "PERFECT" above the object that a minigame passes in, through
 * a single shared instance. ShowJudge finds that instance through the static field, then by
 * searching the scene, and otherwise creates one stretched over the first Canvas found. Show fills
 * any missing references, clones an inactive template, places the clone by converting a point
 * above the anchor's sprite into canvas coordinates with random jitter, and sets up a JudgeTxt
 * component with the text, colour and duration.
 */
using TMPro;
using UnityEngine;

// 미니게임 판정을 world anchor 기준으로 UI 텍스트에 표시하는 공통 컴포넌트
public class MiniGameJudgeFeedback : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake becomes the shared one.
    /// </summary>
    private static MiniGameJudgeFeedback instance;

    [SerializeField] private RectTransform judgeTxtBox; // 동적 생성 텍스트가 붙을 부모
    [SerializeField] private TextMeshProUGUI templateText; // 복제 기준이 되는 템플릿 텍스트
    public float floatTextDuration = 1f; // 텍스트가 올라가며 사라지는 시간
    /// <summary>
    /// Added to the top-centre of the anchor's sprite bounds, or to its position when there is no
    /// sprite.
    /// </summary>
    public Vector3 worldOffset = new Vector3(0f, 0.35f, 0f); // anchor에서 얼마나 위로 띄울지
    /// <summary>
    /// Screen-pixel range; each axis gets a random shift between minus and plus this value.
    /// </summary>
    public Vector2 randomScreenOffset = new Vector2(20f, 10f); // 좌우/상하 약간의 랜덤 분산

    private RectTransform rootRect;
    private Canvas parentCanvas;

    private void Awake()
    {
        instance = this;
        rootRect = transform as RectTransform;
    }

    // 미니게임 스크립트에서 호출하는 정적 진입점
    public static void ShowJudge(MiniGameGrade grade, Transform anchor)
    {
        // Returns null when there is no instance and no Canvas, in which case the grade is not
        // shown.
        MiniGameJudgeFeedback feedback = GetOrCreateInstance();
        if (feedback == null)
        {
            return;
        }

        feedback.Show(grade, anchor);
    }

    public void Show(MiniGameGrade grade, Transform anchor)
    {
        if (grade == MiniGameGrade.None)
        {
            return;
        }

        // Nothing is shown if any reference cannot be resolved, including the case where this
        // object has no parent Canvas.
        if (!ResolveReferences() || anchor == null)
        {
            return;
        }

        // 템플릿을 복제해 판정별 텍스트 오브젝트를 생성
        GameObject instance = Instantiate(templateText.gameObject, judgeTxtBox);
        instance.name = $"JudgeTxt_{grade}";
        // The template is kept inactive, so each clone has to be activated.
        instance.SetActive(true);

        RectTransform instanceRect = instance.GetComponent<RectTransform>();
        instanceRect.localScale = Vector3.one;
        // The anchor is first replaced by a named player child, then the top of its sprite is
        // found, and that point is mapped into the canvas.
        instanceRect.anchoredPosition = GetAnchoredPosition(GetJudgeWorldPosition(ResolveDisplayAnchor(anchor)));

        // Reuses a JudgeTxt already on the template and adds one otherwise.
        JudgeTxt judgeTxt = instance.GetComponent<JudgeTxt>();
        if (judgeTxt == null)
        {
            judgeTxt = instance.AddComponent<JudgeTxt>();
        }

        judgeTxt.textMeshUGUI = instance.GetComponent<TextMeshProUGUI>();
        judgeTxt.textMeshUGUI.alignment = TextAlignmentOptions.Center;
        judgeTxt.floatSpeed = 1f;
        // For example, Perfect is shown as "PERFECT".
        judgeTxt.Setup(grade.ToString().ToUpper(), GetJudgeColor(grade), floatTextDuration);
    }

    private bool ResolveReferences()
    {
        // Each missing reference is filled once and kept. The text container falls back to this
        // object's rect, and a template is built at runtime only if none was assigned.
        if (rootRect == null)
        {
            rootRect = transform as RectTransform;
        }

        if (parentCanvas == null)
        {
            parentCanvas = GetComponentInParent<Canvas>();
        }

        if (judgeTxtBox == null)
        {
            judgeTxtBox = rootRect;
        }

        if (templateText == null)
        {
            templateText = CreateTemplateText();
        }

        return rootRect != null && judgeTxtBox != null && templateText != null && parentCanvas != null;
    }

    // anchor 월드 좌표에 약간의 랜덤 스크린 오프셋을 더해 UI 로컬 좌표로 변환
    private Vector2 GetAnchoredPosition(Vector3 worldPosition)
    {
        // A Screen Space Overlay canvas is converted with a null camera; other render modes use
        // the canvas's world camera.
        Camera uiCamera = parentCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : parentCanvas.worldCamera;
        Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(uiCamera, worldPosition);
        screenPosition += new Vector2(
            Random.Range(-randomScreenOffset.x, randomScreenOffset.x),
            Random.Range(-randomScreenOffset.y, randomScreenOffset.y));

        RectTransformUtility.ScreenPointToLocalPointInRectangle(rootRect, screenPosition, uiCamera, out Vector2 localPoint);
        return localPoint;
    }

    // 판정 문구는 미니게임이 붙어 있는 대상의 머리 위쪽에 나타난다
    private Vector3 GetJudgeWorldPosition(Transform anchor)
    {
        // Checks this object's own sprite first, then its children's, including inactive ones.
        SpriteRenderer anchorRenderer = anchor.GetComponent<SpriteRenderer>();
        if (anchorRenderer == null)
        {
            anchorRenderer = anchor.GetComponentInChildren<SpriteRenderer>(true);
        }

        if (anchorRenderer != null)
        {
            Bounds bounds = anchorRenderer.bounds;
            return new Vector3(bounds.center.x, bounds.max.y, bounds.center.z) + worldOffset;
        }

        return anchor.position + worldOffset;
    }

    // 미니게임이 script 오브젝트 아래에 붙어 있어도 실제 표시 대상은 Pc를 우선 사용한다
    private Transform ResolveDisplayAnchor(Transform anchor)
    {
        if (anchor == null)
        {
            return null;
        }

        // The names are tried in priority order across the whole tree, root included. For example,
        // an anchor named "Player" with a child "Head" resolves to itself, because "Player" is
        // tried before "Head".
        Transform namedTarget = FindNamedChild(anchor, "Pc", "PC", "Player", "Head");
        if (namedTarget != null)
        {
            return namedTarget;
        }

        return anchor;
    }

    // 이름으로 가족(자식) 트리를 탐색해 Pc 오브젝트 확인
    private static Transform FindNamedChild(Transform root, params string[] targetNames)
    {
        // The result includes the root and inactive descendants.
        Transform[] children = root.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < targetNames.Length; i++)
        {
            for (int j = 0; j < children.Length; j++)
            {
                if (children[j] != null && children[j].name == targetNames[i])
                {
                    return children[j];
                }
            }
        }

        return null;
    }

    private static Color GetJudgeColor(MiniGameGrade grade)
    {
        // Any grade not listed, such as None, falls back to white.
        switch (grade)
        {
            case MiniGameGrade.Perfect:
                return Color.cyan;
            case MiniGameGrade.Great:
                return Color.yellow;
            case MiniGameGrade.Good:
                return Color.green;
            case MiniGameGrade.Miss:
                return Color.red;
            default:
                return Color.white;
        }
    }

    // 싱글톤 인스턴스 반환 
    // 없으면 현재 Canvas 아래에 공용 오브젝트 생성
    private static MiniGameJudgeFeedback GetOrCreateInstance()
    {
        if (instance != null)
        {
            return instance;
        }

        // Passing true means inactive objects are found as well.
        instance = FindObjectOfType<MiniGameJudgeFeedback>(true);
        if (instance != null)
        {
            return instance;
        }

        // Uses whichever Canvas is found first.
        Canvas canvas = FindObjectOfType<Canvas>(true);
        if (canvas == null)
        {
            return null;
        }

        GameObject feedbackObject = new GameObject("MiniGameJudgeFeedback", typeof(RectTransform), typeof(MiniGameJudgeFeedback));
        RectTransform feedbackRect = feedbackObject.GetComponent<RectTransform>();
        feedbackRect.SetParent(canvas.transform, false);
        // Zero offsets with stretched anchors make the container cover the whole canvas.
        feedbackRect.anchorMin = Vector2.zero;
        feedbackRect.anchorMax = Vector2.one;
        feedbackRect.offsetMin = Vector2.zero;
        feedbackRect.offsetMax = Vector2.zero;

        instance = feedbackObject.GetComponent<MiniGameJudgeFeedback>();
        return instance;
    }

    // 판정 텍스트 템플릿은 런타임에서 필요한 값만 붙여 생성한다.
    private TextMeshProUGUI CreateTemplateText()
    {
        GameObject textObject = new GameObject("JudgeTxtTemplate", typeof(RectTransform), typeof(TextMeshProUGUI));
        RectTransform rectTransform = textObject.GetComponent<RectTransform>();
        rectTransform.SetParent(judgeTxtBox != null ? judgeTxtBox : rootRect, false);
        rectTransform.sizeDelta = new Vector2(280f, 80f);

        TextMeshProUGUI text = textObject.GetComponent<TextMeshProUGUI>();
        text.alignment = TextAlignmentOptions.Center;
        text.fontSize = 48f;
        text.enableAutoSizing = false;
        text.raycastTarget = false;
        text.text = string.Empty;
        // The template itself stays hidden; only its clones are activated in Show.
        textObject.SetActive(false);

        return text;
    }
}
