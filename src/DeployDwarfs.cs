/*
 * Brings the player's dwarves into battle one after another, in ascending Position order, up to
 * the number MainManager reports as participating. Each spawn is delayed 0.25 s per slot, shows a
 * pooled spawn effect, waits 0.5 s, and then creates the dwarf with its portrait and DPS bar
 * before fading it in. Team health is summed at once in Start, even though the dwarves appear
 * later. The first spawn selects a portrait and lets OnLayerSelected steer navigation focus to it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Platforms.Ui;

public class DeployDwarfs : MonoBehaviour {
	public TeamManager playerManager;
	public TeamManager enemyManager;
	public GameObject dwarfPrefab;
	public DwarfPortraitCreator portraitCreator;
	public DPSMeter dpsMeter;

	[SerializeField]
	private NavigationLayer _navigationLayer;

	private int _dwarfAmount;
	/// <summary>
	/// Stays false until the first dwarf has spawned, so layer-selection events before that are
	/// ignored.
	/// </summary>
	private bool _canSelectPortraits;

	void Start ()
	{
		GameObject dwarfHolder = GameObject.Find ("Dwarfs");

		_dwarfAmount = MainManager.Instance.GetNumParticipatingDwarves ();

		int counter = 0;
		var dwarfs = MainManager.Instance.playerDwarfs.OrderBy (o => o.Position).ToList ();

		double dwarfHealth = 0.0;

		foreach (Dwarf d in dwarfs) {
			// The stagger grows with the slot: the third dwarf (counter 2) waits 0.5 s, then 0.5 s
			// more after its effect.
			StartCoroutine (SpawnDelayed (d, counter, 0.25f * counter));
			counter++;

			dwarfHealth += DwarfHelpers.Instance.GetMaxHP (d, null);

			// Caps both spawning and the health sum at the participating count, even if
			// playerDwarfs holds more.
			if (counter >= _dwarfAmount)
				break;
		}

		playerManager.SetTotalHealth (dwarfHealth);

		playerManager.SetMemberCount (_dwarfAmount);
	}

	private IEnumerator SpawnDelayed (Dwarf dwarfData, int counter, float delay)
	{
		// Uses the same placement formula as SpawnDwarf, so the effect lands where the dwarf
		// appears; with 3 dwarves, counter 2 and Position 1 give ground of about -0.597 and x =
		// -1.0.
		float ground = -0.53f - 0.1f * counter / _dwarfAmount;
		int pos = dwarfData.Position;
		if (pos < 0) {
			pos = counter;
		}
		Vector2 dwarfPos = new Vector2 (-0.5f * (pos + 1), ground);

		yield return new WaitForSeconds (delay);

		GameObject obj = ObjectPoolingManager.Instance.GetPooledSpecialEffect (ObjectPoolingManager.SpecialEffect.DwarfSpawn, true, 0);

		Vector2 objPos = dwarfPos;
		// Offsets the effect slightly left of and below the dwarf's spot.
		objPos.x -= 0.12f;
		objPos.y -= 0.2f;
		// If the pool returns no effect, the dwarf still spawns, just without it.
		if (obj != null) {
			obj.transform.position = objPos;	
			obj.transform.rotation = Quaternion.identity;
		}

		yield return new WaitForSeconds (0.5f);
		DwarfCombat dwarfCombat = SpawnDwarf (dwarfData, counter);

		// Only the first spawn (counter 0) selects portrait child 1 and turns on OnLayerSelected.
		if (counter == 0) {
			portraitCreator.transform.GetChild (1).transform.GetComponent<Selectable> ().Select ();
			_canSelectPortraits = true;
		}

		//Give the dwarfs combat component time to finish setting alpha to 0
		yield return null;
		dwarfCombat.FlashFadeIn (0.5f);
	}

	private void OnEnable ()
	{
		// Paired with the removal in OnDisable, so the handler is attached only while this object
		// is enabled.
		_navigationLayer.OnLayerSelected += OnLayerSelected;
	}

	private void OnDisable ()
	{
		// Clean up subscription
		_navigationLayer.OnLayerSelected -= OnLayerSelected;
	}

	private void OnLayerSelected ()
	{
		if (!_canSelectPortraits) {
			return;
		}
		
		if (_navigationLayer.RememberLastSelection && _navigationLayer.LastSelectedGameObject != null) {
			if (EventSystem.current != null || EventSystem.current.alreadySelecting) {
				return;
			}
		}
		
		// Child 1 of the portrait container is the same target selected on the first spawn.
		Transform selectTarget = portraitCreator.transform.GetChild (1);

		if (!selectTarget.gameObject.activeInHierarchy) {
	
			// If that portrait is inactive, focus falls back to the layer's FirstSelected, when
			// one is set.
			if (_navigationLayer.FirstSelected != null) {
				_navigationLayer.FirstSelected.Select ();
			}
			
			return;
		}
		
		EventSystem.current.SetSelectedGameObject (selectTarget.gameObject);
	}

	private DwarfCombat SpawnDwarf (Dwarf dwarfData, int counter)
	{
		GameObject newDwarfObj = (GameObject)Instantiate (dwarfPrefab);
		newDwarfObj.transform.parent = this.transform;

		float ground = -0.53f - 0.1f * counter / _dwarfAmount;
		int pos = dwarfData.Position;
		// A negative Position means none was set, so the dwarf uses its spawn order instead.
		if (pos < 0) {
			Debug.Log ("position was not set for dwarf: " + dwarfData.name);
			pos = counter;
		}
		newDwarfObj.transform.position = new Vector2 (-0.5f * (pos + 1), ground);

		DwarfStats stats = newDwarfObj.GetComponent<DwarfStats> ();
		stats.SetFromData (dwarfData, true);
		stats.setGround (ground);

		DwarfOutfitter outfit = newDwarfObj.GetComponent<DwarfOutfitter> ();
		// Spaces the dwarves' drawing layers four apart: 1, 5, 9 and so on.
		outfit.SetDrawingLayer (counter * 4 + 1);
		outfit.CreateDwarfFromData (dwarfData);

		DwarfCombat combat = newDwarfObj.GetComponent<DwarfCombat> ();
		
		// The portrait is built at once, while the DPS bar comes 0.1 s later.
		portraitCreator.CreateDwarfPortrait (stats, dwarfData, combat);

		StartCoroutine (CreateDPSBarDelayed (stats, dwarfData, combat));

		// Returned so SpawnDelayed can fade the new dwarf in.
		return combat;
	}

	private IEnumerator CreateDPSBarDelayed (DwarfStats stats, Dwarf dwarfData, DwarfCombat dwarfCombat)
	{
		yield return new WaitForSeconds (0.1f);
		dpsMeter.CreateDPSBar (stats, dwarfData, dwarfCombat);
	}
}
