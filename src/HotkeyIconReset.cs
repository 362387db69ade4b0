/*
 * Icon button inside a HotkeySelectWindow that clears that window's hotkey when clicked and builds
 * no tooltip text.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HotkeyIconReset : IconButton
{
	private HotkeySelectWindow _hotkeySelectWindow;
	protected override void Awake()
	{
		if (!Application.isPlaying) return;
		_hotkeySelectWindow = GetComponentInParent<HotkeySelectWindow>();
	}

	protected override void CreateTooltipText()
	{

	}

	public override void SymbolClicked()
	{
		_hotkeySelectWindow.ResetHotkey();
	}
}
