/*
 * Shows the hatch outcome and closes the nurture cycle. HatchProgressUI hands over a CreatureData
 * through ShowResult, which locates the creature box and fills stat bars from the player's current
 * egg stats. It also fills the name, grade and skill point texts from the result. The creature
 * model is borrowed from ObjectPoolManager by its key and held with that key until
 * ClearCurrentCreature gives it back. OnClickReturn releases the model, zeroes the egg progress in
 * player data and enters the lobby.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class HatchResultUI : MonoBehaviour
{
    [Header("Stats UI")]
    public Image[] statFills = new Image[5];       // 0:생명, 1:열정, 2:감성, 3:지혜, 4:축복
    public TextMeshProUGUI[] statTexts = new TextMeshProUGUI[5];

    [Header("Result Texts")]
    public TextMeshProUGUI creatureNameText;
    public TextMeshProUGUI gradeText;
    public TextMeshProUGUI skillPointText;

    public Transform creatureBox;
    public GameObject CreatureParent;
    public float summonedCreatureScale = 108f;

    /// <summary>
    /// The pooled creature on display and the key it was fetched with; both are set together and
    /// cleared together.
    /// </summary>
    GameObject currentCreatureObject;
    string currentCreatureKey;

    public void ShowResult(CreatureData resultData)
    {
        gameObject.SetActive(true);
        if (NurtureManager.instance != null)
            NurtureManager.instance.SetNurtureMainObjectsVisible(false);
        // Resolved before UpdateUI because ShowCreature falls back to creatureBox when
        // CreatureParent is unset.
        ResolveCreatureRoot();
        UpdateUI(resultData);
    }

    void UpdateUI(CreatureData resultData)
    {
        // Without GameManager nothing on the panel is refreshed, including the result texts and
        // the creature.
        if (GameManager.instance == null)
            return;

        PlayerData pData = GameManager.instance.playerData;

        // 1. 스탯 UI 업데이트
        for (int i = 0; i < 5; i++)
        {
            if (statFills.Length > i && statFills[i] != null)
                statFills[i].fillAmount = pData.eggStats[i] / 999f;

            if (statTexts.Length > i && statTexts[i] != null)
                statTexts[i].text = pData.eggStats[i].ToString();
        }

        // 2. 결과 텍스트 파악
        if (resultData != null)
        {
            if (creatureNameText != null)
            {
                creatureNameText.text = $"{resultData.name} 탄생!";
                Debug.Log($"{resultData.name} 탄생!");
            }
                

            if (gradeText != null)
            {
                // Ranks not listed in the switch keep this default grade text.
                string currentGrade = "일반";
                switch (resultData.hatchRank)
                {
                    case HatchRank.Egg: currentGrade = "계란"; break;
                    case HatchRank.Normal: currentGrade = "일반"; break;
                    case HatchRank.Special: currentGrade = "특별"; break;
                    case HatchRank.Myth: currentGrade = "신화"; break;
                }
                gradeText.text = currentGrade;
            }

            if (skillPointText != null)
                skillPointText.text = string.Format("+{0}", resultData.newSkillPoint);

            ShowCreature(resultData);
        }
        else
        {
            // With no result, the name text keeps whatever it showed before; only the grade, the
            // skill points and the creature are reset.
            if (gradeText != null) gradeText.text = "알 수 없음";
            if (skillPointText != null) skillPointText.text = "+0";
            ClearCurrentCreature();
        }
    }
    public void OnClickEncyclopedia()
    {
        Debug.Log("도감 기능은 현재 비활성화되어 있습니다.");
    }
    public void OnClickReturn()
    {
        // 로비로 돌아갈 때 결과창과 생성된 크리쳐 오브젝트를 숨깁니다.
        ClearCurrentCreature();
        gameObject.SetActive(false);

        // GameManager의 로비 진입 로직(EnterLobby) 호출
        if (GameManager.instance != null)
        {
            // 육성 상태 완전 초기화
            GameManager.instance.playerData.isRaisingEgg = false;
            // Only the five stat slots are zeroed, and the main nurture UI is refreshed afterward
            // so it reflects the cleared values.
            for (int i = 0; i < 5; i++)
                GameManager.instance.playerData.eggStats[i] = 0;
            GameManager.instance.playerData.playedMiniGameCount = 0;
            if (NurtureManager.instance != null && NurtureManager.instance.nurtureMainUI != null)
                NurtureManager.instance.nurtureMainUI.UpdateAllUI();

            // EnterLobby is called last, after the player data has been reset.
            GameManager.instance.EnterLobby();
        }    
    }

    void ResolveCreatureRoot()
    {
        if (creatureBox == null)
        {
            // A direct child named CreatureBox is tried first, then a depth-first search of deeper
            // levels.
            Transform creatureTransform = transform.Find("CreatureBox");
            if (creatureTransform == null)
                creatureTransform = FindDeepChild(transform, "CreatureBox");

            if (creatureTransform != null)
                creatureBox = creatureTransform;
        }
    }

    void ShowCreature(CreatureData resultData)
    {
        ClearCurrentCreature();

        // CreatureParent takes priority over creatureBox as the spawn parent.
        Transform summonParent = CreatureParent != null ? CreatureParent.transform : creatureBox;

        if (summonParent == null || resultData == null || string.IsNullOrEmpty(resultData.key) || ObjectPoolManager.instance == null)
            return;

        currentCreatureObject = ObjectPoolManager.instance.GetObject(resultData.key, summonParent);
        if (currentCreatureObject == null)
        {
            Debug.LogWarning($"HatchResultUI - No pooled creature for key: {resultData.key}");
            return;
        }

        currentCreatureKey = resultData.key;
        currentCreatureObject.transform.localPosition = Vector3.zero;
        currentCreatureObject.transform.localRotation = Quaternion.identity;
        currentCreatureObject.transform.localScale = Vector3.one * summonedCreatureScale;
        // The world position is then matched to the parent's, after the local values were set.
        currentCreatureObject.transform.position = summonParent.position;
    }

    void ClearCurrentCreature()
    {
        if (currentCreatureObject == null)
        {
            currentCreatureKey = null;
            return;
        }

        // The creature is returned to the pool under the stored key, or destroyed when there is no
        // pool or no key.
        if (ObjectPoolManager.instance != null && !string.IsNullOrEmpty(currentCreatureKey))
            ObjectPoolManager.instance.ReturnObject(currentCreatureKey, currentCreatureObject);
        else
            Destroy(currentCreatureObject);

        currentCreatureObject = null;
        currentCreatureKey = null;
    }

    /// <summary>
    /// Unlike the breadth-first helper in HatchProgressUI, this search is depth-first, skips parent
    /// itself and returns the first match in child order.
    /// </summary>
    static Transform FindDeepChild(Transform parent, string childName)
    {
        if (parent == null)
            return null;

        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == childName)
                return child;

            Transform found = FindDeepChild(child, childName);
            if (found != null)
                return found;
        }

        return null;
    }
}
