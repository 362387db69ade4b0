/*
 * Handles the skill tree screen's buttons: leaving it, buying a skill point with gems, and
 * resetting the tree through a confirmation popout. Each purchase or reset is written straight
 * into SkillTreeManager and announced through an event.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonsSkills : MonoBehaviour
{
    public GameObject resetPopout;

    public event EventHandler OnResetClicked;
    public event EventHandler OnResetConfirmed;
    public event EventHandler OnSkillPointBought;

    public void BackButton()
    {
        // Saves first so the tree is stored whichever way the screen then closes.
        SkillTree.Instance.SaveSkillTree();

        if (SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded)
            SceneControlManager.Instance.UnloadAndLoadScene(SceneControlManager.SKILLS_ID, SceneControlManager.CLAN_ID);
        else
            SceneControlManager.Instance.UnloadCurrentScene();
    }

    public void BuyButton()
    {
        // The cost is read again for the deduction; if gems fall short, nothing changes and no
        // event fires.
        if (SkillTreeManager.Instance.gems >= SkillTree.Instance.GetNextSkillPointCost())
        {
            SkillTreeManager.Instance.gems -= SkillTree.Instance.GetNextSkillPointCost();
            SkillTreeManager.Instance.availableSkillPoints++;

            OnSkillPointBought?.Invoke(this, EventArgs.Empty);
        }
    }

    public void ResetButton()
    {
        if (SkillTreeManager.Instance.investedSkillPoints > 0)
        {
            OnResetClicked?.Invoke(this, EventArgs.Empty);
            resetPopout.SetActive(true);
        }
    }

    public void ConfirmReset()
    {
        // If gems don't cover the reset cost, nothing is deducted and the popout stays open.
        if (SkillTreeManager.Instance.gems >= SkillTree.Instance.GetResetCost())
        {
            SkillTreeManager.Instance.gems -= SkillTree.Instance.GetResetCost();
            SkillTree.Instance.Reset();

            OnResetConfirmed?.Invoke(this, EventArgs.Empty);
            resetPopout.SetActive(false);
        }
    }
}
