/*
 * Compares two doubles or two floats using an EComparisonType, with a 0.01 tolerance for equality.
 * CameraZoomStager uses the float version to match screen ratios against its presets.
 */
using UnityEngine;

namespace Utils
{
    public static class ComparisonExtension
    {
        public static bool Compare(this double a, double b, EComparisonType comparisonType)
        {
            switch (comparisonType)
            {
                case EComparisonType.LessThan:
                    return a < b;
                case EComparisonType.GreaterThan:
                    return a > b;
                case EComparisonType.EqualTo:
                    // Equality allows a tolerance, so 1.775 and 1.78 count as equal. A difference
                    // of exactly 0.01f fails both EqualTo and NotEqualTo.
                    return System.Math.Abs(a - b) < 0.01f;
                case EComparisonType.NotEqualTo:
                    return System.Math.Abs(a - b) > 0.01f;
                case EComparisonType.LessThanOrEqualTo:
                    return a <= b;
                case EComparisonType.GreaterThanOrEqualTo:
                    return a >= b;
            }

            // Any comparison type not listed above counts as a match.
            return true;
        }

        public static bool Compare(this float a, float b, EComparisonType comparisonType)
        {
            switch (comparisonType)
            {
                case EComparisonType.LessThan:
                    return a < b;
                case EComparisonType.GreaterThan:
                    return a > b;
                case EComparisonType.EqualTo:
                    return Mathf.Abs(a - b) < 0.01f;
                case EComparisonType.NotEqualTo:
                    return Mathf.Abs(a - b) > 0.01f;
                case EComparisonType.LessThanOrEqualTo:
                    return a <= b;
                case EComparisonType.GreaterThanOrEqualTo:
                    return a >= b;
            }

            return true;
        }
    }
}
