// Stand-in for DOTween's TextMesh Pro module: the text's alpha fade.
using TMPro;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTweenModuleTMPro
    {
        public static TweenerCore<float> DOFade(this TMP_Text target, float endValue, float duration)
            => ShortcutExtensions.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
    }
}
