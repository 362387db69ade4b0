/*
 * Shows the sprite outline only while the RewiredButton is selected and the current control scheme
 * is gamepad, and re-checks this on every selection change while the component is enabled.
 */
using Platforms.Ui;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonOutline : MonoBehaviour
{
    [SerializeField] private RewiredButton Button;
    [SerializeField] private SpriteOutline _spriteOutline;
    
    private void OnEnable()
    {
        Button.OnSelectionChanged += UpdateState;
        // Evaluates once on enable, since no selection event may arrive; null is fine because
        // UpdateState never reads its event data.
        UpdateState(null);
    }

    private void OnDisable()
    {
        Button.OnSelectionChanged -= UpdateState;
    }

    private void UpdateState(BaseEventData eventData)
    {
        bool isEnabled = Button.IsSelected && MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad;

        if (!isEnabled && _spriteOutline.enabled)
        {
            _spriteOutline.UpdateOutline(0);
        }
        _spriteOutline.enabled = isEnabled;
    }
}
