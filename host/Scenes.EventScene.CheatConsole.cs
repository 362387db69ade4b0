// EventScene: the control that opens the market popout (the black market's console) as the free
// market on Ctrl+T in a playtest build.
public static partial class Scenes
{
    static void BuildEventScene_CheatConsole()
        => Make<CheatConsoleControl>("CheatConsoleControl", SceneCanvas, ("cheatConsole", (object)Built<CheatConsole>("BlackMarketPopout").gameObject));
}
