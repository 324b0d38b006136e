/*
 * StartFade blends from the current overlay color toward the target in Update, advancing by
 * deltaTime each frame. SetScreenOverlayColor sets the color at once and zeroes the duration,
 * which stops any fade in progress.
 */
using UnityEngine;

// The screen overlay: set at once, or blended to a color over time.
public class CameraFade : MonoBehaviour
{
    public Color overlayColor;
    Color fadeFrom, fadeTo;
    float fadeDuration, fadeTime;

    public void SetScreenOverlayColor(Color color)
    {
        overlayColor = fadeTo = color;
        fadeDuration = 0;
    }

    public void StartFade(Color color, float duration)
    {
        fadeFrom = overlayColor;
        fadeTo = color;
        fadeDuration = duration;
        fadeTime = 0;
    }

    void Update()
    {
        if (fadeTime < fadeDuration)
        {
            fadeTime += Time.deltaTime;
            overlayColor = Color.Lerp(fadeFrom, fadeTo, fadeTime / fadeDuration);
        }
    }
}
