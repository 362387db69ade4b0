namespace Platforms.Ui
{
    /// <summary>
    /// Override of the player's choice to show tooltips on gamepad; Ignore leaves the choice in force.
    /// </summary>
    public enum TooltipVisibleState
    {
        Ignore = 0,
        ForceActive,
        ForceInactive
    }
}
