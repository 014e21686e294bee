/*
 * Shows one judge label. Setup writes the text and colour, then a coroutine moves the object up by
 * floatSpeed units per second and fades alpha linearly from 1 to 0 over duration seconds before
 * destroying it.
 */
using System.Collections;
using TMPro;
using UnityEngine;

// 판정 텍스트: 위로 떠오르며 사라진 뒤 스스로 파괴
public class JudgeTxt : MonoBehaviour
{
    public TextMeshProUGUI textMeshUGUI;
    public float floatSpeed = 1f;

    public void Setup(string text, Color color, float duration)
    {
        if (textMeshUGUI == null)
            textMeshUGUI = GetComponentInChildren<TextMeshProUGUI>();

        textMeshUGUI.text = text;
        textMeshUGUI.color = color;
        StartCoroutine(FloatAndFade(color, duration));
    }

    private IEnumerator FloatAndFade(Color color, float duration)
    {
        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            transform.position += Vector3.up * floatSpeed * Time.deltaTime;
            // With a duration of 0.5, alpha is 0.5 at timer 0.25.
            color.a = 1f - Mathf.Clamp01(timer / duration);
            textMeshUGUI.color = color;
            yield return null;
        }

        Destroy(gameObject);
    }
}
