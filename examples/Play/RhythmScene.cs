// RhythmScene: four lanes (D F J K) of spawn and judge points, the note spawner, the player's UI,
// sounds, the scrolling background and the result panel with its reward slots.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Enum names in declaration order, Blue to Yellow, so the egg_ and flower_ sprite lists below
    /// line up with StageCategoryType and RewardItemType indices.
    /// </summary>
    public static readonly string[] Categories = Enum.GetNames(typeof(StageCategoryType));

    /// <summary>
    /// Builds every object of the rhythm scene and wires the scripts' public fields by hand; the
    /// helpers make blank named art, so no real assets are loaded here.
    /// </summary>
    private static void BuildRhythmScene()
    {
        RhythmDB rhythmDB = Add<RhythmDB>("RhythmDB");
        rhythmDB.eggSpriteList = new List<Sprite>(Arts("egg_", Categories));
        rhythmDB.flowerSpriteList = new List<Sprite>(Arts("flower_", Categories));
        SongDB songDB = Add<SongDB>("SongDB");

        RhythmManager rhythmManager = Add<RhythmManager>("RhythmManager");
        NoteManager noteManager = Add<NoteManager>("NoteManager");
        JudgeManager judgeManager = Add<JudgeManager>("JudgeManager");
        PlayerManager playerManager = Add<PlayerManager>("PlayerManager");

        NurtureSceneInitializer initializer = Add<NurtureSceneInitializer>("SceneInitializer");
        Set(initializer, "dBSetUp", new MonoBehaviour[] { rhythmDB, songDB });
        Set(initializer, "managerSetUp", new MonoBehaviour[] { playerManager, judgeManager, rhythmManager });

        // Lanes
        noteManager.spawnPointList = new List<GameObject>();
        judgeManager.judgePointList = new List<GameObject>();
        string[] keys = { "D", "F", "J", "K" };
        for (int i = 0; i < keys.Length; i++)
        {
            // Lane x positions: i = 0..3 gives -3, -1, 1, 3 for D, F, J, K; each spawn point sits
            // at y 7 and its judge point at y -3, ten units below in the same lane.
            float x = -3f + 2f * i;
            // The two point lists share lane indices in D F J K order, the same order as NoteKey.
            noteManager.spawnPointList.Add(Obj($"SpawnPoint{keys[i]}"));
            noteManager.spawnPointList[i].transform.position = new Vector3(x, 7f, 0f);
            judgeManager.judgePointList.Add(Obj($"JudgePoint{keys[i]}"));
            judgeManager.judgePointList[i].transform.position = new Vector3(x, -3f, 0f);
        }

        NoteSpawner spawner = Add<NoteSpawner>("NoteSpawner");
        spawner.noteBox = Obj("NoteBox").transform;
        noteManager.noteSpawner = spawner;
        noteManager.activeNoteList = new List<Note>();

        // Character, judge texts and hit effects
        GameObject character = Obj("Character", null, typeof(SpriteRenderer));
        character.transform.position = new Vector3(-7f, -2f, 0f);
        character.AddComponent<PlayerController>();
        // CharacterHead is parented with its local position kept and then set 1.5 above the
        // unscaled character, putting it at world (-7, -0.5).
        judgeManager.characterHeadTransform = Obj("CharacterHead", character.transform);
        judgeManager.characterHeadTransform.transform.localPosition = new Vector3(0f, 1.5f, 0f);

        Transform canvas = Canvas();
        judgeManager.judgeTxtBox = Obj("JudgeTxtBox", canvas);
        GameObject judgeText = Host.MakePrefab("JudgeTxt", typeof(TMPro.TextMeshProUGUI));
        // The prefab's JudgeTxt is pointed at the text component on its own object.
        judgeText.AddComponent<JudgeTxt>().textMeshUGUI = judgeText.GetComponent<TMPro.TextMeshProUGUI>();
        judgeManager.judgeTextPrefab = judgeText;

        judgeManager.stageHitEffectList = new List<StageHitEffectData>();
        // One hit effect prefab per category, in enum order, each showing the sprite
        // hit_<category>.
        foreach (StageCategoryType type in Enum.GetValues(typeof(StageCategoryType)))
        {
            GameObject effect = Host.MakePrefab($"HitEffect{type}", typeof(SpriteRenderer));
            effect.GetComponent<SpriteRenderer>().sprite = Art($"hit_{type}");
            judgeManager.stageHitEffectList.Add(new StageHitEffectData { category = type, hitEffect = effect });
        }

        // Player UI
        PlayerUI playerUI = Add<PlayerUI>("PlayerUI", canvas);
        playerUI.scoreTxt = Text("ScoreTxt", playerUI.transform);
        playerUI.comboTxt = Text("ComboTxt", playerUI.transform);
        playerUI.hpGauge = Fill("HpGauge", playerUI.transform);
        playerManager.playerUI = playerUI;

        // Sounds
        SoundManager soundManager = Add<SoundManager>("SoundManager");
        soundManager.audioSource = soundManager.gameObject.AddComponent<AudioSource>();
        // notePush follows the keys array, D F J K, matching NoteKey order; noteJudge gets one
        // clip per JudgeType name, UnTargetable included, so JudgeType values index it directly.
        soundManager.notePush = Array.ConvertAll(keys, k => Sound($"push_{k}"));
        soundManager.noteJudge = Array.ConvertAll(Enum.GetNames(typeof(JudgeType)), j => Sound($"judge_{j}"));

        // Background: three layers of two tiles; Blue uses three layers, the others two
        BackGroundSystem background = Add<BackGroundSystem>("BackGroundSystem");
        background.layers = new ParallaxLayer[3];
        for (int layer = 0; layer < background.layers.Length; layer++)
        {
            Transform[] tiles = new Transform[2];
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i] = Add<SpriteRenderer>($"BgTile{layer}_{i}", background.transform).transform;
            }
            // Layer n scrolls at speed 1 + n, giving 1, 2 and 3 for the three layers.
            background.layers[layer] = new ParallaxLayer { bgTransforms = tiles, scrollSpeed = 1f + layer, leftThreshold = -20f };
        }
        background.mapBgDataList = new List<MapBackgroundData>();
        foreach (StageCategoryType type in Enum.GetValues(typeof(StageCategoryType)))
        {
            int layerCount = type == StageCategoryType.Blue ? 3 : 2;
            // For Blue, GetRange(0, 3) keeps bg_Blue_0, bg_Blue_1 and bg_Blue_2; for Red it keeps
            // only bg_Red_0 and bg_Red_1, so that data has no sprite for the third layer.
            List<Sprite> layerSprites = new List<Sprite>(Arts($"bg_{type}_", "0", "1", "2")).GetRange(0, layerCount);
            layerSprites.ForEach(sprite => sprite.size = new Vector2(20f, 10f));
            background.mapBgDataList.Add(new MapBackgroundData { category = type, layerSprites = layerSprites });
        }
        rhythmManager.backGroundSystem = background;

        // Result panel
        GameObject result = Obj("ResultPanel", canvas);
        rhythmManager.resultPanel = result;
        rhythmManager.rewardSlotList = new List<RewardSlot>();
        // Flower slot first, then egg slot; each gets a reward image and a count text as children
        // of the result panel.
        foreach (string name in new[] { "FlowerSlot", "EggSlot" })
        {
            RewardSlot slot = Add<RewardSlot>(name, result.transform);
            slot.rewardImage = Image($"{name}Img", slot.transform);
            slot.rewardCntTxt = Text($"{name}Cnt", slot.transform);
            rhythmManager.rewardSlotList.Add(slot);
        }
        // Clicking LobbyBtn calls rhythmManager.ReturnToLobby through the listener added by the
        // Button helper.
        Button("LobbyBtn", result.transform, rhythmManager.ReturnToLobby);
    }
}
