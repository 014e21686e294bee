// The host's side of the scenes: registers the builders, and the small helpers they share
// (blank placeholder art and sound, UI pieces, buttons wired to the scripts).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Binds each scene name to the method that builds its objects; Program loads StartScene by
    /// this name.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("StartScene", BuildStartScene);
        Host.RegisterScene("LobbyScene", BuildLobbyScene);
        Host.RegisterScene("RhythmScene", BuildRhythmScene);
        Host.RegisterScene("NurtureScene", BuildNurtureScene);
    }

    public static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        GameObject obj = new GameObject(name, components);
        // worldPositionStays false keeps the new object's local position, which is zero, under the
        // parent instead of keeping its world position.
        if (parent != null) obj.transform.SetParent(parent, false);
        return obj;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Placeholder art: a sprite that carries only a name, which show prints; Sound does the same
    /// for audio.
    /// </summary>
    public static Sprite Art(string name) => new Sprite { name = name };

    public static Sprite[] Arts(string prefix, params string[] names) => Array.ConvertAll(names, n => Art(prefix + n));

    public static AudioClip Sound(string name) => new AudioClip { name = name };

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI txt = Add<TextMeshProUGUI>(name, parent);
        txt.text = text;
        return txt;
    }

    public static Image Image(string name, Transform parent, Sprite sprite = null)
    {
        Image img = Add<Image>(name, parent);
        img.sprite = sprite;
        return img;
    }

    /// <summary>
    /// The Filled type makes show list the image with its fill amount even though it has no sprite.
    /// </summary>
    public static Image Fill(string name, Transform parent)
    {
        Image img = Image(name, parent);
        img.type = UnityEngine.UI.Image.Type.Filled;
        return img;
    }

    public static Button Button(string name, Transform parent, Action onClick = null)
    {
        Button btn = Add<Button>(name, parent);
        // The lambda adapts the plain Action to the listener type that onClick expects.
        if (onClick != null) btn.onClick.AddListener(() => onClick());
        return btn;
    }

    /// <summary>
    /// Each call makes a new root object carrying a Canvas.
    /// </summary>
    public static Transform Canvas(string name = "Canvas")
    {
        return Add<Canvas>(name).transform;
    }

    public static List<CreatureData> Creatures()
    {
        // Reads the same CreatureData resource that CreatureDB.SetUp loads.
        return JsonConvert.DeserializeObject<List<CreatureData>>(Resources.Load<TextAsset>("CreatureData").text);
    }
}
