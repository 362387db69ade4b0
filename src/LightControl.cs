/*
 * Drives a 2D light. It fades from startIntensity to targetIntensity, then, while updateFlicker is
 * set, keeps easing toward random intensities around the target. _isChanging is shared by Update
 * and the coroutine and keeps a new flicker from starting until the current change ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Random = System.Random;

public class LightControl : MonoBehaviour
{
    public float startIntensity;
    public float targetIntensity;
    public float fadeInDuration;

    public float flickerPerc;
    public float flickerDuration;
    public bool updateFlicker;

    private bool _isChanging = true;
    
    private Light2D _lightSource;

    private Random rand;

    private void Awake () {
        
        rand = new Random();
        
        _lightSource = gameObject.GetComponent<Light2D>();
    }

    private void Start () {
        _lightSource.intensity = startIntensity;
        // With equal intensities no fade is needed, so flickering may begin on the first Update.
        if (startIntensity != targetIntensity) {
            StartCoroutine(GraduallyChangeIntensityToValue(targetIntensity,fadeInDuration));
        }
        else {
            _isChanging = false;
        }
    }

    private void Update () {
        if (updateFlicker && !_isChanging) {
            // With targetIntensity 2 and flickerPerc 0.25, the new value is drawn uniformly from
            // 1.5 to 2.5.
            var minIntensity = targetIntensity * (1 - flickerPerc);
            var maxIntensity = targetIntensity * (1 + flickerPerc);
            var newIntensity = minIntensity + ((float)rand.NextDouble() * (maxIntensity - minIntensity));
            // StartCoroutine runs the coroutine up to its first yield at once, and it sets
            // _isChanging before that yield, so the next Update does not start another.
            StartCoroutine(GraduallyChangeIntensityToValue(newIntensity,flickerDuration));
        }
    }

    private IEnumerator GraduallyChangeIntensityToValue (float targetValue, float duration) {
        _isChanging = true;
        var currentTime = 0f;
        var start = _lightSource.intensity;
        while (currentTime < duration) {
            currentTime += Time.deltaTime;
            // Mathf.Lerp clamps the fraction at 1, so the last frame lands exactly on targetValue
            // even when currentTime passes duration. With a duration of zero or less the loop is
            // skipped and the intensity stays unchanged.
            _lightSource.intensity = Mathf.Lerp(start, targetValue, currentTime / duration);
            yield return null;
        }
        _isChanging = false;
    }
}
