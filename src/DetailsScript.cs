using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The dwarf details popout: name, portrait, equipment and the attack, ultimate, passive and status
/// effect panels of one dwarf, with tabs, formula toggles, stepping through the dwarves and
/// renaming. The inventory slots find it through the FindableManager in their Awake, so it
/// registers early (as the tooltips do) and the popout is active when its scene loads; it hides
/// itself in Start, once every part inside it has woken up.
/// </summary>
[DefaultExecutionOrder(-2)]
public class DetailsScript : FindableMonoBehaviour
{
    // Name limits of the rename box, as for clan names (RenamePopout, RenameClanPopout).
    private const int MIN_CHARS_LIMITED_NAMING = 1;
    private const int MAX_CHARS_LIMITED_NAMING = 9;
    private const int MIN_CHARS_NORMAL_NAMING = 3;
    private const int MAX_CHARS_NORMAL_NAMING = 18;

    public TMP_Text dwarfNameTMP;
    public DetailsDwarfBase detailsDwarf;

    // Equipment slots laid out as in the inventory slot: the main hand shows what the shield slot
    // holds (a shield, or a main-hand claw) when no main-hand weapon is worn.
    public DetailsSingleItem itemMainhand;
    public DetailsSingleItem itemOffhand;
    public DetailsSingleItem itemHelmet;
    public DetailsSingleItem itemShoulders;
    public DetailsSingleItem itemArtifact1;
    public DetailsSingleItem itemArtifact2;

    public PanelAutoAttack panelAutoAttack;
    public PanelUltimate panelUltimate;
    public PanelPassives panelPassives;
    public PanelStatusEffects panelStatusEffects;

    // Tab contents, each shown by the navigation button of the same name ("Overview" is the
    // default tab).
    public GameObject overviewPanel;
    public GameObject abilitiesPanel;
    public GameObject passivesPanel;
    public GameObject statusEffectsPanel;

    private readonly Dictionary<string, DetailsNavigationButton> _navigationButtons = new Dictionary<string, DetailsNavigationButton>();
    private Dwarf _dwarf;
    private Component _signalInventory;

    private void Start()
    {
        // The tag links in the attack and ultimate texts open this scene's info tooltip.
        TooltipInfo tooltipInfo = FindableManager.Singleton.GetFindable<TooltipInfo>();
        panelAutoAttack.tooltipInfo = tooltipInfo;
        panelUltimate.tooltipInfo = tooltipInfo;

        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        if (MainManager.Instance.IsTutorial())
        {
            TutorialManagerInventory.Instance.ButtonClicked("closed");
        }
        SignalInventory()?.SignalDetailsClosed();
    }

    public void UpdateDetails(Dwarf dwarf)
    {
        _dwarf = dwarf;

        dwarfNameTMP.text = dwarf.name;
        detailsDwarf.UpdateDwarf(dwarf);
        UpdateItems(dwarf);

        panelAutoAttack.UpdatePanel(dwarf);
        panelUltimate.UpdatePanel(dwarf);
        panelPassives.UpdatePanel(dwarf);
        panelStatusEffects.UpdatePanel(dwarf);

        // The inventory slots mark the dwarf shown here (UIDwarf.DetailsClicked asks IsActiveDwarf).
        SignalInventory()?.SignalDetailsClicked();
    }

    public bool IsActiveDwarf(Dwarf dwarf)
    {
        return dwarf != null && dwarf == _dwarf && gameObject.activeSelf;
    }

    private void UpdateItems(Dwarf dwarf)
    {
        Item mainhand = dwarf.items["WeaponMainhand"] ?? dwarf.items["Shield"];
        Item offhand = dwarf.items["WeaponOffhand"];

        itemMainhand.UpdateItem(mainhand, dwarf);
        // A two-handed weapon fills both hands, so an empty off hand shows it as a ghost.
        if (offhand == null && mainhand != null && mainhand.type.Contains("(2H)"))
        {
            itemOffhand.UpdateItem(mainhand, dwarf, true);
        }
        else
        {
            itemOffhand.UpdateItem(offhand, dwarf);
        }
        itemHelmet.UpdateItem(dwarf.items["Helmet"], dwarf);
        itemShoulders.UpdateItem(dwarf.items["Shoulders"], dwarf);
        itemArtifact1.UpdateItem(dwarf.items["Artifact1"], dwarf);
        itemArtifact2.UpdateItem(dwarf.items["Artifact2"], dwarf);
    }

    public void RegisterNavigationButton(DetailsNavigationButton navigationButton)
    {
        _navigationButtons[navigationButton.navigationButtonName] = navigationButton;
    }

    public void NavigationButtonClicked(string navigationButtonName)
    {
        overviewPanel.SetActive(navigationButtonName == "Overview");
        abilitiesPanel.SetActive(navigationButtonName == "Abilities");
        passivesPanel.SetActive(navigationButtonName == "Passives");
        statusEffectsPanel.SetActive(navigationButtonName == "StatusEffects");

        // The clicked button colours itself; the others lose the active mark and their colour.
        foreach (KeyValuePair<string, DetailsNavigationButton> navigationButton in _navigationButtons)
        {
            bool isActive = navigationButton.Key == navigationButtonName;
            navigationButton.Value.isActiveNavigation = isActive;
            if (!isActive)
            {
                navigationButton.Value.ResetButtonColor();
            }
        }
    }

    public void ToggleAutoAttackFormulas()
    {
        panelAutoAttack.ToggleFormulas();
    }

    public void ToggleUltimateFormulas()
    {
        panelUltimate.ToggleFormulas();
    }

    public void NextDwarf()
    {
        StepDwarf(1);
    }

    public void PrevDwarf()
    {
        StepDwarf(-1);
    }

    /// <summary>
    /// Shows the next or previous dwarf of the list that holds the shown one (the party, or the
    /// tavern for a tavern dwarf), wrapping at both ends.
    /// </summary>
    private void StepDwarf(int step)
    {
        List<Dwarf> dwarves = MainManager.Instance.tavernDwarfs.Contains(_dwarf) ? MainManager.Instance.tavernDwarfs : MainManager.Instance.playerDwarfs;
        if (dwarves.Count == 0)
        {
            return;
        }

        int index = dwarves.IndexOf(_dwarf);
        if (index < 0)
        {
            index = step > 0 ? 0 : dwarves.Count - 1;
        }
        else
        {
            index = (index + step + dwarves.Count) % dwarves.Count;
        }
        UpdateDetails(dwarves[index]);
    }

    /// <summary>
    /// Called by the rename box (its OK button or Enter). A name within the language's limits is
    /// written into the shown dwarf and the box closes; any other name leaves the box open.
    /// </summary>
    public void NewNameOK()
    {
        MainManager.Instance.userIsTyping = false;

        RenamePopout renamePopout = GetComponentInChildren<RenamePopout>(true);
        string newName = renamePopout.inputFieldRef.text.Trim();

        bool isLimited = LocalizationManager.Instance.IsNamingLimited();
        int minChars = isLimited ? MIN_CHARS_LIMITED_NAMING : MIN_CHARS_NORMAL_NAMING;
        int maxChars = isLimited ? MAX_CHARS_LIMITED_NAMING : MAX_CHARS_NORMAL_NAMING;
        if (_dwarf == null || newName.Length < minChars || newName.Length > maxChars)
        {
            return;
        }

        _dwarf.name = newName;
        dwarfNameTMP.text = newName;
        renamePopout.gameObject.SetActive(false);
    }

    private ISignalInventory SignalInventory()
    {
        // The character panel relays the opening and closing to its dwarf slots. Looked up again
        // once it is gone (a destroyed component compares equal to null).
        if (_signalInventory == null)
        {
            GameObject characterPanel = GameObject.Find("CharacterPanel");
            _signalInventory = characterPanel != null ? characterPanel.GetComponent<ISignalInventory>() as Component : null;
        }
        return _signalInventory as ISignalInventory;
    }
}
