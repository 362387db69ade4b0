/*
 * One row of the saved rune circle loadout list. SetEntryText shows a file name without its
 * extension and marks the row valid, while SetNoDataText shows a localized placeholder and makes
 * the row ignore input. On a valid row, a click loads that file through the parent
 * LoadRuneCirclePanel. A right click, the controller delete action or, on touch, the delete button
 * deletes it instead. Hovering tints the background grey, and leaving restores the colour read in
 * Awake.
 */
using Common.UI;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RuneCircleLoadoutEntry : RewiredSelectable, IPointerClickHandler
{
	[SerializeField]
	protected TMPro.TMP_Text _entryText;
	[SerializeField]
	protected Image _backgroundImage;

	protected Color _defaultColor;
	protected string _localizedStringNoDataFound;

	protected bool _isDataValid;

	protected LoadRuneCirclePanel _loadRuneCirclePanel;
	protected SaveDataManager.SlotRuneData _slotRuneData;
	/// <summary>
	/// The stored name has no extension, and it is what the panel receives for load and delete.
	/// </summary>
	protected string _fileName = "";

	private bool _deleteDown;

	[SerializeField]
	private Button _deleteButton;

	protected override void Awake()
	{
		base.Awake();
		if (!Application.isPlaying) return;

		_defaultColor = _backgroundImage.color;
		_localizedStringNoDataFound = LocalizationManager.Instance.GetLocalizedString("Main Menu", "NO_DATA_FOUND");
		_loadRuneCirclePanel = GetComponentInParent<LoadRuneCirclePanel>();

		if(MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
		{
			_deleteButton.gameObject.SetActive(true);
			// The listener checks validity at press time, so a row filled in later still works.
			_deleteButton.onClick.AddListener(() => { if (this._isDataValid) this._loadRuneCirclePanel.DeleteEntry(this._fileName); });
		}
		else
		{
			_deleteButton.gameObject.SetActive(false);
		}
	}

	public bool SetEntryText(string fileName)
	{
		_fileName = Path.GetFileNameWithoutExtension(fileName);
		_entryText.text = _fileName;
		_isDataValid = true;
		return true;
	}

	public void SetNoDataText()
	{
		_entryText.text = _localizedStringNoDataFound;
		_isDataValid = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!_isDataValid) return;

		if (eventData.button == PointerEventData.InputButton.Right)
		{
			_loadRuneCirclePanel.DeleteEntry(_fileName);
		}
		else
		{
			_loadRuneCirclePanel.LoadRuneCircleFromFile(_fileName);
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		if (!_isDataValid) return;

		ChangeButtonColor(new Color(0.75f, 0.75f, 0.75f, 1f));
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		if (!_isDataValid) return;

		ChangeButtonColor(_defaultColor);
	}

	private void ChangeButtonColor(Color color)
	{
		_backgroundImage.color = color;
	}

	protected override void AdditionalButtonsToCheck(Rewired.Player player)
	{
		// A controller delete is sent as a right click, so it takes the same delete path.
		if (Utility.RewiredHelper.CheckActionUp(player, (int)Common.ERewiredActionID.UI_Delete, ref _deleteDown, null))
		{
			OnPointerClick(new PointerEventData(UnityEngine.EventSystems.EventSystem.current)
			{
				button = PointerEventData.InputButton.Right
			});
		}
	}

	/// <summary>
	/// Sent as a left click, so it loads the entry.
	/// </summary>
	public override void SymbolClicked()
	{
		OnPointerClick(new PointerEventData(UnityEngine.EventSystems.EventSystem.current)
		{
			button = PointerEventData.InputButton.Left
		});
	}
}
