/*
 * Fades a sprite through coroutines that change its SpriteRenderer colour each frame: one lowers
 * alpha to zero, the other blends from a given colour back to the colour captured in Awake. Both
 * end by restoring that captured colour, and each Start method sets the shared duration before
 * starting its coroutine.
 */
using System.Collections;
using UnityEngine;

public class FadingScript : MonoBehaviour
{
    private float _time;
    private SpriteRenderer _renderer;
    private Color _originalColor;

    void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
        _originalColor = new Color(_renderer.color.r, _renderer.color.g, _renderer.color.b, _renderer.color.a);
    }

    public void StartFading(float time)
    {
        _time = time;
        StartCoroutine(FadeOutObject());
    }

    public IEnumerator FadeOutObject()
    {
        _renderer.color = _originalColor;

        float startAlpha = _renderer.color.a;
        while (_renderer.color.a > 0)
        {
            Color color = _renderer.color;
            // Each frame removes the share of the starting alpha that matches the frame's time,
            // e.g. alpha 1, duration 2 and 0.5 s frames give 0.75, 0.5, 0.25, then 0.
            float fadeAmount = color.a - (Time.deltaTime / _time * startAlpha);

            color = new Color(color.r, color.g, color.b, fadeAmount);
            _renderer.color = color;
            yield return null;
        }

        // The loop ends with the sprite invisible, and then the captured colour makes it fully
        // visible again.
        _renderer.color = _originalColor;
        yield break;
    }

    public void StartFadeFromColor(float time, Color color)
    {
        _time = time;
        StartCoroutine(FadeFromColor(color));
    }

    public IEnumerator FadeFromColor(Color color)
    {
        _renderer.color = color;
        Color colorDiff = _originalColor - color;
        float fadeEndTime = Time.time + _time;

        while (Time.time < fadeEndTime)
        {
            Color currentColor = _renderer.color;
            // Adds this frame's fraction of the full colour difference; only RGB channels above 1
            // are capped, and alpha is left as computed.
            currentColor += Time.deltaTime / _time * colorDiff;

            if (currentColor.r > 1)
                currentColor.r = 1;
            if (currentColor.g > 1)
                currentColor.g = 1;
            if (currentColor.b > 1)
                currentColor.b = 1;

            _renderer.color = currentColor;
            yield return null;
        }

        _renderer.color = _originalColor;
        yield break;
    }
}
