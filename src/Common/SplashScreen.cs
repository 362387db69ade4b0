/*
 * Plays a timed sequence of splash images, each fading in and out while a spacer slides for
 * parallax, then switches to an animated loading indicator. Start records the start time, and
 * Update derives all visuals from the elapsed time. Finish runs once, when the sequence ends or at
 * Start when there are no images. It notifies the platform handler, sets IsFinished (which
 * Bootstrapper polls) and raises OnFinished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using Common;
using Unity.Mathematics;

namespace Common
{
    public class SplashScreen : MonoBehaviour
    {
        public RectTransform Spacer;
        public Image[] SplashImages;
        public float ParrallaxDistance;
        public float SplashImageDuration;
        public float FadeDuration;

        private float startTime;
        private Color color;
        public bool IsFinished { get; private set; }
        
        [SerializeField] private SpriteRenderer _loadingSymbol;
        public CanvasGroup LoadingGroup;
        public RectTransform[] LoadingDots;
        public float DotSpeed;
        [Range(0,1f)] public float DotDuration;

        public static event System.Action OnFinished;

        private void Start()
        {
            MainManager.PlatformHandler.NotifySplashScreenStart();
            startTime = Time.time;
            color = Color.white;
            // Loading visuals start invisible and fade in only after the splash sequence ends.
            SetLoadingSymbolAlpha(0f);

            if (SplashImages == null || SplashImages.Length == 0)
            {
                Finish();
            }
        }

        void SetLoadingSymbolAlpha(float alpha)
        {
            if (LoadingGroup != null)
            {
                LoadingGroup.alpha = alpha;
            }
            if (_loadingSymbol != null)
            {
                Color color = _loadingSymbol.color;
                color.a = alpha;
                _loadingSymbol.color = color;
            }
        }

        private void Update()
        {
            var SplashScreenTime = SplashImages.Length * SplashImageDuration;
            var currentTime = (Time.time - startTime);
            // With no images the total is zero, so progress is infinity or NaN; both fail progress
            // < 1 and the loading branch runs from the first frame.
            float progress = currentTime / SplashScreenTime;

            if (progress < 1)
            {
                // Example: with 3 images of 2 seconds, at 3.2 seconds progress is about 0.53,
                // giving index 1 and a local image time of 1.2.
                var currentIndex = Mathf.FloorToInt(progress * SplashImages.Length);

                Image activeImage = SplashImages[currentIndex];
                foreach (var splashImage in SplashImages)
                {
                    splashImage.enabled = splashImage == activeImage;
                }
                
                var currentImageTime = currentTime - (currentIndex * SplashImageDuration);

                float alpha;
                // The first half of an image fades in over FadeDuration and the second half fades
                // out over the last FadeDuration. With duration 2 and fade 0.5, local time 0.25
                // gives alpha 0.5 and local time 1.8 gives 0.4.
                if (currentImageTime < SplashImageDuration * 0.5)
                {
                    alpha = Mathf.Clamp01(Mathf.InverseLerp(0, FadeDuration, currentImageTime));
                }
                else
                {
                    alpha = Mathf.Clamp01(Mathf.InverseLerp(SplashImageDuration, SplashImageDuration - FadeDuration, currentImageTime));
                }
                
                color.a = alpha;
                activeImage.color = color;
                
                if (Spacer != null)
                {
                    // The spacer width moves from 0 to minus ParrallaxDistance across the whole
                    // sequence, not per image.
                    var parallaxPos = Mathf.Lerp(0, -ParrallaxDistance, progress);
                    Spacer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, parallaxPos);
                    LayoutRebuilder.MarkLayoutForRebuild(Spacer);
                }
            }
            else
            {
                if (!IsFinished)
                {
                    Finish();
                }

                // Counts from the end of the sequence, so the loading visuals reach full alpha
                // FadeDuration seconds after it.
                float alpha = Mathf.Clamp01(Mathf.InverseLerp(SplashScreenTime, SplashScreenTime + FadeDuration, currentTime));
                SetLoadingSymbolAlpha(alpha);

                for (int i = 0; i < LoadingDots.Length; i++)
                {
                    float t = (float)i / LoadingDots.Length;
                    // f is a triangle wave between 0 and 1 with a period of 1/DotSpeed seconds,
                    // shifted by i/count per dot so the dots pulse in turn.
                    float f = math.abs(math.frac(Time.time * DotSpeed - t) * 2 - 1);
                    // With the edges reversed, x is 1 at f = 0 and falls to 0 at f = DotDuration,
                    // so a dot grows towards 1.5 only while f < DotDuration; for DotDuration 0.3
                    // that is 30 percent of each cycle.
                    float x = math.saturate(math.smoothstep(DotDuration, 0, f));
                    float tempScale = math.lerp(1, 1.5f, x);
                    LoadingDots[i].localScale = Vector3.one * tempScale;
                }
            }
        }

        private void Finish()
        {
            IsFinished = true;
            foreach (var splashImage in SplashImages)
            {
                splashImage.enabled = false;
            }

            if (LoadingGroup != null)
            {
                LoadingGroup.gameObject.SetActive(true);
            }
            if (_loadingSymbol != null)
            {
                _loadingSymbol.gameObject.SetActive(true);
            }
            MainManager.PlatformHandler.NotifySplashscreenEnd();
            OnFinished?.Invoke();
        }
    }
}
