// Stand-in for the Unity engine: sprites, renderers, camera, canvas, audio, the UI (Image, Button), UnityEvent,
// TextMeshPro's TextMeshProUGUI, and placeholders for namespaces the scripts import but never use.
// Nothing is drawn or played: these components keep their state, and PlayOneShot prints the clip's name.

namespace UnityEngine
{
    // The host makes blank placeholder sprites: new Sprite { name = "...", size = ... }.
    public class Sprite : Object
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingOrder;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        /// <summary>
        /// A plain Renderer gives a zero-size box at the object's position in this stub, while
        /// Unity's box comes from what the renderer draws.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1 }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX;
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] SpriteDrawMode m_DrawMode;

        // Assigning a sprite takes its size, as a simple-mode SpriteRenderer does.
        public Sprite sprite
        {
            get => m_Sprite;
            set { m_Sprite = value; if (!(value is null)) m_Size = value.size; }
        }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public SpriteDrawMode drawMode { get => m_DrawMode; set => m_DrawMode = value; }

        // Centred on the object, x lossyScale: the sprite's own size in Simple mode, else size.
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var size = m_DrawMode == SpriteDrawMode.Simple && !(m_Sprite is null) ? m_Sprite.size : m_Size;
                // The box is centred on the transform position here, while Unity places a sprite's
                // bounds by the sprite's pivot, so the two agree only for a centred pivot.
                return new Bounds(transform.position, new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), 0f));
            }
        }
    }

    public class Camera : Behaviour { }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] Camera m_Camera;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
    }

    // Plain 2D mappings: a screen point is the world x/y (relative to the camera when there is one);
    // a local point is measured from the rectangle's world position in its lossy scale.
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            var p = cam is null ? worldPoint : worldPoint - cam.transform.position;
            return new Vector2(p.x, p.y);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, 0f);
            if (!(cam is null)) world += cam.transform.position;
            Vector3 origin = rect.position, scale = rect.lossyScale;
            localPoint = new Vector2(scale.x == 0f ? 0f : (world.x - origin.x) / scale.x, scale.y == 0f ? 0f : (world.y - origin.y) / scale.y);
            return true;
        }
    }

    // The host makes blank placeholder clips: new AudioClip { name = "..." }.
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            if (!enabled || !gameObject.activeInHierarchy) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            System.Console.Out.WriteLine("[Sound] " + clip.name);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [System.Serializable]
    public class UnityEvent
    {
        readonly System.Collections.Generic.List<UnityAction> calls = new System.Collections.Generic.List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }

        // Instantiate copies the listeners like the inspector's persistent calls: a listener on an object inside
        // the copied hierarchy is bound to that object's copy.
        internal UnityEvent CopyFor(System.Collections.Generic.Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent)System.Activator.CreateInstance(GetType(), true);
            // Every listener is copied here, including those added with AddListener, while Unity's
            // Instantiate copies only the persistent calls set in the inspector and leaves runtime
            // listeners off the copy.
            foreach (var call in calls)
            {
                var bound = call;
                if (call.Target is Object target && map.TryGetValue(target, out var mapped))
                    bound = (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), mapped, call.Method, false) ?? call;
                copy.calls.Add(bound);
            }
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }
        public enum Origin360 { Bottom, Right, Top, Left }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] int m_FillOrigin;
        [SerializeField] bool m_FillClockwise = true;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public int fillOrigin { get => m_FillOrigin; set => m_FillOrigin = value; }
        public bool fillClockwise { get => m_FillClockwise; set => m_FillClockwise = value; }
    }

    /// <summary>
    /// This stub has no interactable flag, unlike Unity's Button, which inherits one from
    /// Selectable, so only enabled decides whether Host.Click fires it.
    /// </summary>
    public class Button : MonoBehaviour
    {
        [System.Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260,
        Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
    }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        [UnityEngine.SerializeField] string m_text = "";
        [UnityEngine.SerializeField] TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [UnityEngine.SerializeField] float m_fontSize = 36f;
        [UnityEngine.SerializeField] bool m_enableAutoSizing;

        public string text { get => m_text; set => m_text = value; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
    }
}

// Imported by the scripts but never used; one placeholder each so the namespaces exist.
namespace UnityEngine.Playables
{
    public static class PlayablesStandIn { }
}

namespace UnityEngine.Networking
{
    public static class NetworkingStandIn { }
}

namespace DG.Tweening
{
    public static class TweeningStandIn { }
}
