/*
 * Keeps its GameObject only if SkillTreeManager's canReset flag is set at Start, then clears the
 * flag.
 */
using UnityEngine;

public class ResetButtonSkills : MonoBehaviour
{
    private void Start()
    {
        if (!SkillTreeManager.Instance.canReset)
        {
            gameObject.SetActive(false);
        }

        SkillTreeManager.Instance.canReset = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
