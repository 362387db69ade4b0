/*
 * Holds one roster character: its appearance, board position, stats, experience, equipped items
 * and a checksum that guards against tampering. The seven fixed item slots are created up front,
 * and every equip, sprite, profession and mana lookup indexes them by those keys. Which
 * profession, ultimate, weapon type, damage type and mana pool a character has all come from its
 * equipped items, each checked in its own priority order. GiveItem equips an item and returns
 * whatever it pushes out, and GetSwappedItem predicts the first of those drops without changing
 * anything. The stored checksum covers stats, experience and level, so UpdateChecksum must run
 * after those change or CompareChecksum reports a mismatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using OPS.AntiCheat.Field;

public class Dwarf {
	public Race race;			// dwarf/orc/troll
	public int id;				// unique identifier
	public int faceId;			// face identifier
	public int bodyId;			// body identifier
	public int hairId;			// hair identifier
	public DwarfColor dwarfColor;	// beard color
	public string name;			// unique, generated name
	/// <summary>
	/// The setter records the old position as the previous one only when it was non-negative, so
	/// the starting value of -1 is never stored as a previous position.
	/// </summary>
	public int Position {
        get { return position; }
        set { 
            if (Position >= 0) { _previousPosition = Position; }
            position = value;
        }
    }
	public int position = -1;
	private int _previousPosition = -1;
	public bool hasFallen;			// whether the dwarf has fallen
	public bool wasRevived;			// whether the dwarf was revived
	public ProtectedInt32 bounty = 0;				// amount gained when slain
	public Dictionary<MainStat, int> statsGrowth;	// general stats earned through binding
	public Dictionary<string, int> statsBattle;	// battle stats earned in play
	public Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>();        // regular stats
	public ProtectedInt32 level;			// experience level
	public ProtectedInt32 exp;				// excess experience points gathered
	public Dictionary<string, Item> items = new Dictionary<string, Item>();	// equipped items by slot type
	public Dictionary<string, int> potionStats = new Dictionary<string, int>();	// potion stats
	public Item lootItem;
    public ProtectedInt32 checksum;
    public int typeID;
    public Dictionary<MainStat, int> statsImprint;

	/// <summary>
	/// The stats dictionary is stored as given, not copied, so the caller's dictionary and this
	/// character share it. The seven slot keys are preset to null because the rest of the class
	/// reads them with the indexer, which throws on a missing key.
	/// </summary>
	public Dwarf(int id, int faceId, string name, Dictionary<MainStat, int> stats) {
		this.id = id;
		this.faceId = faceId;
		bodyId = 1;
		hairId = 0;
		dwarfColor = DwarfColor.brown;
		this.name = name;
		this.stats = stats;
		level = 1;
		exp = 0;
		race = Race.Dwarf;
		items["WeaponMainhand"] = null;
		items["WeaponOffhand"] = null;
		items["Helmet"] = null;
		items["Shoulders"] = null;
		items["Shield"] = null;
		items["Artifact1"] = null;
		items["Artifact2"] = null;
		// Every main stat key is seeded with zero so that GrantStatGrowth can use += on any of
		// these stats without a missing-key error.
		statsGrowth = new Dictionary<MainStat, int> {
				{ MainStat.Stamina, 0 },
                { MainStat.Wisdom, 0 },
                { MainStat.Intelligence, 0 },
                { MainStat.Strength, 0 },
                { MainStat.Dexterity, 0 },
                { MainStat.Speed, 0 },
                { MainStat.Weight, 0 },
			};
		statsBattle = new Dictionary<string, int> {
				{ "Battles", 0 },
				{ "Kills", 0 },
				{ "Deaths", 0 },
			};
        // Sets the starting checksum from the initial stats, experience 0 and level 1.
        UpdateChecksum();
    }

    /// <summary>
    /// Copies the character. The dictionaries are rebuilt, and each non-null item is cloned through
    /// the Item copy constructor. The checksum is copied as stored rather than recomputed.
    /// </summary>
    public Dwarf (Dwarf dwarf) {
        id = dwarf.id;
        faceId = dwarf.faceId;
        bodyId = dwarf.bodyId;
        hairId = dwarf.hairId;
        dwarfColor = dwarf.dwarfColor;
        this.name = dwarf.name;
        // This goes through the setter while this object's own position is still -1, so the
        // previous position stays -1 and is not carried over.
        this.Position = dwarf.Position;
        bounty = dwarf.bounty;
        level = dwarf.level;
        exp = dwarf.exp;
        race = dwarf.race;
        lootItem = dwarf.lootItem;
        typeID = dwarf.typeID;
        if (dwarf.stats != null)
        {
            stats = new Dictionary<MainStat, int>(dwarf.stats);
        }
        if (dwarf.statsGrowth != null) {
            statsGrowth = new Dictionary<MainStat, int>(dwarf.statsGrowth);
        }
        if (dwarf.statsBattle != null) {
            statsBattle = new Dictionary<string, int>(dwarf.statsBattle);
        }
        if (dwarf.potionStats != null)
        {
            potionStats = new Dictionary<string, int>(dwarf.potionStats);
        }
        // The seven slots are first filled with the source's references. The loop below then
        // replaces each non-null entry, including any extra slot key, with a new Item.
        items["WeaponMainhand"] = dwarf.items["WeaponMainhand"];
        items["WeaponOffhand"] = dwarf.items["WeaponOffhand"];
        items["Helmet"] = dwarf.items["Helmet"];
        items["Shoulders"] = dwarf.items["Shoulders"];
        items["Shield"] = dwarf.items["Shield"];
        items["Artifact1"] = dwarf.items["Artifact1"];
        items["Artifact2"] = dwarf.items["Artifact2"];
        if (dwarf.items != null) {
            foreach (var dwarfItemPair in dwarf.items) {
                if (dwarfItemPair.Value != null)
                {
                    items[dwarfItemPair.Key] = new Item(dwarfItemPair.Value);
                }
            }
        }
        if (dwarf.statsImprint != null)
        {
            this.statsImprint = new Dictionary<MainStat, int>(dwarf.statsImprint);
        } else {
            // The copy always ends up with a non-null imprint dictionary, even when the source had
            // none.
            this.statsImprint = new Dictionary<MainStat, int>();
        }
        this.checksum = dwarf.checksum;
    }

    public Sprite GetOffhandSprite() {
        return Resources.Load<Sprite>("Sprites/" + GetOffhandName());
    }
    /// <summary>
    /// Returns the straight offhand sprite in two cases: when the main hand holds a two-handed bow,
    /// crossbow or cannon, or when both hands are empty. Every other case returns "none", which
    /// GetOffhandSprite then loads from Sprites/none.
    /// </summary>
    public string GetOffhandName() {
        string prefix = "dwarf_";
        if (race == Race.Orc) {
            prefix = "orc_";
        }
        if (items["WeaponMainhand"] != null) {
         if(items["WeaponMainhand"].type =="Bow (2H)" ||items["WeaponMainhand"].type =="Crossbow (2H)" || items["WeaponMainhand"].type == "Cannon (2H)"){
            return prefix + "offhand_straight";
         }   
        } else {
            if (items["WeaponOffhand"] == null){
            return prefix + "offhand_straight";
            }
        }
        return "none";
    }
    public Sprite GetMainhandSprite() {
        return Resources.Load<Sprite>("Sprites/" + GetMainhandName());
    }
    /// <summary>
    /// Trolls with body 1 to 3 get fixed sprite names. Other troll bodies fall through using the
    /// "dwarf_" prefix. Main-hand sword, dagger, twinblade and cannon types hang down, and any
    /// other weapon is flexed. With no main-hand weapon, a shield takes priority (flexed) over an
    /// offhand (hand down).
    /// </summary>
    public string GetMainhandName() {
        string prefix = "dwarf_";
        if (race == Race.Orc) {
            prefix = "orc_";
        }
        if (race == Race.Troll)
        {
            if (bodyId == 1)
            {
                return "troll_hand_down_1";
            }
            if (bodyId == 2) {
                return "troll_hand_flexed_2";
            }
            if (bodyId == 3) {
                return "troll_hand_flexed_3";
            }
        }
        if (items["WeaponMainhand"] != null) {
            if (items["WeaponMainhand"].type.Contains("Sword") || items["WeaponMainhand"].type.Contains("Dagger") || items["WeaponMainhand"].type.Contains("Twinblade") || items["WeaponMainhand"].type.Contains("Cannon")) {
                return prefix + "hand_down";
            }
            else {
                return prefix + "hand_flexed";
            }
        } else {
            if (items["Shield"] != null) {
                return prefix + "hand_flexed";
            }
            if (items["WeaponOffhand"] != null) {
                return prefix + "hand_down";
            }
        }
        return prefix + "hand_flexed";
    }
    /// <summary>
    /// Loads the whole sprite sheet and picks one frame. Dwarves pick frame faceId from the sheet
    /// for their beard colour. Orcs always take frame 0 of their own face sheet, because the face
    /// id is already part of that sheet's name. An index outside the sheet gives null.
    /// </summary>
    public Sprite GetFaceSprite() {
        Sprite[] faces = Resources.LoadAll<Sprite>("Sprites/" + GetFaceName());
        int id = faceId;
        if (race == Race.Orc) {
            id = 0;
        }
        if (id < 0 || id >= faces.Length) {
            return null;
        }
        return faces[id];
    }
    public string GetFaceName() {
        string name = "dwarf_beard_" + dwarfColor.ToString();
        if (race == Race.Orc) {
            name = "orc_face_" + faceId.ToString();
        }
        return name;
    }
    public string GetFaceAnimatorName()
    {
        string name = "dwarf_beard_" + dwarfColor.ToString() + "_" + faceId.ToString();
        if (race == Race.Orc)
        {
            name = "orc_face_" + faceId.ToString();
        }
        return name;
    }
    /// <summary>
    /// A helmet hides the hair unless its title contains "Blindfold". hairId is 1-based, so 0 means
    /// no hair: hairId 3 picks frame 2, and hairId 0 gives index -1 and returns null.
    /// </summary>
    public Sprite GetHairSprite() {
        if (items["Helmet"] != null && !items["Helmet"].title.Contains("Blindfold")) {
            return null;
        }
        Sprite[] hairs = Resources.LoadAll<Sprite>("Sprites/" + GetHairName());
        int hairId = this.hairId - 1;
        if (hairId < 0 || hairId >= hairs.Length) {
            return null;
        }
        return hairs[hairId];
    }
    public string GetHairName() {
        string name = "dwarf_hair_" + dwarfColor.ToString();
        if (race == Race.Orc) {
            name = "";
        }
        return name;
    }
    /// <summary>
    /// Uses the same 1-based hair index and helmet rule as GetHairSprite. For orcs the face
    /// animator name is returned instead of a hair name.
    /// </summary>
    public string GetHairAnimatorName() {
        int hairId = this.hairId - 1;
        if (hairId < 0 || (items["Helmet"] != null && !items["Helmet"].title.Contains("Blindfold"))) {
            return "none";
        }
        string name = "dwarf_hair_" + dwarfColor.ToString() + "_" + hairId.ToString();
        if (race == Race.Orc) {
            name = "orc_face_" + faceId.ToString();
        }
        return name;
    }
    public Sprite GetBodySprite() {
        return Resources.Load<Sprite>("Sprites/" + GetBodyName());
    }
    public string GetBodyName() {
        string name = "dwarf_body_" + bodyId.ToString();
        if (race == Race.Orc) {
            name = "orc_body_" + bodyId.ToString();
        }
        if (race == Race.Troll) {
            name = "troll_body_" + bodyId.ToString();
        }
        return name;
    }

	/// <summary>
	/// Fixed body-part names map to the sprite builders above. Any other name is treated as an item
	/// slot key and returns that item's icon, or null when the slot is empty or unknown.
	/// </summary>
	public Sprite GetSpriteFromName(string name) {
		switch (name) {
			case "Offhand":
				return GetOffhandSprite();
			case "Mainhand":
				return GetMainhandSprite();
			case "Face":
				return GetFaceSprite();
			case "Body":
				return GetBodySprite();
			case "Hair":
				return GetHairSprite();
			default:
				if (items.ContainsKey(name) && items[name] != null) {
					return items[name].icon;
				}
				break;
		}
		return null;
	}
	/// <summary>
	/// Equips the item and returns every item it displaces, so the caller can put them back into
	/// storage. A weapon, offhand or shield also sets the profession that the final sweep enforces
	/// across all slots.
	/// </summary>
	public List<Item> GiveItem(Item item) {
		List<Item> dropItems = new List<Item>();
		Profession professionSwap = Profession.All;
		// A UNIQUE artifact replaces an equipped copy with the same title. Otherwise the item
		// fills the first free artifact slot. When both slots are full, it evicts Artifact1.
		if (item.type == "Artifact") {
			if (item.description.Contains("UNIQUE")) {
				if (items["Artifact1"] != null && items["Artifact1"].title == item.title) {
					dropItems.Add(items["Artifact1"]);
					items["Artifact1"] = item;
					return dropItems;
				}
				if (items["Artifact2"] != null && items["Artifact2"].title == item.title) {
					dropItems.Add(items["Artifact2"]);
					items["Artifact2"] = item;
					return dropItems;
				}
			}
			if (items["Artifact1"] == null) {
				items["Artifact1"] = item;
			} else if (items["Artifact2"] == null) {
				items["Artifact2"] = item;
			}
			else {
				dropItems.Add(items["Artifact1"]);
				items["Artifact1"] = item;
			}
			return dropItems;
		}

		if (item.type.Contains("(2H)") || item.type.Contains("(main-hand)")) {
			if (items["WeaponMainhand"] != null) {
				dropItems.Add(items["WeaponMainhand"]);
			}
			// Claws count as main-hand weapons but are stored in the Shield slot. The old
			// main-hand weapon is already in the drop list, so the main-hand slot is simply
			// cleared.
			if (item.type.Contains("Claw")) {
				if(items["Shield"] != null) {
					dropItems.Add(items["Shield"]);
				}
				items["Shield"] = item;
				items["WeaponMainhand"] = null;
			}
			else {
				items["WeaponMainhand"] = item;
			}
			professionSwap = item.profession;
		}
		else if(item.type.Contains("(1H)")) {
			if (items["WeaponOffhand"] != null) {
				dropItems.Add(items["WeaponOffhand"]);
			}
			items["WeaponOffhand"] = item;
			professionSwap = item.profession;
			// GetProfession is read after the new offhand is placed. A Knight one-hander given to
			// a Paladin keeps the Paladin profession instead of switching to Knight.
			if (GetProfession() == Profession.Paladin && item.profession == Profession.Knight) {
				professionSwap = Profession.Paladin;
			}
		}
		else if (item.type.Contains("(off-hand)")) {
			if (items["WeaponOffhand"] != null) {
				dropItems.Add(items["WeaponOffhand"]);
			}
			items["WeaponOffhand"] = item;
			professionSwap = item.profession;
		}
		else if (item.type.Contains("Shield")) {
			if (items["Shield"] != null) {
				dropItems.Add(items["Shield"]);
			}
			items["Shield"] = item;
			professionSwap = item.profession;
		}
		else {
			// Any other item type, such as Helmet or Shoulders, uses its type string directly as
			// the slot key.
			if (items[item.type] != null) {
				dropItems.Add(items[item.type]);
			}
			items[item.type] = item;
		}
		// Unequips every item whose profession is neither All nor the new profession, and this
		// check includes the item just placed. The key list is snapshotted so slots can be set to
		// null while looping. One-handers are kept beside a Paladin shield when the new profession
		// is Knight or Paladin.
		if (professionSwap != Profession.All) {
			foreach (string key in new List<string>(items.Keys)) {
				if (items[key] != null && items[key].profession != Profession.All) {
					if (items[key].type.Contains("(1H)") && items["Shield"] != null && items["Shield"].profession == Profession.Paladin) {
						switch (professionSwap) {
							case Profession.Knight:
							case Profession.Paladin:
								continue;
						}
					}
					if (items[key].profession != professionSwap) {
						dropItems.Add(items[key]);
						items[key] = null;
					}
				}
			}
		}
		return dropItems;
	}
    /* Used for returning a swapped item. 'GiveItem' returns many drops, sometimes this is intented but nto in the case of drag and droping. So we create a new function where we only return one item, if it exist */
    public Item GetSwappedItem(Item item) { 
        if (item == null) {
            return null;
        }
        List<Item> dropItems = new List<Item>();
        Profession professionSwap = Profession.All;

        if (item.type.Contains("(2H)") || item.type.Contains("(main-hand)")) {
            if (items["WeaponMainhand"] != null) {
                dropItems.Add(items["WeaponMainhand"]);
            }
            if (item.type.Contains("Claw") && items["Shield"] != null) { // add a shield if the item is a claw (2H) 
                    dropItems.Add(items["Shield"]);
            }
            professionSwap = item.profession;
        }
        else if (item.type.Contains("(1H)")) {
            if (items["WeaponOffhand"] != null) {
                dropItems.Add(items["WeaponOffhand"]);
            }
            professionSwap = item.
                profession;
            if (GetProfession() == Profession.Paladin && item.profession == Profession.Knight) {
                professionSwap = Profession.Paladin;
            }
        }
        else if (item.type.Contains("(off-hand)")) {
            if (items["WeaponOffhand"] != null) {
                dropItems.Add(items["WeaponOffhand"]);
            }
            professionSwap = item.profession;
        }
        else if (item.type.Contains("Shield")) {
            if (items["Shield"] != null) {
                dropItems.Add(items["Shield"]);
            }
            professionSwap = item.profession;
        }
        else {
            if (items[item.type] != null) {
                dropItems.Add(items[item.type]);
            }
        }
        if (professionSwap != Profession.All) { 
            foreach (string key in new List<string>(items.Keys)) {
                if (items[key] != null && items[key].profession != Profession.All) { // look if the item in [key] are not empty
                    if (items[key].type.Contains("(1H)") && items["Shield"] != null && items["Shield"].profession == Profession.Paladin) {
                        switch (professionSwap) {
                            case Profession.Knight:
                            case Profession.Paladin:
                                continue;
                        }
                    }
                    if (items[key].profession != professionSwap) {
                        dropItems.Add(items[key]);
                    }
                }
            }
        }
        if (dropItems.Count > 0) {
            return dropItems[0];
        }
        return null;
    }

	/// <summary>
	/// Only the main-hand weapon, then the shield, supply an ultimate. An offhand alone leaves
	/// "None".
	/// </summary>
	public string getUltimate() {
		string ultimate = "None";
		if (items["WeaponMainhand"] != null) {
			ultimate = items["WeaponMainhand"].ultimate;
		}
		else if (items["Shield"] != null) {
			ultimate = items["Shield"].ultimate;
		}
		return ultimate;
	}

	/// <summary>
	/// Priority is main hand, then shield, then offhand. With no weapon equipped the profession
	/// defaults to Warrior.
	/// </summary>
	public Profession GetProfession() {
        Profession profession = Profession.Warrior;
		if (items["WeaponMainhand"] != null) {
			profession = items["WeaponMainhand"].profession;
		}
		else if (items["Shield"] != null) {
			profession = items["Shield"].profession;
		}
		else if (items["WeaponOffhand"] != null) {
			profession = items["WeaponOffhand"].profession;
		}
		return profession;
	}
    /// <summary>
    /// The offhand is checked last, so its damage type overrides the main hand's when both are
    /// equipped.
    /// </summary>
    public DamageType GetDamageTypeFromWeapon() {
        DamageType type = DamageType.Physical;
		if (items["WeaponMainhand"] != null) {
			type = items["WeaponMainhand"].damageType;
		}
        if (items["WeaponOffhand"] != null)
        {
            type = items["WeaponOffhand"].damageType;
        }
        return type;
    }
	/// <summary>
	/// The order here is main hand, offhand, then shield, which differs from GetProfession.
	/// IsUnarmed relies on the "Fists" default.
	/// </summary>
	public string GetWeaponType() {
		string weapon = "Fists";
		if (items["WeaponMainhand"] != null) {
			weapon = items["WeaponMainhand"].type;
		}
		else if (items["WeaponOffhand"] != null) {
			weapon = items["WeaponOffhand"].type;
		}
		else if (items["Shield"] != null) {
			weapon = items["Shield"].type;
		}
		return weapon;
	}
	public bool IsUnarmed() {
		return GetWeaponType() == "Fists";
	}
    /// <summary>
    /// The base is 100, or the AttackMana of the first weapon found in profession priority order.
    /// That base is scaled down by the cost reductions. Example: AttackMana 100, a "Wise" passive
    /// (0.8) and a mythic manaCost of 10 give 0.7, so the result is floor(100 × 0.7) = 70.
    /// </summary>
    public int getMaxMana() {
        int maxMana = 100;
        float costMultiplier = 1.0f;

        if (items["WeaponMainhand"] != null) {
            maxMana = items["WeaponMainhand"].stats[MainStat.AttackMana];
        }
        else if (items["Shield"] != null) {
            maxMana = items["Shield"].stats[MainStat.AttackMana];
        }
        else if (items["WeaponOffhand"] != null) {
            maxMana = items["WeaponOffhand"].stats[MainStat.AttackMana];
        }
        if (items.ContainsKey("Passive") && items["Passive"].title == "Wise") {
            costMultiplier = 0.8f;
        }
        foreach (var item in items) {
            if (item.Value != null && item.Value.mythicModifiers.ContainsKey("manaCost")) {
                costMultiplier -= item.Value.mythicModifiers["manaCost"] / 100.0f;
            }
        }
        Dictionary<SecondaryStat, float> secondaryStatsModifier = new Dictionary<SecondaryStat, float> {
                    { SecondaryStat.manaCostReduction, 0 },
        };
        // The rune circle manager writes the profession- and damage-type-specific reduction into
        // the dictionary. Only a positive result is applied.
        RuneCircleManager.Instance.AddSecondaryStatChange(secondaryStatsModifier, GetProfession(), GetDamageTypeFromWeapon(), false);

        if (secondaryStatsModifier[SecondaryStat.manaCostReduction] > 0) {
            costMultiplier -= secondaryStatsModifier[SecondaryStat.manaCostReduction] / 100.0f;
        }
        maxMana = Mathf.FloorToInt(maxMana * costMultiplier);
        return maxMana;
    }

	/// <summary>
	/// Battle experience is scaled by the helper's multiplier and floored before the shared
	/// level-up logic runs. Retirement experience skips that scaling.
	/// </summary>
	public int GainExpBattle(int value) {
        value = Mathf.FloorToInt(value * DwarfHelpers.Instance.GetExpMultiplier(this));
        return GainExp(value);
    }
    public int GainExpRetirement(int value) {
        return GainExp(value);
	}
    /// <summary>
    /// Fallen characters gain nothing. Experience carries over between levels. Example: at level 1
    /// with 0 exp, gaining 12 crosses 5 (level 2, exp 7), then 6 (level 3, exp 1), and stops below
    /// 9, so it returns 2. Dwarves are reported to the helper even when no level was gained.
    /// </summary>
    public int GainExp(int value) {
        if (hasFallen) {
			return 0;
		}
        int numLevelUps = 0;
        int lvl = GetExpForNextLevel();
        exp += value;
        while (exp >= lvl) {
            level += 1;
            numLevelUps += 1;
            exp -= lvl;
            lvl = GetExpForNextLevel();
        }
        if (race == Race.Dwarf) {
            DwarfHelpers.Instance.ReportDwarfLevelUp(this);
        }
		return numLevelUps;
	}
	public List<MainStat> GetMainAttributes() {
		return DwarfDatabase.ProfessionAttributes[GetProfession()];
    }
    /// <summary>
    /// Cost is floor(level^1.5) + 4: level 1 needs 5, level 2 needs 6, and level 4 needs 12.
    /// </summary>
    public int GetExpForNextLevel() {
        return Mathf.FloorToInt(Mathf.Pow(level, 1.5f))+4;
    }
    /// <summary>
    /// Replaces each equipped item with the helper's reloaded instance. The key snapshot lets
    /// values be reassigned inside the loop.
    /// </summary>
    public void ReloadItems() {
        foreach (string key in new List<string>(items.Keys)) {
            if (items[key] != null) {
                items[key] = ItemHelpers.Instance.ReloadItem(items[key]);
            }
        }
    }
    /// <summary>
    /// Only a fallen character can be revived, and only by a "Phoenix Feather" in either artifact
    /// slot. The return value is the wasRevived flag, not whether this call revived the character.
    /// </summary>
    public bool Revive() {
        if (!hasFallen) {
            return false;
        }
        if (items["Artifact1"] != null && items["Artifact1"].title == "Phoenix Feather") {
            hasFallen = false;
            wasRevived = true;
        }
        if (items["Artifact2"] != null && items["Artifact2"].title == "Phoenix Feather") {
            hasFallen = false;
            wasRevived = true;
        }
        return wasRevived;
    }
    /// <summary>
    /// Both stats and statsGrowth must already hold each non-zero key. Zero entries are skipped.
    /// The total is a plain sum, so negative changes reduce it. The checksum is refreshed because
    /// stats changed.
    /// </summary>
    public int GrantStatGrowth(Dictionary<MainStat, int> increasedStats) {
        int totalIncrease = 0;
        foreach (KeyValuePair<MainStat, int> entry in increasedStats) {
            if (entry.Value != 0) {
                stats[entry.Key] += entry.Value;
                statsGrowth[entry.Key] += entry.Value;
                totalIncrease += entry.Value;
            }
        }
        UpdateChecksum();
        return totalIncrease;
    }
    /// <summary>
    /// A character counts one death if it fell or was revived in this battle. The "kills" entry
    /// must exist, and its double value is truncated toward zero.
    /// </summary>
    public void UpdateBattleStats(Dictionary<string, double> battleStats) {
        if (hasFallen || wasRevived) {
    		statsBattle["Deaths"] += 1;
        }
		statsBattle["Battles"] += 1;
		statsBattle["Kills"] += (int) battleStats["kills"];
    }
    /// <summary>
    /// Creates the dictionary and the key on first use, so values add up across calls.
    /// </summary>
    public void AddPotionStat(string key, int value) {
        if (potionStats == null) {
            potionStats = new Dictionary<string, int>();
        }
        if (!potionStats.ContainsKey(key)) {
            potionStats[key] = 0;
        }
        potionStats[key] += value;
    }

    /// <summary>
    /// Starts from a fixed constant and adds every stat value, then exp and level. Equipment is not
    /// included, because items are checked through their own checksums.
    /// </summary>
    private ProtectedInt32 CalculateChecksum() {
        ProtectedInt32 calc = new ProtectedInt32(260890);
        foreach (KeyValuePair<MainStat, int> pair in stats) {
            calc += pair.Value;
        }
        calc += exp;
        calc += level;
        return calc;
    }
    public void UpdateChecksum() {
        checksum = CalculateChecksum();
    }
    /// <summary>
    /// Fails as soon as any equipped item's own checksum fails. It also fails when stats, exp or
    /// level changed since the last UpdateChecksum, and logs both values in that case.
    /// </summary>
    public bool CompareChecksum() {
        ProtectedInt32 calc = CalculateChecksum();
        foreach (KeyValuePair<string, Item> pair in items) {
            if (pair.Value != null && !pair.Value.CompareChecksum()) {
                return false;
            }
        }
        if (checksum != calc) {
            Debug.Log("Checksum does not match for dwarf " + this.name);
            Debug.Log("checksum: " + checksum.ToString() + ", value: " + calc.ToString());
            return false;
        }
        return true;
    }

    /// <summary>
    /// Assigning through the setter stores the current position as the new previous one. A second
    /// call therefore swaps back: moving from 2 to 5 and calling this returns to 2, and calling it
    /// again goes back to 5.
    /// </summary>
    public void ReturnToPreviousPosition() {
        if (_previousPosition >= 0) {
            Position = _previousPosition;
        }
    }
}
