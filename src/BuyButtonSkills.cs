using UnityEngine;

public class BuyButtonSkills : MonoBehaviour
{
    private void Start()
    {
        // Hidden in "Loot" mode, where buying skill points is not offered.
        if(MainManager.Instance.modeForSkillTree == "Loot")
        {
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
