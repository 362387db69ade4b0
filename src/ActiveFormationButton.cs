/*
 * Represents one active formation inside an ActiveFormationGroup and forwards its clicks, symbol
 * clicks and hover events to that group. While hovered, it shows a formation tooltip. In Awake it
 * subscribes to the parent group. If its formation equals MainManager's current one, it marks
 * itself selected so the group starts with that button chosen.
 */
using OPS.AntiCheat;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ActiveFormationButton : Common.UI.RewiredSelectable, IPointerClickHandler
{
    [HideInInspector]
    public ActiveFormationGroup formationGroup;
    [HideInInspector]
    public Image background;

    public Image symbol;

    public MainManager.ActiveFormation activeFormation;
    private TooltipInfoFormation _tooltip;

    protected override void Awake()
    {
        // Outside play mode, Awake stops here, so no tooltip lookup, group subscription or initial
        // selection happens.
        if(!Application.isPlaying)
        {
            return;
        }

        // Uses the FindableManager registry when it exists and otherwise finds the tooltip by its
        // scene object name.
        _tooltip = PersistentSingleton<FindableManager>.Exists ? PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipInfoFormation>() : GameObject.Find("TooltipInfoFormation").GetComponent<TooltipInfoFormation>();
        formationGroup = GetComponentInParent<ActiveFormationGroup>();
        background = GetComponent<Image>();
        formationGroup.Subscribe(this);

        if(activeFormation == MainManager.Instance.activeFormation)
        {
            formationGroup.OnButtonSelected(this);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        formationGroup.OnButtonSelected(this);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        formationGroup.OnButtonEnter(this);
        _tooltip.GenerateActiveFormationTooltip(activeFormation);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        formationGroup.OnButtonExit(this);
        _tooltip.gameObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
        formationGroup.OnButtonSelected(this);
    }
}
