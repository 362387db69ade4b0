/*
 * A tab for one card deck (battle, item or recruit) that shows the deck's description as its
 * tooltip and forwards clicks to the navigation panel's matching symbol. Awake records the tab's
 * resting anchored position. SelectSymbol tweens the tab away from that position and
 * DeselectSymbol tweens it back, each acting only when the selected state actually changes.
 */
using UnityEngine;
using DG.Tweening;

public class IconCardDeck : IconButton
{
    public NavigationOption navigationOption;
    public UIManagerEventScene uiManagerEventScene;

    /// <summary>
    /// Tracks whether the tab is shifted out, so repeated select or deselect calls do not restart
    /// the tween.
    /// </summary>
    private bool _selected;
    private Vector3 _posOrig;
    private RectTransform _rectTransform;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _rectTransform = (RectTransform)transform;
        // The resting position is captured once; both tweens are measured from it, so the tab
        // never drifts after many selections.
        _posOrig = _rectTransform.anchoredPosition3D;
        _selected = false;
    }

    protected override void CreateTooltipText()
    {
        // Navigation options other than these three leave _tooltipText as it was.
        switch (navigationOption)
        {
            case NavigationOption.BattleCards:
                _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BATTLE_HALL_DESCRIPTION");
                break;

            case NavigationOption.ItemCards:
                _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "ITEM_HALL_DESCRIPTION");
                break;

            case NavigationOption.RecruitCards:
                _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "RECRUIT_HALL_DESCRIPTION");
                break;
        }
    }

    public override void SymbolClicked()
    {
        // The tab acts as its deck's navigation symbol: the symbol asks the panel (the tutorial
        // decides during the tutorial) and changes the navigation, and the hub then shows the deck.
        uiManagerEventScene.navigationPanel.GetNavigationSymbol(navigationOption)?.TryChangeNavigation();
    }

    /// <summary>
    /// Returns true only when the state changed. For example, from rest at x = 100 the tab tweens
    /// to x = 108 over 0.25 s, and a second call returns false without moving it.
    /// </summary>
    public bool SelectSymbol()
    {
        if (!_selected)
        {
            _selected = true;
            _rectTransform.DOAnchorPos(new Vector3(_posOrig.x + 8, _posOrig.y, _posOrig.z), 0.25f).SetEase(Ease.InOutQuint);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Mirror of SelectSymbol: tweens back to the recorded position with a back ease, and returns
    /// false if the tab is already at rest.
    /// </summary>
    public bool DeselectSymbol()
    {
        if (_selected)
        {
            _selected = false;
            _rectTransform.DOAnchorPos(_posOrig, 0.25f).SetEase(Ease.InBack);

            return true;
        }

        return false;
    }
}
