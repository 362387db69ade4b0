/*
 * Every frame, sets this TMP text to the localized entry for _entryKey, reading the _tableOverride
 * table while the control scheme is Gamepad and the _tableReference table otherwise.
 */
using TMPro;
using UnityEngine;

public class LocalizerController : MonoBehaviour
{
    [SerializeField]
    private string _tableReference = "Main Menu";

    [SerializeField]
    private string _tableOverride = "Switch";

    [SerializeField]
    private string _entryKey;

    private TMP_Text _text;

    private void Awake()
    {
        _text = GetComponent<TMP_Text>();
    }

    private void Update()
    {
        // Because it polls every frame, a control scheme switch shows up on the next frame.
        OnControlSchemeChanged(MainManager.CurrentControlScheme);
    }

    private void OnControlSchemeChanged(Common.EControlScheme controlScheme)
    {
        _text.text = LocalizationManager.Instance.GetLocalizedString(
            controlScheme == Common.EControlScheme.Gamepad ? _tableOverride : _tableReference, _entryKey);
    }
}
