/*
 * Keeps string-keyed pools of inactive prefab instances, one layout per GameState, and rebuilds
 * them on Awake and after every scene load. ApplyPoolData reads the state from GameManager, clears
 * the old pool, deep-copies the matching PoolDataSet, and Initialize pre-creates objects under one
 * parent per key and starts a cleaner coroutine for each key. GetObject hands out a queued object
 * or a new one, ReturnObject deactivates it and queues it again, and ObjectCleaner trims queues
 * that grow past max_count. objDatas, obj_que and obj_parents share the same keys and are filled
 * and cleared together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ObjectPoolManager : DontDestroySingleton<ObjectPoolManager>
{
    // 오브젝트 정보들을 필드에서 먼저 정하고 Initialize()에서 키 값이 겹치지 않으면 할당
    [Serializable]
    public class PoolData
    {
        public int init_count;                  // 초기 생성
        public int max_count;                   // 최대 생성
        public string keyType;                  // 딕셔너리 참조 key
        public GameObject obj;    // 생성할 프리팹

        public PoolData()
        {
        }

        /// <summary>
        /// Copies the four fields; obj still points at the same prefab, so only the settings are
        /// duplicated, not the GameObject.
        /// </summary>
        public PoolData(PoolData other)
        {
            init_count = other.init_count;
            max_count = other.max_count;
            keyType = other.keyType;
            obj = other.obj;
        }
    }

    [Serializable]
    public class PoolDataSet
    {
        public GameState gameState;             // 상태 key
        public PoolData[] poolDataArr;          // 오브젝트 정보 그룹

        public PoolDataSet()
        {
        }

        /// <summary>
        /// Deep copy: every PoolData is cloned, so the copy can be replaced without touching the
        /// source entries; a null source array stays null.
        /// </summary>
        public PoolDataSet(PoolDataSet other)
        {
            gameState = other.gameState;

            if (other.poolDataArr != null)
            {
                poolDataArr = new PoolData[other.poolDataArr.Length];
                for (int i = 0; i < other.poolDataArr.Length; i++)
                {
                    poolDataArr[i] = new PoolData(other.poolDataArr[i]);
                }
            }
        }
    }

    // 현재 상태의 오브젝트 정보
    private Dictionary<string, PoolData> objDatas = new Dictionary<string, PoolData>();
    // key의 값을 오브젝트 이름으로 갖는 큐
    private Dictionary<string, Queue<GameObject>> obj_que = new Dictionary<string, Queue<GameObject>>();
    // 오브젝트 이름을 키로 갖는 오브젝트 부모 딕셔너리
    private Dictionary<string, Transform> obj_parents = new Dictionary<string, Transform>();
    /// <summary>
    /// Starts as -1 cast to GameState so the first ApplyPoolData does not count as already applied;
    /// the objDatas.Count check there also forces a rebuild whenever the pool is empty.
    /// </summary>
    private GameState currentPoolState = (GameState)(-1);

    // 상태 별로 clear 해줄 오브젝트 모음
    public PoolDataSet[] poolDataArr;

    /// <summary>
    /// Working copy of the applied set: SetPoolData fills it, Initialize reads it, ClearPool nulls
    /// it.
    /// </summary>
    public PoolDataSet poolDataSet;

    /// <summary>
    /// Wait between trims in each ObjectCleaner loop; each wait removes at most one surplus object
    /// per key.
    /// </summary>
    public float cleanerTime;

    #region DontDestroy 활성화 상태일 때
    private void Awake()
    {
        base.Awake();

        // A second manager only hands its inspector sets to the existing instance; they take
        // effect the next time that instance rebuilds, which ApplyPoolData skips while the state
        // is unchanged and the pool is filled.
        if (instance != this)
        {
            instance.MergePoolDataSets(poolDataArr);
            return;
        }

        // Only the surviving instance subscribes, and OnDestroy unsubscribes only that same
        // instance, so each scene load triggers one rebuild.
        SceneManager.sceneLoaded += OnSceneLoaded;
        MergePoolDataSets(poolDataArr);
        ApplyPoolData(ResolveTargetState());
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        ApplyPoolData(ResolveTargetState());
    }

    private GameState ResolveTargetState()
    {
        // Without a GameManager the pool falls back to the StartScene layout.
        if (GameManager.instance != null)
        {
            return GameManager.instance.currentState;
        }

        return GameState.StartScene;
    }

    // 오브젝트 실제 생성
    private GameObject CreateNewObject(PoolData data)
    {
        // New instances start inactive and unparented; the caller sets the parent.
        GameObject obj1 = Instantiate(data.obj);

        obj1.gameObject.SetActive(false);

        return obj1;
    }

    public void SetPoolData(GameState gameState)
    {
        PoolDataSet foundSet = FindPoolDataSet(gameState);
        // A state with no set gets an empty one plus a warning, so Initialize builds nothing for
        // it.
        poolDataSet = foundSet != null ? new PoolDataSet(foundSet) : CreateEmptyPoolDataSet(gameState);
    }

    public void ApplyPoolData(GameState gameState)
    {
        if (currentPoolState == gameState && objDatas.Count > 0)
        {
            return;
        }

        // ClearPool must run first: it nulls poolDataSet and stops the cleaners bound to the old
        // queues before SetPoolData and Initialize build the new ones.
        ClearPool();
        SetPoolData(gameState);
        Initialize();
        currentPoolState = gameState;
    }

    private PoolDataSet FindPoolDataSet(GameState gameState)
    {
        if (poolDataArr == null)
        {
            return null;
        }

        for (int i = 0; i < poolDataArr.Length; i++)
        {
            if (poolDataArr[i] != null && poolDataArr[i].gameState == gameState)
            {
                return poolDataArr[i];
            }
        }

        return null;
    }

    private PoolDataSet CreateEmptyPoolDataSet(GameState gameState)
    {
        Debug.LogWarning($"ObjectPoolManager - PoolDataSet missing for {gameState}");
        return new PoolDataSet
        {
            gameState = gameState,
            poolDataArr = new PoolData[0]
        };
    }

    /// <summary>
    /// Merges per GameState: unknown states are appended, and a known state is replaced as a whole
    /// set when the incoming one has entries or the existing one has none. Example: existing
    /// StartScene with 2 entries plus incoming StartScene with 0 keeps the 2; incoming with 1 entry
    /// replaces them.
    /// </summary>
    public void MergePoolDataSets(PoolDataSet[] incomingSets)
    {
        if (incomingSets == null || incomingSets.Length == 0)
        {
            return;
        }

        // Existing non-null sets are copied first, in order, so matches found below replace in
        // place.
        List<PoolDataSet> mergedSets = new List<PoolDataSet>();

        if (poolDataArr != null)
        {
            for (int i = 0; i < poolDataArr.Length; i++)
            {
                if (poolDataArr[i] == null)
                {
                    continue;
                }

                mergedSets.Add(new PoolDataSet(poolDataArr[i]));
            }
        }

        for (int i = 0; i < incomingSets.Length; i++)
        {
            PoolDataSet incoming = incomingSets[i];
            if (incoming == null)
            {
                continue;
            }

            int existingIndex = mergedSets.FindIndex(data => data.gameState == incoming.gameState);
            if (existingIndex < 0)
            {
                mergedSets.Add(new PoolDataSet(incoming));
                continue;
            }

            bool incomingHasData = incoming.poolDataArr != null && incoming.poolDataArr.Length > 0;
            bool existingHasData = mergedSets[existingIndex].poolDataArr != null && mergedSets[existingIndex].poolDataArr.Length > 0;
            if (incomingHasData || !existingHasData)
            {
                mergedSets[existingIndex] = new PoolDataSet(incoming);
            }
        }

        // Stored entries are all copies, so later edits to incomingSets do not reach the pool.
        poolDataArr = mergedSets.ToArray();
    }
    #endregion


    // initialize 양식에 맞게 초기화
    private void Initialize()
    {
        Queue<GameObject> temp_que;

        if (poolDataSet == null || poolDataSet.poolDataArr == null)
        {
            return;
        }

        foreach (PoolData data in poolDataSet.poolDataArr)
        {
            temp_que = new Queue<GameObject>();

            // 잘못된 데이터와 중복 키 방지
            if (string.IsNullOrEmpty(data.keyType) || data.obj == null || objDatas.ContainsKey(data.keyType))
            {
                continue;
            }

            objDatas.Add(data.keyType, data);

            GameObject parent = new GameObject(data.keyType);
            // Each key gets its own parent under the manager; ReturnObject moves objects back
            // under it.
            parent.transform.SetParent(instance.transform, false);
            obj_parents.Add(data.keyType, parent.transform);

            // Data의 초기 생성 개수만큼 생성하여 큐에 담기
            for (int i = 0; i < data.init_count; i++)
            {
                GameObject obj = CreateNewObject(data);

                obj.transform.SetParent(parent.transform, false);

                temp_que.Enqueue(obj);
            }

            // 최종 리스트 클래스에 초기 생성된 오브젝트 저장하기
            obj_que.Add(data.keyType, temp_que);

            // Started after the obj_que entry is added, because the coroutine looks up both
            // dictionaries before its first yield and stops if either key is missing.
            StartCoroutine(ObjectCleaner(data.keyType));
        }
    }

    // 사용을 원할 때 참조
    public GameObject GetObject(string keyType, Transform parent)
    {
        Queue<GameObject> temp_que;

        // An unregistered key returns null rather than throwing.
        if (!instance.obj_que.TryGetValue(keyType, out temp_que))
        {
            Debug.Log("ObjectPoolManager - GetObject() : KeyType Null");
            return null;
        }

        // 키 값에 해당하는 큐에 들어있는 오브젝트가 있다면 활성화 후 반환
        if (temp_que.Count > 0)
        {
            GameObject obj = temp_que.Dequeue();
            obj.transform.SetParent(parent, false);
            obj.SetActive(true);
            return obj;
        }
        // 없을 경우 새로 만들어 활성화 후 반환
        else
        {
            // An empty queue does not limit output: new instances are made regardless of
            // max_count, and the cleaner trims any surplus after they are returned.
            GameObject obj = instance.CreateNewObject(instance.objDatas[keyType]);

            obj.transform.SetParent(parent, false);
            obj.SetActive(true);

            return obj;
        }
    }

    // 오브젝트를 소유할 수 없고 큐에 되돌려 놓을 곳으로 보내주기 
    public void ReturnObject(string keyType, GameObject obj, Vector3 pos = default(Vector3))
    {
        Queue<GameObject> temp_que;
        // 키(문자열) 값으로 해당되는 큐가 있는지 확인. 없을 시 배제
        if (!instance.obj_que.TryGetValue(keyType, out temp_que))
        {
            Debug.Log("ObjectPoolManager - ReturnObject() : KeyType Null And Object Destroy");
            Destroy(obj);
            return;
        }

        obj.transform.SetParent(obj_parents[keyType], false);
        // The world position is set after reparenting and defaults to the origin.
        obj.transform.position = pos;
        obj.SetActive(false);
        temp_que.Enqueue(obj);
        instance.obj_que[keyType] = temp_que;
    }

    // 큐의 오브젝트가 최대 생성 개수를 넘으면 주기적으로 제거하는 함수
    private IEnumerator ObjectCleaner(string keyType)
    {
        PoolData data;

        if (!instance.objDatas.TryGetValue(keyType, out data))
        {
            Debug.Log($"ObjectPoolManager - ObjectCleaner() : KeyType {keyType} is  Null");
            yield break;
        }

        Queue<GameObject> temp_que;

        if (!instance.obj_que.TryGetValue(keyType, out temp_que))
        {
            Debug.Log($"ObjectPoolManager - ObjectCleaner() : KeyType {keyType} is  Null");
            yield break;
        }

        while (true)
        {
            // Example: with max_count 5 and 8 queued, three loop passes destroy one each from the
            // front, leaving 5.
            if (temp_que.Count > data.max_count)
            {
                Destroy(temp_que.Dequeue());
                instance.obj_que[data.keyType] = temp_que;
            }
            yield return new WaitForSeconds(cleanerTime);
        }
    }

    public void ClearPool()
    {
        // Only queued objects are destroyed here; objects handed out by GetObject survive and are
        // destroyed on return if their key is gone.
        foreach (KeyValuePair<string, Queue<GameObject>> entry in obj_que)
        {
            foreach (GameObject obj in entry.Value)
            {
                Destroy(obj);
            }
        }
        obj_que.Clear();
        objDatas.Clear();
        poolDataSet = null;

        foreach (Transform parent in obj_parents.Values)
        {
            Destroy(parent.gameObject);
        }
        obj_parents.Clear();

        // StopAllCoroutines stops every coroutine on this component, not just the cleaners.
        StopAllCoroutines();
    }
}
