/*
 * Places pooled damage, heal and text popups next to a combatant, offset sideways by the facing
 * direction set in Init. The damage setting read in Init filters what may appear: 0 shows
 * everything, 1 only crits, 2 only text, 3 nothing. Damage and heal calls fold new numbers into
 * the last popup while it accepts updates, and text popups are throttled by a timer.
 */
using UnityEngine;
public class PopupHandler : ScriptableObject {
    private static float DISPLAY_TEXT_DELAY = 1.25f;
    private NumberPopup _lastDamagePopup;
    private NumberPopup _lastHealPopup;
    private int _direction;
    private float _displayTextTimer;
    private int _digitsToDisplay;
    private int _displayDamageSetting;

    public void Init(int direction) {
        _direction = direction;
        // Both switches read the same setting, so a value sets at most one of
        // _displayDamageSetting and _digitsToDisplay; an unmatched value leaves a field at 0.
        switch (SaveDataManager.Instance.playerSettings.showDmg) {
            case "crit": _displayDamageSetting = 1; break;
            case "text": _displayDamageSetting = 2; break;
            case "off": _displayDamageSetting = 3; break;
        }
        switch (SaveDataManager.Instance.playerSettings.showDmg) {
            case "above2": _digitsToDisplay = 2; break;
            case "above3": _digitsToDisplay = 3; break;
            case "above4": _digitsToDisplay = 4; break;
            case "above5": _digitsToDisplay = 5; break;
        }
    }

    /// <summary>
    /// Damage-over-time numbers skip the display setting and popup merging, so each tick gets its
    /// own popup.
    /// </summary>
    public void DisplayDoT(Vector2 pos, float dmg, bool isPlayer) {
        int amount = (int)dmg;
        // Shifts the popup against the facing direction, e.g. direction 1 moves it 0.25 to the
        // left.
        pos.x -= 0.25f * _direction;

        GameObject obj = ObjectPoolingManager.Instance.GetPooledPopupNumber();
        obj.transform.position = pos;
        obj.transform.rotation = Quaternion.identity;

        NumberPopup popup = obj.GetComponent<NumberPopup>();
        popup.SetupDamage(amount, false, isPlayer, _digitsToDisplay);
    }

    public bool DisplayDamage(Vector2 pos, float dmg, bool isCrit, bool isDoT, bool isPlayer) {
        if (_displayDamageSetting > 1) {
            return false;
        }
        int amount = (int)dmg;

        // Merging is tried before the crit-only filter, so in crit-only mode a normal hit can
        // still add to a popup that is already showing. Only the merge path can return true: it
        // returns what UpdateNumber reports.
        if (_lastDamagePopup != null && _lastDamagePopup.CanUseOldObject()) {
            return _lastDamagePopup.UpdateNumber(amount, isCrit, isDoT);
        }

        if (_displayDamageSetting == 1 && !isCrit) return false;

        pos.x -= 0.25f * _direction;

        GameObject obj = ObjectPoolingManager.Instance.GetPooledPopupNumber();
        obj.transform.position = pos;
        obj.transform.rotation = Quaternion.identity;

        _lastDamagePopup = obj.GetComponent<NumberPopup>();
        _lastDamagePopup.SetupDamage(amount, isCrit, isPlayer, _digitsToDisplay);
        return false;
    }

    public void DisplayHealing(Vector2 pos, float amount, bool isCrit) {
        if (_displayDamageSetting > 1) {
            return;
        }
        int hp = (int)amount;

        if (_lastHealPopup != null && _lastHealPopup.CanUseOldObject()) {
              _lastHealPopup.UpdateNumber(hp, isCrit, false);
              return;
        }

        if (_displayDamageSetting == 1 && !isCrit) return;

        pos.x -= 0.25f * _direction;

        GameObject obj = ObjectPoolingManager.Instance.GetPooledPopupNumber();
        obj.transform.position = pos;
        obj.transform.rotation = Quaternion.identity;

        _lastHealPopup = obj.GetComponent<NumberPopup>();
        _lastHealPopup.SetupHeal(hp, isCrit, _digitsToDisplay);
    }

    public void DisplayText(Vector2 pos, string displayText, Color textColor, bool forceDisplay = false) {
        if (_displayDamageSetting > 2) {
            return;
        }

        // Unless forceDisplay is set, a text shown within the last 1.25 seconds blocks a new one.
        if (!forceDisplay && _displayTextTimer > Time.time) return;

        pos.x -= 0.25f * _direction;
        
        GameObject obj = ObjectPoolingManager.Instance.GetPooledPopupText();
        obj.transform.position = pos;
        obj.transform.rotation = Quaternion.identity;

        NumberPopup popup = obj.GetComponent<NumberPopup>();
        // displayText is a key looked up in the "Battlefield" localization table, not the text
        // shown.
        string value = LocalizationManager.Instance.GetLocalizedString("Battlefield", displayText);
        popup.SetupText(value, textColor);

        _displayTextTimer = Time.time + DISPLAY_TEXT_DELAY;
    }

}
