/*
 * Spawns the enemy dragons from MainManager.Instance.enemyDragons as children of this object. It
 * places each one by its data's Position rather than by its order in the list. It sets the enemy
 * team's total max HP and member count, and each dragon gets a DPS bar 0.1 s after it spawns.
 */
using UnityEngine;
using System.Collections;

public class DeployDragons : MonoBehaviour {
	public TeamManager playerManager;
	public TeamManager enemyManager;
	public GameObject DragonPrefab;
	public DPSMeter dpsMeter;

	private int _dragonAmount;

	void Start ()
	{
		_dragonAmount = MainManager.Instance.enemyDragons.Count;
	
		// With no dragons, the enemy team manager is not updated.
		if (_dragonAmount == 0)
			return;

		double dragonHealth = 0.0;

		foreach (Dwarf d in MainManager.Instance.enemyDragons) {
			SpawnDragon (d);
			dragonHealth += DwarfHelpers.Instance.GetMaxHP (d, null);
		}

		enemyManager.SetTotalHealth (dragonHealth);

		enemyManager.SetMemberCount (_dragonAmount);
	}

	void SpawnDragon (Dwarf dragonData)
	{
		GameObject newDragon = (GameObject)Instantiate (DragonPrefab);
		newDragon.transform.parent = this.transform;

		// Placement depends on Position, not on list order; for example, Position 2 of 4 dragons
		// gives ground -0.40 - 0.1 * 2 / 4 = -0.45 and x = 31.6.
		float ground = -0.40f - 0.1f * dragonData.Position / _dragonAmount;
		newDragon.transform.position = new Vector2 (30 + 0.8f * dragonData.Position, ground);

		DwarfStats stats = newDragon.GetComponent<DwarfStats> ();
		stats.SetFromData (dragonData);
		stats.setGround (ground);

		DragonOutfitter outfit = newDragon.GetComponent<DragonOutfitter> ();
		// Position 0 draws on layer 1, Position 1 on layer 2, and so on.
		outfit.SetDrawingLayer (dragonData.Position + 1);
		outfit.CreateDragonFromData (dragonData);
		
		DragonCombat combat = newDragon.GetComponent<DragonCombat> ();

		StartCoroutine (CreateDPSBarDelayed (stats, dragonData, combat));
	}

	private IEnumerator CreateDPSBarDelayed (DwarfStats stats, Dwarf dragonData, DragonCombat dragonCombat)
	{
		yield return new WaitForSeconds (0.1f);
		dpsMeter.CreateDPSBarDragon (stats, dragonData, dragonCombat);
	}
}
