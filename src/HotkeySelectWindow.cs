/*
 * Binds held keys to the keybinding named by keyToSet and shows the bound key. While the window is
 * enabled it flags the user as typing. On disable it saves player settings and clears that flag.
 * ResetHotkey sets the binding to KeyCode.None instead.
 */
using System;
using TMPro;
using UnityEngine;

public class HotkeySelectWindow : MonoBehaviour
{
	[HideInInspector] public string keyToSet;
	private TMP_Text _hotkeyText;
	private string _pressKeyString;
	private string _hotkeyRemovedString;
	private void Awake()
	{
		_hotkeyText = GetComponentInChildren<TMP_Text>();
		_pressKeyString = $"<color=green>{LocalizationManager.Instance.GetLocalizedString("Main Menu", "press key")}";
		_hotkeyRemovedString = $"<color=red>{LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HOTKEY_REMOVED")}";
		_hotkeyText.text = _pressKeyString;

	}

	private void Start()
	{

	}

	private void Update()
	{
		// Every KeyCode is polled each frame, and each held key overwrites the binding, so the
		// last held key in enum order wins. A held mouse button ends the scan for that frame, so
		// keys later in the enum are not read then.
		foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
		{
			if (Input.GetKey(key))
			{
				// Mouse buttons can't be bound as hotkeys
				if (key == KeyCode.Mouse0) return;
				if (key == KeyCode.Mouse1) return;
				if (key == KeyCode.Mouse2) return;
				if (key == KeyCode.Mouse3) return;
				if (key == KeyCode.Mouse4) return;
				if (key == KeyCode.Mouse5) return;
				if (key == KeyCode.Mouse6) return;

				// An existing entry for keyToSet is overwritten; otherwise a new entry is added.
				if (SaveDataManager.Instance.playerSettings.keybindings.ContainsKey(keyToSet))
				{
					SaveDataManager.Instance.playerSettings.keybindings[keyToSet] = key;
				}
				else
				{
					SaveDataManager.Instance.playerSettings.keybindings.Add(keyToSet, key);
				}
				// Shows the key's enum name, for example Space.
				_hotkeyText.text = $"<color=#40c4ffff>{key}";
			}
		}
	}

	public void ResetHotkey()
	{
		SaveDataManager.Instance.playerSettings.keybindings[keyToSet] = KeyCode.None;
		_hotkeyText.text = _hotkeyRemovedString;
	}

	private void OnEnable()
	{
		MainManager.Instance.userIsTyping = true;
	}

	private void OnDisable()
	{
		// Saving here stores whichever binding was last captured or reset while the window was
		// open.
		SaveDataManager.Instance.SavePlayerSettings(false);
		MainManager.Instance.userIsTyping = false;
	}
}
