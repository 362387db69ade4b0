/*
 * Spawns the enemy demons listed in MainManager.Instance.enemyDemons as children of this object.
 * It then gives the enemy TeamManager their summed max HP and member count. Each demon gets a DPS
 * bar 0.1 s after it spawns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeployDemons : MonoBehaviour {
	public TeamManager playerManager;
	public TeamManager enemyManager;
	public GameObject DemonPrefab;
	public DPSMeter dpsMeter;

	private int _demonAmount;

	void Start ()
	{
		_demonAmount = MainManager.Instance.enemyDemons.Count;
	
		// With no demons, the enemy team's health and member count are left untouched.
		if (_demonAmount == 0)
			return;

		// One-based, so the first demon sits at x = 30.8 with ground 0.
		int demonNumber = 1;
		double demonHealth = 0;
		foreach (Dwarf d in MainManager.Instance.enemyDemons) {
			SpawnDemon (d, demonNumber);
			demonNumber++;

			demonHealth += DwarfHelpers.Instance.GetMaxHP (d, null);
		}

		enemyManager.SetTotalHealth (demonHealth);

		enemyManager.SetMemberCount (_demonAmount);
	}

	void SpawnDemon (Dwarf demonData, int counter)
	{
		GameObject newDemon = (GameObject)Instantiate (DemonPrefab);
		newDemon.transform.parent = this.transform;

		// Because counter never exceeds _demonAmount, ground stays in [0, 0.15); with 4 demons,
		// the fourth gets 0.15 * 3 / 4 = 0.1125 and x = 33.2.
		float ground = 0.0f + 0.15f * (counter - 1) / _demonAmount;
		newDemon.transform.position = new Vector2 (30 + 0.8f * counter, ground);

		DwarfStats stats = newDemon.GetComponent<DwarfStats> ();
		stats.SetFromData (demonData);
		stats.setGround (ground);

		DemonOutfitter outfit = newDemon.GetComponent<DemonOutfitter> ();
		// Gives the first demon layer 50 and each later one a layer one lower.
		outfit.SetDrawingLayer (51 - counter);
		outfit.CreateDemonFromData (demonData);
		
		DemonCombat combat = newDemon.GetComponent<DemonCombat> ();

		StartCoroutine (CreateDPSBarDelayed (stats, demonData, combat));
	}

	private IEnumerator CreateDPSBarDelayed (DwarfStats stats, Dwarf dwarfData, DemonCombat demonCombat)
	{
		yield return new WaitForSeconds (0.1f);
		dpsMeter.CreateDPSBarDemon (stats, dwarfData, demonCombat);
	}
}
