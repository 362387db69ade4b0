// Stand-in for DOTween's UI module: fades and colour tweens on CanvasGroup and Image.
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
            => ShortcutExtensions.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        public static TweenerCore<float> DOFade(this Image target, float endValue, float duration)
            => ShortcutExtensions.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        public static TweenerCore<Color> DOColor(this Image target, Color endValue, float duration)
            => ShortcutExtensions.Col(target, () => target.color, c => target.color = c, endValue, duration);
    }
}
