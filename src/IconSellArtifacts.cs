/*
 * A button that converts all remaining artifact picks into gold. It stays visible only while more
 * than one pick remains; Start and Update deactivate it once picks drop to one or fewer. On touch
 * control with an aspect ratio of 2 or more, it hides a spacer while shown and restores it in
 * OnDisable. A click sells the picks, refreshes the UI, records the last artifact milestone and
 * rerolls the event cards.
 */
using UnityEngine;
using OPS.AntiCheat.Field;

public class IconSellArtifacts : IconButton
{
    public UIManagerEventScene uiManagerEventScene;
    public RerollButton rerollButton;
    [SerializeField]
    private GameObject _spacerToDisableOnPhoneAspectRatio;


    protected override void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (MainManager.Instance.GetRemainingArtifactPicks() <= 1)
        {
            gameObject.SetActive(false);
            return;
        }

        // Touch control alone is not enough; the aspect ratio must also be 2 or more before the
        // spacer is hidden.
        if (CanvasHelper.AspectRatio >= 2f && MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            if (_spacerToDisableOnPhoneAspectRatio != null)
            {
                _spacerToDisableOnPhoneAspectRatio.SetActive(false);
            }
        }
    }

    protected override void OnEnable()
    {
        // When one or fewer picks remain, the spacer check is skipped on re-enable.
        if (MainManager.Instance.GetRemainingArtifactPicks() <= 1)
        {
            return;
        }

        if (CanvasHelper.AspectRatio >= 2f && MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            if (_spacerToDisableOnPhoneAspectRatio != null)
            {
                _spacerToDisableOnPhoneAspectRatio.SetActive(false);
            }
        }
    }

    protected override void OnDisable()
    {
        // This also runs when Update deactivates the object, so the spacer comes back whenever the
        // button disappears.
        base.OnDisable();

        if (CanvasHelper.AspectRatio >= 2f && MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            if (_spacerToDisableOnPhoneAspectRatio != null)
            {
                _spacerToDisableOnPhoneAspectRatio.SetActive(true);
            }
        }
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "SELL_ARTIFACTS_INFO");
    }

    public override void SymbolClicked()
    {
        // Each pass credits the sell value of a random artifact for the current level, for as long
        // as CanPickAnotherArtifact reports true.
        while (MainManager.Instance.CanPickAnotherArtifact())
        {
            Item artifact = ArtifactDatabase.Instance.GetRandomArtifactForLevel(MainManager.Instance.level);
            MainManager.Instance.AddGold(ItemHelpers.Instance.GetItemSellValue(artifact));
        }

        uiManagerEventScene.UpdateUI(false);

        int lastPickedArtifactLevel = 10;
        if (MainManager.Instance.level > 80)
        {
            lastPickedArtifactLevel = 5;
        }

        // Rounds level - 1 down to a multiple of 10, or of 5 above level 80. Level 23 gives 22 - 2
        // = 20, level 84 gives 83 - 3 = 80, and level 80 gives 79 - 9 = 70.
        int lvlAbove = ((MainManager.Instance.level - 1) % lastPickedArtifactLevel);
        SaveDataManager.Instance.SetLastArtifactPicked(MainManager.Instance.level - 1 - lvlAbove);

        rerollButton.RerollAfterArtifactEvent(0);
        SoundManager.Instance.PlaySound("sell", false, .8f, 1.2f);
    }

    public void Update()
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

        // Deactivating here triggers OnDisable, which restores the spacer.
        if (MainManager.Instance.GetRemainingArtifactPicks() <= 1)
        {
            gameObject.SetActive(false);
        }
    }
}
