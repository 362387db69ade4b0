/*
 * Shows the player's unplaced runes one page at a time in a fixed grid of 20 slots built in Awake.
 * Enabling the object reloads the current page and disabling it restores the headline text
 * captured in Awake; single slots can also be filled or cleared directly.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UIRuneInventory : MonoBehaviour
{
    public TMP_Text headlineText;
    
    public GameObject slotPrefab;
    public Transform slotPanel;

    private int _currentStoragePage = 0;
    private UIRuneSlot _selectedRune;
    private string _originalHeadline;

    public List<UIRuneSlot> uIRuneSlots = new List<UIRuneSlot>();

    private void Awake()
    {
        // The slot count is fixed and also sets the page size used by LoadRuneSlots.
        int numberOfSlots = 20;

        for (int i = 0; i < numberOfSlots; i++)
        {
            GameObject tmp = Instantiate(slotPrefab);
            tmp.transform.SetParent(slotPanel);
            tmp.transform.localScale = new Vector3(1f, 1f, 1f);
            
            uIRuneSlots.Add(tmp.GetComponentInChildren<UIRuneSlot>());
            // Each slot's id is its index in uIRuneSlots, 0 to 19.
            uIRuneSlots[^1].id = i;
        }
        _selectedRune = GameObject.Find("SelectedRune").GetComponent<UIRuneSlot>();

        _originalHeadline = headlineText.text;
    }

    private void Start()
    {
        _currentStoragePage = 0;
    }

    private void OnEnable()
    {
        LoadRuneSlots(_currentStoragePage);
    }

    private void OnDisable()
    {
        headlineText.text = _originalHeadline;
    }

    /// <summary>
    /// Shows a page of the owned runes that sit in no slot of the circle (placementPosition -1),
    /// 20 to a page.
    /// </summary>
    public void LoadRuneSlots(int storagePage)
    {
        List<Rune> runes = RuneCircleManager.Instance.inventoryRunes.FindAll(r => r.placementPosition == -1);
        for (int i = 0; i < uIRuneSlots.Count; i++)
        {
            // Example: page 1, slot 3 reads rune 23; indexes past the end of the list clear the
            // slot.
            int index = storagePage * uIRuneSlots.Count + i;
            UpdateSlot(i, index < runes.Count ? runes[index] : null);
        }
    }

    public void UpdateSlot(int slot, Rune rune)
    {
        uIRuneSlots[slot].UpdateItem(rune);
    }

    public bool AddNewRune(Rune rune)
    {
        // Fills the first slot that holds no rune; returns false when every slot is occupied.
        int index = uIRuneSlots.FindIndex(i => i.rune == null);

        if (index != -1)
        {
            UpdateSlot(index, rune);
            return true;
        }
        return false;
    }

    public void RemoveItem(Rune rune)
    {
        UpdateSlot(uIRuneSlots.FindIndex(i => i.rune == rune), null);
    }
}
