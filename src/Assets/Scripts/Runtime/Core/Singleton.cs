using UnityEngine;

// 처음 깨어난 오브젝트가 instance 가 되고, 이후 생긴 오브젝트는 스스로 파괴
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance;

    protected void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }
}

// Singleton 과 같고, instance 는 씬이 바뀌어도 유지
public class DontDestroySingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance;

    protected void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }
}
