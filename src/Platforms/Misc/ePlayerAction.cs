namespace Platforms.Misc
{
    /// <summary>
    /// Rewired action ids of the radial quick-navigation menu. The move and radial stick axes have
    /// no action in RewiredConsts.Action and take ids after its highest (32); the radial menu's
    /// glyph is the right stick.
    /// </summary>
    public enum ePlayerAction
    {
        NavigateInUIDirectional_X = RewiredConsts.Action.UiHorizontal,
        NavigateInUIDirectional_Y = RewiredConsts.Action.UiVertical,
        UIRadialNavigation = RewiredConsts.Action.RightStick,
        Move_X = 33,
        Move_Y = 34,
        RadialNavigationMove_X = 39,
        RadialNavigationMove_Y = 40
    }
}
