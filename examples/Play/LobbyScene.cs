// LobbyScene: the walking player, the map zone with its stage map, the nurture choice and the return button.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    private static void BuildLobbyScene()
    {
        LobbyManager lobbyManager = Add<LobbyManager>("LobbyManager");
        LobbySceneInitializer initializer = Add<LobbySceneInitializer>("SceneInitializer");
        // Set writes the initializer's field by reflection, so the string must match that field's
        // declared name exactly.
        Set(initializer, "setUpTargets", new MonoBehaviour[] { lobbyManager });

        // Player
        GameObject player = Obj("Player", null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer));
        player.tag = "Player";
        player.GetComponent<SpriteRenderer>().sprite = Art("player");
        // The player's 1x2 box and the 2x2 zone at x = 6 decide when the two colliders overlap.
        player.GetComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
        player.AddComponent<LobbyPlayer>();
        lobbyManager.character = player;

        Transform canvas = Canvas();

        // Map zone to the right of the player
        GameObject mapZone = Obj("MapZone", null, typeof(BoxCollider2D));
        mapZone.transform.position = new Vector3(6f, 0f, 0f);
        BoxCollider2D zoneCollider = mapZone.GetComponent<BoxCollider2D>();
        zoneCollider.size = new Vector2(2f, 2f);
        // As a trigger, the zone reports overlaps without blocking the player's Rigidbody2D.
        zoneCollider.isTrigger = true;
        LobbyMapInteract interact = mapZone.AddComponent<LobbyMapInteract>();
        interact.spacebarImageUI = Image("SpacebarPrompt", canvas, Art("spacebar")).gameObject;
        GameObject mapUI = Obj("MapUI", canvas);
        interact.mapUI = mapUI;

        // Stage map: one category button per StageCategoryType, one stage panel with a button per song and difficulty
        List<SongDB_Sheet.SongData> songs = SongDB_Sheet.SongData.SongDataList;
        // Finds how many stage buttons the largest category needs. For each category it sums the
        // difficulties of its songs: for example, Blue with songs of 3 and 2 difficulties needs 5,
        // Red with one 3-difficulty song needs 3, and the maximum of 5 is used. The category is
        // matched by its enum name string. If the song list is empty, every sum is 0 and no
        // buttons are made.
        int stageButtonCount = Enum.GetNames(typeof(StageCategoryType)).Max(type => songs.Where(song => song.songCategory == type).Sum(song => song.difficultyList.Count));
        StageChoosePanel stagePanel = Add<StageChoosePanel>("StagePanel", mapUI.transform);
        stagePanel.stageChooseBtnList = new List<StageChooseBtn>();
        for (int i = 0; i < stageButtonCount; i++)
        {
            StageChooseBtn stageBtn = Add<StageChooseBtn>($"StageBtn{i}", stagePanel.transform);
            stageBtn.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(stageBtn.StageChooseBtnClick);
            stagePanel.stageChooseBtnList.Add(stageBtn);
        }
        // Starts hidden. Every category shares this one panel through linkedStagePanel.
        stagePanel.gameObject.SetActive(false);

        StageCategoryChoosePanel categoryPanel = Add<StageCategoryChoosePanel>("StageCategoryChoosePanel", mapUI.transform);
        categoryPanel.stageCategoryDataList = new List<StageCategoryData>();
        categoryPanel.stageCategoryChooseBtnList = new List<StageCategoryChooseBtn>();
        foreach (StageCategoryType type in Enum.GetValues(typeof(StageCategoryType)))
        {
            // stageList starts empty and is filled from every song whose category string equals
            // this enum name.
            StageCategoryData data = new StageCategoryData { stageCategoryType = type, categoryName = type.ToString(), stageList = new List<StageData>(), linkedStagePanel = stagePanel };
            for (int i = 0; i < songs.Count; i++)
            {
                // stageIdx is the song's index in the full SongDataList, not its position within
                // the category. Enum.Parse is case-sensitive and throws ArgumentException for a
                // difficulty string that is not Easy, Normal or Boss, which stops the whole build.
                if (songs[i].songCategory == type.ToString())
                    foreach (string difficulty in songs[i].difficultyList)
                        data.stageList.Add(new StageData { stageName = songs[i].songName, stageIdx = i, songDifficulty = Enum.Parse<SongDifficulty>(difficulty) });
            }
            categoryPanel.stageCategoryDataList.Add(data);

            StageCategoryChooseBtn categoryBtn = Add<StageCategoryChooseBtn>($"Category{type}", categoryPanel.transform);
            categoryBtn.stageCategoryData = data;
            categoryBtn.btnImg = Image($"Category{type}Img", categoryBtn.transform);
            categoryBtn.lockImg = Image($"Category{type}Lock", categoryBtn.transform);
            // The name suffixes are given in StageLockType order, Unlocked (0) and then Locked
            // (1).
            categoryBtn.btnSprites = Arts("category_", "unlocked", "locked");
            categoryBtn.lockSprites = Arts("lock_", "open", "closed");
            categoryBtn.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(categoryBtn.StageCategoryChooseBtnClick);
            // lockType is read when the button is clicked, not at build time. Each loop pass
            // captures its own categoryBtn and data, so every button acts on its own category.
            Button($"Stages{type}", categoryBtn.transform, () => { if (categoryBtn.lockType == StageLockType.Locked) categoryBtn.StageCategoryChooseBtnClick(); else lobbyManager.ChangeStageCategory(data); });
            categoryPanel.stageCategoryChooseBtnList.Add(categoryBtn);
        }
        lobbyManager.categoryPanel = categoryPanel;

        // Nurture choice
        NurtureChooseUI chooseUI = Add<NurtureChooseUI>("NurtureChooseUI", canvas);
        chooseUI.nurtureSlots = new List<NurtureSlot>();
        foreach (NurtureType type in Enum.GetValues(typeof(NurtureType)))
        {
            // NurtureType.None is -1 and gets no slot, leaving the five types Life through
            // Blessing.
            if (type == NurtureType.None) continue;
            NurtureSlot slot = Add<NurtureSlot>($"Slot{type}", chooseUI.transform);
            slot.nurtureType = type;
            slot.countText = Text($"Slot{type}Count", slot.transform);
            slot.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(slot.OnClicked);
            chooseUI.nurtureSlots.Add(slot);
        }
        Button("DecideBtn", chooseUI.transform, chooseUI.DecideNurture);
        Button("CloseBtn", chooseUI.transform, chooseUI.CloseUI);
        // Hidden at start; NurtureBtn opens it with OpenUI.
        chooseUI.gameObject.SetActive(false);
        lobbyManager.nurtureChooseUI = chooseUI;
        Button("NurtureBtn", canvas, chooseUI.OpenUI);

        Button("ReturnBtn", canvas);
    }
}
