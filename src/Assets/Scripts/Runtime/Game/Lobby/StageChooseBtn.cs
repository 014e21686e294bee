/*
 * Pairs one stage's data with a button. A click sends it through LobbyManager.ChangeStage, which
 * starts the rhythm game with stageIdx as the song index and songDifficulty.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StageData
{
    public string stageName;
    public int stageIdx;
    public SongDifficulty songDifficulty;
    public bool isOpened;
}

public class StageChooseBtn : MonoBehaviour
{
    public StageData stageData;
    
    public void SetUp(StageData stageData)
    {
        this.stageData = stageData;
    }

    public void StageChooseBtnClick()
    {
        LobbyManager.instance.ChangeStage(stageData);
    }
}
