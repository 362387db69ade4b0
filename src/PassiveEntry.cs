/*
 * Sets the icon and text of one passive ability row in a list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PassiveEntry : MonoBehaviour
{
    public TMP_Text passiveText;
    public Image passiveImage;

    public void UpdatePassive(Sprite sprite, string abilityText)
    {
        passiveImage.sprite = sprite;
        passiveText.text = abilityText;
    }
}
