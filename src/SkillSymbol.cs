/*
 * Drives one clickable skill icon in the skill tree UI: Start resolves the skill from
 * skillNameString, caches its levels from SkillTree.Instance and the progress bar's starting
 * width, then subscribes to the reset and tree-updated events. Clicks upgrade through SkillTree,
 * hovering shows or hides the shared tooltip found in Awake, and clicks, resets and tree updates
 * all end in UpdateSkillProgress, which recolors the icon and rescales the bar.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillSymbol : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject progressBar;
    public GameObject buttonsAndEvents;

    public Image skillBackground;
    private Image _skillSymbol;
    public string skillNameString;
    private int _maxLevel;
    private int _currentLevel;
    private float _maxValue;
    private SkillTree.SkillName _skillName;
    private TooltipInfoSkill _tooltip;

    private void Awake ()
    {
        _tooltip = OPS.AntiCheat.PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipInfoSkill>();
    }

	// Use this for initialization
	void Start ()
    {
        // categorise string in SkillName
        _skillName = SkillTree.Instance.getSkillNameFromString(skillNameString);
        _maxLevel = SkillTree.Instance.skills[_skillName].maxLevel;
        _currentLevel = SkillTree.Instance.skills[_skillName].curLevel;
        // The bar's initial x scale is kept as the full length, so the bar must start full in the
        // scene; a starting x of 2 with level 1 of 4 later gives an x of 0.5.
        _maxValue = progressBar.transform.localScale.x;
        _skillSymbol = GetComponent<Image>();

        // attach button event
        buttonsAndEvents.GetComponent<ButtonsSkills>().OnResetConfirmed += ResetEvent;
        // Listening to the tree lets changes it reports, such as a prerequisite being upgraded,
        // recolor this icon as well.
        SkillTree.Instance.OnSkillTreeUpdated += UpdateSkillDependencies;

        // update progress bar
        UpdateSkillProgress();
	}
	
	// Update is called once per frame
	void Update ()
    {
	}
    
    public void OnPointerClick(PointerEventData eventData)
    {
        _currentLevel = SkillTree.Instance.UpgradeSkill(_skillName);
        UpdateSkillProgress();
    }

    public void UpdateSkillProgress()
    {
        // check if requirements are met, then change color
        if (SkillTree.Instance.RequirementsMet(_skillName))
        {
            // Met requirements lighten the background; the icon becomes opaque white only from
            // level 1 upward and otherwise stays half-transparent black.
            skillBackground.color = new Color(180/255.0f, 180/255.0f, 220/255.0f, 1);
            if (_currentLevel > 0)
            {
                _skillSymbol.color = new Color(255/255.0f, 255/255.0f, 255/255.0f, 1);
            }
            else
            {
                _skillSymbol.color = new Color(0, 0, 0, 0.5f);
            }
        }
        else
        {
            skillBackground.color = new Color(60/255.0f, 60/255.0f, 80/255.0f, 1);
            _skillSymbol.color = new Color(0, 0, 0, 0.5f);
        }
        
        Vector3 tempVector = progressBar.transform.localScale;
        // Multiplying by 1.0f forces float division, so level 3 of 5 gives 0.6 rather than integer
        // 0; a _maxLevel of 0 would give NaN or infinity.
        float tempFloat = 1.0f * _currentLevel / _maxLevel;
        tempVector.x = _maxValue * tempFloat;
        progressBar.transform.localScale = tempVector;

        // when we max skill update color
        if (_currentLevel == _maxLevel)
        {
            progressBar.GetComponentInChildren<Image>().color = new Color(255/255.0f, 128/255.0f, 000/255.0f, 1);
        }
        else
        {
            progressBar.GetComponentInChildren<Image>().color = new Color(000/255.0f, 255/255.0f, 255/255.0f, 1);
        }
    }

    public void UpdateSkillDependencies(object sender, SkillTree.OnSkillTreeUpdatedEventArgs e)
    {
        // check if button should have lighter bg
        UpdateSkillProgress();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _tooltip.GenerateTooltip(_skillName);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _tooltip.gameObject.SetActive(false);
    }

    public void ResetEvent(object sender, System.EventArgs e)
    {
        // Clears only this icon's cached level; the redraw that follows asks SkillTree again
        // whether requirements are met.
        _currentLevel = 0;
        UpdateSkillProgress();
    }
}
