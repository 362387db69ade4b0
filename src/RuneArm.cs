/*
 * Drives one upgradeable arm of the rune circle. A click spends points through RuneCircle to raise
 * this arm's investment from 0 up to 15, while a right click or downgrade mode refunds the last
 * point. Each change rescales the progress bar and refreshes the tooltip. The bar material is
 * cloned per arm and pulsed by DOTween whenever no tween is running, with a bright flash after
 * each change. RuneCircle reads and writes the count through GetInvestedPoints and
 * SetInvestedPoints when it loads, saves and resets.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RuneArm : RuneSelectable
{
	public GameObject progressBar;
	public Image barImage;

	public RuneArmProperty property;

	public float pointScaling = 1f;

	public bool isDiagonal;

	private int _investedPoints;
	private Material _barMaterial;
	private Color _barMaterialColorOrig;
	private bool _pulseUp;

	private Image _upgradeImage;

	/// <summary>
	/// Bar widths for diagonal arms, looked up by invested points. Its 16 entries cover 0 through
	/// 15, so the count must stay in that range.
	/// </summary>
	private static float[] DIAGONAL_DISTANCES = new float[] { 0f, 0.06f, 0.12f, 0.18f, 0.24f, 0.30f, 0.405f, 0.465f, 0.525f, 0.585f, 0.645f, 0.75f, 0.81f, 0.87f, 0.93f, 1f };

	private void Awake()
	{
		if (!Application.isPlaying) return;

		_upgradeImage = transform.GetChild(0).gameObject.GetComponent<Image>();

		// Cloning the material lets this arm's colour tweens run without changing other images
		// that share the asset.
		_barMaterial = Instantiate(barImage.material);
		barImage.material = _barMaterial;
		_barMaterialColorOrig = barImage.color;
		// Subscribes through RuneCircle.Instance, so RuneCircle.Awake must already have set it.
		RuneCircle.Instance.OnDowngradeStateChanged += OnDowngradeStateChanged;
	}

	private void OnDowngradeStateChanged()
	{
		_upgradeImage.sprite = RuneCircle.Instance.GetLargeDownOrUpgradeIcon;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (!Application.isPlaying) return;
		RuneCircle.Instance.OnDowngradeStateChanged -= OnDowngradeStateChanged;
	}

	[HideInInspector] public event EventHandler OnMainButtonClicked;

	private void Start()
	{
		if (!Application.isPlaying) return;

		UpdateProgressBar();
	}

	private void Update()
	{
		if (!Application.isPlaying) return;
		// Starts the next pulse only once the previous tween on this material has ended. Pulses
		// alternate between a random brighter colour (1x to 2x) and half brightness, each lasting
		// 1 to 2.5 seconds.
		if (!DOTween.IsTweening(_barMaterial))
		{
			if (_pulseUp)
			{
				_barMaterial.DOColor(_barMaterialColorOrig * UnityEngine.Random.Range(1f, 2f), "_Color", UnityEngine.Random.Range(1f, 2.5f));
			}
			else
			{
				_barMaterial.DOColor(_barMaterialColorOrig * 0.5f, "_Color", UnityEngine.Random.Range(1f, 2.5f));
			}
			_pulseUp = !_pulseUp;
		}

		CheckControllerInput();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		TouchController.OnLongPressDetected -= OnLongPressDetected;
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		// On touch, a click counts only while TouchController reports an active press.
		if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch && TouchController.Instance != null && !TouchController.Instance.PressActive)
			return;
		if (eventData.button == PointerEventData.InputButton.Right || RuneCircle.Instance.IsDowngrading)
		{
			if (_investedPoints > 0 && RuneCircle.Instance.canReset)
			{
				// The next point would cost the total of all arm points plus one, so this refunds
				// the total itself, which is what the latest point cost. With 5 points spread over
				// all arms, 5 is returned.
				RuneCircle.Instance.ReturnRunePoints(RuneCircle.Instance.GetRuneArmUpgradeCost() - 1);
				_investedPoints--;
			}
		}
		else
		{
			if(_investedPoints < 15)
			{
				bool isBought = RuneCircle.Instance.BuyRuneCircleUpgrade(RuneCircle.Instance.GetRuneArmUpgradeCost());
				if (isBought)
				{
					_investedPoints++;
				}
				else
				{
					InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GEMS", gameObject);
				}
			}
		}

		OnMainButtonClicked?.Invoke(this, EventArgs.Empty);
		UpdateAndShowTooltip();

		// Makes the next idle pulse dim after the flash below.
		_pulseUp = false;
		UpdateProgressBar();

		// Flashes from white at 8x intensity back to the original colour over one second.
		_barMaterial.DOColor(_barMaterialColorOrig, "_Color", 1f).From(Color.white * Mathf.Pow(2, 3));
	}

	/// <summary>
	/// Adds a point without spending anything or showing the tooltip, and stops at 15.
	/// </summary>
	public void UpgradeRuneArmShowcase()
	{
		if (_investedPoints >= 15) return;
			
		_investedPoints++;
		
		OnMainButtonClicked?.Invoke(this, EventArgs.Empty);

		_pulseUp = false;
		UpdateProgressBar();

		_barMaterial.DOColor(_barMaterialColorOrig, "_Color", 1f).From(Color.white * Mathf.Pow(2, 3));
	}

	private void UpdateProgressBar()
	{
		Vector3 localScale = Vector3.one;
		if (isDiagonal)
		{
			localScale.x = DIAGONAL_DISTANCES[_investedPoints];
		}
		else
		{
			// For example, 6 points give a width of 0.4.
			localScale.x = (float)_investedPoints / 15;
		}
		progressBar.transform.localScale = localScale;
	}

	public int GetInvestedPoints()
	{
		return _investedPoints;
	}

	public void SetInvestedPoints(int amount)
	{
		_investedPoints = amount;
		UpdateProgressBar();
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
		{
			// On touch, hovering only subscribes, and the tooltip then waits for a long press.
			// Exit or disable unsubscribes.
			TouchController.OnLongPressDetected += OnLongPressDetected;
			return;
		}

		UpdateAndShowTooltip();
	}

	protected override void UpdateAndShowTooltip()
	{
		RuneCircle.Instance.tooltip.GenerateTooltipRuneArm(property, _investedPoints, RuneCircle.Instance.GetRuneArmUpgradeCost(), pointScaling);
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		TouchController.OnLongPressDetected -= OnLongPressDetected;
		RuneCircle.Instance.tooltip.gameObject.SetActive(false);
	}

	private void OnLongPressDetected()
	{
		UpdateAndShowTooltip();
	}
}
