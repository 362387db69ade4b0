/*
 * Shows one icon per active debuff under a portrait. Init stores the combat data, tooltip and
 * portrait and loads the debuff sprites. Three frames after the component is enabled, it
 * subscribes to the status handler's applied and removed events. Icons are keyed by debuff type,
 * so a repeated apply adds nothing and a remove destroys the icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DwarfPortraitStatusEffects : MonoBehaviour
{
	public GameObject debuffIconPrefab;

	private Dictionary<StatusHandler.Debuff, GameObject> _debuffIcons = new Dictionary<StatusHandler.Debuff, GameObject>();

	private DwarfCombat _dwarfCombat;

	private TooltipBase _tooltipBase;

	private GameObject _dwarfPortrait;

	private TooltipFollowMouse.TooltipPosition _tooltipPosition;

	private Sprite[] _debuffSprites;

	private bool _isInitialized;

	public void Init(DwarfCombat dwarfCombat, TooltipBase tooltipBase, GameObject dwarfPortrait)
	{
		_dwarfCombat = dwarfCombat;
		_tooltipBase = tooltipBase;
		_dwarfPortrait = dwarfPortrait;
		// The sprite array is indexed by each debuff's number in DwarfDatabase.DEBUFF_SPRITE_NUM.
		_debuffSprites = Resources.LoadAll<Sprite>(path: "icons_ui/debuff_symbols");
	}

	private void OnEnable()
	{
		if (!_isInitialized)
		{
			StartCoroutine(SubscribeDelayed());
		}
	}

	private IEnumerator SubscribeDelayed()
	{
		// Waits three frames before subscribing; Init must have run by then, because _dwarfCombat
		// and _dwarfPortrait are read after the wait.
		yield return null;
		yield return null;
		yield return null;
		_dwarfCombat.statusHandler.OnDebuffApplied += DebuffApplied;
		_dwarfCombat.statusHandler.OnDebuffRemoved += DebuffRemoved;
		_tooltipPosition = TooltipFollowMouse.TooltipPosition.TopLeft;
		// A portrait placed left of its parent's origin gets debuff tooltips opening to the top
		// right; all others open to the top left.
		if (_dwarfPortrait.transform.localPosition.x < 0f)
		{
			_tooltipPosition = TooltipFollowMouse.TooltipPosition.TopRight;
		}
		_isInitialized = true;
	}

	public void DebuffApplied(object sender, DebuffEventArgs e)
	{
		// Only debuffs that have a sprite number get an icon, and each debuff gets at most one
		// icon.
		if (DwarfDatabase.DEBUFF_SPRITE_NUM.ContainsKey(e.debuff) && !_debuffIcons.ContainsKey(e.debuff))
		{
			GameObject gameObject = Instantiate(debuffIconPrefab, base.transform);
			gameObject.GetComponent<DebuffIcon>().Init(e.debuff, e.effect, _debuffSprites[DwarfDatabase.DEBUFF_SPRITE_NUM[e.debuff]], _tooltipBase, _tooltipPosition);
			_debuffIcons.Add(e.debuff, gameObject);
		}
	}

	public void DebuffRemoved(object sender, DebuffEventArgs e)
	{
		if (DwarfDatabase.DEBUFF_SPRITE_NUM.ContainsKey(e.debuff) && _debuffIcons.ContainsKey(e.debuff))
		{
			Destroy(_debuffIcons[e.debuff]);
			_debuffIcons.Remove(e.debuff);
		}
	}
}
