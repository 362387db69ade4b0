using UnityEngine;

/// <summary>
/// Raid scene UI manager with no behaviour yet.
/// </summary>
public class UIManagerRaid : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
