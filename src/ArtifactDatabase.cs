/*
 * Holds the artifact and consumable templates for the game and turns them into fresh item
 * instances whose stats scale with rarity. A single persistent instance builds the template lists
 * in Awake. Callers then ask by title (GetArtifact, GetConsumable) or for a random pick
 * (GetRandomArtifactForLevel for the player, GetRandomArtifactForOrc for a Dwarf), and each
 * artifact request that finds a template ends in CreateNewArtifact, which copies the template and
 * fills its specialStats from the rarity. Level thresholds decide which names are eligible, and
 * the static biomeArtifacts and basicArtifacts tables decide which of those fit a biome.
 * GetRandomArtifactForLevel keeps a small per-level memory of names already offered, so a batch of
 * picks does not repeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using OPS.AntiCheat.Field;

/// <summary>
/// Unity component meant to exist once: the first copy registers itself in Instance and survives
/// scene loads, and later copies remove themselves.
/// </summary>
public class ArtifactDatabase : MonoBehaviour
{
    /// <summary>
    /// Points at the first instance whose Awake ran; it stays null until then, so calls through it
    /// before that Awake throw a NullReferenceException.
    /// </summary>
    public static ArtifactDatabase Instance;

    /// <summary>
    /// Maps each of the five non-Basic biomes to the artifact names that belong to it.
    /// GetAvailableArtifactListForBiome uses it as a filter and CheckArtifactBiome uses it as a
    /// reverse lookup. It is static and mutable: Awake may append to the Forest list, and every
    /// reader sees that change. Biome.Basic has no key here; its artifacts live in basicArtifacts.
    /// </summary>
    public static Dictionary<MainManager.Biome, List<string>> biomeArtifacts = new Dictionary<MainManager.Biome, List<string>>
    {
        { 
            MainManager.Biome.Forest, 
            new List<string> { 
                "Razorblade Ring",
                "Boots of Speed",
                "Kakapo Egg",
                "Hot Coal",
                "Blueberries"
            } 
        },
        {
            MainManager.Biome.MountainPass,
            new List<string> { 
                "Ring of Blood",
                "Heart of Iron", 
                "Dice of Fate", 
                "Cursed Amulet", 
                "Thorn Armor" 
            }
        },
        {
            MainManager.Biome.Cave,
            new List<string> { 
                "Amulet of Warding", 
                "Dark Crystal", 
                "Ham Hock",
                "Pickaxe", 
                "Gauntlet of Swiftness",
                "Runner Beans"
            }
        },
        {
            MainManager.Biome.Ruins,
            new List<string> { 
                "Ring of Thunder", 
                "Scarab Brooch", 
                "Cane of the Ancient",
                "Tesla Coil",
                "Mana Manipulator" 
            }
        },
        {
            MainManager.Biome.Glacier,
            new List<string> { 
                "Holy Crystal", 
                "Archangel Figurine", 
                "Sanctified Amulet",
                "Orb of Mana", 
                "Frost Armor" 
            }
        },
    };

    /// <summary>
    /// Names offered regardless of biome: GetRandomArtifactForLevel appends them to every candidate
    /// list, and CheckArtifactBiome checks them first so they map to Biome.Basic.
    /// </summary>
    public static List<string> basicArtifacts = new List<string> { 
        "Gold Ore", 
        "Tungsten Ore",
        "Ring of Restoration",
        "Mug of Everlasting Bock",
        "Tome of Insight",
        "Poison Vial",
        "Dragon Bacon",
        "Ankh",
    };

    /// <summary>
    /// Artifact templates, filled by BuildDatabase. Lookups use List.Find on title, so the first
    /// entry with a matching title wins and the numeric ids play no part in finding a template.
    /// </summary>
    public List<Item> artifacts = new List<Item>();
    /// <summary>
    /// Consumable templates, also filled by BuildDatabase and read only by GetConsumable.
    /// </summary>
    public List<Item> consumables = new List<Item>();
    /// <summary>
    /// Names already handed out by GetRandomArtifactForLevel for _currentLevel; they are excluded
    /// from later picks until the list is cleared.
    /// </summary>
    private List<string> currentArtifactNames = new List<string>();
    /// <summary>
    /// Level that the name memory above belongs to. It starts at -1 so that any nonnegative level
    /// differs, which makes the first call after construction or ResetArtifactChoiceList start a
    /// fresh batch.
    /// </summary>
    private int _currentLevel = -1;

    void Awake()
    {
        // A second component reaching Awake leaves the existing instance and its lists in place
        // and removes its own GameObject. The return skips BuildDatabase and the playtest change
        // below, so they run only for the first instance.
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
        // Keeps the component alive across scene loads, together with its built lists and its pick
        // memory.
        DontDestroyOnLoad(this.gameObject);

        // Templates must exist before any lookup, since every Get method searches the lists built
        // here.
        BuildDatabase();

        // In playtest builds Oaken Log joins the Forest pool. This lets it pass the biome filter
        // in GetAvailableArtifactListForBiome and makes CheckArtifactBiome report it as Forest.
        // The change edits the shared static table, not a copy.
        if (MainManager.IS_PLAYTEST)
        {
            biomeArtifacts[MainManager.Biome.Forest].Add("Oaken Log");
        }
    }

    /// <summary>
    /// Returns a new artifact built from the template titled itemName, or null when no template has
    /// that title. With the default rarity "random", early levels get a fixed rarity and later ones
    /// a rarity rolled from the current shop tier. Any other rarity string is passed to
    /// CreateNewArtifact as is.
    /// </summary>
    public Item GetArtifact(string itemName, string rarity = "random", bool forPlayer = false) {
        if (rarity == "random") {
            // Below level 20 the rarity is always "normal"; for example, level 19 gives normal
            // whatever the shop tier. From level 20 on the tier decides, and forPlayer is
            // forwarded.
            if (MainManager.Instance.level < 20) {
                rarity = "normal";
            } else {
                rarity = ItemHelpers.Instance.GetRarityForShopTier(MainManager.Instance.shopTier, forPlayer);
            }
        }
        Item it = artifacts.Find(artifact => artifact.title == itemName);
        // A title that matches no template ends here with null instead of reaching
        // CreateNewArtifact.
        if (it == null) {
            return null;
        }
        return CreateNewArtifact(it, rarity);
    }

    /// <summary>
    /// Builds a consumable by title much as an artifact is built, but with no per-title stats: the
    /// copy's specialStats are emptied and only the rarity is set. The rarity defaults to "normal"
    /// rather than being rolled. Returns null for an unknown title.
    /// </summary>
    public Item GetConsumable(string itemName, string rarity = "normal") {
        Item it = consumables.Find(consumable => consumable.title == itemName);
        if (it == null) {
            return null;
        }
        Item newConsumable = new Item(it);
        newConsumable.specialStats.Clear();
        newConsumable.rarity = rarity;
        // Runs after rarity and stats are final so it sees the finished item; CreateNewArtifact
        // keeps the same order.
        newConsumable.InitChecksum();
        return newConsumable;
    }

    /// <summary>
    /// Drops the per-level memory so the next GetRandomArtifactForLevel call may offer any eligible
    /// name again, even on the same level.
    /// </summary>
    public void ResetArtifactChoiceList() {
        currentArtifactNames.Clear();
        _currentLevel = -1;
    }

    /// <summary>
    /// Picks one random artifact for the player at the given level and remembers its name, so up to
    /// three consecutive calls on the same level return different titles. The candidate pool is the
    /// level- and biome-gated list plus all basic artifacts, plus Phoenix Feather in the Death clan
    /// mode, minus names already offered. The rarity always comes from the shop tier with forPlayer
    /// true; there is no low-level "normal" floor as in GetArtifact.
    /// </summary>
    public Item GetRandomArtifactForLevel(int level) {

        // Reset choiceList if in new level
        if (_currentLevel != level || currentArtifactNames.Count >= 3) {
            // Stored before level is raised for the first round below, so the memory is keyed on
            // the level the caller passed in.
            _currentLevel = level;
            currentArtifactNames.Clear();
        }
        
        MainManager.Biome biome = MainManager.Instance.GetBiome();
        bool getAllArtifacts = false;
        // On the first round the gating level is raised by the extraStartArtifact rune stat,
        // truncated to int, and the biome filter is dropped. The opening pick can therefore be any
        // artifact unlocked at that raised level.
        if (MainManager.Instance.isFirstRound) {
            level += (int)RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraStartArtifact];
            getAllArtifacts = true;
        }

        List<string> artifactList = GetAvailableArtifactListForBiome(level, biome, getAllArtifacts);
        // Basic artifacts are added here for every biome. GetAvailableArtifactListForBiome returns
        // none of them, and for Biome.Basic it returns an empty list, leaving only these.
        artifactList.AddRange(ArtifactDatabase.basicArtifacts);
        // Phoenix Feather is offered only in this mode. It is in neither the biome tables nor
        // basicArtifacts, so CheckArtifactBiome reports it as Basic.
        if (SaveDataManager.Instance.GetModeForClan() == "Death")
        {
            artifactList.Add("Phoenix Feather");
        }

        // Exclude already in list
        artifactList = artifactList.Except(currentArtifactNames).ToList();
        // Random.Range with int bounds excludes the upper bound, so index runs from 0 to Count - 1
        // and each remaining name has the same chance.
        int index = UnityEngine.Random.Range(0, artifactList.Count);
        string itemName = artifactList[index];
        currentArtifactNames.Add(itemName);
        string rarity = ItemHelpers.Instance.GetRarityForShopTier(MainManager.Instance.shopTier, true);
        // Finds the template by the chosen title and scales it with the rolled rarity.
        return CreateNewArtifact(artifacts.Find(artifact => artifact.title == itemName), rarity);
    }

    /// <summary>
    /// Lists the non-basic artifact names unlocked at level, then keeps only those that belong to
    /// biome unless getAllArtifacts is set. Each threshold is strict and cumulative: a name
    /// unlocked above 30 stays for every higher level. Example: level 45 unlocks nine names (Amulet
    /// of Warding, Ring of Blood, Razorblade Ring, Ring of Thunder, Boots of Speed, Gauntlet of
    /// Swiftness, Holy Crystal, Scarab Brooch, Heart of Iron); for Forest only Razorblade Ring and
    /// Boots of Speed survive the filter.
    /// </summary>
    public List<string> GetAvailableArtifactListForBiome(int level, MainManager.Biome biome, bool getAllArtifacts = false) {
        List<string> artifactList = new List<string>();
        // Basic Artifacts are handled seperately
        if (biome == MainManager.Biome.Basic) {
            return artifactList;
        }
        // First unlock tier, using a strict comparison: level 20 itself unlocks nothing, level 21
        // unlocks these three, and any level of 20 or below ends with an empty list.
        if (level > 20) {
            artifactList.Add("Amulet of Warding");
            artifactList.Add("Ring of Blood");
            artifactList.Add("Razorblade Ring");
        }
        if (level > 30) {
            artifactList.Add("Ring of Thunder");
            artifactList.Add("Boots of Speed");
            artifactList.Add("Gauntlet of Swiftness");
        }
        if (level > 40) {
            artifactList.Add("Holy Crystal");
            artifactList.Add("Scarab Brooch");
            artifactList.Add("Heart of Iron");
            // Playtest-only unlock. It reaches the result for Forest because Awake adds it to that
            // biome's table in the same builds.
            if (MainManager.IS_PLAYTEST) {
                artifactList.Add("Oaken Log");
            }
        }
        if (level > 50) {
            artifactList.Add("Ham Hock");
            artifactList.Add("Blueberries");
            artifactList.Add("Runner Beans");
        }
        if (level > 60) {
            artifactList.Add("Archangel Figurine");
            artifactList.Add("Kakapo Egg");
            artifactList.Add("Cane of the Ancient");
        }
        if (level > 70) {
            artifactList.Add("Dark Crystal");
            artifactList.Add("Hot Coal");
        }
        if (level > 80) {
            artifactList.Add("Sanctified Amulet");
            artifactList.Add("Tesla Coil");
        }
        if (level > 90) {
            artifactList.Add("Dice of Fate");
            artifactList.Add("Frost Armor");
        }
        if (level > 100) {
            artifactList.Add("Pickaxe");
        }
        if (level > 110) {
            artifactList.Add("Orb of Mana");
        }
        if (level > 120) {
            artifactList.Add("Cursed Amulet");
        }
        if (level > 130) {
            artifactList.Add("Mana Manipulator");
        }
        if (level > 140) {
            artifactList.Add("Thorn Armor");
        }

        // Returns every unlocked name regardless of biome; GetRandomArtifactForLevel asks for this
        // on the first round.
        if (getAllArtifacts) {
            return artifactList;
        }

        // Keeps, in unlock order, the unlocked names that appear in the biome's table. The indexer
        // requires biome to be one of the five keys; Basic was handled above.
        return artifactList.Where(o => biomeArtifacts[biome].Contains(o)).ToList();


    }

    /// <summary>
    /// Picks a random artifact for a Dwarf, gated by level and by the Dwarf's profession and
    /// ultimate rather than by biome. There is no memory of earlier picks, so repeats are possible.
    /// Three names are always added, so the list is never empty. Example: a Priest at level 40 gets
    /// Mug of Everlasting Bock, Ring of Restoration, Dragon Bacon, Tome of Insight, Amulet of
    /// Warding, Ring of Thunder, Boots of Speed, Heart of Iron and Scarab Brooch, nine names with
    /// equal odds.
    /// </summary>
    public Item GetRandomArtifactForOrc(int level, Dwarf orc)
    {
        Profession profession = orc.GetProfession();

        List<String> artifactList = new List<String>();
        // All Artifacts
        artifactList.Add("Mug of Everlasting Bock");
        artifactList.Add("Ring of Restoration");
        artifactList.Add("Dragon Bacon");
        // No Supporter
        if (profession != Profession.Supporter && profession != Profession.Priest) {
            artifactList.Add("Poison Vial");
        }
        // Knight & Warrior
        if (profession == Profession.Knight || profession == Profession.Warrior) {
            artifactList.Add("Tungsten Ore");
        }
        // Mage & Priest
        if (profession == Profession.Mage || profession == Profession.Priest) {
            artifactList.Add("Tome of Insight");
        }
        // Level >= 25
        if (level >= 25) {
            artifactList.Add("Amulet of Warding");
            // Not Support or Prist
            if (profession != Profession.Supporter && profession != Profession.Priest) {
                artifactList.Add("Ring of Blood");
                artifactList.Add("Razorblade Ring");
            }
        }
        // Level >= 30
        if (level >= 30) {
            artifactList.Add("Ring of Thunder");
            artifactList.Add("Boots of Speed");
        }
        // Level >= 40
        if (level >= 40) {
            artifactList.Add("Heart of Iron");
            if (profession == Profession.Supporter || profession == Profession.Priest) {
                artifactList.Add("Scarab Brooch");
            }
        }
        // Level >= 50
        if (level >= 50) {
            artifactList.Add("Blueberries");
            artifactList.Add("Ham Hock");
            artifactList.Add("Runner Beans");
            if (profession != Profession.Supporter && profession != Profession.Priest) {
                artifactList.Add("Cane of the Ancient");
            }
        }
        // Level >= 60
        if (level >= 60) {
            if (profession == Profession.Supporter || profession == Profession.Priest) {
                artifactList.Add("Archangel Figurine");
            }
        }
        // Level >= 70
        if (level >= 70) {
            artifactList.Add("Hot Coal");
        }
        // Level >= 80
        if (level >= 80) {
            if (profession == Profession.Supporter || profession == Profession.Priest) {
                artifactList.Add("Sanctified Amulet");
            }
            artifactList.Add("Tesla Coil");
        }
        // Level >= 90
        if (level >= 90) {
            artifactList.Add("Dice of Fate");
            artifactList.Add("Frost Armor");
        }
        // Level >= 100
        if (level >= 100 && orc.getUltimate() != "None")
        {
            artifactList.Add("Orb of Mana");
        }
        // Level >= 110
        if (level >= 110 && profession != Profession.Supporter && profession != Profession.Priest)
        {
            artifactList.Add("Pickaxe");
        }

        // Range excludes the upper bound, so each of the Count names has the same chance.
        int index = UnityEngine.Random.Range(0, artifactList.Count);
        string itemName = artifactList[index];
        string rarity = "normal";
        // Below level 20 the rarity stays "normal". From 20 on it is rolled from the shop tier
        // with forPlayer false, whereas the player path passes true.
        if (level >= 20) {
            rarity = ItemHelpers.Instance.GetRarityForShopTier(MainManager.Instance.shopTier, false);
        }
        return CreateNewArtifact(artifacts.Find(artifact => artifact.title == itemName), rarity);
    }

    /// <summary>
    /// Returns a value that grows linearly with level and is capped. It is 0 at level 20 or below;
    /// otherwise it is 0.005 * level / 20, capped at 0.025. Examples: level 21 gives 0.00525 and
    /// level 60 gives 0.015. The cap is reached at level 100, so level 150 also gives 0.025.
    /// </summary>
    public float GetChanceForLevel(int level) {
        if (level <= 20) {
            return 0.0f;
        }
        return Mathf.Min((0.005f * level) / 20, 0.025f);
    }

    /// <summary>
    /// Maps an artifact back to the biome whose table lists its title. Basic artifacts are checked
    /// first, then the five biome tables in a fixed order, and the first match wins. A title in no
    /// table, such as Ashbringer Ring or Phoenix Feather, also returns Basic. A null item, or one
    /// whose type is not "Artifact", logs an error and returns Basic rather than throwing.
    /// </summary>
    public MainManager.Biome CheckArtifactBiome(Item item) {
        if (item == null || item.type != "Artifact") {
            Debug.LogError("[CheckArtifactBiome] Item is null or not an artifact");
            return MainManager.Biome.Basic;
        }
        string itemName = item.title;
        if (basicArtifacts.Contains(itemName)) {
            return MainManager.Biome.Basic;
        }

        if (biomeArtifacts[MainManager.Biome.Forest].Contains(itemName)) {
            return MainManager.Biome.Forest;
        }

        if (biomeArtifacts[MainManager.Biome.MountainPass].Contains(itemName)) {
            return MainManager.Biome.MountainPass;
        }

        if (biomeArtifacts[MainManager.Biome.Cave].Contains(itemName)) {
            return MainManager.Biome.Cave;
        }

        if (biomeArtifacts[MainManager.Biome.Ruins].Contains(itemName)) {
            return MainManager.Biome.Ruins;
        }

        if (biomeArtifacts[MainManager.Biome.Glacier].Contains(itemName)) {
            return MainManager.Biome.Glacier;
        }
        return MainManager.Biome.Basic;
    }

    /// <summary>
    /// Makes a new artifact from a template and fills its specialStats for the given rarity; every
    /// artifact-producing method here ends in this call. The rarity is turned into a level one
    /// higher than its value in ItemHelpers.rarityValues. Each title's case then adds stats from
    /// that level with a fixed formula, so a title always gets the same keys and only the amounts
    /// change with rarity. The copy's specialStats are cleared first, so Dictionary.Add in the
    /// cases never meets a key left over from the template.
    /// </summary>
    public Item CreateNewArtifact(Item item, string rarity) {
        Item newItem = new Item(item);
        newItem.specialStats.Clear();
        newItem.rarity = rarity;

        // using level here for modifing the effect of the artifact depending on its level
        // higher the level, better the artifact is
        // this makes the artifacts scale for higher levels making them relevant all the time,
        // instead the beginner artifacts losing their power over the time
        // colors ARE NOT important here for highliting it - the special values have tags for this

        int level = ItemHelpers.rarityValues[newItem.rarity] + 1;

        // A title with no case keeps the cleared specialStats and the template's description, and
        // still gets the rarity and checksum.
        switch (newItem.title)
        {
            case "Gold Ore":
                // The description is NORMAL or UNIQUE followed by specialStats key names. Here
                // lvlUpINT and battleUses are stored but not named in it.
                newItem.description = "NORMAL resistElemental weightPerc lvlUpGoldPerLvl";
                newItem.specialStats.Add("resistElemental", 11 + 4 * level);
                newItem.specialStats.Add("weightPerc", 11 + 4 * level);
                newItem.specialStats.Add("lvlUpGoldPerLvl", 40 + 10 * level);
                newItem.specialStats.Add("lvlUpINT", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Tungsten Ore":
                newItem.description = "NORMAL speedPerc weightPerc";
                // Starts negative and rises with level: level 1 gives speedPerc -20 and level 4
                // gives -14, while weightPerc goes from 30 to 48.
                newItem.specialStats.Add("speedPerc", -22 + 2 * level);
                newItem.specialStats.Add("weightPerc", 24 + 6 * level);
                newItem.specialStats.Add("lvlUpSTR", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            // Besides its stats, this case replaces statModifiers with a single remainingUses
            // entry of 3, independent of level.
            case "Phoenix Feather":
                newItem.description = "NORMAL damageIncreaseFire";
                newItem.specialStats.Add("damageIncreaseFire", 12 + 3 * level);
                newItem.specialStats.Add("immuneBurn", 1);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("battleUses", 0);
                newItem.statModifiers.Clear();
                newItem.statModifiers.Add("remainingUses", 3);
                break;
            case "Ring of Blood":
                newItem.description = "NORMAL chanceToBleed damageAgainstBleeding";
                newItem.specialStats.Add("chanceToBleed", 12 + 3 * level);
                newItem.specialStats.Add("damageAgainstBleeding", 12 + 3 * level);
                newItem.specialStats.Add("lvlUpSTR", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Razorblade Ring":
                newItem.description = "NORMAL critChance critDamage";
                newItem.specialStats.Add("critChance", 8 + 2 * level);
                newItem.specialStats.Add("critDamage", 20 + 5 * level);
                newItem.specialStats.Add("lvlUpDEX", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Ring of Restoration":
                newItem.description = "NORMAL lifeRegenPerc";
                newItem.specialStats.Add("lifeRegenPerc", 4 + level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            // statModifiers is reset to four resist keys at 0, dropping whatever the template copy
            // held.
            case "Amulet of Warding":
                newItem.description = "UNIQUE chanceToWard";
                newItem.specialStats.Add("chanceToWard", 40 + 10 * level);
                newItem.specialStats.Add("lvlUpINT", 1);
                newItem.specialStats.Add("battleUses", 0);
                newItem.statModifiers.Clear();
                newItem.statModifiers.Add("resistFire", 0);
                newItem.statModifiers.Add("resistIce", 0);
                newItem.statModifiers.Add("resistThunder", 0);
                newItem.statModifiers.Add("resistDark", 0);
                break;
            case "Ring of Thunder":
                newItem.description = "UNIQUE resistThunder manaRestoreOnThunder";
                newItem.specialStats.Add("resistThunder", 20 + 20 * level);
                newItem.specialStats.Add("manaRestoreOnThunder", 8 + 2 * level);
                newItem.specialStats.Add("lightningRod", 1);
                newItem.specialStats.Add("immuneShock", 1);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Mug of Everlasting Bock":
                newItem.description = "UNIQUE bockBeerHealPerc";
                newItem.specialStats.Add("bockBeerHealPerc", 45 + 5 * level);
                newItem.specialStats.Add("lvlUpWIS", 1);
                // battleUses is 1 here, where most cases use 0; the value is fixed and does not
                // scale with level.
                newItem.specialStats.Add("battleUses", 1);
                break;
            case "Tome of Insight":
                newItem.description = "NORMAL increasedExpPerc reduceDebuffResistChance";
                newItem.specialStats.Add("increasedExpPerc", 6 + 4 * level);
                newItem.specialStats.Add("reduceDebuffResistChance", 20 + 5 * level);
                newItem.specialStats.Add("lvlUpINT", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Cane of the Ancient":
                newItem.description = "UNIQUE speedPerc damageReduction damageIncrease";
                // The speed change is a flat -40 at every rarity; only the two damage values
                // scale.
                newItem.specialStats.Add("speedPerc", -40);
                newItem.specialStats.Add("damageReduction", 16 + 4 * level);
                newItem.specialStats.Add("damageIncrease", 24 + 6 * level);
                newItem.specialStats.Add("lvlUpWIS", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Poison Vial":
                newItem.description = "NORMAL chanceToPoison";
                newItem.specialStats.Add("chanceToPoison", 6 + 4 * level);
                newItem.specialStats.Add("poisonVial", 1);
                newItem.specialStats.Add("lvlUpDEX", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            // The unsuffixed title and the (STR) title receive identical stats. The DEX, INT and
            // WIS variants each swap in a different resist key and total stat.
            case "Trolltooth Necklace":
                newItem.description = "NORMAL resistNormal totalSTR";
                newItem.specialStats.Add("resistNormal", 20 + 20 * level);
                newItem.specialStats.Add("totalSTR", 8 + 2 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("lvlUpSTR", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Trolltooth Necklace (STR)":
                newItem.description = "NORMAL resistNormal totalSTR";
                newItem.specialStats.Add("resistNormal", 20 + 20 * level);
                newItem.specialStats.Add("totalSTR", 8 + 2 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("lvlUpSTR", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Trolltooth Necklace (DEX)":
                newItem.description = "NORMAL resistThunder totalDEX";
                newItem.specialStats.Add("resistThunder", 20 + 20 * level);
                newItem.specialStats.Add("totalDEX", 8 + 2 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("lvlUpDEX", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Trolltooth Necklace (INT)":
                newItem.description = "NORMAL resistFire totalINT";
                newItem.specialStats.Add("resistFire", 20 + 20 * level);
                newItem.specialStats.Add("totalINT", 8 + 2 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("lvlUpINT", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Trolltooth Necklace (WIS)":
                newItem.description = "NORMAL resistIce totalWIS";
                newItem.specialStats.Add("resistIce", 20 + 20 * level);
                newItem.specialStats.Add("totalWIS", 8 + 2 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("lvlUpWIS", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Ashbringer Ring":
                newItem.description = "UNIQUE chanceToBurn";
                newItem.specialStats.Add("chanceToBurn", 15 + 5 * level);
                newItem.specialStats.Add("ashbringer", 1);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("lvlUpINT", 1);
                newItem.specialStats.Add("battleUses", 1);
                break;
            case "Sanctified Amulet":
                newItem.description = "NORMAL healIncrease";
                newItem.specialStats.Add("healIncrease", 10 + 5 * level);
                newItem.specialStats.Add("lvlUpWIS", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Archangel Figurine":
                newItem.description = "UNIQUE chanceToRemoveDebuff";
                newItem.specialStats.Add("chanceToRemoveDebuff", 16 + 4 * level);
                newItem.specialStats.Add("lvlUpWIS", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Boots of Speed":
                newItem.description = "UNIQUE bootsOfSpeed";
                newItem.specialStats.Add("bootsOfSpeed", 10 + 5 * level);
                newItem.specialStats.Add("lvlUpDEX", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Orb of Mana":
                newItem.description = "UNIQUE orbOfMana";
                newItem.specialStats.Add("orbOfMana", 2 + level);
                newItem.specialStats.Add("lvlUpINT", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Frostbringer Ring":
                newItem.description = "UNIQUE chanceToFreeze";
                newItem.specialStats.Add("chanceToFreeze", 9 + level);
                newItem.specialStats.Add("frostbringer", 1);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("lvlUpWIS", 1);
                newItem.specialStats.Add("battleUses", 1);
                break;
            case "Stormbringer Ring":
                newItem.description = "UNIQUE chanceToShock";
                newItem.specialStats.Add("chanceToShock", 12 + 3 * level);
                newItem.specialStats.Add("stormbringer", 1);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("lvlUpDEX", 1);
                newItem.specialStats.Add("battleUses", 1);
                break;
            case "Dark Crystal":
                newItem.description = "UNIQUE darkCrystal";
                newItem.specialStats.Add("darkCrystal", 20 + 5 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Holy Crystal":
                newItem.description = "UNIQUE holyCrystal";
                newItem.specialStats.Add("holyCrystal", 16 + 4 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Dice of Fate":
                newItem.description = "NORMAL chanceToDice";
                newItem.specialStats.Add("chanceToDice", 25 + 5 * level);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Scarab Brooch":
                newItem.description = "NORMAL scarabBrooch";
                newItem.specialStats.Add("scarabBrooch", 20 + 5 * level);
                newItem.specialStats.Add("lvlUpWIS", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Heart of Iron":
                newItem.description = "NORMAL heartOfIron";
                // This amount falls as level rises: level 1 gives 33 and level 4 gives 24.
                newItem.specialStats.Add("heartOfIron", 36 - 3 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Pickaxe":
                newItem.description = "NORMAL armorPenetration";
                newItem.specialStats.Add("armorPenetration", 16 + 4 * level);
                newItem.specialStats.Add("lvlUpSTR", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Blood Necklace":
                newItem.description = "UNIQUE chanceToBleed";
                newItem.specialStats.Add("chanceToBleed", 12 + 3 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("lvlUpSTR", 1);
                newItem.specialStats.Add("battleUses", 1);
                break;
            case "Kakapo Egg":
                newItem.description = "UNIQUE healReceivedIncrease";
                newItem.specialStats.Add("healReceivedIncrease", 20 + 5 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("battleUses", 1);
                break;
            case "Dragon Bacon":
                newItem.description = "UNIQUE dragonBacon";
                newItem.specialStats.Add("dragonBacon", 7 + 3 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("battleUses", 2);
                break;
            case "Cursed Amulet":
                newItem.description = "NORMAL damageIncreasePerDebuff";
                newItem.specialStats.Add("damageIncreasePerDebuff", 8 + 2 * level);
                newItem.specialStats.Add("cursedAmulet", 1);
                newItem.specialStats.Add("lvlUpINT", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Mana Manipulator":
                newItem.description = "NORMAL magicPenetration manaRegenIncrease";
                newItem.specialStats.Add("magicPenetration", 20 + 5 * level);
                // Negative at low levels: level 1 gives -50 and level 4 gives -38, while
                // magicPenetration rises from 25 to 40.
                newItem.specialStats.Add("manaRegenIncrease", -54 + 4 * level);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Ankh":
                newItem.description = "NORMAL ankh";
                newItem.specialStats.Add("ankh", 16 + 4 * level);
                newItem.specialStats.Add("lvlUpWIS", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Frost Armor":
                newItem.description = "NORMAL chanceToFreezeMeleeAttacker weightPerc";
                newItem.specialStats.Add("chanceToFreezeMeleeAttacker", 9 + level);
                newItem.specialStats.Add("weightPerc", 15 + 5 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Hot Coal":
                newItem.description = "NORMAL chanceToBurnMeleeAttacker burnDamage increasedBurnDuration";
                newItem.specialStats.Add("chanceToBurnMeleeAttacker", 17 + 3 * level);
                newItem.specialStats.Add("burnDamage", 120 + 30 * level);
                // The burn duration change is a flat -40, while chance and burnDamage scale; for
                // example, level 2 gives 23 and 180.
                newItem.specialStats.Add("increasedBurnDuration", -40);
                newItem.specialStats.Add("lvlUpINT", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Tesla Coil":
                newItem.description = "NORMAL chanceToShockMeleeAttacker teslaCoil";
                newItem.specialStats.Add("chanceToShockMeleeAttacker", 13 + 2 * level);
                newItem.specialStats.Add("teslaCoil", 8 + 2 * level);
                newItem.specialStats.Add("lvlUpDEX", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            // Besides its stats, this case replaces the template's stats with all five main stats
            // at 0.
            case "Arkenstone":
                newItem.description = "UNIQUE chanceToDisintegrate";
                newItem.specialStats.Add("chanceToDisintegrate", 20 + 5 * level);

                newItem.specialStats.Add("battleUses", 0);

                newItem.stats.Clear();
                newItem.stats.Add(MainStat.Stamina, 0);
                newItem.stats.Add(MainStat.Wisdom, 0);
                newItem.stats.Add(MainStat.Strength, 0);
                newItem.stats.Add(MainStat.Intelligence, 0);
                newItem.stats.Add(MainStat.Dexterity, 0);
                break;
            case "Mythril Motherlode":
                newItem.description = "NORMAL mythrilAmount";
                newItem.specialStats.Add("mythrilAmount", 100);
                newItem.specialStats.Add("battleUses", 0);
                // The rarity is overwritten after level was computed from the caller's rarity. The
                // amount is a fixed 100 either way, so this item always ends up legendary with the
                // same stats.
                newItem.rarity = "legendary";
                break;
            case "Mythril Lode":
                newItem.description = "NORMAL mythrilAmount";
                newItem.specialStats.Add("mythrilAmount", 10);
                newItem.specialStats.Add("battleUses", 0);
                // Fixed amount of 10 and forced rarity "rare", whatever rarity was passed in.
                newItem.rarity = "rare";
                break;
            case "Black Lotus Ring":
                newItem.description = "UNIQUE poisonBurst";
                newItem.specialStats.Add("poisonBurst", 60 + 10 * level);
                newItem.specialStats.Add("lvlUpDEX", 1);
                newItem.specialStats.Add("lvlUpWIS", 1);
                newItem.specialStats.Add("battleUses", 0);
                // statModifiers is replaced by essence, battleEssence and damageIncrease, all
                // starting at 0.
                newItem.statModifiers.Clear();
                newItem.statModifiers.Add("essence", 0);
                newItem.statModifiers.Add("battleEssence", 0);
                newItem.statModifiers.Add("damageIncrease", 0);
                break;
            case "Spider Idol (Lower Half)":
                newItem.description = "UNIQUE chanceToWeb";
                newItem.specialStats.Add("chanceToWeb", 3 + 2 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("lvlUpWIS", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Spider Idol (Upper Half)":
                newItem.description = "UNIQUE chanceToPoison webDamage";
                newItem.specialStats.Add("chanceToPoison", 6 + 4 * level);
                newItem.specialStats.Add("webDamage", 24 + 6 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("lvlUpDEX", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Thorn Armor":
                newItem.description = "NORMAL maxHpIncrease thornDamage chanceToBleedOnReflect";
                newItem.specialStats.Add("maxHpIncrease", 8 + 2 * level);
                newItem.specialStats.Add("thornDamage", 4 + level);
                // The bleed-on-reflect chance stays at 10 for every rarity, while maxHpIncrease
                // and thornDamage scale.
                newItem.specialStats.Add("chanceToBleedOnReflect", 10);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Blueberries":
                newItem.description = "UNIQUE blueberryAmount";
                newItem.specialStats.Add("blueberryAmount", 2 + level);
                newItem.specialStats.Add("lvlUpINT", 1);
                // battleUses equals blueberryAmount here, both 2 + level (for example, 3 at level
                // 1). Runner Beans and Marching Rations follow the same pattern, while Ham Hock
                // uses a fixed 3.
                newItem.specialStats.Add("battleUses", 2 + level);
                break;
            case "Ham Hock":
                newItem.description = "UNIQUE hamHockAmount";
                newItem.specialStats.Add("hamHockAmount", 2 + level);
                newItem.specialStats.Add("lvlUpSTR", 1);
                newItem.specialStats.Add("battleUses", 3);
                break;
            case "Gauntlet of Swiftness":
                newItem.description = "UNIQUE rangeIncrease";
                newItem.specialStats.Add("rangeIncrease", 10 + 5 * level);
                newItem.specialStats.Add("lvlUpDEX", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
            case "Runner Beans":
                newItem.description = "UNIQUE runnerBeanAmount";
                newItem.specialStats.Add("runnerBeanAmount", 2 + level);
                newItem.specialStats.Add("lvlUpDEX", 1);
                newItem.specialStats.Add("battleUses", 2 + level);
                break;
            case "Marching Rations":
                newItem.description = "UNIQUE rationAmount";
                newItem.specialStats.Add("rationAmount", 2 + level);
                newItem.specialStats.Add("lvlUpSTR", 1);
                newItem.specialStats.Add("battleUses", 2 + level);
                break;
            case "Oaken Log":
                newItem.description = "UNIQUE oakenLog";
                newItem.specialStats.Add("oakenLog", 20 + 5 * level);
                newItem.specialStats.Add("lvlUpSTA", 1);
                newItem.specialStats.Add("battleUses", 0);
                break;
        }

        // Runs last, after rarity, description, specialStats and any statModifiers or stats
        // changes are in place.
        newItem.InitChecksum();
        return newItem;
    }

    /// <summary>
    /// Fills the template lists from Awake, replacing both lists with new ones on each call. Each
    /// entry gives id, image key, title, type and cost in that order. Entry order does not affect
    /// lookups, which go by title, so id 1012 sitting near the end changes nothing. The type
    /// "Artifact" is what CheckArtifactBiome requires.
    /// </summary>
    private void BuildDatabase() {
        artifacts = new List<Item>{
            //              id,     image,              title,                          type,       cost
            new Item(1000,  "ore_gold",         "Gold Ore",                     "Artifact", 3000),
            new Item(1001,  "ore_tungsten",     "Tungsten Ore",                 "Artifact", 4000),
            new Item(1002,  "phoenix_feather",  "Phoenix Feather",              "Artifact", 3500),
            new Item(1003,  "ring_blood",       "Ring of Blood",                "Artifact", 5000),
            new Item(1004,  "ring_razorblade",  "Razorblade Ring",              "Artifact", 3000),
            new Item(1005,  "ring_restoration", "Ring of Restoration",         "Artifact", 4000),
            new Item(1006,  "amulet_warding",   "Amulet of Warding",            "Artifact", 4500),
            new Item(1007,  "ring_thunder",     "Ring of Thunder",              "Artifact", 3000),
            new Item(1008,  "strong_beer",      "Mug of Everlasting Bock",      "Artifact", 6000),
            new Item(1009,  "tome_of_insight",  "Tome of Insight",              "Artifact", 4500),
            new Item(1010,  "cane_of_the_ancient", "Cane of the Ancient",       "Artifact", 8000),
            new Item(1011,  "vial_poison",      "Poison Vial",                  "Artifact", 5000),
            new Item(1013,  "ring_dragon",      "Ashbringer Ring",              "Artifact", 20000),
            new Item(1014,  "amulet_sanctified","Sanctified Amulet",            "Artifact", 3000),
            new Item(1015,  "boots_of_speed",   "Boots of Speed",               "Artifact", 5000),
            new Item(1016,  "figurine_archangel","Archangel Figurine",          "Artifact", 5500),
            new Item(1017,  "orb_of_mana",      "Orb of Mana",                  "Artifact", 8000),
            new Item(1018,  "ring_dragon_ice",  "Frostbringer Ring",            "Artifact", 20000),
            new Item(1019,  "ring_dragon_storm","Stormbringer Ring",            "Artifact", 20000),
            new Item(1020,  "crystal_dark",     "Dark Crystal",                 "Artifact", 6000),
            new Item(1021,  "crystal_holy",     "Holy Crystal",                 "Artifact", 6000),
            new Item(1022,  "brooch_scarab",    "Scarab Brooch",                "Artifact", 5000),
            new Item(1023,  "dice_of_fate",     "Dice of Fate",                 "Artifact", 7500),
            new Item(1024,  "heart_of_iron",    "Heart of Iron",                "Artifact", 3500),
            new Item(1025,  "pickaxe",          "Pickaxe",                      "Artifact", 9000),
            new Item(1026,  "amulet_blood",     "Blood Necklace",               "Artifact", 10000),
            new Item(1027,  "egg_kakapo",       "Kakapo Egg",                   "Artifact", 6000),
            new Item(1028,  "amulet_cursed",    "Cursed Amulet",                "Artifact", 9000),
            new Item(1029,  "dragon_bacon",     "Dragon Bacon",                 "Artifact", 6000),
            new Item(1030,  "mana_manipulator", "Mana Manipulator",             "Artifact", 8000),
            new Item(1031,  "ankh",             "Ankh",                         "Artifact", 3500),
            new Item(1032,  "armor_ice",        "Frost Armor",                  "Artifact", 5000),
            new Item(1033,  "hot_coal",         "Hot Coal",                     "Artifact", 5000),
            new Item(1034,  "tesla_coil",       "Tesla Coil",                   "Artifact", 5000),
            new Item(1035,  "arkenstone",       "Arkenstone",                   "Artifact", 10000000),
            new Item(1036,  "mythril_motherlode","Mythril Motherlode",          "Artifact", 1000000),
            new Item(1037,  "ring_black_lotus", "Black Lotus Ring",             "Artifact", 10000),
            new Item(1038,  "idol_spider_lower","Spider Idol (Lower Half)",     "Artifact", 15000),
            new Item(1039,  "idol_spider_upper","Spider Idol (Upper Half)",     "Artifact", 15000),
            new Item(1040,  "armor_thorns",     "Thorn Armor",                  "Artifact", 9000),
            new Item(1041,  "blueberries",      "Blueberries",                  "Artifact", 3500),
            new Item(1042,  "ham_hock",         "Ham Hock",                     "Artifact", 6500),
            new Item(1043,  "gauntlet_of_swiftness","Gauntlet of Swiftness",    "Artifact", 4000),
            new Item(1044,  "mythril_lode",     "Mythril Lode",                 "Artifact", 100000),
            new Item(1012,  "necklace_trolltooth_str", "Trolltooth Necklace (STR)", "Artifact", 10000),
            new Item(1045,  "necklace_trolltooth_dex", "Trolltooth Necklace (DEX)", "Artifact", 10000),
            new Item(1046,  "necklace_trolltooth_int", "Trolltooth Necklace (INT)", "Artifact", 10000),
            new Item(1047,  "necklace_trolltooth_wis", "Trolltooth Necklace (WIS)", "Artifact", 10000),
            new Item(1048,  "runner_beans",     "Runner Beans",                 "Artifact",    3500),
            new Item(1049,  "marching_rations",  "Marching Rations",             "Artifact", 7000), // not in game yet!
            new Item(1050,  "oaken_log",        "Oaken Log",                    "Artifact", 5500),
        };

        // Consumables use the same column layout with type "Consumable". GetConsumable finds them
        // by the title column, so callers must pass the title, not the image key.
        consumables = new List<Item>{
            //              id,             image,                  title,                          type, cost
            new Item(2000,  "potion_of_regret",      "Potion of Rebirth",              "Consumable", 20000),
            new Item(2001,  "potion_of_traits",      "Potion of Traits",               "Consumable", 10000),
            new Item(2002,  "potion_of_growth",      "Potion of Growth",               "Consumable", 50000),
            new Item(2003,  "potion_of_xp",          "Potion of Experience",           "Consumable", 10000),
        };
    }
} // end of class ArtifactDatabase
