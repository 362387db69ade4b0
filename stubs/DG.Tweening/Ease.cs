// Stand-in for DOTween's Ease enum and its easing curves (the standard Penner formulas).
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }

    internal static class Easing
    {
        const double Back = 1.70158, BackInOut = Back * 1.525, Elastic = 2 * Math.PI / 3, ElasticInOut = 2 * Math.PI / 4.5;

        /// <summary>The eased progress for linear progress t in 0..1 (Unset is DOTween's default, OutQuad).</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            double x = t;
            return (float)(ease switch
            {
                Ease.Linear => x,
                Ease.InSine => 1 - Math.Cos(x * Math.PI / 2),
                Ease.OutSine => Math.Sin(x * Math.PI / 2),
                Ease.InOutSine => -(Math.Cos(Math.PI * x) - 1) / 2,
                Ease.InQuad => In(x, 2), Ease.OutQuad or Ease.Unset => Out(x, 2), Ease.InOutQuad => InOut(x, 2),
                Ease.InCubic => In(x, 3), Ease.OutCubic => Out(x, 3), Ease.InOutCubic => InOut(x, 3),
                Ease.InQuart => In(x, 4), Ease.OutQuart => Out(x, 4), Ease.InOutQuart => InOut(x, 4),
                Ease.InQuint => In(x, 5), Ease.OutQuint => Out(x, 5), Ease.InOutQuint => InOut(x, 5),
                Ease.InExpo => x <= 0 ? 0 : Math.Pow(2, 10 * x - 10),
                Ease.OutExpo => x >= 1 ? 1 : 1 - Math.Pow(2, -10 * x),
                Ease.InOutExpo => x <= 0 ? 0 : x >= 1 ? 1 : x < 0.5 ? Math.Pow(2, 20 * x - 10) / 2 : (2 - Math.Pow(2, -20 * x + 10)) / 2,
                Ease.InCirc => 1 - Math.Sqrt(1 - x * x),
                Ease.OutCirc => Math.Sqrt(1 - (x - 1) * (x - 1)),
                Ease.InOutCirc => x < 0.5 ? (1 - Math.Sqrt(1 - 4 * x * x)) / 2 : (Math.Sqrt(1 - Math.Pow(-2 * x + 2, 2)) + 1) / 2,
                Ease.InElastic => x <= 0 ? 0 : x >= 1 ? 1 : -Math.Pow(2, 10 * x - 10) * Math.Sin((10 * x - 10.75) * Elastic),
                Ease.OutElastic => x <= 0 ? 0 : x >= 1 ? 1 : Math.Pow(2, -10 * x) * Math.Sin((10 * x - 0.75) * Elastic) + 1,
                Ease.InOutElastic => x <= 0 ? 0 : x >= 1 ? 1 : x < 0.5
                    ? -(Math.Pow(2, 20 * x - 10) * Math.Sin((20 * x - 11.125) * ElasticInOut)) / 2
                    : Math.Pow(2, -20 * x + 10) * Math.Sin((20 * x - 11.125) * ElasticInOut) / 2 + 1,
                Ease.InBack => (Back + 1) * x * x * x - Back * x * x,
                Ease.OutBack => 1 + (Back + 1) * Math.Pow(x - 1, 3) + Back * Math.Pow(x - 1, 2),
                Ease.InOutBack => x < 0.5
                    ? Math.Pow(2 * x, 2) * ((BackInOut + 1) * 2 * x - BackInOut) / 2
                    : (Math.Pow(2 * x - 2, 2) * ((BackInOut + 1) * (2 * x - 2) + BackInOut) + 2) / 2,
                Ease.InBounce => 1 - BounceOut(1 - x),
                Ease.OutBounce => BounceOut(x),
                Ease.InOutBounce => x < 0.5 ? (1 - BounceOut(1 - 2 * x)) / 2 : (1 + BounceOut(2 * x - 1)) / 2,
                _ => Out(x, 2)
            });
        }

        static double In(double x, int p) => Math.Pow(x, p);
        static double Out(double x, int p) => 1 - Math.Pow(1 - x, p);
        static double InOut(double x, int p) => x < 0.5 ? Math.Pow(2, p - 1) * Math.Pow(x, p) : 1 - Math.Pow(-2 * x + 2, p) / 2;

        static double BounceOut(double x)
        {
            const double n = 7.5625, d = 2.75;
            if (x < 1 / d) return n * x * x;
            if (x < 2 / d) { x -= 1.5 / d; return n * x * x + 0.75; }
            if (x < 2.5 / d) { x -= 2.25 / d; return n * x * x + 0.9375; }
            x -= 2.625 / d; return n * x * x + 0.984375;
        }
    }
}
