/*
 * After StartAnim, Update squashes x against y for 'duration' seconds with a sine of two full
 * cycles that fades to zero; a negative time means idle.
 */
using UnityEngine;

// Jelly wobble of the quest board when new quests arrive.
public class GelatinaStartFX : MonoBehaviour
{
    public float duration = 0.6f;
    public float strength = 0.1f;

    float time = -1;

    public void StartAnim()
    {
        time = 0;
    }

    void Update()
    {
        if (time < 0)
            return;

        time += Time.deltaTime;
        float prog = Mathf.Clamp01(time / duration);
        float wobble = Mathf.Sin(prog * Mathf.PI * 4) * (1 - prog) * strength;
        transform.localScale = new Vector3(1 + wobble, 1 - wobble, 1);

        // At prog 1 the wobble is zero, so the scale ends at exactly 1.
        if (prog >= 1)
            time = -1;
    }
}
