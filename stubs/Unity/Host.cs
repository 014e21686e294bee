// Stand-in for the Unity engine: scene management, and the host's side (item 13 of STANDIN.md): register scene
// builders, load the first scene, advance frames at a fixed step, press / hold / release keys, click buttons.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly Engine.SceneRecord record;
        internal Scene(Engine.SceneRecord record) { this.record = record; }

        // Null for prefabs (objects outside any scene), "DontDestroyOnLoad" for kept objects.
        public string name => record?.name;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // At the end of the current frame.
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);

        internal static void RaiseLoaded(Scene scene)
        {
            var handlers = sceneLoaded;
            if (handlers == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
            {
                try { handler(scene, LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ClearHandlers() => sceneLoaded = null;
    }
}

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameStep = 1f / 60f;

        // The builder creates the scene's GameObjects and components and sets their fields; they wake after it returns.
        public static void RegisterScene(string name, Action builder) => Engine.builders[name] = builder;

        // Builds and wakes the scene now (not at the end of a frame), then raises sceneLoaded.
        public static void LoadFirstScene(string name) => Engine.LoadScene(name);

        // One frame: time, input edges, Start, Update, coroutines, 2D physics and triggers, delayed destroys,
        // end-of-frame destroys, then a pending scene load.
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.StepFrame();
        }

        public static void Wait(float seconds) => Step((int)Math.Round(seconds / FrameStep));

        // Down in the next frame, up in the one after.
        public static void Press(KeyCode key)
        {
            Input.Schedule(Engine.frame + 1, key, true);
            Input.Schedule(Engine.frame + 2, key, false);
        }

        public static void Hold(KeyCode key) => Input.Schedule(Engine.frame + 1, key, true);
        public static void Release(KeyCode key) => Input.Schedule(Engine.frame + 1, key, false);

        // Invokes onClick of an enabled Button on an active GameObject of that name; false if there is none.
        public static bool Click(string gameObjectName)
        {
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.name != gameObjectName || !Engine.IsLive(go) || !go.activeInHierarchy) continue;
                var button = go.GetComponent<UI.Button>();
                if (button == null || !button.enabled) continue;
                try { button.onClick?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
                return true;
            }
            return false;
        }

        // A GameObject outside any scene: never woken or updated; its Instantiate copies are. Objects parented
        // under it are outside the scene too.
        public static GameObject MakePrefab(string name, params Type[] components)
        {
            bool was = Engine.makingPrefab;
            Engine.makingPrefab = true;
            try { return new GameObject(name, components); }
            finally { Engine.makingPrefab = was; }
        }

        // Every live GameObject of the loaded scene and the kept ones, in creation order (no prefabs).
        public static IEnumerable<GameObject> Objects
        {
            get
            {
                var list = new List<GameObject>();
                foreach (var go in Engine.objects)
                    if (Engine.IsLive(go)) list.Add(go);
                return list;
            }
        }

        public static string SceneName => Engine.active.name;

        // Destroys everything (kept objects and prefabs too) and clears scene builders, input, time and sceneLoaded handlers.
        public static void Reset() => Engine.Reset();
    }
}
