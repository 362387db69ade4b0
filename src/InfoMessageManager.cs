using UnityEngine;

/// <summary>
/// Persistent singleton for short feedback: a localized message that floats up near the pointer
/// (or the gamepad selection) and fades, and the window that binds a hotkey to a symbol.
/// </summary>
public class InfoMessageManager : MonoBehaviour
{
	public static InfoMessageManager Instance;

	// The INFO_MESSAGE_* keys live in this table.
	private const string MessageTable = "Battle Preparation";

	[SerializeField] private InfoTextDisplay _infoTextPrefab;
	[SerializeField] private HotkeySelectWindow _hotkeySelectWindowPrefab;

	private InfoTextDisplay _currentMessage;
	private HotkeySelectWindow _hotkeySelectWindow;
	private int _hotkeyWindowOpenedFrame;

	/// <summary>
	/// Key of the last message shown.
	/// </summary>
	public string LastMessageKey { get; private set; }

	private void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Update()
	{
		// Mouse buttons cannot be bound, so a click ends the hotkey selection. The window is
		// destroyed at the end of the frame, so a click on its own reset button still runs.
		if (_hotkeySelectWindow != null && Time.frameCount > _hotkeyWindowOpenedFrame &&
		    (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)))
		{
			Destroy(_hotkeySelectWindow.gameObject);
			_hotkeySelectWindow = null;
		}
	}

	/// <summary>
	/// Shows the localized message for the key in the scene and canvas of the source; a message
	/// still on screen is replaced.
	/// </summary>
	public void ShowInfoMessage(string key, GameObject source)
	{
		string text = LocalizationManager.Instance.GetLocalizedString(MessageTable, key);
		LastMessageKey = key;

		if (_currentMessage != null)
		{
			Destroy(_currentMessage.gameObject);
		}

		_currentMessage = Instantiate(_infoTextPrefab, GetParent(source));
		// Read by the display in its Start, which also places, drifts, fades and destroys it.
		_currentMessage.textToDisplay = text;
		_currentMessage.gameObject.SetActive(true);
	}

	/// <summary>
	/// Opens the hotkey window at the source for the symbol's keybinding; the window binds the next
	/// key held and saves the settings when it closes.
	/// </summary>
	public void ShowHotkeySelect(string symbolName, GameObject source)
	{
		if (string.IsNullOrEmpty(symbolName))
		{
			return;
		}

		if (_hotkeySelectWindow != null)
		{
			Destroy(_hotkeySelectWindow.gameObject);
		}

		_hotkeySelectWindow = Instantiate(_hotkeySelectWindowPrefab, GetParent(source));
		_hotkeySelectWindow.keyToSet = symbolName;
		if (source != null)
		{
			_hotkeySelectWindow.transform.position = source.transform.position;
		}
		_hotkeySelectWindow.gameObject.SetActive(true);
		_hotkeyWindowOpenedFrame = Time.frameCount;
	}

	/// <summary>
	/// The root canvas above the source, so the object shows in the source's screen and scene;
	/// without a canvas, the source's root.
	/// </summary>
	private static Transform GetParent(GameObject source)
	{
		if (source == null)
		{
			return null;
		}

		// Ordered from the source upwards, so the last one is the root canvas.
		Canvas[] canvases = source.GetComponentsInParent<Canvas>();
		if (canvases.Length > 0)
		{
			return canvases[canvases.Length - 1].transform;
		}

		return source.transform.root;
	}
}
