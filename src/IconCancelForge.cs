/// <summary>
/// Forge cancel button: its tooltip explains cancelling, and a click asks the forge manager to
/// cancel the forge.
/// </summary>
public class IconCancelForge : IconButton
{
    protected override void Awake() { }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CANCEL_FORGE_INFO");
    }

    public override void SymbolClicked()
    {
        ForgeManager.Instance.CancelForge();
    }

}
