/*
 * Shows the runes a player can equip in one rune-circle slot and, on request, the variations of
 * one rune. CreateSelectableRunesForSlot fills the grid with one entry per rune of the slot's tier
 * and type. ShowRuneVariations swaps that grid for a variation list and shows the back button, and
 * RestoreSelectionPanel or the gamepad Back action returns to the main view. Whether the variation
 * view is showing is read from the back button's active state. On gamepad, focus goes to the entry
 * matching the current rune, or else to the first entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

using Rewired;
using Platforms.Ui;
using UnityEngine.EventSystems;
using Common;
using System.Linq;

public class RuneSelectionPanel : MonoBehaviour
{
    public GameObject runePrefab;

    public Transform runePanel;

    public TMP_Text titleText;

    public GameObject backButton;

    public BuyRunePopout buyRunePopout;

    /// <summary>
    /// Spawned entries, destroyed and rebuilt by each CreateRuneIcons call; list order is the grid
    /// order used for navigation.
    /// </summary>
    List<SelectableRune> _runeSlots = new List<SelectableRune>();

    /// <summary>
    /// Slot being edited; set by CreateSelectableRunesForSlot and reused for reloads and for the
    /// glow on disable.
    /// </summary>
    RuneSlot _currentRuneSlotInCircle;

    /// <summary>
    /// Rune to highlight, matched on title, damage type and profession.
    /// </summary>
    Rune _currentRune;
    CloseableWindow _closeableWindow;

    // Start is called before the first frame update
    void Start()
    {
        _closeableWindow = GetComponent<CloseableWindow>();
    }

    private void Update()
    {
        HandleControllerInput();
    }

    private void OnEnable()
    {
        // Each opening starts in the main view, not the variations view.
        backButton.SetActive(false);
        MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
        // Applies the current scheme at once, so a gamepad user gets a focused entry without
        // waiting for a change event.
        OnControlSchemeChanged(MainManager.CurrentControlScheme);
    }

    private void OnDisable()
    {
        // Flashes the edited slot's glow on close; intensity 6 starts the tween from white times
        // 2^6 = 64.
        _currentRuneSlotInCircle.GlowUp(6f);
        MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
    }

    public void CreateSelectableRunesForSlot(RuneSlot runeSlot)
    {
        // If the panel was inactive, this runs OnEnable, which hides the back button.
        gameObject.SetActive(true);

        var runeTier = runeSlot.tier;
        var runeType = runeSlot.runeType;
        _currentRuneSlotInCircle = runeSlot;

        titleText.text = LocalizationManager.Instance.GetLocalizedString("Runes", "SELECT_RUNE") + ": ";
        // The tier label is looked up under the key "Tier " plus the number, e.g. "Tier 2".
        titleText.text += LocalizationManager.Instance.GetLocalizedString("Runes", "Tier " + runeTier) + " - " + LocalizationManager.Instance.GetLocalizedString("Runes", runeType.ToString());

        var runesOfTypeAndTier = RuneDatabase.Instance.GetAllRunesOfTierAndType(runeTier, runeType);

        var totalRuneVariations = 0;
        var foundRuneVariations = 0;

        var runesToCreate = new List<Rune>();

        // For each base rune, every variation is counted and the unlocked ones are tallied for the
        // "( found / total )" title suffix; e.g. two runes with three variations each and four
        // unlocked give ( 4 / 6 ).
        foreach (var r in runesOfTypeAndTier)
        {
            var variations = RuneDatabase.Instance.GetRuneVariations(r);
            totalRuneVariations += variations.Count;
            for(int i = 0; i < variations.Count; i++)
            {
                if(RuneCircle.Instance.IsRuneUnlocked(variations[i]))
                {
                    foundRuneVariations++;
                }
            }

            // Prefer the unlocked original, then the first unlocked variation, else the original rune
            var foundSelection = false;
            if(RuneCircle.Instance.IsRuneUnlocked(r))
            {
                runesToCreate.Add(r);
                // continue skips the fallback below, so an unlocked original is added once.
                continue;
            }
            else
            {
                foreach (var v in variations)
                {
                    if (RuneCircle.Instance.IsRuneUnlocked(v))
                    {
                        runesToCreate.Add(v);
                        foundSelection = true;
                        break;
                    }
                }
            }
            // A locked original is still shown when no variation is unlocked, so every base rune
            // gets exactly one entry.
            if(!foundSelection)
            {
                runesToCreate.Add(r);
            }
            
        }

        titleText.text += " ( " + foundRuneVariations.ToString() + " / " + totalRuneVariations.ToString() + " )";

        // Matched by title only, so the shown entry may be a variation; damage type and profession
        // are then copied from the slot's rune so the highlight matches the equipped rune. Left
        // null if the slot is empty or no title matches.
        _currentRune = runeSlot.rune == null ? null : runesToCreate.Find(rune => rune.title == runeSlot.rune.title);
        if (_currentRune != null)
        {
            _currentRune.damageType = runeSlot.rune.damageType;
            _currentRune.profession = runeSlot.rune.profession;
        }

        CreateRuneIcons(runesToCreate, _currentRune);
    }

    public void ReloadRuneSelectionPanel(Rune rune)
    {
        // In the variations view this rebuilds the variation list for the given rune; otherwise it
        // rebuilds the whole slot view, which checks unlocks again.
        if(IsVariationsPanel())
        {
            var variations = RuneDatabase.Instance.GetRuneVariations(rune);
            CreateRuneIcons(variations, _currentRune);
        }
        else
        {
            CreateSelectableRunesForSlot(_currentRuneSlotInCircle);
        }
        
    }

    public void UpdateCurrentRune(Rune rune)
    {
        _currentRune = rune;
    }

    public bool IsVariationsPanel()
    {
        return backButton.activeInHierarchy;
    }

    public bool ShowRuneVariations(Rune rune)
    {
        // Refuses while the variations view is already showing, returning false so callers know
        // nothing changed.
        if(backButton.activeInHierarchy)
        {
            return false;
        }

        titleText.text = LocalizationManager.Instance.GetLocalizedString("Runes", "SELECT_RUNE_VARIANT");
        backButton.SetActive(true);

        var variations = RuneDatabase.Instance.GetRuneVariations(rune);

        CreateRuneIcons(variations, _currentRune);
        return true;
    }

    public void TryToBuyRune(Rune rune)
    {
        var gemCost = RuneCircle.Instance.GetRuneBuyCost(rune);
        // With too few gems an info message shows and no popout opens; otherwise the popout
        // receives the cost, the rune and this panel.
        if (RuneCircleManager.Instance.gems < gemCost)
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GEMS", gameObject);
            return;
        }

        buyRunePopout.InitPrompt(gemCost, rune, this);
    }

    public void RestoreSelectionPanel()
    {
        backButton.SetActive(false);
        CreateSelectableRunesForSlot(_currentRuneSlotInCircle);
    }

    private void CreateRuneIcons(List<Rune> runes, Rune selectedRune)
    {
        // Destroys the old entries' GameObjects before clearing the list; Destroy takes effect at
        // the end of the frame.
        foreach(var slot in _runeSlots)
        {
            Destroy(slot.gameObject);
        }
        _runeSlots.Clear();
        foreach (var rune in runes)
        {
            var newRune = Instantiate(runePrefab);
            // SetParent keeps world scale by default, so local scale is reset to 1 afterwards.
            newRune.transform.SetParent(runePanel);
            newRune.transform.localScale = new Vector3(1, 1, 1);

            var selectable = newRune.GetComponentInChildren<SelectableRune>();
            // Each entry gets its rune, the edited slot and a back reference to this panel.
            selectable.UpdateRune(rune, _currentRuneSlotInCircle);
            selectable.runeSelectionPanel = this;
            _runeSlots.Add(selectable);
            if (IsRuneSelectedRune(rune, selectedRune))
            {
                selectable.SetSelection();
            }
        }
        SetNavigation();
    }

    

    public void ResetAllSelections()
    {
        foreach(var runeSlot in _runeSlots)
        {
            runeSlot.ResetSelection();
        }
    }

    void HandleControllerInput()
    {
        // Only reacts while this panel's navigation layer is current.
        if (!NavigationLayer.IsCurrentLayer(gameObject)) return;

        var p = ReInput.players.GetPlayer(0);
        // Back leaves the variations view first and refocuses the rebuilt grid; from the main view
        // it closes the window if one is attached.
        if (p.GetButtonUp((int)Utility.RewiredHelper.EAction.Back))
        {
            if(IsVariationsPanel())
            {
                RestoreSelectionPanel();
                OnLayerSelected();
            }
            else
            {
                if(_closeableWindow != null)
                {
                    _closeableWindow.CloseWindow();
                }
            }
        }
    }

    private bool IsRuneSelectedRune(Rune rune, Rune selectedRune)
    {
        // A null selection never matches, so an empty slot highlights nothing.
        if (selectedRune == null) return false;
        return rune.title == selectedRune.title && rune.damageType == selectedRune.damageType && rune.profession == selectedRune.profession;
    }

    void SetNavigation()
    {
        Utility.NavigationHelper.SetGridNavigation<SelectableRune>(_runeSlots, 10, true);
    }

    /// <summary>
    /// Selects the entry for _currentRune, or the first entry otherwise; with no entries nothing is
    /// selected.
    /// </summary>
    void SetSelection()
    {
        foreach (var slot in _runeSlots)
        {
            if (IsRuneSelectedRune(slot.rune, _currentRune))
            {
                slot.Select();
                return;
            }
        }

        if (_runeSlots.Count > 0)
        {
            _runeSlots[0].Select();
        }
    }

    void OnControlSchemeChanged(Common.EControlScheme scheme)
    {
        if (scheme == Common.EControlScheme.Gamepad)
        {
            SetSelection();
        }
    }

    public void OnLayerSelected()
    {
        if (NavigationLayer.IsCurrentLayer(gameObject))
        {
            SetSelection();
            // Selects now and again one frame later, unless by then the layer has changed or the
            // event system is in the middle of a selection.
            StartCoroutine(DelayedSelect());
        }
    }

    IEnumerator DelayedSelect()
    {
        yield return null;
        if (NavigationLayer.IsCurrentLayer(gameObject))
        {
            if(EventSystem.current.alreadySelecting)
            {
                yield break;
            }
            SetSelection();
        }
    }
}
