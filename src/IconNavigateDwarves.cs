/*
 * Button inside a dwarf details view that moves to the next or previous dwarf. It does this
 * through the DetailsScript found in its parents, chosen by the symbol name.
 */
using Common;
using UnityEngine;
using UnityEngine.EventSystems;

public class IconNavigateDwarves : IconButton
{
	protected override void Awake()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		this._detailsScript = base.GetComponentInParent<DetailsScript>();
	}

	protected override void CreateTooltipText()
	{
		this._tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", base.symbolName + " description");
	}

	public override void SymbolClicked()
	{
		// Only "NextDwarfKey" and "PrevDwarfKey" do anything; any other name is ignored.
		if (base.symbolName == "")
		{
			return;
		}
		if (base.symbolName == "NextDwarfKey")
		{
			this._detailsScript.NextDwarf();
		}
		if (base.symbolName == "PrevDwarfKey")
		{
			this._detailsScript.PrevDwarf();
		}
	}

	private DetailsScript _detailsScript;
}
