/*
 * A navigation-bar button that shows a sprite, rises 8 units by tween when selected, and drops
 * back when deselected. A click, or its saved hotkey, asks the parent NavigationPanel whether it
 * may navigate; if so, it selects the symbol and notifies the panel. The Menu option instead
 * closes one named popout or toggles the pause menu. Hovering for one second shows the panel's
 * tooltip. Hover uses a white outline, and during matching game events the outline is pinned green
 * and an indicator is shown. Key labels are refreshed from the saved keybindings every frame.
 */
using System.Collections.Generic;
using DG.Tweening;
using Platforms.Ui;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class UISymbolNavigation : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Copied in Awake, so changes to the outline never reach this asset.
    /// </summary>
    public Material outlineSpriteMaterial;
    [SerializeField]
    private float _shrinkFactor = 1f;

    /// <summary>
    /// These are hidden from the inspector and read in Start, so they must be assigned before then.
    /// </summary>
    [HideInInspector] public Sprite symbolSprite;
    [HideInInspector] public NavigationOption navigationOption;
    [HideInInspector] public bool selectOnStart;
    [HideInInspector] public bool deactivateOnStart;
    /// <summary>
    /// Key into the saved keybindings; an empty name disables both hotkey checks and the key label.
    /// </summary>
    private string _symbolName;
    private bool _selected;

    // SPRITE MATERIAL
    private Material _outlineMaterial;
    private Material _origMaterial;

    private Image _image;

    // NAVIGATION PANEL
    private NavigationPanel _navigationPanel;
    public NavigationPanel NavigationPanel { get => _navigationPanel; set => _navigationPanel = value; }
    /// <summary>
    /// Resting local position captured in Start; the raised position is 8 units above it.
    /// </summary>
    private Vector3 _posOrig;
    private RectTransform _rectTransform;

    // TOOLTIP TIMING
    private bool _isHovering;
    /// <summary>
    /// Grows only while hovering; it resets when it reaches one second, on exit and on navigation.
    /// </summary>
    private float _hoverTime;

    // KEY DISPLAY
    public TMP_Text numberKeyText;
    public TMP_Text indicatorText;
    /// <summary>
    /// Set and returned only by SetNumberKey and GetNumberKey; the label it writes is overwritten
    /// by UpdateKeyDisplay whenever a keybinding exists.
    /// </summary>
    private int _numberKey;
    private bool _keepOutlineActive;

    private Vector3 _startScale;



    // NUMBER KEY
    private static readonly Dictionary<KeyCode, string> KEYCODE_TO_DISPLAY = new Dictionary<KeyCode, string>()
    {
        { KeyCode.Alpha9, "9" },
        { KeyCode.Alpha8, "8" },
        { KeyCode.Alpha7, "7" },
        { KeyCode.Alpha6, "6" },
        { KeyCode.Alpha5, "5" },
        { KeyCode.Alpha4, "4" },
        { KeyCode.Alpha3, "3" },
        { KeyCode.Alpha2, "2" },
        { KeyCode.Alpha1, "1" },
        { KeyCode.Alpha0, "0" },
        { KeyCode.Escape, "esc" },
    };



    private void Awake()
    {
        _image = GetComponent<Image>();
        _origMaterial = _image.material;


        _outlineMaterial = Instantiate(outlineSpriteMaterial);
        // Outlines start white; CheckSelectionEvents switches them between green and white.
        _outlineMaterial.SetColor("_OutlineColor", new Color(1f, 1f, 1f));
        
        // The cast requires this object to have a RectTransform.
        _rectTransform = (RectTransform)transform;
    }
    
	private void Start()
    {
        _image.sprite = symbolSprite;

        // An assigned panel wins; otherwise the nearest parent panel is used.
        if (_navigationPanel == null)
        {
            _navigationPanel = GetComponentInParent<NavigationPanel>();
        }

        _posOrig = transform.localPosition;

        if (selectOnStart)
        {
            SelectSymbol();
        }
        else if (deactivateOnStart)
        {
            _selected = true;
            // Placing the symbol at the raised position with _selected set lets DeselectSymbol
            // animate it down to rest, and that also applies the event outline state.
            transform.localPosition = new Vector3(_posOrig.x, _posOrig.y + 8, _posOrig.z);
            DeselectSymbol();
        }
        CheckSelectionEvents();
    }

	private void Update()
	{
		if (_isHovering)
		{
			_hoverTime += Time.deltaTime;
			// The tooltip shows once per hover, because hovering is cleared when it appears.
			if (_hoverTime >= 1f)
			{
				_navigationPanel.ShowTooltip(navigationOption);

				_isHovering = false;
				_hoverTime = 0f;
			}
		}
        UpdateKeyDisplay();
        CheckHotKeyPress();
        
        // Updated every frame so the shader follows the symbol while it tweens.
        _outlineMaterial.SetVector(SpriteOutline.ShaderProperties.WorldPosition, _image.rectTransform.position);
        _outlineMaterial.SetVector(SpriteOutline.ShaderProperties.SpriteBounds, SpriteOutlineHelper.GetSpriteBounds(_image));
    }

    void OnDestroy()
    {
        // Stops this symbol's move tweens so they don't run on a destroyed object.
        _rectTransform.DOKill();
    }

    private void CheckHotKeyPress()
    {
        if (_symbolName == "") return;

        if (MainManager.Instance.userIsTyping) return;

        // Compares scene names, so hotkeys only act while this symbol's scene is the current one.
        if (SceneControlManager.Instance.GetCurrentScene() != this.gameObject.scene.name) return;

        if (CheckHotKeyPressForSymbol(_symbolName))
        {
            TryChangeNavigation();
        }
    }

    private bool CheckHotKeyPressForSymbol(string symbolName)
	{
        // GetKeyDown is true only on the frame the key goes down, so holding the key navigates
        // once.
        if (SaveDataManager.Instance.playerSettings.keybindings.ContainsKey(symbolName) && Input.GetKeyDown(SaveDataManager.Instance.playerSettings.keybindings[symbolName]))
        {
            return true;
        }
        return false;
    }

    public void OnPointerClick(PointerEventData eventData)
	{
		// Right-click opens hotkey selection for this symbol; any other button navigates.
		if (eventData.button == PointerEventData.InputButton.Right)
		{
			InfoMessageManager.Instance.ShowHotkeySelect(_symbolName, gameObject);
			return;
		}

		TryChangeNavigation();
    }

    public void TryChangeNavigation()
	{
        if (_navigationPanel == null)
        {
            return;
        }

        // Clearing the hover state keeps a tooltip from appearing after the click.
        _navigationPanel.DisableTooltip();

        _isHovering = false;
        _hoverTime = 0f;

        if (navigationOption == NavigationOption.Menu)
        {
            // Each press closes at most one popout; only when none is found does the pause menu
            // load or unload.
            if (!CloseOpenPanels())
            {
                SceneControlManager.Instance.LoadOrUnloadPauseMenu();
            }
            return;
        }

        if (_navigationPanel.CanNavigate(navigationOption, true))
        {
            // The panel is notified only when the symbol was not already raised, since
            // SelectSymbol returns false in that case.
            if (SelectSymbol())
            {
                _navigationPanel.SymbolClicked(navigationOption, true);
            }
        }
    }

    /// <summary>
    /// Looks up the popouts by name in this order. The first one found is deactivated and true is
    /// returned; GameObject.Find only finds active objects.
    /// </summary>
    private bool CloseOpenPanels() {
        var openPanelNames = new List<string>();
        openPanelNames.Add("DetailsPopout");
        openPanelNames.Add("ShopPopout");
        openPanelNames.Add("BrawlSettingsPopout");
        openPanelNames.Add("ObtainableItemsPopout");
        openPanelNames.Add("RecipeInfo");
        openPanelNames.Add("InstructionInfo");
        openPanelNames.Add("ConfirmPopout");

        foreach (var openPanelName in openPanelNames) {
            var openPanel = GameObject.Find(openPanelName);
            if (openPanel != null) {
                openPanel.SetActive(false);
                return true;
            }
        }

        return false;
    }

    public bool SelectSymbol()
    {
        // The Menu symbol never rises but always reports success.
        if(navigationOption == NavigationOption.Menu)
        {
            return true;
        }

        if (_selected == false) {
            _selected = true;
            // Tweens 8 units up over 0.25 seconds.
            _rectTransform.DOLocalMove(new Vector3(_posOrig.x, _posOrig.y + 8, _posOrig.z), 0.25f)
                .SetEase(Ease.InOutQuint);
            
            return true;
        }
        return false;
	}

    public bool DeselectSymbol()
    {
        if (_selected == true) {
            // The event outline is re-evaluated before lowering, so it can be cleared or re-pinned
            // here.
            CheckSelectionEvents();

            _selected = false;
            _rectTransform.DOLocalMove(_posOrig, 0.25f)
                .SetEase(Ease.InBack);

            return true;
		}
        return false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The hover outline is skipped on a raised symbol and never replaces a pinned outline.
        if (_selected == false && _keepOutlineActive == false)
            _image.material = _outlineMaterial;

        _isHovering = true;

        // Code calls with null event data leave the thickness unchanged.
        if (eventData != null)
            SetOutlineThickness(UISymbol.OutlineThicknessMouse);
    }

	public void OnPointerExit(PointerEventData eventData)
	{
		// A pinned event outline survives the pointer leaving.
		if (_keepOutlineActive == false)
        	_image.material = _origMaterial;

		_navigationPanel.DisableTooltip();

        _isHovering = false;
        _hoverTime = 0f;
    }

    public void SetNumberKey(int numberKey)
    {
        _numberKey = numberKey;
        // Any negative number clears the label.
        if (numberKey < 0)
        {
            numberKeyText.text = "";
            return;
        }
        numberKeyText.text = numberKey + "";
    }

    public void SetSymbolName(string name)
	{
        _symbolName = name;
        UpdateKeyDisplay();
    }

    /// <summary>
    /// Digit keys and Escape use the short labels in KEYCODE_TO_DISPLAY; other keys show their enum
    /// name, so F1 shows "F1". A missing binding is logged on every call, and Update calls this
    /// every frame.
    /// </summary>
    public void UpdateKeyDisplay()
    {
        if (_symbolName == "") return;

        if (!SaveDataManager.Instance.playerSettings.keybindings.ContainsKey(_symbolName))
		{
            Debug.Log("Could not find keybinding for " + _symbolName);
            return;
		}

        KeyCode keybind = SaveDataManager.Instance.playerSettings.keybindings[_symbolName];
        if (KEYCODE_TO_DISPLAY.ContainsKey(keybind))
        {
            numberKeyText.text = KEYCODE_TO_DISPLAY[keybind];
            return;
        }
        numberKeyText.text = keybind.ToString();
    }

    public int GetNumberKey()
    {
        return _numberKey;
    }

    /// <summary>
    /// Raises the symbol instantly without a tween and without telling the panel; it does nothing
    /// if already selected.
    /// </summary>
    public void FakeSelection()
    {
        if (_selected) return;
        _selected = true;
        transform.localPosition = new Vector3(_posOrig.x, _posOrig.y + 8, _posOrig.z);
    }

    /// <summary>
    /// Snaps back to rest without a tween.
    /// </summary>
    public void ResetPosition()
    {
        _selected = false;
        transform.localPosition = _posOrig;
    }

	private void CheckSelectionEvents()
	{
        bool changeColor = false;

        // The green pinned outline applies to item cards during an artifact event and to recruit
        // cards during a champion selection event.
        if (navigationOption == NavigationOption.ItemCards && MainManager.Instance.IsArtifactEvent())
        {
            changeColor = true;
        }
        if (navigationOption == NavigationOption.RecruitCards && MainManager.Instance.IsChampionSelectionEvent())
        {
            changeColor = true;
        }

        if (changeColor)
        {
            _outlineMaterial.SetColor("_OutlineColor", Color.green);
			indicatorText.gameObject.SetActive(true);
            _image.material = _outlineMaterial;
            _keepOutlineActive = true;
            return;
        }

		_outlineMaterial.SetColor("_OutlineColor", new Color(1f, 1f, 1f));
		indicatorText.gameObject.SetActive(false);
        // Restoring the original material here also removes any hover outline.
        _image.material = _origMaterial;
        _keepOutlineActive = false;
    }
	
	private void SetOutlineThickness(int pixels)
	{
		// Captured the first time a thickness is set; a zero vector means it has not been captured
		// yet.
		if(_startScale == new Vector3()){
			_startScale = transform.localScale;
		}
		
		var rect = _image.sprite.textureRect;

		
		// For example, a 32-pixel-high sprite with a 1-pixel outline gives (32 + 2) / 32 = 1.0625.
		float xScale = 1.0f/rect.width * (rect.width + pixels * 2);
		float yScale = 1.0f/rect.height * (rect.height + pixels * 2);
		Vector3 scale = Vector3.Scale(_startScale, new Vector3(xScale, yScale));
		
		// Unlike UISymbol, writes always go to the outline copy, whatever material is currently
		// shown.
		_outlineMaterial.SetFloat(SpriteOutline.ShaderProperties.OutlineThickness, pixels);
		_outlineMaterial.SetVector(SpriteOutline.ShaderProperties.Scale, scale);
		
		_outlineMaterial.SetFloat(SpriteOutline.ShaderProperties.Shrink, _shrinkFactor);
	}

    public void CheckDeactivateSelectionEvents()
    {
        // Rechecks only while pinned, so this can clear or keep an event outline but never turns
        // one on.
        if (_keepOutlineActive == true) CheckSelectionEvents();
    }
}
