/*
 * Icon button for disassembling: a click calls ForgeManager's DisassembleButton, while holding the
 * pointer fills a progress bar and, after DISASSEMBLE_TIME seconds, calls DisassembleAll. Pointer
 * down and up start and reset the hold timer, which Update advances each frame. The outline
 * follows the global cursor type through CursorManager's change event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DisassembleButtonForge : IconButton, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler
{
	public Image imageBar;

	public GameObject progressBar;

	/// <summary>
	/// Hold duration in seconds; Update divides the elapsed time by it to get the bar fill, so
	/// holding for 0.75 s gives fillAmount 0.5.
	/// </summary>
	private static float DISASSEMBLE_TIME = 1.5f;

	private bool _isPointerDown;

	private float _pointerDownTimer;

	private bool _disableCurrentButton;

	private UISymbol _uiSymbol;

	protected override void Awake()
	{
		base.Awake();
		if (Application.isPlaying)
		{
			_uiSymbol = GetComponent<UISymbol>();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (Application.isPlaying)
		{
			CursorManager.OnCursorChanged += OnCursorChanged;
			// Applies the current cursor at once, because changes made while the button was
			// disabled were not received.
			OnCursorChanged(CursorManager.Instance.CurrentCursorType);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (Application.isPlaying)
		{
			CursorManager.OnCursorChanged -= OnCursorChanged;
		}
	}

	private void OnCursorChanged(CursorManager.CursorType type)
	{
		SellButton.SetOutlineDependingOnCursorState(_uiSymbol, CursorManager.Instance.CurrentCursorType, CursorManager.CursorType.Disassemble);
	}

	protected override void CreateTooltipText()
	{
		string name = "Battle Preparation";
		if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
		{
			name = "Switch";
		}
		_tooltipText = LocalizationManager.Instance.GetLocalizedString(name, "DISASSEMBLE_SYMBOL_DESCRIPTION");
	}

	public override void SymbolClicked()
	{
		// A completed hold sets this flag, so the click that follows is consumed here and does not
		// also run the single disassemble; the flag clears on that click.
		if (_disableCurrentButton)
		{
			_disableCurrentButton = false;
		}
		else
		{
			ForgeManager.Instance.DisassembleButton();
		}
	}

	private void Update()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		base.Update();
		if (!_isPointerDown)
		{
			return;
		}
		_pointerDownTimer += Time.deltaTime;
		imageBar.fillAmount = _pointerDownTimer / DISASSEMBLE_TIME;
		if (_pointerDownTimer >= DISASSEMBLE_TIME)
		{
			ForgeManager.Instance.DisassembleAll();
			_pointerDownTimer = 0f;
			_isPointerDown = false;
			progressBar.SetActive(value: false);
			_disableCurrentButton = true;
		}
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		_isPointerDown = true;
		progressBar.SetActive(value: true);
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		_isPointerDown = false;
		_pointerDownTimer = 0f;
		progressBar.SetActive(value: false);
	}
} // End of class DisassembleButtonForge
