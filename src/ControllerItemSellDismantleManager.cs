/*
 * Lets a gamepad player switch the item destroy mode between Sell and Dismantle by holding a
 * Rewired action. The mode lives in a static field that other code reads through
 * CurrentDestroyMode and OnModeChanged. Update polls the action each frame: a completed long press
 * calls SwapMode, while a held button turns an arrow and crossfades the two icons by hold
 * progress. Non-gamepad schemes force Inactive, and returning to gamepad restores Sell.
 */
using System;
using Common;
using Common.UI;
using DG.Tweening;
using OPS.AntiCheat;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class ControllerItemSellDismantleManager : MonoBehaviour
{
	public enum DestroyMode
	{
		Sell,
		Dismantle,
		Inactive
	}

	[SerializeField]
	private Image _dismantleImage;

	[SerializeField]
	private Image _sellImage;

	[SerializeField]
	private Image _glyphDisplay;

	[SerializeField]
	private Transform _arrowTransform;

	[SerializeField]
	private GameObject _objectToDisable;

	[ActionIdProperty(typeof(RewiredConsts.Action))]
	[SerializeField]
	private int _actionId;

	[SerializeField]
	private float _inactiveAlpha = 0.5f;

	[SerializeField]
	private float _punchScale = 0.1f;

	private bool _buttonPressed;

	private float _lastPressTime;

	private Player _player;

	/// <summary>
	/// Because this field is static, every instance and reader share one mode. Its default is Sell,
	/// the first enum member.
	/// </summary>
	private static DestroyMode _currentDestroyMode;

	public static DestroyMode CurrentDestroyMode => _currentDestroyMode;

	public static event Action OnModeChanged;

	private void Awake()
	{
		_player = ReInput.players.GetPlayer(0);
	}

	private void Start()
	{
		if (!SaveDataManager.Instance.globalData.unlockedHalls.Contains("forge") || MainManager.Instance.IsTutorial())
		{
			// While the forge hall is locked or the tutorial runs, the object is hidden and the
			// mode is reset to Sell.
			base.gameObject.SetActive(value: false);
			_currentDestroyMode = DestroyMode.Sell;
		}
	}

	private void OnEnable()
	{
		MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
		// Called once right away so that the mode and visuals match the current scheme before any
		// change event arrives.
		OnControlSchemeChanged(MainManager.CurrentControlScheme);
	}

	private void OnDisable()
	{
		MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
	}

	private void Update()
	{
		CheckControllerInput();
	}

	/// <summary>
	/// Only Sell and Dismantle flip and raise OnModeChanged; Inactive is left unchanged and raises
	/// nothing.
	/// </summary>
	public void SwapMode()
	{
		switch (_currentDestroyMode)
		{
		case DestroyMode.Sell:
			_currentDestroyMode = DestroyMode.Dismantle;
			ControllerItemSellDismantleManager.OnModeChanged?.Invoke();
			break;
		case DestroyMode.Dismantle:
			_currentDestroyMode = DestroyMode.Sell;
			ControllerItemSellDismantleManager.OnModeChanged?.Invoke();
			break;
		}
	}

	private void CheckControllerInput()
	{
		if (Utility.RewiredHelper.CheckActionUp(_player, _actionId, ref _buttonPressed, PressBehaviour.Long, ref _lastPressTime, 0.2f, 0.8f, OnButtonDown, OnButtonUp))
		{
			SwapMode();
			UpdateVisualState();
		}
		else if (_buttonPressed)
		{
			UpdateVisualState();
		}
	}

	private void UpdateVisualState()
	{
		float holdProgress = GetHoldProgress();
		UpdateImageTransparencies(holdProgress);
		UpdateHoldVisualProgress(holdProgress);
	}

	private void UpdateHoldVisualProgress(float progress)
	{
		// In Sell mode the arrow sweeps from -90° to 90° as progress goes from 0 to 1. In
		// Dismantle mode it sweeps from 90° to -90°. At 0.5 both point at 0°.
		int direction = ((CurrentDestroyMode == DestroyMode.Sell) ? 1 : (-1));
		float angle = (180f * progress - 90f) * (float)direction;
		_arrowTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
	}

	private void UpdateImageTransparencies(float holdProgress)
	{
		void LerpAlpha(Image image, float min, float max)
		{
			Color color = image.color;
			color.a = Mathf.Lerp(min, max, holdProgress);
			image.color = color;
		}
		void SetAlpha(Image image, float alpha)
		{
			Color color = image.color;
			color.a = alpha;
			image.color = color;
		}
		// The current mode's icon fades from 1 to _inactiveAlpha while the other icon rises, so at
		// full hold they have swapped. Inactive shows both icons fully opaque.
		switch (CurrentDestroyMode)
		{
		case DestroyMode.Sell:
			LerpAlpha(_sellImage, 1f, _inactiveAlpha);
			LerpAlpha(_dismantleImage, _inactiveAlpha, 1f);
			break;
		case DestroyMode.Dismantle:
			LerpAlpha(_dismantleImage, 1f, _inactiveAlpha);
			LerpAlpha(_sellImage, _inactiveAlpha, 1f);
			break;
		default:
			SetAlpha(_dismantleImage, 1f);
			SetAlpha(_sellImage, 1f);
			break;
		}
	}

	private float GetHoldProgress()
	{
		if (!_buttonPressed)
		{
			return 0f;
		}
		// Progress is the seconds since the press, clamped, so it fills after one second of
		// unscaled time.
		return Mathf.Clamp01(Time.unscaledTime - _lastPressTime);
	}

	private void UpdateGlyph()
	{
		Sprite buttonGlyph = PersistentSingleton<GlyphManager>.Singleton.GetButtonGlyph(_actionId);
		_glyphDisplay.sprite = buttonGlyph;
	}

	private void OnControlSchemeChanged(EControlScheme scheme)
	{
		// This handler changes the mode without raising OnModeChanged.
		if (_currentDestroyMode == DestroyMode.Inactive && scheme == EControlScheme.Gamepad)
		{
			_currentDestroyMode = DestroyMode.Sell;
		}
		if (scheme != EControlScheme.Gamepad)
		{
			_currentDestroyMode = DestroyMode.Inactive;
		}
		UpdateVisualState();
		UpdateGlyph();
		_objectToDisable.SetActive(scheme == EControlScheme.Gamepad);
	}

	private void OnButtonUp()
	{
		float holdProgress = GetHoldProgress();
		// A release before full progress resets the arrow and icons. A release under 0.2 progress,
		// about 0.2 s, also punches the current mode's icon.
		if (!(holdProgress >= 1f))
		{
			UpdateVisualState();
			UpdateHoldVisualProgress(0f);
			UpdateImageTransparencies(0f);
			if (!(holdProgress >= 0.2f))
			{
				ShortPressFeedback();
			}
		}
	}

	private void OnButtonDown()
	{
		AddPunchFeedback(_glyphDisplay.transform);
	}

	private void ShortPressFeedback()
	{
		Transform target;
		switch (_currentDestroyMode)
		{
		case DestroyMode.Sell:
			target = _sellImage.transform;
			break;
		case DestroyMode.Dismantle:
			target = _dismantleImage.transform;
			break;
		default:
			return;
		}
		AddPunchFeedback(target);
	}

	private void AddPunchFeedback(Transform target)
	{
		// Killing running tweens and resetting the scale keeps a new punch from starting at a
		// mid-punch scale.
		target.DOKill();
		target.localScale = Vector3.one;
		target.DOPunchScale(new Vector3(1f, 1f, 0f) * _punchScale, 0.1f, 2);
	}
}
