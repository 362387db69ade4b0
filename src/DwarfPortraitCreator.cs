/*
 * Spawns one DwarfPortrait per dwarf under this object and wires in its stats, combat data, shared
 * tooltip and click handler. It keeps a list of the portraits so that at most one can be focused;
 * the focused dwarf, or null, is passed to the battle manager. Under touch control, the panel is
 * resized and moved into the game area at start and again whenever the canvas resolution or
 * orientation changes.
 */
using System.Collections.Generic;
using Platforms.Ui;
using UnityEngine;
using UnityEngine.UI;
using Common;

public class DwarfPortraitCreator : MonoBehaviour
{
	public GameObject dwarfPortraitPrefab;

	public TooltipBase tooltipBase;

	[SerializeField] private RectTransform _gameAreaRectReference = null;

	private List<DwarfPortrait> _dwarfPortraits = new List<DwarfPortrait>();
	
	RectTransform _rectTransform;

	private void Start()
	{
		_rectTransform = transform as RectTransform;
		// Subscribed here and removed in OnDestroy, so the static event holds no reference to a
		// destroyed object.
		CanvasHelper.OnResolutionOrOrientationChanged += CalculateMobilePosition;
		CalculateMobilePosition();		
	}
	
	private void OnDestroy()
	{
		CanvasHelper.OnResolutionOrOrientationChanged -= CalculateMobilePosition;		
	}

	private void CalculateMobilePosition()
	{
		// Only touch layouts are changed; other control schemes keep the authored layout.
		if(MainManager.CurrentControlScheme == EControlScheme.Touch)
		{
			var rectWidth = _gameAreaRectReference.rect.width;

			var gridLayoutGroup = GetComponent<GridLayoutGroup>();
			if(gridLayoutGroup != null)                   
			{
				gridLayoutGroup.cellSize = new Vector2(100,100);
				gridLayoutGroup.spacing = new Vector2(0,-40);
				
			}
			
			if(_rectTransform != null)
			{
				// Width is fixed at 510, and the panel is reparented into the game area while
				// keeping its world position; the anchored position is then set relative to the
				// new parent.
				_rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 510);
				transform.SetParent(_gameAreaRectReference, true);
				Vector2 pos = _rectTransform.anchoredPosition;
				pos.x =  (0);
				
				// Without bottom padding the portraits sit at 80 instead of 50.
				if (CanvasHelper.BottomPadding == 0)
				{
					pos.y = 80;                                           // added this for the portraits on mobile
				}
				else
				{
					pos.y = 50;
				}

				_rectTransform.anchoredPosition = pos;
			}

		}	
	}

	public void CreateDwarfPortrait(DwarfStats stats, Dwarf dwarfData, DwarfCombat dwarfCombat)
	{
		GameObject gameObject = Instantiate(dwarfPortraitPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity, transform);
		DwarfPortrait dwarfPortrait = gameObject.GetComponent<DwarfPortrait>();
		dwarfPortrait.characterStats = stats;
		dwarfPortrait.dwarfCombat = dwarfCombat;
		dwarfPortrait.dwarfData = dwarfData;
		// Level and exp are cast to int here, and the portrait measures its level-ups from these
		// values.
		dwarfPortrait.startLevel = (int)dwarfData.level;
		dwarfPortrait.startExp = (int)dwarfData.exp;
		dwarfPortrait.tooltip = tooltipBase;
		dwarfPortrait.onClickAction = OnFocusChanged;
		_dwarfPortraits.Add(dwarfPortrait);
		// The prefab must contain a DwarfPortraitStatusEffects child, which receives the same
		// combat data and tooltip.
		gameObject.GetComponentInChildren<DwarfPortraitStatusEffects>().Init(dwarfCombat, tooltipBase, gameObject);
		gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
	}

	public void OnFocusChanged(DwarfPortrait focusedPortrait)
	{
		// Clears focus on every other portrait, so only the clicked one can remain focused.
		foreach(DwarfPortrait portrait in _dwarfPortraits)
		{            
			if(portrait != focusedPortrait && portrait.isFocused)
			{
				portrait.SetFocused(false);
			}
		}

		//Only pass the dwarfCombat forward if the portrait is focused. 
		var newFocusedDwarf = focusedPortrait.isFocused ? focusedPortrait.dwarfCombat : null;
        BattleManager.Instance.SetFocusDwarf(newFocusedDwarf);

	}
    
}
