namespace Common
{
    /// <summary>
    /// The input device the player is using. Undefined is 0: nothing has been detected yet.
    /// </summary>
    public enum EControlScheme
    {
        Undefined,
        None,
        Keyboard,
        Mouse,
        Gamepad,
        Touch
    }
}
