/*
 * Fills the path-of-war strip. The border sprite is picked by the current level, and each
 * PathOfWarIcon in pathOfWarIcons gets a battle number and an icon type. The level is read once in
 * Awake and the nodes are set in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PathOfWar : MonoBehaviour
{
    public List<PathOfWarIcon> pathOfWarIcons = new List<PathOfWarIcon>();

    public Sprite borderSpriteNormal;
    public Sprite borderSprite1;
    public Sprite borderSprite2;

    public TooltipBase tooltipBase;

    private Image _pathBorderImage;

    private int _currentLevel;

    void Awake()
    {
        _currentLevel = MainManager.Instance.level;
        _pathBorderImage = GetComponent<Image>();
    }

    void Start()
    {
        if (_currentLevel == 1)
        {
            _pathBorderImage.sprite = borderSprite1;
        }
        else if (_currentLevel == 2)
        {
            _pathBorderImage.sprite = borderSprite2;
        }
        else
        {
            _pathBorderImage.sprite = borderSpriteNormal;
        }
        UpdatePathNodes();
    }

    private void UpdatePathNodes()
    {
        // Nodes are numbered from the previous battle onward, so at level 5 they show 4, 5, 6 and
        // so on. Only at level 1 is the first counter 0, and that node is hidden.
        int lvlCounter = _currentLevel - 1;
        foreach (var node in pathOfWarIcons)
        {
            if (lvlCounter == 0)
            {
                node.gameObject.SetActive(false);
                lvlCounter++;
                continue;
            }
            // Assigned before the type is set, so the node's pointer handlers have a tooltip to
            // fill.
            node.tooltipBase = tooltipBase;
            int eliteLvl = MainManager.Instance.GetEliteLevel(lvlCounter);
            // Normal is set first; any later SetIconType call for the same node overwrites both
            // its sprite and its tooltip.
            node.SetIconType("Normal", lvlCounter);
            if (lvlCounter == 10)
            {
                node.SetIconType("Artifact", lvlCounter);
            }
            else if (lvlCounter == 100)
            {
                node.SetIconType("Champion", lvlCounter);
            }
            else if (eliteLvl > 0)
            {
                node.SetIconType("Elite", lvlCounter);
                // From battle 100 on, elite battles alternate by tens: 120 and 140 become Reaper,
                // 110 and 130 become Warlock.
                if (lvlCounter >= 100)
                {
                    if (lvlCounter % 20 == 0)
                    {
                        node.SetIconType("Reaper", lvlCounter);
                    }
                    else if ((lvlCounter + 10) % 20 == 0)
                    {
                        node.SetIconType("Warlock", lvlCounter);
                    }
                }
            }
            lvlCounter++;
        }
    }
}
