/*
 * A selectable row that shows one backup global-data file and lets the player restore it.
 * SetEntryText strips the "globalData_" prefix from the file name, formats the eight-digit date
 * that follows, loads the file from the "backup/" folder through the platform handler, and shows
 * the date with the bought rune points. SetNoBackupDataText instead shows a localized no-data
 * message and marks the row invalid. Clicks, including controller activation through
 * SymbolClicked, hand the loaded data to the parent RestoreGameDataPanel only for a valid row
 * whose data has bought skill points. Hover tints apply only to valid rows.
 */
using Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameDataEntry : RewiredSelectable, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    protected TMP_Text _entryText;

    protected Image _backgroundImage;
    protected Color _defaultColor;
    protected string _fileName = "";

    protected string _localizedStringRunePoints;
    protected string _localizedStringNoDataFound;
    protected bool _isDataValid = false;

    protected RestoreGameDataPanel _restoreGameDataPanel;
    protected SaveDataManager.GlobalData _globalData;

    protected override void Awake()
    {
        // Outside play mode (for example in the editor) Awake stops here, so no components or
        // localization lookups are touched.
        if (!Application.isPlaying)
        {
            return;
        }

        _backgroundImage = GetComponent<Image>();
        // Remembered so OnPointerExit can put the original tint back after the hover tint.
        _defaultColor = _backgroundImage.color;

        _localizedStringRunePoints = LocalizationManager.Instance.GetLocalizedString("Runes", "rune points");
        _localizedStringNoDataFound = LocalizationManager.Instance.GetLocalizedString("Main Menu", "NO_DATA_FOUND");

        // Found by searching up the hierarchy, so the panel must be an ancestor of this row for
        // OnPointerClick to restore anything.
        _restoreGameDataPanel = GetComponentInParent<RestoreGameDataPanel>();
    }

    public bool SetEntryText(string fileName)
    {
        // Stored before parsing because the load below reuses it to build the backup path.
        _fileName = fileName;

        string prefix = "globalData_";
        string entryText = "";

        // Remove the prefix from the filename
        string dateTimeString = fileName.Substring(prefix.Length);

        // Find the first underscore that indicates the end of the date part
        int underscoreIndex = dateTimeString.IndexOf('_');

        // With no underscore after the prefix, or one right at its start, the date is skipped and
        // only the rune points are shown. For "globalData_20240127_1530", datePart is "20240127"
        // and the text becomes "[2024-01-27]".
        if (underscoreIndex > 0)
        {
            // Extract the date part from the underscore
            string datePart = dateTimeString.Substring(0, underscoreIndex);
            // Any other length logs a warning and returns false before loading, so the row stays
            // invalid and ignores clicks and hover.
            if (datePart.Length == 8)
            {
                // Format date from "20240127" to "[2024-01-27]"
                entryText = "[" + datePart.Substring(0, 4) + "-" + datePart.Substring(4, 2) + "-" + datePart.Substring(6, 2) + "]";
            }
            else
            {
                Debug.LogWarning("Date part '" + datePart + "' is not in the expected format.");
                return false;
            }
        }

        _globalData = MainManager.PlatformHandler.Load("backup/" + _fileName, new SaveDataManager.GlobalData());
        entryText += " " + _localizedStringRunePoints + ": " + _globalData.skillPointsBought.ToString();
            
        _entryText.text = entryText;
        // The row counts as valid only from here on, which unlocks the click and hover handlers.
        _isDataValid = true;

        return true;
    }

    public void SetNoBackupDataText()
    {
        _entryText.text = _localizedStringNoDataFound;
        _isDataValid = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_isDataValid)
        {
            return;
        }

        // Backups with zero or fewer bought skill points are not passed on for restore.
        if (_globalData.skillPointsBought <= 0)
        {
            return;
        }

        _restoreGameDataPanel.RestoreGameData(_globalData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (!_isDataValid)
        {
            return;
        }

        // Fixed light grey tint while hovered.
        ChangeButtonColor(new Color(0.75f, 0.75f, 0.75f, 1f));
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!_isDataValid)
        {
            return;
        }

        ChangeButtonColor(_defaultColor);
    }

    private void ChangeButtonColor(Color color)
    {
        _backgroundImage.color = color;
    }

    public override void SymbolClicked()
    {
        // Controller activation reuses the click path; passing null is fine because OnPointerClick
        // never reads the event data.
        OnPointerClick(null);
    }
}
