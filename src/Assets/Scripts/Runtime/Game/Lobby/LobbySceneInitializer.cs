/*
 * On Start, calls SetUp on each inspector-listed script that implements IGameSetUp, in array
 * order; others are skipped silently.
 */
using UnityEngine;

public class LobbySceneInitializer : MonoBehaviour
{
    [SerializeField] private MonoBehaviour[] setUpTargets;

    private void Start()
    {
        foreach (var script in setUpTargets)
        {
            if (script is IGameSetUp target)
            {
                target.SetUp();
            }
        }
    }
}
