/*
 * In brawls with training targets enabled, turns the enemy orc list into training dummies placed
 * all at once, then records total health and member count. Dummies get no DPS bar.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Training dummies only for now
/// </summary>
public class DeployTrainingDummies : MonoBehaviour
{
    [Header("Refs")]
    public TeamManager playerManager;
    public TeamManager enemyManager;
    public GameObject TrainingDummyPrefab;

    private int _dummyAmount;
    void Start()
    {
        if(MainManager.Instance.battleType == MainManager.BattleType.Brawl && SaveDataManager.Instance.playerSettings.brawlTargets > 0)
        {
            int orcNumber = 0;
            double totalHealth = 0;
            _dummyAmount = MainManager.Instance.enemyOrcs.Count;
            foreach (var orc in MainManager.Instance.enemyOrcs)
            {
                SpawnOrc(orc, orcNumber);
                totalHealth += DwarfHelpers.Instance.GetMaxHP(orc, null);
                orcNumber++;
            }

            enemyManager.SetTotalHealth(totalHealth);
            enemyManager.SetMemberCount(_dummyAmount);
        }
    }

    private void SpawnOrc(Dwarf orcData, int counter)
    {
        GameObject orc = Instantiate(TrainingDummyPrefab); // Spawn the prefab
        orc.transform.parent = transform;
        // The drawing layer wraps through 1 to 50.
        int newCounter = counter % 50 + 1;
        float maxOrcNumber = Mathf.Min(50, _dummyAmount);
        float startGround = -0.53f;
        float groundShift = 0.1f;
        // The height uses the unwrapped counter: with 80 dummies, counter 79 gives -0.53 - 0.1 *
        // 79 / 50 = -0.688.
        float cursedGround = startGround - groundShift * counter / maxOrcNumber;

        // x comes from the orc's own Position value, not from the spawn order.
        orc.transform.position = new Vector2(4 + 0.8f * orcData.Position, cursedGround);

        TrainingDummyStats orcStats = orc.GetComponent<TrainingDummyStats>();
        orcStats.SetFromData(orcData);
        orcStats.setGround(cursedGround);
        // Zeroed after SetFromData, so these two entries are 0 whatever the data held.
        orcStats.baseAttackNumbers[0] = 0;
        orcStats.baseAttackNumbers[1] = 0;

        TrainingDummyOutfitter orcOutfitter = orc.GetComponent<TrainingDummyOutfitter>();
        orcOutfitter.SetDrawingLayer(newCounter);
        orcOutfitter.CreateDummyFromData(orcData);
    }

    
}
