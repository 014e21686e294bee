// Localized text, the object pool, the sheet tables' live load and write, and the mini games' judge feedback.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class SystemTests
{
    [Fact]
    public void LanguageChangeUpdatesTextsAndCreatureNames()
    {
        Game.Start();
        TextMeshProUGUI title = Game.Named("Title").GetComponent<TextMeshProUGUI>();
        // This text carries a key the language table lacks, so a language change must leave its
        // starting text untouched. The step lets its TextInfo register before the change.
        TextMeshProUGUI unknown = Scenes.Text("Unknown", null, "as it was");
        unknown.gameObject.AddComponent<TextInfo>().key = "no_such_key";
        Host.Step();

        TextSystem.instance.ChageLanguage(LanguageType.English);
        Assert.Equal("The Rhythm Sky", title.text);
        Assert.Equal("as it was", unknown.text);

        GameManager.instance.EnterNurture(NurtureType.Life);
        Host.Step(2);
        // Creature names come from the language table too, and they are expected to follow a later
        // switch back to Korean.
        Assert.Equal("Sprout Bunny", CreatureDB.instance.creatureDataList[1].name);
        TextSystem.instance.ChageLanguage(LanguageType.Korean);
        Assert.Equal("새싹토끼", CreatureDB.instance.creatureDataList[1].name);
    }

    private static Transform Queue(string key) => ObjectPoolManager.instance.transform.Find(key);

    [Fact]
    public void PoolHandsOutTakesBackAndTrimsItsQueue()
    {
        Game.Start();
        Assert.Null(Queue("RhythmNote"));
        GameManager.instance.EnterRhythm(0, SongDifficulty.Easy);
        Host.Step();
        // Entering the rhythm scene creates the RhythmNote queue with 16 objects. Entering nurture
        // removes that queue and creates LifeEgg with 1.
        Assert.Equal(16, Queue("RhythmNote").childCount);
        Assert.Null(Queue("LifeEgg"));

        GameManager.instance.EnterNurture(NurtureType.Life);
        Host.Step();
        Assert.Null(Queue("RhythmNote"));
        Assert.Equal(1, Queue("LifeEgg").childCount);

        // Four gets are expected to return four distinct active eggs and leave the queue empty, so
        // the three beyond the stored one must be newly made.
        var eggs = Enumerable.Range(0, 4).Select(_ => ObjectPoolManager.instance.GetObject("LifeEgg", null)).ToList();
        Assert.All(eggs, egg => Assert.True(egg.activeSelf));
        Assert.Equal(4, eggs.Distinct().Count());
        Assert.Equal(0, Queue("LifeEgg").childCount);

        eggs.ForEach(egg => ObjectPoolManager.instance.ReturnObject("LifeEgg", egg));
        Assert.Equal(4, Queue("LifeEgg").childCount);
        // Once cleanerTime has passed, the queue of four is expected to shrink to three.
        Host.Wait(ObjectPoolManager.instance.cleanerTime + 0.1f);
        Assert.Equal(3, Queue("LifeEgg").childCount);

        GameObject stranger = new GameObject("Stranger");
        // An object returned under an unknown key is destroyed within a frame. The check uses ==
        // null because Unity's overloaded equality treats a destroyed object as null.
        ObjectPoolManager.instance.ReturnObject("Nothing", stranger);
        Host.Step();
        Assert.True(stranger == null);
    }

    [Fact]
    public void ASecondPoolManagerHandsItsSetsToTheFirstAndGoes()
    {
        Game.Start();
        ObjectPoolManager first = ObjectPoolManager.instance;
        // Leaving the start scene and coming back builds a second pool manager. The first stays
        // the instance and the only one present, holding 4 pool data sets.
        Game.Click("StartBtn");
        Game.Click("ReturnBtn");

        Assert.Equal("StartScene", Host.SceneName);
        Assert.Same(first, ObjectPoolManager.instance);
        Assert.Single(Host.Objects, o => o.GetComponent<ObjectPoolManager>() != null);
        Assert.Equal(4, first.poolDataArr.Length);
    }

    [Fact]
    public void TablesLoadOnFirstUseAndReloadOnDemand()
    {
        Assert.Equal(1, NurtureDB_Sheet.NurtureData.GetDictionary()["Warmth"].playCost);
        // The table loads on first use, but clearing its list is not undone by GetList; only
        // Load(true) brings the 5 rows back.
        NurtureDB_Sheet.NurtureData.NurtureDataList.Clear();
        Assert.Empty(NurtureDB_Sheet.NurtureData.GetList());

        NurtureDB_Sheet.NurtureData.Load(true);
        Assert.Equal(5, NurtureDB_Sheet.NurtureData.GetList().Count);
    }

    [Fact]
    public void LoadFromGoogleReadsTheSpreadsheetFolderAndWriteStoresARow()
    {
        string folder = Directory.CreateTempSubdirectory("sheets").FullName;
        string before = Environment.GetEnvironmentVariable("UGS_SPREADSHEETS");
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        try
        {
            // LoadFromGoogle looks for a file named after the sheet's id inside the folder that
            // UGS_SPREADSHEETS points to. With no file there, it logs that id name and never calls
            // back.
            Environment.SetEnvironmentVariable("UGS_SPREADSHEETS", folder);
            Console.SetOut(log);
            int calls = 0;
            NurtureDB_Sheet.NurtureData.LoadFromGoogle((list, map) => calls++);
            Assert.Equal(0, calls);
            Assert.Contains("NURTURE_SPREADSHEET_ID", log.ToString());

            JObject sheet = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/UGS.Data/NurtureDB_Sheet.json")));
            sheet["sheetIds"] = new JObject { ["0"] = "NurtureData" };
            // The bundled sheet JSON is copied into the folder with sheetIds mapping "0" to
            // NurtureData, so LoadFromGoogle and Write can find the table.
            File.WriteAllText(Path.Combine(folder, "NURTURE_SPREADSHEET_ID.json"), sheet.ToString());

            NurtureDB_Sheet.NurtureData row = NurtureDB_Sheet.NurtureData.GetDictionary()["Singing"];
            NurtureDB_Sheet.NurtureData.Write(new NurtureDB_Sheet.NurtureData { miniGameType = "Singing", rewardType = "Emotion", costType = "White", playCost = 7, autoCost = 9, rewardCntList = row.rewardCntList });
            NurtureDB_Sheet.NurtureData.Write(new NurtureDB_Sheet.NurtureData { miniGameType = "Dancing", rewardType = "Passion", costType = "Red", playCost = 2, autoCost = 3, rewardCntList = row.rewardCntList });

            System.Collections.Generic.Dictionary<string, NurtureDB_Sheet.NurtureData> loaded = null;
            NurtureDB_Sheet.NurtureData.LoadFromGoogle((list, map) => loaded = map);
            // Write replaced Singing and added Dancing, giving 6 rows. The in-memory dictionary
            // still has Singing's playCost of 1, so neither Write nor LoadFromGoogle changed it.
            Assert.Equal(6, loaded.Count);
            Assert.Equal(7, loaded["Singing"].playCost);
            Assert.Equal("Red", loaded["Dancing"].costType);
            Assert.Equal(1, NurtureDB_Sheet.NurtureData.GetDictionary()["Singing"].playCost);
        }
        finally
        {
            // The console, the environment variable and the temp folder are restored even if an
            // assert fails, so later tests see their previous state.
            Console.SetOut(console);
            Environment.SetEnvironmentVariable("UGS_SPREADSHEETS", before);
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void JudgeFeedbackFloatsAboveThePcUnderANewFeedbackOnTheCanvas()
    {
        Game.Start();
        Game.Click("StartBtn");
        Assert.Null(Game.Named("MiniGameJudgeFeedback"));
        GameObject anchor = new GameObject("Anchor");
        new GameObject("Pc").transform.SetParent(anchor.transform, false);
        anchor.transform.Find("Pc").localPosition = new Vector3(0f, 100f, 0f);

        // The anchor's child named Pc sits at local y 100. The GREAT text is expected within 85 to
        // 115 of it, under a new feedback object parented to Canvas.
        MiniGameJudgeFeedback.ShowJudge(MiniGameGrade.Great, anchor.transform);

        GameObject feedback = Game.Named("MiniGameJudgeFeedback");
        Assert.Equal("Canvas", feedback.transform.parent.name);
        GameObject text = Game.Named("JudgeTxt_Great");
        Assert.Equal("GREAT", text.GetComponent<TextMeshProUGUI>().text);
        float y = text.GetComponent<RectTransform>().anchoredPosition.y;
        Assert.InRange(y, 85f, 115f);
        // The text rises over half a second and is gone by 1.1 s.
        Host.Wait(0.5f);
        Assert.True(text.transform.localPosition.y > y);
        Host.Wait(0.6f);
        Assert.True(text == null);
    }
}
