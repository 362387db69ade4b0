/*
 * Lock icon on an event card: a click asks the parent EventButton to lock the card, and the
 * tooltip explains locking. Battle cards get their own text. For other cards, under gamepad
 * control, the same key is read from a gamepad-specific source.
 */
using UnityEngine;

public class IconLockEvent : IconButton
{
    private EventButton _eventButton;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _eventButton = GetComponentInParent<EventButton>();
    }

    protected override void CreateTooltipText()
    {
        if (_eventButton.GetCardType() == ButtonCreator.CardType.Battle)
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "LOCK_BATTLE_CARD_INFO");
        }
        else
        {
            string key = "Battle Preparation";
            // Under gamepad control the first lookup argument switches to "Switch" while the key
            // stays the same.
            if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
            {
                key = "Switch";
            }

            _tooltipText = LocalizationManager.Instance.GetLocalizedString(key, "LOCK_CARD_INFO");
        }
    }

    public override void SymbolClicked()
    {
        // The lock itself is handled entirely by the parent event button.
        _eventButton.PerformAction(EventButton.UserIntention.LockCard);
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (SceneControlManager.Instance.GetNumberOfCurrentScenes() > 1)
        {
            return;
        }

        base.Update();
    }
}
