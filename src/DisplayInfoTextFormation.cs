/*
 * Hides its own GameObject when the component first wakes.
 */
using UnityEngine;
using TMPro;
using Rewired;
using UnityEngine.Events;

public class DisplayInfoTextFormation : MonoBehaviour
{
    private void Awake()
    {
        // Deactivating here delays Start and Update until reactivation.
        gameObject.SetActive(false);
    }
}
