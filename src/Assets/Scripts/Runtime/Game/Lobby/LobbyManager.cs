/*
 * Coordinates the lobby scene as a singleton. On Start it rebinds return buttons and sets up the
 * category panel. It forwards every stage and nurture choice to GameManager. Choosing a category
 * opens that category's linked StageChoosePanel. Choosing a stage goes ChangeStage, then
 * StartRhythm, then GameManager.instance.EnterRhythm with the stage index and difficulty.
 * ReturnToStartScene resets time scale and game state before loading StartScene.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class LobbyManager : MonoBehaviour, IGameSetUp
{
    public static LobbyManager instance;

    public GameObject character;

    [Header("UI Panels")]
    public StageCategoryChoosePanel categoryPanel;
    public NurtureChooseUI nurtureChooseUI;
    private StageChoosePanel currentOpenedStagePanel;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroys only this component on a duplicate, so the duplicate's GameObject and other
            // scripts stay alive.
            Destroy(this);
        }
    }

    void Start()
    {
        SetUp();
    }

    public void SetUp()
    {
        BindButtons();

        if(categoryPanel != null)
            categoryPanel.SetUp();
    }

    public void ChangeStageCategory(StageCategoryData stageCategoryData)
    {
        if (stageCategoryData.linkedStagePanel != null)
        {
            stageCategoryData.linkedStagePanel.gameObject.SetActive(true);
            stageCategoryData.linkedStagePanel.SetUp(stageCategoryData);
            // Remembered only when a linked panel exists; with no panel, the call does nothing.
            currentOpenedStagePanel = stageCategoryData.linkedStagePanel;
        }
    }

    public void ChangeStage(StageData stageData)
    {
        Debug.Log($"선택된 스테이지: {stageData.stageName} - 리듬 게임을 시작합니다!");

        StartRhythm(stageData.stageIdx, stageData.songDifficulty);
    }

    // StageChooseBtn 등에서 즉시 호출할 수 있는 진입점
    public void StartRhythm(int songIdx, SongDifficulty difficulty)
    {
        GameManager.instance.EnterRhythm(songIdx, difficulty);
    }

    public void StartNurture(NurtureType nurtureType)
    {
        GameManager.instance.EnterNurture(nurtureType);
    }


    public void ReturnToStartScene()
    {
        Time.timeScale = 1f; // 혹시 모를 멈춤 상태 초기화
        
        if (GameManager.instance != null)
        {
            // The state is set before LoadScene so the state change takes effect before the scene
            // switch. It is skipped when there is no GameManager.
            GameManager.instance.currentState = GameState.StartScene;
        }

        SceneManager.LoadScene("StartScene");
    }

    private void BindButtons()
    {
        // FindObjectsOfTypeAll also returns inactive objects and assets. The scene-name check
        // below limits the result to buttons placed in LobbyScene, inactive ones included.
        Button[] allButtons = Resources.FindObjectsOfTypeAll<Button>();

        foreach (var button in allButtons)
        {
            if (button == null) continue;
            if (button.name != "ReturnBtn") continue;
            if (button.gameObject.scene.name != "LobbyScene") continue;

            // A fresh event removes any listeners set in the inspector, so a ReturnBtn only goes
            // back to StartScene and binding twice does not stack listeners.
            button.onClick = new Button.ButtonClickedEvent();
            button.onClick.AddListener(() => ReturnToStartScene());
        }
    }
}
