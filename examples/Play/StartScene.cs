// StartScene: the kept managers (game, pool, text) and the title with its start button.
using UnityEngine;

public static partial class Scenes
{
    private static void BuildStartScene()
    {
        GameManager gameManager = Add<GameManager>("GameManager");

        ObjectPoolManager pool = Add<ObjectPoolManager>("ObjectPoolManager");
        pool.cleanerTime = 5f;
        // One set per GameState, in enum order. StartScene and Lobby pool nothing. Rhythm pools 16
        // notes up front, with a maximum of 32, under the key "RhythmNote".
        pool.poolDataArr = new[]
        {
            new ObjectPoolManager.PoolDataSet { gameState = GameState.StartScene, poolDataArr = new ObjectPoolManager.PoolData[0] },
            new ObjectPoolManager.PoolDataSet { gameState = GameState.Lobby, poolDataArr = new ObjectPoolManager.PoolData[0] },
            new ObjectPoolManager.PoolDataSet
            {
                gameState = GameState.Rhythm,
                poolDataArr = new[] { new ObjectPoolManager.PoolData { init_count = 16, max_count = 32, keyType = "RhythmNote", obj = NotePrefab() } },
            },
            new ObjectPoolManager.PoolDataSet
            {
                gameState = GameState.Nurture,
                poolDataArr = Creatures().ConvertAll(c => new ObjectPoolManager.PoolData { init_count = 1, max_count = 2, keyType = c.key, obj = ShapePrefab(c.key, c.key) }).ToArray(),
            },
        };

        TextDB textDB = Add<TextDB>("TextDB");
        TextSystem textSystem = Add<TextSystem>("TextSystem");
        // The start scene reuses the nurture initializer, given only the text DB and the text
        // system.
        NurtureSceneInitializer initializer = Add<NurtureSceneInitializer>("SceneInitializer");
        Set(initializer, "dBSetUp", new MonoBehaviour[] { textDB });
        Set(initializer, "managerSetUp", new MonoBehaviour[] { textSystem });

        Transform canvas = Canvas();
        Text("Title", canvas).gameObject.AddComponent<TextInfo>().key = "start_title";
        // GameManager.instance is looked up when the button is pressed.
        Button("StartBtn", canvas, () => GameManager.instance.EnterLobby());
        Text("StartBtnText", canvas).gameObject.AddComponent<TextInfo>().key = "start_button";
    }

    // A note: Note with the sprite renderer of a child, stretched for long notes.
    private static GameObject NotePrefab()
    {
        GameObject prefab = Host.MakePrefab("RhythmNote", typeof(Note));
        // The sprite sits on a child object, so changing its sliced size leaves the Note object's
        // own transform unscaled.
        SpriteRenderer sr = Obj("NoteSprite", prefab.transform).AddComponent<SpriteRenderer>();
        sr.sprite = Art("note");
        sr.drawMode = SpriteDrawMode.Sliced;
        sr.size = new Vector2(1f, 0.3f);
        prefab.GetComponent<Note>().srNoteSprite = sr;
        return prefab;
    }

    // Sets a [SerializeField] private field, as the inspector does.
    public static void Set(object target, string field, object value)
    {
        // Finds public or non-public instance fields on the runtime type. A misspelled name, or a
        // private field declared only on a base class, makes GetField return null, so SetValue
        // then throws. A value of the wrong type makes SetValue throw ArgumentException.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }
}
