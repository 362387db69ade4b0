/*
 * Sets the icon and text of one status effect row in a list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StatusEffectEntry : MonoBehaviour
{
    public TMP_Text passiveText;
    public Image    passiveImage;

    public void UpdateStatusEffect(Sprite sprite, string abilityText)
    {
        passiveImage.sprite = sprite;
        passiveText.text = abilityText;
    }
}
