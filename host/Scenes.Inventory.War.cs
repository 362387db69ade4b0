// Inventory, the battle part: the to-war button that starts the chosen battle after its preparation.
public static partial class Scenes
{
    static void BuildInventory_War() => Make<ButtonToWarInventory>("ButtonToWarInventory", SceneCanvas);
}
