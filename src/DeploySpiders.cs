/*
 * Places every enemy spider from MainManager in one pass at battle start, at fixed positions not
 * tied to the frontline, then records their total health and count on the enemy team. Each spider
 * gets its data, ground height and drawing layer, and after 0.1 s a DPS bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spiders only for now
/// </summary>
public class DeploySpiders : MonoBehaviour
{
    [Header("Refs")]
    public TeamManager playerManager;
    public TeamManager enemyManager;
    public GameObject SpiderPrefab;
    public DPSMeter dpsMeter;

    private int _spiderAmount;
    private void Start()
    {
        _spiderAmount = MainManager.Instance.enemySpiders.Count;
        if (_spiderAmount == 0)
        {
            return;
        }

        int spiderNumber = 1;
        double totalHealth = 0;

        foreach (var enemySpider in MainManager.Instance.enemySpiders)
        {
            SpawnSpider(enemySpider, spiderNumber);
            spiderNumber++;
            totalHealth += DwarfHelpers.Instance.GetMaxHP(enemySpider, null);
        }

        enemyManager.SetTotalHealth(totalHealth);
        enemyManager.SetMemberCount(_spiderAmount);
    }

    private void SpawnSpider(Dwarf spiderData, int counter)
    {
        GameObject spider = Instantiate(SpiderPrefab); // Spawn the prefab
        spider.transform.parent = transform;
        float startY = -0.65f;
        // Counter runs 1 to N, with x = 30 + 0.8 * counter. Ground rises from -0.65 for the first
        // spider to just under -0.50 for the last; with 10 spiders, the fifth sits at x 34, y
        // -0.59.
        float offset = 0.15f * (counter - 1) / _spiderAmount;
        spider.transform.position = new Vector2(30 + 0.8f * counter, startY + offset);

        DwarfStats spiderStats = spider.GetComponent<DwarfStats>();
        spiderStats.SetFromData(spiderData);
        spiderStats.setGround(startY + offset);

        SpiderOutfitter spiderOutfitter = spider.GetComponent<SpiderOutfitter>();
        // Layer 51 - counter gives the first spider 50 and each later spider a lower layer.
        int newCounter = 51 - counter;
        spiderOutfitter.SetDrawingLayer(newCounter);
        spiderOutfitter.CreateSpiderFromData(spiderData);

        SpiderCombat dwarfCombat = spider.GetComponent<SpiderCombat>();
        StartCoroutine(CreateDPSBarDelayed(spiderStats, spiderData, dwarfCombat));
    }

    

    private IEnumerator CreateDPSBarDelayed(DwarfStats stats, Dwarf spiderData, SpiderCombat spiderCombat)
    {
        yield return new WaitForSeconds(0.1f); // Wait for 0.1 seconds before calling the method
        dpsMeter.CreateDPSBarSpider(stats, spiderData, spiderCombat); // Call the method here
    }
}
