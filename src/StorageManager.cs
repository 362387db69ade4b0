/*
 * Singleton coordinator for the storage screen. In Awake it finds the inventory panel, the storage
 * panel and the held SelectedItem slot by name, then routes the buttons' sell, disassemble and
 * cancel actions. Sell and disassemble act on the held item when there is one. With nothing held,
 * they toggle the matching cursor between that mode and normal. Each frame, a right mouse click
 * resets the cursor. Under gamepad control, a released CANCEL drops the held item or closes the
 * screen's context.
 */
using System;
using System.Linq;
using Platforms.Ui;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class StorageManager : MonoBehaviour
{
    private UIInventoryStorage uIInventoryStorage;
    public UIInventoryStorage UIInventoryStorage { get { return uIInventoryStorage; } }

    public SellButtonStorage sellButton;
    [HideInInspector]
    public UIStorage uIStorage;
    public UIStorage UIStorage { get { return uIStorage; } }

    public static StorageManager Instance;

    [SerializeField]
    private NavigationLayer _navigationLayer;

    private UIItemStorage _selectedItem;

    #region Mono Behaviour
    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        // A second instance destroys its own GameObject and returns before the lookups, so the
        // first instance stays in charge.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }

        uIInventoryStorage = GameObject.Find("InventoryPanel").GetComponent<UIInventoryStorage>();
        uIStorage = GameObject.Find("StoragePanel").GetComponent<UIStorage>();

        _selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItemStorage>();
    }

    // Update is called once per frame
    void Update()
    {
        // Mouse button 1 is the right button. It returns the cursor to normal and leaves sell or
        // disassemble mode.
        if (Input.GetMouseButtonDown(1))
        {
            CursorManager.Instance.SetNormalCursor();
        }
        CheckControllerInput();
    }
    #endregion

    #region Sell and Disassemble

    public bool IsSellingCursor()
    {
        return CursorManager.Instance.CurrentCursorType == CursorManager.CursorType.Sell;
    }

    public bool IsDisassemblingCursor()
    {
        return CursorManager.Instance.CurrentCursorType == CursorManager.CursorType.Disassemble;
    }

    public void SellButton()
    {
        // A locked held item blocks both the sale and the cursor toggle, so nothing happens.
        if (_selectedItem.item != null && _selectedItem.item.locked)
        {
            return;
        }
        // SellItem returns false for null, so with nothing held the else branch toggles the
        // cursor: normal becomes sell, and sell becomes normal.
        if (SellItem(_selectedItem.item))
        {
            _selectedItem.UpdateItem(null);
        }
        else
        {
            if (IsSellingCursor() == false)
            {
                CursorManager.Instance.SetSellCursor();
            }
            else
            {
                CursorManager.Instance.SetNormalCursor();
            }
        }
    }

    /// <summary>
    /// Plays the sound, adds the sell value as gold and removes the item from whichever list holds
    /// it. Returns false with no effect for null or locked items. It leaves the held slot alone;
    /// SellButton clears it.
    /// </summary>
    public bool SellItem(Item item)
    {
        if (item != null && !item.locked)
        {
            SoundManager.Instance.PlaySound("sell", false, 0.8f, 1.2f);
            MainManager.Instance.AddGold(ItemHelpers.Instance.GetItemSellValue(item));
            if (MainManager.Instance.playerItems.Contains(item))
            {
                MainManager.Instance.playerItems.Remove(item);
            }
            if (MainManager.Instance.storageItems.Contains(item))
            {
                MainManager.Instance.storageItems.Remove(item);
            }
            return true;
        }
        return false;
    }


    public void DisassembleButton()
    {
        if (_selectedItem.item != null)
        {
            if (_selectedItem.item.locked)
            {
                return;
            }
            else if (ItemHelpers.Instance.DisassembleItem(_selectedItem.item) == null)
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_DO_THAT", this.gameObject);
            }
            else
            {
                SoundManager.Instance.PlaySound("anvil", false, 0.8f, 1.2f);
                // Removal uses else if, so an item found in playerItems is not also looked for in
                // storageItems.
                if (MainManager.Instance.playerItems.Contains(_selectedItem.item))
                {
                    MainManager.Instance.playerItems.Remove(_selectedItem.item);
                }
                else if (MainManager.Instance.storageItems.Contains(_selectedItem.item))
                {
                    MainManager.Instance.storageItems.Remove(_selectedItem.item);
                }
                _selectedItem.UpdateItem(null);
            }
        }
        else
        {
            if (IsDisassemblingCursor() == false)
            {
                CursorManager.Instance.SetDisassembleCursor();
            }
            else
            {
                CursorManager.Instance.SetNormalCursor();
            }
        }
    }

    public void DisassembleAll()
    {
        uIInventoryStorage.DisassembleAll();
    }
    #endregion
    #region Controller

    /// <summary>
    /// Press state for CANCEL, kept between frames for CheckActionUp.
    /// </summary>
    private bool _cancelUp;

    void CheckControllerInput()
    {
        if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
        {
            return;
        }
        // Reads player 0 directly and only under the Gamepad scheme, so mouse and touch never
        // reach the cancel logic here.
        if (Utility.RewiredHelper.CheckActionUp(ReInput.players.GetPlayer(0), (int)RInput.CANCEL, ref _cancelUp))
        {
            TryCancelControllerAction();
        }
    }

    public bool TryCancelControllerAction()
    {
        // With an item held, cancel empties the slot, refreshes the storage page, reloads the
        // inventory and returns true to report it was handled. Otherwise it closes the context
        // only when this screen's layer is on top, and still returns false.
        if (_selectedItem.item != null)
        {
            _selectedItem.UpdateItem(null);
            UIStorage.UpdateStoragePage();
            uIInventoryStorage.LoadItemsFromInventory(null);
            return true;
        }
        else if (NavigationLayer.CurrentLayer == _navigationLayer)
        {
            IconGemClose.TryCloseCurrentContext(this.gameObject);
        }
        return false;
    }

    #endregion
}
