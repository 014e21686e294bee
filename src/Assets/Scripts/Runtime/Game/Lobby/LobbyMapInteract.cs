/*
 * Marks a lobby area where the player can open a map. A trigger shows a spacebar prompt while a
 * Player-tagged collider is inside. Pressing Space there toggles the map UI and hides the lobby
 * character while the map is open. Both UI objects start hidden.
 */
using UnityEngine;

public class LobbyMapInteract : MonoBehaviour
{
    [Header("UI References")]
    public GameObject spacebarImageUI;
    public GameObject mapUI;

    private bool isPlayerInRange;

    private void Start()
    {
        if (spacebarImageUI != null)
        {
            spacebarImageUI.SetActive(false);
        }

        if (mapUI != null)
        {
            mapUI.SetActive(false);
        }
    }

    private void Update()
    {
        if (isPlayerInRange && Input.GetKeyDown(KeyCode.Space))
        {
            if (mapUI != null)
            {
                // The character's active state is set to the opposite of the map's new state, so
                // it reappears when the map closes. This needs LobbyManager.instance.
                mapUI.SetActive(!mapUI.activeSelf);
                LobbyManager.instance.character.SetActive(!mapUI.activeSelf);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only colliders tagged Player count, so other bodies entering the trigger do not enable
        // the prompt or the Space key.
        if (collision.CompareTag("Player"))
        {
            isPlayerInRange = true;
            if (spacebarImageUI != null)
            {
                spacebarImageUI.SetActive(true);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            isPlayerInRange = false;
            if (spacebarImageUI != null)
            {
                spacebarImageUI.SetActive(false);
            }
        }
    }
}
