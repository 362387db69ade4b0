using UnityEngine;

/// <summary>
/// Shows exactly one of three texts based on MainManager's available raid: the unavailable text for
/// 0, the victory text for a negative value, and the warning for a positive one.
/// </summary>
public class WarningSign : MonoBehaviour
{
    public GameObject warningText;
    public GameObject unavailableText;
    public GameObject victoryText;
    void Awake()
    {
        warningText.SetActive(false);
        unavailableText.SetActive(false);
        victoryText.SetActive(false);

        int availableRaid = MainManager.Instance.GetAvailableRaid();
        if(availableRaid == 0) {
            unavailableText.SetActive(true);
        }
        else if(availableRaid < 0) {
            victoryText.SetActive(true);
        }
        else {
            warningText.SetActive(true);
        }
    }
}
