/*
 * Outlines a quest icon while it is hovered, and pins the outline and shows a coloured marker when
 * a current quest needs attention. OnEnable ranks every quest with CheckQuestStatus and keeps the
 * highest value. A value of 1 shows a yellow "?" and 2 a green "!"; either one sets
 * _keepOutlineActive, so hover events stop swapping materials.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class QuestIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public bool overrideColor;

    public Color outlineColor = new Color(0.50f,0f,1f);

    public TMP_Text indicatorText;
    
    private Material _outlineMaterial;

    private Material _origMaterial;

    private Image _image;

    private bool _keepOutlineActive = false;

    private void Awake()
    {
        _image = GetComponent<Image>();
        _origMaterial = _image.material;
        // Each icon gets its own copy of the loaded material, so colour changes here do not reach
        // other users of it.
        _outlineMaterial = Object.Instantiate(Resources.Load<Material>("OutlineSpriteMaterial"));

        // Without overrideColor, the inspector colour is replaced by white.
        if (!overrideColor)
        {
            outlineColor = new Color(1f, 1f, 1f);
        }
        
        _outlineMaterial.SetColor("_OutlineColor", outlineColor);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_keepOutlineActive)
        {
            return;
        }

        _image.material = _outlineMaterial;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_keepOutlineActive)
        {
            return;
        }

        // A pointer that moved onto a child object has not fully exited, so the outline stays.
        if (!eventData.fullyExited)
        {
            return;
        }

        _image.material = _origMaterial;
    }

    private void OnDisable()
    {
        _image.material = _origMaterial;
    }

    public void SetOutlineColor(Color color)
    {
        _outlineMaterial.SetColor("_OutlineColor", color);
    }

    private void OnEnable() 
    {
        // The marker starts hidden and is shown only when some quest ranks above 0.
        indicatorText.gameObject.SetActive(false);
        string guildText = "";
        int resultPriority = 0;
        //check the status of all quests and get the highest priority one that was found
        //("?" > "!" > icon with nothing)
        foreach (var indexQuestPair in QuestManager.Instance.currentQuests)
        {
            int temp = CheckQuestStatus(indexQuestPair.Value);
            // The highest value wins, so quests ranked 1, 2 and 0 yield 2 and the green marker.
            if (temp > resultPriority)
            {
                resultPriority = temp;
            }
        }

        if (resultPriority == 1)//"?"
        {
            guildText = "<color=yellow>?</color>";
            _outlineMaterial.SetColor("_OutlineColor", Color.yellow);
            indicatorText.text = guildText;
            indicatorText.gameObject.SetActive(true);
            _image.material = _outlineMaterial;
            _keepOutlineActive = true;
        }
        else if (resultPriority == 2)//"!"
        {
            guildText = "<color=green>!</color>";
            _outlineMaterial.SetColor("_OutlineColor", Color.green);
            indicatorText.text = guildText;
            indicatorText.gameObject.SetActive(true);
            _image.material = _outlineMaterial;
            _keepOutlineActive = true;
        }
    }

    //1: there is a quest here
    //2: there is a quest here AND it's complete
    //0: there is not a quest here OR (it's complete AND the reward has been collected)
    private int CheckQuestStatus(Quest quest) 
    {
        // A null quest ranks 1, the same as an unfinished one; a complete quest ranks 2 until its
        // reward is collected, then 0.
        if (quest == null)
        {
            return 1;
        }
        else if (quest.IsComplete())
        {
            if (quest.rewardCollected) 
            {
                return 0;
            }
            else 
            {
                return 2;
            }
        }
        else
        {
            return 1; 
        }
    }
}
