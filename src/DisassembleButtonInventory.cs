/*
 * Inventory button with three uses. A click disassembles the item held on the cursor, or toggles
 * the disassemble cursor when nothing is held, and holding it for DISASSEMBLE_TIME seconds
 * disassembles everything. It hides itself until the forge hall is unlocked, and while enabled it
 * keeps its outline in step with the cursor type.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Common;

public class DisassembleButtonInventory : IconButton
{
	protected override void Awake()
	{
		base.Awake();
		if (!Application.isPlaying)
		{
			return;
		}
		if (!SaveDataManager.Instance.globalData.unlockedHalls.Contains("forge"))
		{
			base.gameObject.SetActive(false);
			return;
		}
		this._uiSymbol = base.GetComponent<UISymbol>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (!Application.isPlaying)
		{
			return;
		}
		// Subscribes while enabled and syncs once right away, because the cursor may have changed
		// while the button was disabled. OnDisable removes the same method, which works because
		// delegates compare by target and method.
		CursorManager.OnCursorChanged = (Action<CursorManager.CursorType>)Delegate.Combine(CursorManager.OnCursorChanged, new Action<CursorManager.CursorType>(this.OnCursorChanged));
		this.OnCursorChanged(CursorManager.Instance.CurrentCursorType);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (!Application.isPlaying)
		{
			return;
		}
		CursorManager.OnCursorChanged = (Action<CursorManager.CursorType>)Delegate.Remove(CursorManager.OnCursorChanged, new Action<CursorManager.CursorType>(this.OnCursorChanged));
	}

	/// <summary>
	/// The argument is ignored; the current cursor type is read instead.
	/// </summary>
	private void OnCursorChanged(CursorManager.CursorType type)
	{
		SellButton.SetOutlineDependingOnCursorState(this._uiSymbol, CursorManager.Instance.CurrentCursorType, CursorManager.CursorType.Disassemble);
	}

	protected override void CreateTooltipText()
	{
		string text = "Battle Preparation";
		// With a gamepad the text comes from "Switch" instead of "Battle Preparation", under the
		// same key.
		if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
		{
			text = "Switch";
		}
		this._tooltipText = LocalizationManager.Instance.GetLocalizedString(text, "DISASSEMBLE_SYMBOL_DESCRIPTION");
	}

	public override void SymbolClicked()
	{
		// Swallows the click that arrives on release after a hold-to-disassemble-all, so that
		// click does not also disassemble an item or toggle the cursor.
		if (this._disableCurrentButton)
		{
			this._disableCurrentButton = false;
			return;
		}
		InventoryManager.Instance.DisassembleButton();
	}

	private void Update()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		base.Update();
		if (this._isPointerDown)
		{
			this._pointerDownTimer += Time.deltaTime;
			// The bar fills linearly: after 0.75 s of holding it is half full.
			this.imageBar.fillAmount = this._pointerDownTimer / DisassembleButtonInventory.DISASSEMBLE_TIME;
			if (this._pointerDownTimer >= DisassembleButtonInventory.DISASSEMBLE_TIME)
			{
				InventoryManager.Instance.DisassembleAll();
				this._pointerDownTimer = 0f;
				this._isPointerDown = false;
				this.progressBar.SetActive(false);
				this._disableCurrentButton = true;
			}
		}
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		this._isPointerDown = true;
		this.progressBar.SetActive(true);
	}

	/// <summary>
	/// Releasing early cancels the hold and resets the timer, so the next press starts from zero.
	/// </summary>
	public override void OnPointerUp(PointerEventData eventData)
	{
		this._isPointerDown = false;
		this._pointerDownTimer = 0f;
		this.progressBar.SetActive(false);
	}

	public Image imageBar;

	public GameObject progressBar;

	private bool _isPointerDown;

	private float _pointerDownTimer;

	private static float DISASSEMBLE_TIME = 1.5f;

	private bool _disableCurrentButton;

	private UISymbol _uiSymbol;
}
