/*
 * Places every enemy troll from MainManager in one pass at battle start, then records their total
 * health and count on the enemy team. Each troll gets a position, ground height and drawing layer,
 * and after 0.1 s a DPS bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trolls only for now
/// </summary>
public class DeployTrolls : MonoBehaviour
{
    [Header("Refs")]
    public TeamManager playerManager;
    public TeamManager enemyManager;
    public GameObject TrollPrefab;
    public DPSMeter dpsMeter;

    private int _trollAmount;
    void Start()
    {
        _trollAmount = MainManager.Instance.enemyTrolls.Count;
        if (_trollAmount == 0)
        {
            return;
        }

        int trollNumber = 1;
        double totalHealth = 0;
        foreach (var enemyTroll in MainManager.Instance.enemyTrolls)
        {
            SpawnTroll(enemyTroll, trollNumber);
            trollNumber++;
            totalHealth += DwarfHelpers.Instance.GetMaxHP(enemyTroll, null);
        }

        enemyManager.SetTotalHealth(totalHealth);
        enemyManager.SetMemberCount(_trollAmount);
    }

    private void SpawnTroll(Dwarf trollData, int counter)
    {
        GameObject troll = Instantiate(TrollPrefab); // Spawn the prefab
        troll.transform.parent = transform;
        float startGround = -0.2f;
        float groundShift = 0.1f;
        // Counter runs 1 to N, so the ground falls from -0.2 - 0.1 / N for the first troll to -0.3
        // for the last.
        float cursedGround = startGround - groundShift * counter / _trollAmount;

        // x = 30 + 0.8 * counter: absolute, not relative to the frontline.
        troll.transform.position = new Vector2(30 + 0.8f * counter, cursedGround);

        DwarfStats trollStats = troll.GetComponent<DwarfStats>();
        trollStats.SetFromData(trollData);
        trollStats.setGround(cursedGround);

        TrollOutfitter trollOutfitter = troll.GetComponent<TrollOutfitter>();
        // Layers run from 2 to N + 1.
        trollOutfitter.SetDrawingLayer(counter + 1);
        trollOutfitter.CreateTrollFromData(trollData);

        TrollCombat trollCombat = troll.GetComponent<TrollCombat>();
        StartCoroutine(CreateDPSBarDelayed(trollStats, trollData, trollCombat));
    }

    private IEnumerator CreateDPSBarDelayed(DwarfStats stats, Dwarf trollData, TrollCombat trollCombat)
    {
        yield return new WaitForSeconds(0.1f); // Wait for 0.1 seconds before calling the method
        dpsMeter.CreateDPSBarTroll(stats, trollData, trollCombat); // Call the method here
    }
}
