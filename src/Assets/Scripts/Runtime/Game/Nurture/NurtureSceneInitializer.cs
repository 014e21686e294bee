/*
 * On Start, calls SetUp on every listed database component first and then on every listed manager,
 * so the managers set up after the databases. Entries that lack the matching interface are
 * skipped.
 */
using UnityEngine;

public class NurtureSceneInitializer : MonoBehaviour
{
    [SerializeField] private MonoBehaviour[] managerSetUp;
    [SerializeField] private MonoBehaviour[] dBSetUp;

    void Start ()
    {
        foreach ( var iter in dBSetUp )
        {
            if ( iter is IDBSetUp dbSetUp )
            {
                dbSetUp.SetUp();
            }
        }

        foreach ( var iter in managerSetUp )
        {
            if ( iter is IGameSetUp gameSetUp )
            {
                gameSetUp.SetUp();
            }

        }

    }
}
