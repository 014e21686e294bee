/*
 * Moves the lobby character left and right from the Horizontal axis and faces its sprite in the
 * direction of travel.
 */
using UnityEngine;

public class LobbyPlayer : MonoBehaviour
{
    [Header("Movement Settings")]
    public float moveSpeed = 5f;

    private Rigidbody2D rb;
    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    private void Update()
    {
        float moveInput = Input.GetAxisRaw("Horizontal");

        if (rb != null)
        {
            // The vertical velocity is kept, so gravity still acts. With keyboard input the axis
            // is -1, 0 or 1, so moveSpeed 5 gives an x velocity of -5, 0 or 5.
            rb.velocity = new Vector2(moveInput * moveSpeed, rb.velocity.y);
        }

        // With no input the sprite keeps its last facing.
        if (moveInput > 0 && spriteRenderer != null)
        {
            spriteRenderer.flipX = false;
        }
        else if (moveInput < 0 && spriteRenderer != null)
        {
            spriteRenderer.flipX = true;
        }
    }
}
