/*
 * Animates the alpha of a white Image for two separate effects, both advanced each frame in
 * Update. Flash shows the Image opaque and fades it out over 0.75 seconds. Fade ramps it in over
 * the first half of a given duration, calls an optional callback once as the midpoint is crossed,
 * and ramps it out over the second half. Each effect disables the Image when its timer runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashFX : MonoBehaviour
{
    public Image sr;
    private float time = 0;
    private const float maxTime = 0.75f;
    private float fadeTime = 0;
    private float maxFadeTime;
    System.Action onHalfTime;

    public void Flash()
    {
        sr.color = new Color(1, 1, 1);
        sr.enabled = true;

        time = maxTime;
    }

    public void Fade(float _time, System.Action _onHalfFade)
    {
        onHalfTime = _onHalfFade;
        sr.color = new Color(1, 1, 1, 0);
        sr.enabled = true;

        maxFadeTime = _time;
        fadeTime = _time;
        UIController.uiState = UIState.Fade;
    }

    public void Update()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
            float alpha = time / maxTime;
            sr.color = new Color(1, 1, 1, alpha);

            if (time <= 0)
            {
                sr.enabled = false;
            }
        }

        if (fadeTime > 0)
        {
            float prevFadeTime = fadeTime;
            fadeTime -= Time.deltaTime;

            // The callback fires only on the one frame where the remaining fraction crosses 0.5.
            if (prevFadeTime / maxFadeTime > 0.5f && fadeTime / maxFadeTime <= 0.5f && onHalfTime != null)
            {
                onHalfTime();
            }

            float halfTime = maxFadeTime * 0.5f;
            // With _time 2 (halfTime 1), fadeTime 1.5 gives alpha 1 - 0.5 = 0.5 while rising, and
            // fadeTime 0.5 gives 0.5 while falling.
            float alpha = fadeTime > halfTime ? 1f - ((fadeTime - halfTime) / halfTime) : fadeTime / halfTime;
            sr.color = new Color(1, 1, 1, alpha);

            if (fadeTime <= 0)
            {
                sr.enabled = false;
            }
        }
    }

}
