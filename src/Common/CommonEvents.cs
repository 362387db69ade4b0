namespace Common
{
    public static class CommonEvents
    {
        /// <summary>
        /// Rewired action ids matching mouse actions. Lockdown toggles a card's lock like a right
        /// click, which on gamepad is the secondary action (as the event cards lock with 14).
        /// </summary>
        public enum ERewiredCorrespondence
        {
            Lockdown = RewiredConsts.Action.UiSecondaryAction
        }
    }
}
