/*
 * Sets up the title camera and plays its opening pan. Awake picks an orthographic size and a
 * resting Y from the screen aspect ratio and stores the light's configured intensity. Then Start,
 * or the Bootstrapper's OnFinished event during a splash screen, runs the entry sequence once per
 * game, tracked by MainManager.gameHasStarted. Later visits place the camera at rest at once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class CameraMover : MonoBehaviour
{
    public Light2D lightSource;
    
    private Camera _camera;
    private float _lightsourceIntensity;
    private float _yAdjustment = 0.08f;

    private void Awake()
    {
        _camera = GetComponent<Camera>();

        // Example: 1920x1080 gives 1.78, so size 270 with the default Y of 0.08. 1440x900 gives
        // 1.6, which falls in the 1.575 band for size 300 and Y 0.38.
        float ratio = (float)Screen.width / (float)Screen.height;

        if (ratio >= 1.7f)
        {
            _camera.orthographicSize = 270;
        }
        else if (ratio > 1.625f)
        {
            _camera.orthographicSize = 288;
            _yAdjustment = 0.26f;;
        }
        else if (ratio > 1.575f)
        {
            _camera.orthographicSize = 300;
            _yAdjustment = 0.38f;;
        }
        else if (ratio > 1.475f)
        {
            _camera.orthographicSize = 320;
            _yAdjustment = 0.58f;
        }
        else
        {
            _camera.orthographicSize = 360f;
            _yAdjustment = 0.98f;
        }
        
        // Sizes are written in hundredths, so 270 becomes 2.7 world units.
        _camera.orthographicSize /= 100;

        _lightsourceIntensity = lightSource.intensity;

        if (MainManager.PlatformHandler.InSplashscreen)
        {
            // The handler unsubscribes itself after its first call.
            Common.Bootstrapper.OnFinished += OnBootstrapperFinished;
        }
    }

    private void Start()
    {
        if (Common.Bootstrapper.Loading)
        {
            // While the bootstrapper loads, the camera waits at the pan's start point with the
            // light off.
            transform.position = new Vector3(0, -8.5f, -10f);
            lightSource.intensity = 0;
        }
        
        if (MainManager.PlatformHandler.InSplashscreen)
            return;

        TryStartSequence();
    }

    private void TryStartSequence()
    {
        if (!MainManager.Instance.gameHasStarted)
        {
            EntrySequence();
            MainManager.Instance.gameHasStarted = true;
            return;
        }

        transform.position = new Vector3(0, _yAdjustment, -10f);
    }

    private void EntrySequence()
    {
        // Pans from Y -8.5 up to the resting Y over three seconds, while the light rises from zero
        // back to its stored intensity over the same time.
        transform.DOMove(new Vector3(0, _yAdjustment, -10f), 3.0f).SetEase(Ease.InOutSine).From(new Vector3(0, -8.5f, -10f), true, false);

        lightSource.intensity = 0;
        float lerpTime = 3f;
        DOTween.To(() => lightSource.intensity, x => lightSource.intensity = x, _lightsourceIntensity, lerpTime).SetEase(Ease.InOutSine);
    }
    
    private void OnBootstrapperFinished()
    {
        Invoke(nameof(EntrySequence), 0.01f);
        MainManager.Instance.gameHasStarted = true;
        Common.Bootstrapper.OnFinished -= OnBootstrapperFinished;
    }
}
