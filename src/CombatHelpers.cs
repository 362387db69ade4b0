    /// <summary>
    /// Force grows with distance but ever more slowly; distance 10 gives 10·0.08·0.5 = 0.4.
    /// </summary>
    public static class CombatHelpers
    {
        public static float CalculateForceScale(float distance)
        {
            var forceScale = distance * .08f * (10 / (10 + distance));

            return forceScale;
        }
    }
