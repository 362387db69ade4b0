/*
 * Edits the four brawl options as on-screen counters. OnEnable loads them from SaveDataManager's
 * playerSettings into the int fields and their labels. Each Increase/Decrease method bounds or
 * steps its field, writes it back into playerSettings and refreshes its label. OnDisable persists
 * playerSettings, so showing and then hiding the window through ToggleWindow brackets one editing
 * session.
 */
using TMPro;
using UnityEngine;

public class BrawlSettings : MonoBehaviour
{
    public TMP_Text valueDwarves;
    public TMP_Text valueTargets;
    public TMP_Text valueWeight;
    public TMP_Text valueSpeed;

    /// <summary>
    /// Working copies, reloaded from save data by OnEnable and mirrored into playerSettings on
    /// every change.
    /// </summary>
    [HideInInspector]
    public int dwarves;
    [HideInInspector]
    public int targets;
    [HideInInspector]
    public int weight;
    [HideInInspector]
    public int speed;

    private void OnEnable()
    {
        dwarves = SaveDataManager.Instance.playerSettings.brawlDwarves;
        targets = SaveDataManager.Instance.playerSettings.brawlTargets;
        weight = SaveDataManager.Instance.playerSettings.brawlWeight;
        speed = SaveDataManager.Instance.playerSettings.brawlSpeed;

        valueDwarves.text = dwarves.ToString();
        valueTargets.text = targets.ToString();
        valueWeight.text = UIHelpers.NumberToDisplayString(weight);
        valueSpeed.text = speed.ToString();
    }

    private void OnDisable()
    {
        // Edits only reach playerSettings in memory; this call persists them once, when the window
        // is hidden.
        SaveDataManager.Instance.SavePlayerSettings();
    }

    public void ToggleWindow()
    {
        // Flipping the active state is what fires OnEnable (reload) or OnDisable (save).
        gameObject.SetActive(!gameObject.activeSelf);
    }

    // DWARVES
    public void IncreaseDwarves()
    {
        // Dwarf count stays within 1 to 10; a press at a limit changes nothing and skips the
        // save-data write.
        if (dwarves >= 10) return;

        dwarves++;
        SaveDataManager.Instance.playerSettings.brawlDwarves = dwarves;
        valueDwarves.text = dwarves.ToString();
    }

    public void DecreaseDwarves()
    {
        if (dwarves <= 1) return;

        dwarves--;
        SaveDataManager.Instance.playerSettings.brawlDwarves = dwarves;
        valueDwarves.text = dwarves.ToString();
    }

    // TARGETS
    public void IncreaseTargets()
    {
        // Targets range from 0 to 100; 0 means no dummies, which ButtonBrawlTavern treats as a
        // brawl against tavern dwarves.
        if (targets >= 100) return;

        targets++;
        SaveDataManager.Instance.playerSettings.brawlTargets = targets;
        valueTargets.text = targets.ToString();
    }

    public void DecreaseTargets()
    {
        if (targets <= 0) return;

        targets--;
        SaveDataManager.Instance.playerSettings.brawlTargets = targets;
        valueTargets.text = targets.ToString();
    }

    public void IncreaseTargets10()
    {
        // The coarse step snaps to the limit instead of overshooting: 95 becomes 100, and 85
        // becomes 95.
        if (targets > 90)
        {
            targets = 100;
        }
        else
        {
            targets += 10;
        }
        SaveDataManager.Instance.playerSettings.brawlTargets = targets;
        valueTargets.text = targets.ToString();
    }

    public void DecreaseTargets10()
    {
        if (targets <= 10)
        {
            targets = 0;
        }
        else
        {
            targets -= 10;
        }
        SaveDataManager.Instance.playerSettings.brawlTargets = targets;
        valueTargets.text = targets.ToString();
    }

    // WEIGHT
    public void IncreaseWeight()
    {
        // Below 10000 the weight moves in steps of 50, and above it in steps of 1000, capped at
        // 100000. For example, 9950 goes to 10000, then 10000 goes to 11000, and 99500 is capped
        // at 100000.
        if (weight > 9950)
        {
            weight += 1000;
            if (weight > 100000) weight = 100000;
        }
        else
        {
            weight += 50;
        }

        SaveDataManager.Instance.playerSettings.brawlWeight = weight;
        valueWeight.text = UIHelpers.NumberToDisplayString(weight);
    }

    public void DecreaseWeight()
    {
        // Weight never steps below 50. 11000 decreases to 10000, then 10000 to 9000 because 10000
        // is still above 9950, and from there it moves in steps of 50.
        if (weight <= 50) return;

        if (weight > 9950)
        {
            weight -= 1000;
        }
        else
        {
            weight -= 50;
        }

        SaveDataManager.Instance.playerSettings.brawlWeight = weight;
        valueWeight.text = UIHelpers.NumberToDisplayString(weight);
    }

    public void IncreaseWeight10()
    {
        // Coarse steps are 500 up to 9500 and 10000 beyond that: 9000 goes to 9500, 9500 to 10000,
        // 10000 to 20000, and 95000 is capped at 100000.
        if (weight > 9500)
        {
            weight += 10000;
            if (weight > 100000) weight = 100000;
        }
        else
        {
            weight += 500;
        }

        SaveDataManager.Instance.playerSettings.brawlWeight = weight;
        valueWeight.text = UIHelpers.NumberToDisplayString(weight);
    }

    public void DecreaseWeight10()
    {
        // Anything at or below 500 resets to the floor of 50. Above 10000 the step is 10000,
        // otherwise 500, so 20000 goes to 10000 and then to 9500.
        if (weight <= 500)
        {
            weight = 50;
        }
        else if (weight > 10000)
        {
            weight -= 10000;
        }
        else
        {
            weight -= 500;
        }

        SaveDataManager.Instance.playerSettings.brawlWeight = weight;
        valueWeight.text = UIHelpers.NumberToDisplayString(weight);
    }

    // SPEED
    public void IncreaseSpeed()
    {
        // Speed ranges from 0 to 100 in steps of 1 or 10; the coarse steps snap to the limits like
        // the target counter.
        if (speed >= 100) return;

        speed++;
        SaveDataManager.Instance.playerSettings.brawlSpeed = speed;
        valueSpeed.text = speed.ToString();
    }

    public void DecreaseSpeed()
    {
        if (speed <= 0) return;

        speed--;
        SaveDataManager.Instance.playerSettings.brawlSpeed = speed;
        valueSpeed.text = speed.ToString();
    }

    public void IncreaseSpeed10()
    {
        if (speed > 90)
        {
            speed = 100;
        }
        else
        {
            speed += 10;
        }
        SaveDataManager.Instance.playerSettings.brawlSpeed = speed;
        valueSpeed.text = speed.ToString();
    }

    public void DecreaseSpeed10()
    {
        if (speed <= 10)
        {
            speed = 0;
        }
        else
        {
            speed -= 10;
        }
        SaveDataManager.Instance.playerSettings.brawlSpeed = speed;
        valueSpeed.text = speed.ToString();
    }
}
