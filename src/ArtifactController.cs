/*
 * Tracks up to two equipped artifact items, consumes their per-battle use tokens from a dwarf's
 * stats when one is triggered, and briefly shows the triggering artifact's icon with a coloured
 * outline. CheckArtifacts is the entry point. It tries slot 1 and then slot 2 through UseArtifact,
 * which removes a matching use token, records the use in the stats and turns the sprite on. Update
 * hides the sprite two seconds later. The per-wave trigger counters keep growing until
 * SignalNewWave sets them back to zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArtifactController : MonoBehaviour
{
    [HideInInspector] public Item artifact1;
    [HideInInspector] public Item artifact2;
    [HideInInspector] public int artifact1Count;
    [HideInInspector] public int artifact2Count;
    [HideInInspector] public int artifact1TriggersPerWave;
    [HideInInspector] public int artifact2TriggersPerWave;

    private SpriteRenderer _renderer;
    private float _activeTimer;
    /// <summary>
    /// Seconds the icon stays visible after a trigger. UseArtifact adds this to Time.time, and
    /// Update hides the sprite once that moment has passed.
    /// </summary>
    private static float _displayTime = 2f;

    private void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        // Works on a copy of the material, so the outline colour set here and in UseArtifact
        // changes only this renderer and not others that share the material.
        _renderer.material = Instantiate(_renderer.material);
        _renderer.material.SetColor("_OutlineColor", Color.yellow);
        _renderer.material.SetVector("_SpriteSize", new Vector2(32, 32));
        _renderer.enabled = false;

        artifact1Count = 0;
        artifact2Count = 0;
        artifact1TriggersPerWave = 0;
        artifact2TriggersPerWave = 0;
    }

    /// <summary>
    /// Matches by title with slot 1 checked first, and returns 0 when neither slot holds that
    /// title, including when both slots are empty.
    /// </summary>
    public int GetArtifactTriggersPerWave(string artifactName)
    {
        if (artifact1?.title == artifactName)
        {
            return artifact1TriggersPerWave;
        }
        if (artifact2?.title == artifactName)
        {
            return artifact2TriggersPerWave;
        }
        return 0;
    }

    public Item GetArtifact(string artifactName)
    {
        if (artifact1?.title == artifactName)
        {
            return artifact1;
        }
        if (artifact2?.title == artifactName)
        {
            return artifact2;
        }
        return null;
    }

    private void Update()
    {
        if (Time.time > _activeTimer)
        {
            if (_renderer.enabled)
            {
                _renderer.enabled = false;
            }
        }
    }

    public bool IsActive()
    {
        return _renderer.enabled;
    }

    public void SetArtifact1(Item item)
    {
        artifact1 = item;
    }

    public void SetArtifact2(Item item)
    {
        artifact2 = item;
    }

    public bool HasArtifact(string artifactName)
    {
        return artifactName == artifact1?.title || artifactName == artifact2?.title;
    }

    // returns if the artifact went off
    public bool CheckArtifacts(string artifactName, DwarfStats dwarfStats)
    {
        // Slot 1 is tried first. If both slots hold the same title and slot 1 can consume a use,
        // slot 2 is left untouched, and only the slot that fired has its counts raised.
        if (UseArtifact(artifact1, artifactName, dwarfStats))
        {
            artifact1Count++;
            artifact1TriggersPerWave++;
            return true;
        }

        if (UseArtifact(artifact2, artifactName, dwarfStats))
        {
            artifact2Count++;
            artifact2TriggersPerWave++;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads the battleUses stat of the first slot whose title matches, or returns 0 when none
    /// does.
    /// </summary>
    public int GetMaxUsageForArtifact(string artifactName)
    {
        if (artifact1?.title == artifactName)
        {
            return artifact1.specialStats["battleUses"];
        }

        if (artifact2?.title == artifactName)
        {
            return artifact2.specialStats["battleUses"];
        }

        return 0;
    }

    /// <summary>
    /// Adds usageAmount to the running tally kept under artifactName and creates the entry on first
    /// use.
    /// </summary>
    private void AddUsedItem(DwarfStats dwarfStats, string artifactName, int usageAmount = 1)
    {
        if (dwarfStats.specialItemsUsed.ContainsKey(artifactName))
        {
            dwarfStats.specialItemsUsed[artifactName] += usageAmount;
        }
        else
        {
            dwarfStats.specialItemsUsed.Add(artifactName, usageAmount);
        }
    }

    private bool UseArtifact(Item artifact, string artifactName, DwarfStats dwarfStats)
    {
        if (artifact == null)
        {
            return false;
        }

        if (artifactName != artifact.title)
        {
            return false;
        }

        var success = false;
        var matchedUse = 0;

        // remove the use from the dwarf stats
        if (artifact.specialStats["battleUses"] == 1)
        {
            // A single-use artifact consumes the token named "<title> Use" and is logged under the
            // bare title. If that token is absent, the trigger fails.
            if (dwarfStats.specialItems.Contains(artifactName + " Use"))
            {
                dwarfStats.specialItems.Remove(artifactName + " Use");
                AddUsedItem(dwarfStats, artifactName);
                success = true;
            }
        }
        else if (artifact.specialStats["battleUses"] > 1)
        {
            // Multi-use artifacts carry numbered tokens "<title> 1 Use" through "<title> N Use",
            // and the lowest-numbered one still present is removed. For example, with N = 3 and
            // tokens 2 and 3 left, token 2 is removed, matchedUse becomes 2 and the outline below
            // turns orange.
            for (var i = 1; i < artifact.specialStats["battleUses"] + 1; i++)
            {
                if (dwarfStats.specialItems.Contains(artifactName + " " + i + " Use"))
                {
                    dwarfStats.specialItems.Remove(artifactName + " " + i + " Use");
                    AddUsedItem(dwarfStats, artifactName + " " + i);
                    matchedUse = i;
                    success = true;
                    break;
                }
            }
        }
        else
        {
            // A battleUses of zero or less consumes nothing and always fires.
            success = true;
        }
        
        if (success)
        {
            // outline color by remaining uses
            _renderer.material.SetColor("_OutlineColor", Color.yellow);
            // Single-use and unlimited artifacts keep the yellow outline. Numbered uses turn the
            // outline red on the last token and orange on the one before it.
            if (matchedUse > 0)
            {
                var isLastUse = matchedUse == artifact.specialStats["battleUses"];
                var penultimateUse = matchedUse == artifact.specialStats["battleUses"] - 1;

                if (isLastUse)
                {
                    _renderer.material.SetColor("_OutlineColor", Color.red);
                }
                else if (penultimateUse)
                {
                    _renderer.material.SetColor("_OutlineColor", new Color(1f, 0.64705884f, 0f));
                }
            }

            // set icon
            _renderer.sprite = artifact.icon;

            _renderer.enabled = true;
            // Each trigger restarts the two-second display window.
            _activeTimer = Time.time + _displayTime;
        }

        return success;
    }

    /// <summary>
    /// Lists the titles of filled slots only, so the list has zero, one or two entries.
    /// </summary>
    public List<string> GetArtifactTitles()
    {
        var result = new List<string>();
        if (artifact1 != null)
        {
            result.Add(artifact1.title);
        }

        if (artifact2 != null)
        {
            result.Add(artifact2.title);
        }

        return result;
    }

    /// <summary>
    /// Clears only the per-wave counters and keeps the running totals artifact1Count and
    /// artifact2Count.
    /// </summary>
    public void SignalNewWave()
    {
        artifact1TriggersPerWave = 0;
        artifact2TriggersPerWave = 0;
    }
}
