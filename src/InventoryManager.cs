/*
 * Controls the inventory screen for the whole scene and is reached through the static Instance.
 * Awake finds the inventory, character and selected-item objects by name. The class handles
 * selling, disassembling, giving potions and retiring dwarves; these remove items from
 * MainManager.Instance.playerItems or return equipped items to the inventory. The item or dwarf
 * held by the cursor lives in _selectedItem and _selectedDwarf: several actions read or clear it,
 * and the gamepad cancel puts it back. Potion and retirement choices are confirmed through
 * confirmPopout.
 */
using System;
using System.Collections.Generic;
using Common;
using Rewired;
using Utility;

using UnityEngine;

public class InventoryManager : MonoBehaviour
{
	public UIInventory UIInventory
	{
		get
		{
			return this.uIInventory;
		}
	}

	private void Awake()
	{
		// A second instance destroys itself, so only the first one is used.
		if (InventoryManager.Instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		InventoryManager.Instance = this;
		this.uIInventory = GameObject.Find("InventoryPanel").GetComponent<UIInventory>();
		this.uIInventoryDwarf = GameObject.Find("CharacterPanel").GetComponent<UIInventoryDwarf>();
		this._selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItem>();
		// The selected-dwarf object is optional. When it is absent, _selectedDwarf stays null and
		// cancel only handles items.
		GameObject selectedDwarfObject = GameObject.Find("SelectedDwarf");
		if (selectedDwarfObject != null)
		{
			this._selectedDwarf = selectedDwarfObject.GetComponentInChildren<UIDwarf>();
		}
	}

	public bool IsSellingCursor()
	{
		return CursorManager.Instance.CurrentCursorType == CursorManager.CursorType.Sell;
	}

	public bool IsDisassemblingCursor()
	{
		return CursorManager.Instance.CurrentCursorType == CursorManager.CursorType.Disassemble;
	}

	public bool SellItem(Item item)
	{
		// Missing or locked items are refused. Otherwise the item's sell value is added as gold
		// and the item is removed from the player's items.
		if (item == null || item.locked)
		{
			return false;
		}
		SoundManager.Instance.PlaySound("sell", false, 0.8f, 1.2f);
		MainManager.Instance.AddGold(ItemHelpers.Instance.GetItemSellValue(item));
		MainManager.Instance.playerItems.Remove(item);
		MainManager.Instance.TryCompleteTutorialStep(5);
		return true;
	}

	public void AskConsumable(Dwarf dwarf, UIDwarf uIDwarfRef)
	{
		// Ignored while a confirmation is already open.
		if (this.confirmPopout.gameObject.activeInHierarchy)
		{
			return;
		}
		// The potion is taken off the cursor at once and kept in _selectedPotion until the player
		// confirms or declines.
		this._selectedPotion = this._selectedItem.item;
		this._selectedItem.UpdateItem(null);
		string potionText = "<color=" + ItemHelpers.Instance.GetRarityColorHex(this._selectedPotion.rarity) + ">" + LocalizationManager.Instance.GetLocalizedString("Artifacts", this._selectedPotion.title) + "</color>";
		string dwarfText = "<color=green>" + dwarf.name + "</color>";
		this.confirmPopout.gameObject.SetActive(true);
		this.confirmPopout.SetConfirmText(string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "POTION_CONFIRMATION_INVENTORY"), potionText, dwarfText));
		this.confirmPopout.SetConfirmAction(delegate()
		{
			// On success the potion is removed from the player's items; on failure it goes back
			// through ReturnSelectedPotion.
			if (DwarfHelpers.Instance.GiveConsumable(dwarf, this._selectedPotion))
			{
				dwarf.AddPotionStat(this._selectedPotion.title, 1);
				uIDwarfRef.UpdateDwarf(dwarf);
				MainManager.Instance.playerItems.Remove(this._selectedPotion);
				return;
			}
			InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_DO_THAT", uIDwarfRef.gameObject);
			ReturnSelectedPotion();
		});
		this.confirmPopout.OnDeclined += delegate()
        {
            ReturnSelectedPotion();
        };
	}

	private void ReturnSelectedPotion()
	{
		// Puts the potion back on the cursor if the cursor is empty. Otherwise the inventory panel
		// is reloaded, passing the item now on the cursor.
		if (this._selectedItem.item == null)
		{
			this._selectedItem.UpdateItem(this._selectedPotion);
			return;
		}
		this.uIInventory.LoadItemsFromInventory(this._selectedItem.item);
	}

	public void AskRetirement(Dwarf dwarf, UIDwarf uIDwarfRef)
	{
		if (this.confirmPopout.gameObject.activeInHierarchy)
		{
			return;
		}
		string expText = UIHelpers.blueColorString + DwarfHelpers.Instance.GetTotalExpOfDwarf(dwarf, MainManager.RETIREMENT_EXP_PERC).ToString("0") + "</color>";
		string dwarfText = "<color=red>" + dwarf.name + "</color>";
		this.confirmPopout.gameObject.SetActive(true);
		this.confirmPopout.SetConfirmText(string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "RETIREMENT_CONFIRMATION_INVENTORY"), dwarfText, expText));
		this.confirmPopout.SetConfirmAction(delegate()
		{
			if (this.RetireDwarf(dwarf))
			{
				uIDwarfRef.UpdateDwarf(null);
			}
		});
	}

	/// <summary>
	/// Refuses a null dwarf, retirement during the tutorial, and retiring the last remaining dwarf.
	/// </summary>
	public bool RetireDwarf(Dwarf dwarf)
	{
		if (dwarf == null)
		{
			return false;
		}
		if (MainManager.Instance.IsTutorial())
		{
			Debug.Log("Cannot retire during tutorial.");
			return false;
		}
		if (MainManager.Instance.playerDwarfs.Count == 1)
		{
			InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_MOVE_LAST_DWARF", base.gameObject);
			return false;
		}
		int numItemsEquipped = DwarfHelpers.Instance.GetNumItemsEquipped(dwarf);
		// Checks space with every equipped item counted. With 28 items, 3 equipped and a limit of
		// 30, the total of 31 is over the limit: the storage message appears, and retirement goes
		// on only if storage can also take 3 more.
		if (MainManager.Instance.playerItems.Count + numItemsEquipped > MainManager.maxInventorySpace)
		{
			InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_ITEM_SENT_TO_STORAGE", base.gameObject);
			if (MainManager.Instance.storageItems.Count + numItemsEquipped > MainManager.maxStorageSpace)
			{
				InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_INVENTORY_FULL", base.gameObject);
				return false;
			}
		}
		// Experience is computed before the dwarf is removed or its items are taken off.
		int totalExpOfDwarf = DwarfHelpers.Instance.GetTotalExpOfDwarf(dwarf, MainManager.RETIREMENT_EXP_PERC);
		SoundManager.Instance.PlaySound("sell", false, 0.8f, 1.2f);
		// The shield goes through GoldenSetDowngrade before it returns to the inventory.
		dwarf.items["Shield"] = ItemHelpers.Instance.GoldenSetDowngrade(dwarf.items["Shield"]);
		this.AddItemToInventory(dwarf.items["WeaponMainhand"]);
		this.AddItemToInventory(dwarf.items["WeaponOffhand"]);
		this.AddItemToInventory(dwarf.items["Helmet"]);
		this.AddItemToInventory(dwarf.items["Shoulders"]);
		this.AddItemToInventory(dwarf.items["Shield"]);
		this.AddItemToInventory(dwarf.items["Artifact1"]);
		this.AddItemToInventory(dwarf.items["Artifact2"]);
		MainManager.Instance.playerDwarfs.Remove(dwarf);
		// Uses integer division: 1000 experience over 3 remaining dwarves gives 333 each, and the
		// remainder is dropped.
		int expPerDwarf = totalExpOfDwarf / MainManager.Instance.playerDwarfs.Count;
		foreach (Dwarf remainingDwarf in MainManager.Instance.playerDwarfs)
		{
			Dictionary<string, double> dictionary = new Dictionary<string, double>();
			// The level-ups from the gained experience feed into the stat growth each dwarf
			// receives.
			dictionary.Add("levelUps", (double)remainingDwarf.GainExpRetirement(expPerDwarf));
			remainingDwarf.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(remainingDwarf, dictionary, false));
		}
		this.uIInventoryDwarf.UpdateAll();
		return true;
	}

	/// <summary>
	/// Empty equipment slots arrive as null and are skipped.
	/// </summary>
	private void AddItemToInventory(Item item)
	{
		if (item == null)
		{
			return;
		}
		MainManager.Instance.AddItemToInventory(item, base.gameObject);
		this.uIInventory.AddNewItem(item, false);
	}

	private void Update()
	{
		// The right mouse button always returns to the normal cursor.
		if (Input.GetMouseButtonDown(1))
		{
			CursorManager.Instance.SetNormalCursor();
		}
		this.CheckControllerInput();
	}

	public void SellButton()
	{
		if (!this.IsSellingCursor())
		{
			CursorManager.Instance.SetSellCursor();
			return;
		}
		CursorManager.Instance.SetNormalCursor();
	}

	public void DisassembleButton()
	{
		// With an item on the cursor, the button disassembles it directly. Locked items are
		// ignored, and a null result from DisassembleItem shows a message and leaves the item on
		// the cursor.
		if (this._selectedItem.item != null)
		{
			if (this._selectedItem.item.locked)
			{
				return;
			}
			var item = ItemHelpers.Instance.DisassembleItem(this._selectedItem.item);
			if (item == null)
			{
				InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_DO_THAT", base.gameObject);
				return;
			}
			SoundManager.Instance.PlaySound("anvil", false, 0.8f, 1.2f);
			MainManager.Instance.playerItems.Remove(this._selectedItem.item);
			this._selectedItem.UpdateItem(null);
			return;
		}
		else
		{
			// With nothing held, the button toggles the disassemble cursor.
			if (!this.IsDisassemblingCursor())
			{
				CursorManager.Instance.SetDisassembleCursor();
				return;
			}
			CursorManager.Instance.SetNormalCursor();
			return;
		}
	}

	public void DisassembleAll()
	{
		this.uIInventory.DisassembleAll();
	}

	private void CheckControllerInput()
	{
		if (MainManager.CurrentControlScheme != EControlScheme.Gamepad)
		{
			return;
		}
		// _cancelUp is passed by reference as the state CheckActionUp uses to detect when the
		// cancel action is released.
		if (RewiredHelper.CheckActionUp(ReInput.players.GetPlayer(0), RewiredConsts.Action.UiCancel, ref _cancelUp, null))
		{
			this.TryCancelControllerAction();
		}
	}

	/// <summary>
	/// Returns a held item to its previous place, or to the first free slot if that place is taken.
	/// If no slot is free, the item stays on the cursor with InventoryPosition set to -1 and the
	/// method returns false. Without a held item, a held dwarf is sent back to its old position
	/// through TavernManager.
	/// </summary>
	public bool TryCancelControllerAction()
	{
		if (this._selectedItem.item != null)
		{
			if (MainManager.Instance.IsTutorial())
			{
				TutorialManagerInventory.Instance.ButtonClicked("placed");
			}
			Item itemToReturn = this._selectedItem.item;
			this._selectedItem.UpdateItem(null);
			itemToReturn.ReturnToPreviousPosition();
			if (!this.UIInventory.TryUpdateSlot(itemToReturn.InventoryPosition, itemToReturn))
			{
				UIItem firstFreeSlot = this.UIInventory.GetFirstFreeSlot();
				if (firstFreeSlot != null)
				{
					firstFreeSlot.UpdateItem(itemToReturn);
					return true;
				}
				itemToReturn.InventoryPosition = -1;
				this._selectedItem.UpdateItem(itemToReturn);
				return false;
			}
			return true;
		}
		else
		{
			if (this._selectedDwarf != null && this._selectedDwarf.dwarf != null)
			{
				Dwarf dwarf = this._selectedDwarf.dwarf;
				this._selectedDwarf.UpdateDwarf(null);
				dwarf.ReturnToPreviousPosition();
				return TavernManager.TryPositionDwarfAtOldPosition(this.uIInventoryDwarf, dwarf);
			}
			return false;
		}
	}

	public static InventoryManager Instance;

	public SellButton sellButton;

	public ConfirmPopout confirmPopout;

	private UIInventory uIInventory;

	private UIInventoryDwarf uIInventoryDwarf;

	private UIItem _selectedItem;

	private UIDwarf _selectedDwarf;

	private Item _selectedPotion;

	private bool _cancelUp;
}
