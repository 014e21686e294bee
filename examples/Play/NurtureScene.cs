// NurtureScene: the DBs and managers (with the kept TextDB and TextSystem), the main screen with the egg, the mini game
// popup, the five mini games with their UI, judge feedback and result, and the hatch screens (confirm, progress, result).
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Holds the NurtureStatType names in declaration order (Life, Passion, Emotion, Wisdom,
    /// Blessing). Every array built from it is indexed by NurtureStatType.
    /// </summary>
    public static readonly string[] Stats = Enum.GetNames(typeof(NurtureStatType));

    private static void BuildNurtureScene()
    {
        NurtureDB nurtureDB = Add<NurtureDB>("NurtureDB");
        // Makes one prefab per stat. For example, index 0 is "EggLife", drawn with the art
        // "egg_Life".
        nurtureDB.eggPrefabs = Array.ConvertAll(Stats, s => ShapePrefab($"Egg{s}", $"egg_{s}"));
        nurtureDB.miniGamePopUpEggSprites = Arts("egg_", Stats);
        // One token sprite per MiniGameType, in enum order.
        nurtureDB.miniGamePopUpTokenSprites = Arts("token_", Enum.GetNames(typeof(MiniGameType)));
        MinigameDB minigameDB = Add<MinigameDB>("MinigameDB");
        CreatureDB creatureDB = Add<CreatureDB>("CreatureDB");
        HatchDB hatchDB = Add<HatchDB>("HatchDB");
        NurtureManager nurtureManager = Add<NurtureManager>("NurtureManager");
        MiniGameManager miniGameManager = Add<MiniGameManager>("MiniGameManager");

        NurtureSceneInitializer initializer = Add<NurtureSceneInitializer>("SceneInitializer");
        // TextDB.instance and TextSystem.instance are read now, while the scene is built. If
        // either is still null, null goes into the array.
        Set(initializer, "dBSetUp", new MonoBehaviour[] { nurtureDB, minigameDB, creatureDB, hatchDB, TextDB.instance });
        Set(initializer, "managerSetUp", new MonoBehaviour[] { nurtureManager, miniGameManager, TextSystem.instance });

        // World: the egg's place (hidden during mini games and hatching)
        GameObject mainObjects = Obj("NurtureMainObjects");
        nurtureManager.nurtureMainObjects = mainObjects;
        GameObject eggParent = Obj("EggParent", mainObjects.transform);

        // Main screen: stats, currencies, the five mini game buttons, hatch; the return button stays without an egg
        Transform canvas = Canvas();
        NurtureMainUI mainUI = Add<NurtureMainUI>("NurtureMainUI", canvas);
        nurtureManager.nurtureMainUI = mainUI;
        mainUI.nurtureEggParent = eggParent;
        Transform panel = Obj("NurtureMainPanel", mainUI.transform).transform;
        mainUI.nurtureMainPanel = panel.gameObject;
        mainUI.statFills = Array.ConvertAll(Stats, s => Fill($"Stat{s}Fill", panel));
        mainUI.statTexts = Array.ConvertAll(Stats, s => Text($"Stat{s}", panel));
        mainUI.currencyTexts = Array.ConvertAll(Categories, c => Text($"Currency{c}", panel));
        // The five buttons line up with the MiniGameType values 0 to 4.
        for (int i = 0; i < 5; i++)
        {
            // Copies the loop variable because all lambdas share the one for-loop variable i.
            // Without the copy, each button would pass its final value, 5.
            int index = i;
            // Looks up NurtureManager.instance on each click instead of using the local reference.
            Button($"MiniGameBtn{i}", panel, () => NurtureManager.instance.OpenMiniGamePopup(index));
        }
        mainUI.hatchButton = Button("HatchBtn", panel, mainUI.OnHatchClicked);
        // Parented to mainUI, not to the panel, so deactivating nurtureMainPanel leaves this
        // button visible.
        mainUI.returnLobbyButton = Button("LobbyReturnBtn", mainUI.transform, mainUI.OnReturnLobbyClicked);

        // Popup: binds its own MiniGamePlayPanel button
        MiniGamePopupUI popup = Add<MiniGamePopupUI>("MiniGamePopup", canvas);
        popup.eggImg = Image("PopupEggImg", popup.transform);
        popup.titleTxt = Text("PopupTitle", popup.transform);
        popup.playCostIcon = Image("PlayCostIcon", popup.transform);
        popup.startGameCostText = Text("PlayCost", popup.transform);
        popup.playRewardInfoText = Text("PlayRewardInfo", popup.transform);
        popup.playRewardValueText = Text("PlayRewardValue", popup.transform);
        popup.skipCostIcon = Image("SkipCostIcon", popup.transform);
        popup.skipGameCostText = Text("SkipCost", popup.transform);
        popup.skipRewardInfoText = Text("SkipRewardInfo", popup.transform);
        popup.skipRewardValueText = Text("SkipRewardValue", popup.transform);
        Button("MiniGamePlayPanel", popup.transform);
        Button("PopupCloseBtn", popup.transform, popup.ClosePopup);
        popup.gameObject.SetActive(false);
        mainUI.miniGamePopupUI = popup;

        // Mini game UI: four try gauges, the blessing gauge (gauge_full), texts, a Background found by name
        MiniGameUI miniGameUI = Add<MiniGameUI>("MiniGameUI", canvas);
        Image("Background", miniGameUI.transform);
        miniGameUI.miniGameBackgroundSprites = Arts("minigame_bg_", Enum.GetNames(typeof(MiniGameType)));
        // Four gauges, named Gauge0 to Gauge3.
        miniGameUI.gaugeImages = new Image[4];
        for (int i = 0; i < 4; i++) miniGameUI.gaugeImages[i] = Fill($"Gauge{i}", miniGameUI.transform);
        miniGameUI.blessingGaugeFull = Fill("gauge_full", miniGameUI.transform);
        miniGameUI.miniGameTitleTxt = Text("MiniGameTitle", miniGameUI.transform);
        miniGameUI.miniGameDescTxt = Text("MiniGameDesc", miniGameUI.transform);
        miniGameUI.miniGameRewardInfoTxt = Text("MiniGameRewardInfo", miniGameUI.transform);
        miniGameUI.miniGameRewardValueTxt = Text("MiniGameRewardValue", miniGameUI.transform);
        miniGameUI.gameObject.SetActive(false);
        miniGameManager.miniGameUI = miniGameUI;

        // Floating judge texts
        Obj("MiniGameJudgeFeedback", canvas, typeof(RectTransform)).AddComponent<MiniGameJudgeFeedback>();

        // Result: binds its own ReTryBtn and ReturnBtn; finds EggImg by name
        MiniGameResultUI result = Add<MiniGameResultUI>("MiniGameResultUI", canvas);
        result.titleTxt = Text("ResultTitle", result.transform);
        result.rankTxt = Text("ResultRank", result.transform);
        Image("EggImg", result.transform);
        // The names follow MiniGameGrade without None, so entry 0 is Miss and entry 3 is Perfect.
        result.gradeTxt = Array.ConvertAll(new[] { "Miss", "Good", "Great", "Perfect" }, g => Text($"ResultCount{g}", result.transform));
        // One reward text per MiniGameRank, from D (0) to S (4).
        result.rankRewardTxt = Array.ConvertAll(Enum.GetNames(typeof(MiniGameRank)), r => Text($"ResultReward{r}", result.transform));
        result.tokenImg = Image("ResultTokenImg", result.transform);
        result.tokenTxt = Text("ResultToken", result.transform);
        result.resultInfoTxt = Text("ResultInfo", result.transform);
        result.resultValueTxt = Text("ResultValue", result.transform);
        Button("ReTryBtn", result.transform);
        Button("ReturnBtn", result.transform);
        result.gameObject.SetActive(false);
        miniGameManager.miniGameResultUI = result;

        // The five mini games, in MiniGameType order, holding the children each looks up by name
        Transform games = Obj("MiniGames").transform;
        BreathMiniGame breath = MiniGame<BreathMiniGame>("BreathMiniGame", games);
        breath.goodCircle = Shape("GoodCircle", breath.transform, 4f, 4f, 1f);
        // The judge rings share a 4x4 size and differ only in scale: 1, 0.75 and 0.5.
        breath.greatCircle = Shape("GreatCircle", breath.transform, 4f, 4f, 0.75f);
        breath.perfectCircle = Shape("PerfectCircle", breath.transform, 4f, 4f, 0.5f);
        // Takes startScale from the component's field value at build time.
        breath.shrinkingCircle = Shape("ShrinkingCircle", breath.transform, 4f, 4f, breath.startScale);

        WarmthMiniGame warmth = MiniGame<WarmthMiniGame>("WarmthMiniGame", games);
        warmth.miniGameType = MiniGameType.Warmth;
        Shape("judgement_area", warmth.transform, 1.5f, 2f);
        // Places the arrow at the component's playArrowStartY value as read now.
        Shape("play_arrow", warmth.transform, 0.5f, 0.3f).localPosition = new Vector3(0f, warmth.playArrowStartY, 0f);

        SingingMiniGame singing = MiniGame<SingingMiniGame>("SingingMiniGame", games);
        singing.miniGameType = MiniGameType.Singing;
        Shape("Judgment_area", singing.transform, 2f, 1f);
        Shape("Tune", singing.transform, 0.5f, 0.5f).gameObject.SetActive(false);
        Fill("Progress_gauge", singing.transform);

        ReadingMiniGame reading = MiniGame<ReadingMiniGame>("ReadingMiniGame", games);
        reading.miniGameType = MiniGameType.Reading;
        reading.promptIndicator = Shape("PromptIndicator", reading.transform, 1f, 1f).gameObject;
        reading.inputIndicator = Shape("InputIndicator", reading.transform, 1f, 1f).gameObject;
        reading.promptIndicator.SetActive(false);
        reading.inputIndicator.SetActive(false);

        BlessingMiniGame blessing = MiniGame<BlessingMiniGame>("BlessingMiniGame", games);
        blessing.miniGameType = MiniGameType.Blessing;
        Fill("Progress_gauge", blessing.transform);
        blessing.pressCountTxt = Text("PressCount", blessing.transform);

        // The order must match MiniGameType, so position i holds the game of MiniGameType i; for
        // example, (int)MiniGameType.Reading is 3.
        miniGameManager.miniGamePrefabs = new[] { breath.gameObject, warmth.gameObject, singing.gameObject, reading.gameObject, blessing.gameObject };

        // Hatch: confirm -> progress (two effects, the silhouette) -> result (creature from the pool)
        HatchConfirmUI confirm = Add<HatchConfirmUI>("HatchConfirmUI", canvas);
        confirm.statFills = Array.ConvertAll(Stats, s => Fill($"HatchConfirm{s}Fill", confirm.transform));
        confirm.statTexts = Array.ConvertAll(Stats, s => Text($"HatchConfirm{s}", confirm.transform));
        confirm.eggImg = Image("HatchConfirmEggImg", confirm.transform);
        Button("HatchCancelBtn", confirm.transform, confirm.OnClickCancel);
        Button("HatchStartBtn", confirm.transform, confirm.OnClickHatch);
        confirm.gameObject.SetActive(false);
        mainUI.hatchConfirmUI = confirm;

        HatchProgressUI progress = Add<HatchProgressUI>("HatchProgressUI", canvas);
        confirm.progressUI = progress;
        Transform progressPanel = Obj("MainPanel", progress.transform).transform;
        progress.progressFill = Fill("HatchProgressFill", progressPanel);
        progress.eggImg = Image("HatchEggImg", progressPanel);
        // The root is a child of the egg image, so spawned effects follow that image's transform.
        progress.effectRoot = Obj("EffectRoot", progress.eggImg.transform).transform;
        progress.hatch1EffectPrefab = ShapePrefab("Hatch1Effect", "hatch_effect_1");
        progress.hatch2EffectPrefab = ShapePrefab("Hatch2Effect", "hatch_effect_2");
        progress.hatchSystem = Add<HatchSystem>("HatchSystem");
        progress.gameObject.SetActive(false);

        HatchResultUI hatchResult = Add<HatchResultUI>("HatchResultUI", canvas);
        // Completes the confirm, progress, result chain; confirm.progressUI was set just above.
        progress.resultUI = hatchResult;
        hatchResult.statFills = Array.ConvertAll(Stats, s => Fill($"HatchResult{s}Fill", hatchResult.transform));
        hatchResult.statTexts = Array.ConvertAll(Stats, s => Text($"HatchResult{s}", hatchResult.transform));
        hatchResult.creatureNameText = Text("CreatureName", hatchResult.transform);
        hatchResult.gradeText = Text("CreatureGrade", hatchResult.transform);
        hatchResult.skillPointText = Text("CreatureSkillPoint", hatchResult.transform);
        Obj("CreatureBox", hatchResult.transform);
        Button("EncyclopediaBtn", hatchResult.transform, hatchResult.OnClickEncyclopedia);
        Button("HatchReturnBtn", hatchResult.transform, hatchResult.OnClickReturn);
        hatchResult.gameObject.SetActive(false);
    }

    // A mini game: its component on an inactive object, with the character ("Pc") that the judge texts float above.
    private static T MiniGame<T>(string name, Transform parent) where T : MonoBehaviour
    {
        T game = Add<T>(name, parent);
        // Sits 3.5 units below the game's origin.
        Shape("Pc", game.transform, 1f, 1f).localPosition = new Vector3(0f, -3.5f, 0f);
        // Deactivated only after its children are made, so they all exist by the time the game is
        // enabled.
        game.gameObject.SetActive(false);
        return game;
    }

    // A world object drawn by a sprite renderer of the given size, at the given scale.
    private static Transform Shape(string name, Transform parent, float width, float height, float scale = 1f)
    {
        // The sprite is looked up by the object's own name, so renaming a shape also changes its
        // art.
        SpriteRenderer sr = Add<SpriteRenderer>(name, parent);
        sr.sprite = Art(name);
        // Sliced mode makes the renderer use size. In Simple mode, size would be ignored and the
        // sprite would keep its own dimensions.
        sr.drawMode = SpriteDrawMode.Sliced;
        sr.size = new Vector2(width, height);
        // Scale multiplies the sliced size: GreatCircle's 4x4 at 0.75 draws as 3x3 units under an
        // unscaled parent.
        sr.transform.localScale = new Vector3(scale, scale, 1f);
        return sr.transform;
    }

    private static GameObject ShapePrefab(string name, string art)
    {
        // Unlike Shape, the art name is separate from the object name: for example, Hatch1Effect
        // uses the art "hatch_effect_1".
        GameObject prefab = Host.MakePrefab(name, typeof(SpriteRenderer));
        prefab.GetComponent<SpriteRenderer>().sprite = Art(art);
        return prefab;
    }
}
