/*
 * Icon button that buys a veteran reroll and shows ten times the RerollButton's reroll cost as its
 * price. Its tooltip shows the veteran odds and the pity count. Awake and Update keep the cost
 * label in step with rerollButton, and Update rebuilds the tooltip whenever the pity count
 * changes. A click hands off to RerollVeteran.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RecruitUpgradeButton : IconButton
{
    public RerollButton rerollButton;

    private TMP_Text _rerollCostText;
    private int _rerollCost;
    /// <summary>
    /// Starts at -1 so the tooltip is built on the first Update unless the pity value is also -1.
    /// </summary>
    private int _veteranRerollPity = -1;

    private float _veteranChance;
    protected override void Awake()
    {
        if (!Application.isPlaying) return;

        // Hidden up to and including level 50.
        if (MainManager.Instance.level <= 50)
        {
            gameObject.SetActive(false);
        }
        _rerollCostText = GetComponentInChildren<TMP_Text>(true);
        _rerollCost = rerollButton.GetRerollCost();
        string rerollCostDisplayString = UIHelpers.NumberToDisplayString(_rerollCost * 10);
        _rerollCostText.text = "<color=yellow>" + rerollCostDisplayString + "</color>";
    }
    public void Update()
    {
        if (!Application.isPlaying) return;

        base.Update();
        // The label is only rewritten when the reroll cost has changed since the last frame.
        if (_rerollCost != rerollButton.GetRerollCost())
        {
            _rerollCost = rerollButton.GetRerollCost();
            string rerollCostDisplayString = UIHelpers.NumberToDisplayString(_rerollCost * 10);
            _rerollCostText.text = "<color=yellow>" + rerollCostDisplayString + "</color>";
        }

        if (_veteranRerollPity != MainManager.Instance.GetVeteranRerollPity())
        {
            _veteranRerollPity = MainManager.Instance.GetVeteranRerollPity();
            // The chance is scaled by 10, then turned into the odds of at least one hit in three
            // tries: 0.01 becomes 0.1, then 1 - 0.9^3 = 0.271. At 50 pity it is forced to 1. Times
            // 100, this shows as 2.71% (27.10%).
            _veteranChance = MainManager.Instance.GetVeteranChance() * 10.0f;
            _veteranChance = 1f - Mathf.Pow(1f - _veteranChance, 3f);
            if (_veteranRerollPity >= 50)
            {
                _veteranChance = 1.0f;
            }
            _veteranChance *= 100.0f;
            string chanceString = UIHelpers.blueColorString + (_veteranChance / 10).ToString("0.00") + "% (" + _veteranChance.ToString("0.00") + "%)</color>";

            string pityString = UIHelpers.blueColorString + _veteranRerollPity + "</color> / 50";
            _tooltipText = string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "VETERAN_INFO"),
                chanceString, pityString);
        }
    }
    protected override void CreateTooltipText()
    {
        // Left empty; the tooltip text is built in Update instead.
        _tooltipText = "";
    }

    public override void SymbolClicked()
    {
        // Hover state and the tooltip are cleared before the reroll so the tooltip does not stay
        // on screen.
        _isHovering = false;
        tooltip.gameObject.SetActive(false);
        _hoverTime = 0f;
        rerollButton.RerollVeteran();
    }
}
