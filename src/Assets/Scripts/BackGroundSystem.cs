using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One scrolling layer whose tiles sit side by side along X. A bgWidth of 0 means the width is
/// measured from the first tile's sprite on the next SetUp.
/// </summary>
[System.Serializable]
public class ParallaxLayer
{
    [Header("해당 층(Layer)의 배경 오브젝트들")]
    [Tooltip("원활한 루프를 위해 최소 2개 이상을 지정해야 합니다.")]
    public Transform[] bgTransforms;
    
    /// <summary>
    /// Measured only while it is 0 or less. Once positive it is kept, so a later sprite of a
    /// different width keeps the old tile spacing.
    /// </summary>
    [HideInInspector] public float bgWidth = 0f;
    
    [Header("스크롤 스피드 (우측에서 좌측으로)")]
    public float scrollSpeed = 5f;
    
    [Header("어느 좌표(X)를 넘어가면 뒤로 보낼지 기준점")]
    [Tooltip("화면 왼쪽으로 완전히 사라지는 X 좌표를 입력하세요. (예: -20)")]
    public float leftThreshold = -20f;
}

public class BackGroundSystem : MonoBehaviour
{
    [Header("지도(지역)별 배경 이미지 세팅")]
    public List<MapBackgroundData> mapBgDataList;

    // 에디터에서 최대 레이어 개수만큼 미리 등록된 레이어들
    [Space(10)]
    [Header("모든 스테이지를 통틀어 '최대 레이어 개수'만큼 등록")]
    [Tooltip("예: 4겹이 최대면 4개의 레이어를 세팅해두세요.")]
    public ParallaxLayer[] layers;

    // 세팅 함수
    public void SetUp(StageCategoryType currentCategory)
    {
        // Stays null when no entry matches the category, and then every layer is hidden below.
        MapBackgroundData targetData = null;

        // 1. 현재 스테이지와 같은 이미지 도장(카테고리) 찾기
        if (mapBgDataList != null)
        {
            foreach (var data in mapBgDataList)
            {
                if (data.category == currentCategory)
                {
                    targetData = data;
                    break;
                }
            }
        }

        // 2. 레이어(배경들) 갈아끼우기 및 스테이지 초기화
        if (layers == null) return;

        for (int layerIdx = 0; layerIdx < layers.Length; layerIdx++)
        {
            ParallaxLayer layer = layers[layerIdx];
            // A layer with no tiles is left untouched, neither hidden nor shown.
            if (layer.bgTransforms == null || layer.bgTransforms.Length == 0) continue;

            Sprite targetSprite = null;

            // 현재 지도 데이터에 이 레이어 번호(Index)에 해당하는 그림이 있는지 확인
            if (targetData != null && targetData.layerSprites != null && layerIdx < targetData.layerSprites.Count)
            {
                targetSprite = targetData.layerSprites[layerIdx];
            }

            // ⭐ 핵심: 이 지도에서 쓰지 않는 레이어(예: 고대에 없는 초원 전경 등)라면 레이어 통째로 숨기기
            if (targetSprite == null)
            {
                foreach (var bg in layer.bgTransforms)
                {
                    if (bg != null) bg.gameObject.SetActive(false);
                }
                continue; 
            }

            // 그림이 있다면 눈에 보이게 켜주기!
            foreach (var bg in layer.bgTransforms)
            {
                if (bg != null)
                {
                    bg.gameObject.SetActive(true); // 다시 켜기
                    SpriteRenderer sr = bg.GetComponent<SpriteRenderer>();
                    if (sr != null) sr.sprite = targetSprite;
                }
            }

            // 3. 타일 너비(bgWidth) 자동 계산 및 위치 초기화
            if (layer.bgWidth <= 0f)
            {
                SpriteRenderer sr = layer.bgTransforms[0].GetComponent<SpriteRenderer>();
                if (sr != null && sr.sprite != null)
                {
                    // bounds is in world space, so the tile's scale is included in the width.
                    layer.bgWidth = sr.bounds.size.x;
                }

                if (layer.bgWidth <= 0f)
                {
                    Debug.LogWarning($"BackgroundSystem: 레이어 인덱스 [{layerIdx}]번의 배경 폭을 자동 계산하지 못했습니다.");
                }
            }

            // 이미지가 바뀌었으니 타일 간격 다시 맞추기
            if (layer.bgWidth > 0f && layer.bgTransforms.Length > 0)
            {
                // Tiles are spaced from the first one. With the first at x=0 and width 20, the
                // others go to x=20, 40 and so on.
                Vector3 targetPos = layer.bgTransforms[0].position;
                for (int bgIdx = 1; bgIdx < layer.bgTransforms.Length; bgIdx++)
                {
                    if (layer.bgTransforms[bgIdx] != null)
                    {
                        layer.bgTransforms[bgIdx].position = new Vector3(targetPos.x + (layer.bgWidth * bgIdx), targetPos.y, targetPos.z);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts one coroutine per layer. Calling this again adds more coroutines, so each layer then
    /// moves that many times per frame.
    /// </summary>
    public void StartBackGroundMove()
    {
        if (layers == null) return;

        for (int layerIdx = 0; layerIdx < layers.Length; layerIdx++)
        {
            StartCoroutine(BackGroundMoveCoroutine(layers[layerIdx]));
        }
    }

    // 백그라운드(Info) 오브젝트 이동
    private IEnumerator BackGroundMoveCoroutine(ParallaxLayer layer)
    {
        if (layer.bgTransforms == null || layer.bgTransforms.Length == 0) yield break;

        // Runs until the coroutine is stopped or this object is disabled or destroyed.
        while(true)
        {
            // 1. 주어진 스피드대로 왼쪽으로 이동
            for (int i = 0; i < layer.bgTransforms.Length; i++)
            {
                // Vector3.left는 X축으로 -1 이동을 의미함
                layer.bgTransforms[i].Translate(Vector3.left * layer.scrollSpeed * Time.deltaTime);
            }

            // 2. 화면 밖(Threshold)으로 나간 타일 감지 및 텔레포트(Reposition)
            for (int i = 0; i < layer.bgTransforms.Length; i++)
            {
                // 해당 타일이 설정된 왼쪽 한계선(leftThreshold)보다 왼쪽으로 넘어갔다면?
                if (layer.bgTransforms[i].position.x <= layer.leftThreshold)
                {
                    // 배경 타일 중 화면에서 가장 오른쪽에(X값이 가장 큰) 있는 타일을 찾아서 그 우측에 바짝 붙임
                    float maxRightX = layer.bgTransforms[i].position.x; // 초기값
                    
                    // This includes tile i itself, so the value is never lower than its own x.
                    for (int j = 0; j < layer.bgTransforms.Length; j++)
                    {
                        if (layer.bgTransforms[j].position.x > maxRightX)
                        {
                            maxRightX = layer.bgTransforms[j].position.x;
                        }
                    }

                    // 빈틈 없이 연결하기 위해 bgWidth(타일의 실제 스프라이트 폭)를 더해줌
                    Vector3 newPos = layer.bgTransforms[i].position;
                    // With tiles at -20 and 0, width 20 and a threshold of -20, the tile at -20
                    // jumps to x=20.
                    newPos.x = maxRightX + layer.bgWidth;
                    layer.bgTransforms[i].position = newPos;
                }
            }

            yield return null;
        }
    }
}
