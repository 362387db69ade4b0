/*
 * Builds the grid of bonus formation icons. Awake finds the formation tooltip and maps each
 * formation to a sprite name under Resources/formations. Start then instantiates one prefab per
 * mapped entry. Each icon takes one of three looks: locked (greyed background, faint symbol, no
 * tooltip); unlocked but not in effect (idle sprite, black symbol); or unlocked and in effect for
 * the current clan (active sprite, white symbol, and the count from the formations dictionary
 * passed on for the tooltip numbers).
 */
using OPS.AntiCheat;
using System.Collections.Generic;
using UnityEngine;

public class BonusFormationGroup : MonoBehaviour
{
    public GameObject bonusFormationPrefab;
    public Sprite spriteIdle;
    public Sprite spriteActive;

    /// <summary>
    /// Formations currently in effect, keyed to the value that becomes each icon's dwarfAmount,
    /// filled from ClanHelpers.GetFormations(false).
    /// </summary>
    private Dictionary<ClanHelpers.Formation, int> _formations;
    private List<ClanHelpers.Formation> _unlockedFormations;
    private Dictionary<ClanHelpers.Formation, string> _formationSymbols;
    private TooltipInfoFormation _tooltip;

    private void Awake()
    {
        // Uses FindableManager when it exists; otherwise it relies on a scene object named
        // TooltipInfoFormation.
        _tooltip = PersistentSingleton<FindableManager>.Exists ? PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipInfoFormation>() : GameObject.Find("TooltipInfoFormation").GetComponent<TooltipInfoFormation>();

        // assign formation symbols
        _formationSymbols = new Dictionary<ClanHelpers.Formation, string>();
        // Only formations listed here get an icon, and Add throws if a formation is listed twice.
        _formationSymbols.Add(ClanHelpers.Formation.Bannerlords, "formation_bannerlords");
        _formationSymbols.Add(ClanHelpers.Formation.BurningLegion, "formation_burning_legion");
        _formationSymbols.Add(ClanHelpers.Formation.Crusade, "formation_crusade");
        _formationSymbols.Add(ClanHelpers.Formation.PackOfThieves, "formation_pack_of_thieves");
        _formationSymbols.Add(ClanHelpers.Formation.Ragtag, "formation_ragtag");
        _formationSymbols.Add(ClanHelpers.Formation.Berserkers, "formation_berserkers");
        _formationSymbols.Add(ClanHelpers.Formation.Rangers, "formation_rangers");
        _formationSymbols.Add(ClanHelpers.Formation.Wizardry, "formation_wizardry");
        _formationSymbols.Add(ClanHelpers.Formation.BattleruneInferno, "formation_battlerune_inferno");
        _formationSymbols.Add(ClanHelpers.Formation.BattleruneCelestialArrows, "formation_battlerune_celestial_arrows");
        _formationSymbols.Add(ClanHelpers.Formation.BattleruneCataclysm, "formation_battlerune_cataclysm");
        _formationSymbols.Add(ClanHelpers.Formation.SoldiersOfHeaven, "formation_soldiers_of_heaven");
        _formationSymbols.Add(ClanHelpers.Formation.OrderOfFrost, "formation_order_of_frost");
        _formationSymbols.Add(ClanHelpers.Formation.BloodHunters, "formation_blood_hunters");
        _formationSymbols.Add(ClanHelpers.Formation.HolyAlliance, "formation_holy_alliance");
        _formationSymbols.Add(ClanHelpers.Formation.DarkPact, "formation_dark_pact");
        _formationSymbols.Add(ClanHelpers.Formation.RidersOnTheStorm, "formation_riders_on_the_storm");
        _formationSymbols.Add(ClanHelpers.Formation.SquiresOfFires, "formation_squires_of_fires");
        _formationSymbols.Add(ClanHelpers.Formation.Icebreakers, "formation_icebreakers");
        _formationSymbols.Add(ClanHelpers.Formation.BludgeonCompany, "formation_bludgeon_company");
    }

    void Start()
    {
        _unlockedFormations = SaveDataManager.Instance.globalData.unlockedFormations;

        _formations = ClanHelpers.GetFormations(false);
        foreach (KeyValuePair<ClanHelpers.Formation, string> kvp in _formationSymbols)
        {
            GameObject bonusFormationGameobject = Instantiate(bonusFormationPrefab);
            // SetParent keeps world scale by default, so the local scale is set back to one
            // afterwards to match the layout.
            bonusFormationGameobject.transform.SetParent(this.transform);
            bonusFormationGameobject.transform.localScale = new Vector3(1, 1, 1);
            // The script may sit on a child of the prefab root, hence GetComponentInChildren.
            BonusFormationScript bonusFormation = bonusFormationGameobject.GetComponentInChildren<BonusFormationScript>();
            bonusFormation.formation = kvp.Key;

            bonusFormation.background.sprite = spriteIdle;
            // The sprite path is formations/ plus the mapped name; for example, Crusade loads
            // formations/formation_crusade.
            bonusFormation.symbol.sprite = Resources.Load<Sprite>("formations/" + kvp.Value);

            // set active/inactive
            if (_unlockedFormations.Contains(kvp.Key))
            {
                // Only unlocked icons get the tooltip; locked ones keep it null, so
                // BonusFormationScript skips all tooltip handling for them.
                bonusFormation.symbol.color = Color.black;
                bonusFormation.tooltip = _tooltip;

                // A formation counts as in effect only when it is also unlocked. This state
                // overrides the idle look set just above.
                if (_formations.ContainsKey(kvp.Key))
                {
                    bonusFormation.background.sprite = spriteActive;
                    bonusFormation.symbol.color = Color.white;
                    bonusFormation.isInEffect = true;
                    bonusFormation.dwarfAmount = _formations[kvp.Key];
                }
            }
            // locked formation
            else
            {
                // Locked icons keep the idle sprite, tinted half grey and half transparent, with a
                // faint black symbol.
                bonusFormation.background.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                bonusFormation.symbol.color = new Color(0.0f, 0.0f, 0.0f, 0.25f);
            }
        }
    }
}
