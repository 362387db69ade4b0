/*
 * Lists the six ordering and equality comparisons for choosing a comparison mode.
 */
namespace Utils
{
    public enum EComparisonType
    {
        LessThan,
        GreaterThan,
        EqualTo,
        NotEqualTo,
        LessThanOrEqualTo,
        GreaterThanOrEqualTo
    }
}
