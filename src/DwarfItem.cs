/*
 * Draws one dwarf on the results screen from layered child images and adds a level-up effect, an
 * MVP medal and up to two artifact icons taken from its battleStats. Awake collects the child
 * images and blanks them through UpdateDwarf(null). Callers then assign battleStats and call
 * UpdateDwarf with a dwarf, which tints and fills each image slot by name. When stats are present,
 * UpdateDwarf also runs CheckArtifactUsage and CheckExtraEffects. Hovering shows a stats tooltip
 * built from this item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Common.UI;
using System.Collections.Generic;

public class DwarfItem : RewiredSelectable
{

    public Dwarf dwarf;
    public Image artifactImage1;
    public Image artifactImage2;
    public Image mvpMedalImage;
    public Sprite medalBronzeSprite;
    public Sprite medalSilverSprite;
    public Sprite medalGoldSprite;
    public int id;
    public GameObject levelUpEffect;
    private Image[] spriteImages;
    public Color renderColor;
    /// <summary>
    /// Per-dwarf battle results keyed by stat or artifact name; they must be assigned before
    /// UpdateDwarf for medals and artifact icons to appear.
    /// </summary>
    public Dictionary<string, double> battleStats;
    public Dictionary<string, string> battleDeath;
    private TooltipStats tooltip;
    private DwarfItemBodyAnimation _dwarfItemBodyAnimation;
    [SerializeField] private Selectable _selectOnButtonPressed;
    protected override void Awake(){

        if(!Application.isPlaying) {
            return;
        }
        tooltip = FindableManager.Singleton.GetFindable<TooltipStats>();
        // Holds every Image under this object, so UpdateDwarf also touches images that are not
        // body slots, such as those named RecruitCost.
        spriteImages = this.GetComponentsInChildren<Image>();
        _dwarfItemBodyAnimation = GetComponentInChildren<DwarfItemBodyAnimation>();
        renderColor = Color.white;
        levelUpEffect.SetActive(false);
        // Every image starts transparent until a dwarf is assigned.
        UpdateDwarf(null);
    }

    public void UpdateDwarf(Dwarf dwarf) {
        this.dwarf = dwarf;
        foreach (Image spriteImage in spriteImages) {
            if(this.dwarf == null) {
                spriteImage.color = Color.clear;
            }
            else {
                if(this.dwarf.hasFallen) {
                    this.renderColor = Color.red;
                    _dwarfItemBodyAnimation.SetBreathing(false);
                }
                // Checked after hasFallen, so a dwarf that fell and was revived renders green.
                if(this.dwarf.wasRevived) {
                    this.renderColor = Color.green;
                }
                // Slots match by substring of the image name, so a WeaponOffhand image also
                // matches Offhand. The WeaponOffhand call runs later and overwrites it, and
                // Mainhand with WeaponMainhand works the same way.
                CheckSprite(spriteImage,"Offhand");
                CheckSprite(spriteImage, "WeaponOffhand");
                CheckSprite(spriteImage, "Body");
                CheckSprite(spriteImage, "Face");
                CheckSprite(spriteImage, "Hair");
                CheckSprite(spriteImage, "Helmet");
                CheckSprite(spriteImage, "Mainhand");
                CheckSprite(spriteImage, "WeaponMainhand");
                CheckSprite(spriteImage, "Shoulders");
                CheckSprite(spriteImage, "Shield");
            }
        }

        if(dwarf != null) {
            _dwarfItemBodyAnimation.UpdateDwarfBody(dwarf);
            // Stats are optional; without them only the body is drawn.
            if(battleStats != null) {
                CheckArtifactUsage();
                CheckExtraEffects();
            }
        }
    }

    private void CheckExtraEffects() {
        // The indexer throws KeyNotFoundException unless battleStats has levelUps and kills
        // entries.
        if(battleStats["levelUps"] > 0) {
            levelUpEffect.SetActive(true);
        }

        // Gold is tested before silver and bronze, so a dwarf listed in several tiers gets the
        // highest one, and no medal appears without at least one kill.
        if(MainManager.Instance.GetGoldKillsDwarfIDs().Contains(dwarf.id) && battleStats["kills"] > 0) {
            mvpMedalImage.sprite = medalGoldSprite;
            mvpMedalImage.gameObject.SetActive(true);
        }
        else if(MainManager.Instance.GetSilverKillsDwarfIDs().Contains(dwarf.id) && battleStats["kills"] > 0) {
            mvpMedalImage.sprite = medalSilverSprite;
            mvpMedalImage.gameObject.SetActive(true);
        }
        else if(MainManager.Instance.GetBronzeKillsDwarfIDs().Contains(dwarf.id) && battleStats["kills"] > 0) {
            mvpMedalImage.sprite = medalBronzeSprite;
            mvpMedalImage.gameObject.SetActive(true);
        }

        
    }

    private void CheckArtifactUsage() {
        List<Sprite> usedArtifacts = new();
        // The Phoenix Feather is checked before the zero-experience return, so it is the only
        // artifact that can show when the battle gave no experience.
        if(battleStats.ContainsKey("Phoenix Feather")) {
            usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/phoenix_feather"));
        }
        if(MainManager.Instance.totalBattleStats["exp"] == 0) {
            if(usedArtifacts.Count > 0) {
                artifactImage1.gameObject.SetActive(true);
                artifactImage1.sprite = usedArtifacts[0];
            }
            return;
        }

        if(battleStats.ContainsKey("Black Lotus Ring")) {
            usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/ring_black_lotus"));
        }
        // Apart from the two artifacts above, artifacts are listed only outside Endless battles or
        // when the endless run raised the level.
        if(MainManager.Instance.battleType != MainManager.BattleType.Endless || MainManager.Instance.levelIncreaseFromEndless > 0) {
            if(battleStats.ContainsKey("Mug of Everlasting Bock")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/strong_beer"));
            }
            if(battleStats.ContainsKey("Dragon Bacon 1") || battleStats.ContainsKey("Dragon Bacon 2")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/dragon_bacon"));
            }
            if(battleStats.ContainsKey("Ashbringer Ring")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/ring_dragon"));
            }
            if(battleStats.ContainsKey("Frostbringer Ring")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/ring_dragon_ice"));
            }
            if(battleStats.ContainsKey("Stormbringer Ring")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/ring_dragon_storm"));
            }
            if(battleStats.ContainsKey("Arkenstone")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/arkenstone"));
            }
            if(battleStats.ContainsKey("Amulet of Warding Burning") || battleStats.ContainsKey("Amulet of Warding Shocked") || battleStats.ContainsKey("Amulet of Warding Frozen")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/amulet_warding"));
            }
            if(battleStats.ContainsKey("Blood Necklace")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/amulet_blood"));
            }
            if(battleStats.ContainsKey("Kakapo Egg")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/egg_kakapo"));
            }
            if(battleStats.ContainsKey("Blueberries 6")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/blueberries"));
            }
            if(battleStats.ContainsKey("Runner Beans 6")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/runner_beans"));
            }
            if(battleStats.ContainsKey("Marching Rations 6")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/marching_rations"));
            }
            if(battleStats.ContainsKey("Ham Hock 3")) {
                usedArtifacts.Add(Resources.Load<Sprite>("Sprites/Items/ham_hock"));
            }
        }

        // Only the first two entries are shown, in the order of the checks above; for example, the
        // feather, Arkenstone and Blood Necklace show the feather and the Arkenstone.
        if(usedArtifacts.Count > 0) {
            artifactImage1.gameObject.SetActive(true);
            artifactImage1.sprite = usedArtifacts[0];
        }
        if(usedArtifacts.Count > 1) {
            artifactImage2.gameObject.SetActive(true);
            artifactImage2.sprite = usedArtifacts[1];
        }
    }

    private void CheckSprite(Image spriteImage, string name){
        // Object.ToString returns the object's name followed by its type, so this matches on the
        // GameObject name.
        if(spriteImage.ToString().Contains(name)) {
            // Uses Unity's implicit bool on the sprite: if the dwarf has no sprite for this slot,
            // the image is made transparent.
            if(dwarf.GetSpriteFromName(name)) {
                spriteImage.color = renderColor;
                spriteImage.sprite = dwarf.GetSpriteFromName(name);
            }
            else {
                spriteImage.color = Color.clear;
            }
        }
        else if(spriteImage.ToString().Contains("RecruitCost")) {
            spriteImage.color = Color.white;
        }
    }

    public override void OnPointerEnter(PointerEventData eventData){
        tooltip.GenerateDwarfTooltip(this);
    }
    public override void OnPointerExit(PointerEventData eventData){
        tooltip.gameObject.SetActive(false);
    }
    public override void SymbolClicked()
    {
        // Turns on StatBar navigation and moves selection to the configured control, if one is
        // set.
        StatBar.BarNavigationEnabled = true;
        if(_selectOnButtonPressed != null) {
            _selectOnButtonPressed.Select();
        }
    }   
}   
