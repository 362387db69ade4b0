/*
 * Keeps the skill-point, gem and cost texts current. Start caches localized format strings, fills
 * the texts, and subscribes to skill upgrades and the reset and buy buttons. Each handler plays a
 * sound and reformats the texts its event can change. In "Loot" mode the gem and cost texts are
 * hidden after they have been filled.
 */
using UnityEngine;
using TMPro;

public class UIManagerSkills : MonoBehaviour
{
    public TMP_Text gemText;
    public TMP_Text costText;
    public TMP_Text skillPointsText;

    public TMP_Text resetText;

    public GameObject buttonsAndEvents;

    string _gemString;
    string _gemStringRed;
    string _costString;
    string _skillPointsString;
    string _skillPointsStringRed;
    string _resetString;

    private void Start()
    {
        // The {0}/{1} placeholders are filled from the manager's counters. The red variants mark
        // an empty or unaffordable state.
        _gemString = LocalizationManager.Instance.GetLocalizedString("Skill Tree", "gems owned") + ": <color=green>{0}</color>";
        _gemStringRed = LocalizationManager.Instance.GetLocalizedString("Skill Tree", "gems owned") + ": <color=red>{0}</color>";
        _costString = LocalizationManager.Instance.GetLocalizedString("Skill Tree", "gem cost") + ": <color=#40c4ffff>{0}</color>";
        _skillPointsString = LocalizationManager.Instance.GetLocalizedString("Skill Tree", "skill points") + ": <color=green>{0}</color> <color=yellow>({1})</color>";
        _skillPointsStringRed = LocalizationManager.Instance.GetLocalizedString("Skill Tree", "skill points") + ": <color=red>{0}</color> <color=yellow>({1})</color>";
        _resetString = LocalizationManager.Instance.GetLocalizedString("Skill Tree", "reset message");

        // Init
        CheckSkillPointMessage();
        CheckGemMessage();
        costText.text = string.Format(_costString, SkillTree.Instance.GetNextSkillPointCost());

        // Events
        SkillTree.Instance.OnSkillTreeUpdated += (sender, args) => SkillPointSpent(sender, args);
        ButtonsSkills buttons = buttonsAndEvents.GetComponent<ButtonsSkills>();
        buttons.OnResetClicked += (sender, args) => ResetClicked(sender, args);
        buttons.OnResetConfirmed += (sender, args) => ResetEvent(sender, args);
        buttons.OnSkillPointBought += (sender, args) => SkillPointBought(sender, args);

        if(MainManager.Instance.modeForSkillTree == "Loot")
        {
            // disable story only items
            gemText.gameObject.SetActive(false);
            costText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes only the skill-point text, because an upgrade leaves gems and the
    /// available+invested total that sets the cost unchanged.
    /// </summary>
    public void SkillPointSpent(object sender, SkillTree.OnSkillTreeUpdatedEventArgs e)
    {
        SoundManager.Instance.PlaySound("equip", false, 0.8f, 1.2f);

        CheckSkillPointMessage();
    }

    public void SkillPointBought(object sender, System.EventArgs e)
    {
        SoundManager.Instance.PlaySound("buy", false, 0.8f, 1.2f);

        CheckSkillPointMessage();
        CheckGemMessage();
        costText.text = string.Format(_costString, SkillTree.Instance.GetNextSkillPointCost());
    }

    public void ResetClicked(object sender, System.EventArgs e)
    {
        // Fills the reset message with {0} as the refund and {1} as the cost. Both are computed
        // from the invested count at click time, before the reset is confirmed.
        resetText.text = string.Format(_resetString, SkillTree.Instance.GetResetSkillPointAmount (), SkillTree.Instance.GetResetCost ());
    }

    /// <summary>
    /// Refreshes all three texts, since a confirmed reset can change the point counters and the gem
    /// total.
    /// </summary>
    public void ResetEvent(object sender, System.EventArgs e)
    {
        SoundManager.Instance.PlaySound("buy", false, 0.8f, 1.2f);

        CheckSkillPointMessage();
        CheckGemMessage();
        costText.text = string.Format(_costString, SkillTree.Instance.GetNextSkillPointCost());
    }

    public void CheckSkillPointMessage()
    {
        string msg = _skillPointsString;
        // Turns red only at exactly zero available points.
        if (SkillTreeManager.Instance.availableSkillPoints == 0)
        {
            msg = _skillPointsStringRed;
        }
        skillPointsText.text = string.Format(msg, SkillTreeManager.Instance.availableSkillPoints, SkillTreeManager.Instance.investedSkillPoints);
    }

    public void CheckGemMessage()
    {
        string msg = _gemString;
        // Turns red when gems are below the next point's cost, for example 10 gems against a cost
        // of 11.
        if (SkillTreeManager.Instance.gems < SkillTree.Instance.GetNextSkillPointCost())
        {
            msg = _gemStringRed;
        }
        gemText.text = string.Format(msg, SkillTreeManager.Instance.gems);
    }
}
