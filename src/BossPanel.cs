/*
 * Shows a card for the raid bosses that the player can scroll through and challenge, with at most
 * one boss object active at a time. Awake loads the biome backgrounds and a private outline
 * material. InitAvailableRaids then builds _availableBosses from the bosses list, using
 * MainManager's available raid number. DisplayBossCard activates the entry at _currentBossIndex,
 * and NextBoss and PrevBoss move that index with wrap-around. A click or symbol press starts a
 * battle only for the boss whose raid matches the available raid, and hovering lifts the card and
 * swaps in the outline material.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;
using Common.UI;
using TMPro;

public class BossPanel : RewiredSelectable, IPointerClickHandler {
    public List<GameObject> bosses;
    public Image cardBorderImage;
    public GameObject buttonObject;
    public GameObject victoryObject;

    private Vector3 _posOrig;
    private RectTransform _rectTransform;
    private Image _imageBG;
    private TooltipEnemy _tooltip;

    private Material _outlineMaterial;
    private Material _origMaterial;

    /// <summary>
    /// Index into _availableBosses, not into bosses; it is reset to 0 whenever that list is
    /// rebuilt.
    /// </summary>
    private int _currentBossIndex = 0;
    private bool _submitDown = false;

    private Dictionary<MainManager.Biome, Sprite> _cardSpritesBackgrounds = new();
    private Color _outlineColor = new Color(0f, 0.5f, 1f);

    private List<GameObject> _availableBosses = new();

    protected override void Awake() {
        if(!Application.isPlaying) {
            return;
        }

        // Rest position of the card; the hover tweens move it relative to this point and back to
        // it.
        _posOrig = this.transform.localPosition;
        _rectTransform = (RectTransform)this.transform;
        _imageBG = GetComponent<Image>();

        _tooltip = FindableManager.Singleton.GetFindable<TooltipEnemy>();

        // Sprites 0 to 4 of this resource map to the five biomes in this order, so the resource
        // must hold at least five sprites or Awake throws.
        Sprite[] allCardBackgroundSprites = Resources.LoadAll<Sprite>("cards/card_backgrounds_260");
        _cardSpritesBackgrounds.Add(MainManager.Biome.Forest, allCardBackgroundSprites[0]);
        _cardSpritesBackgrounds.Add(MainManager.Biome.MountainPass, allCardBackgroundSprites[1]);
        _cardSpritesBackgrounds.Add(MainManager.Biome.Cave, allCardBackgroundSprites[2]);
        _cardSpritesBackgrounds.Add(MainManager.Biome.Ruins, allCardBackgroundSprites[3]);
        _cardSpritesBackgrounds.Add(MainManager.Biome.Glacier, allCardBackgroundSprites[4]);

        _origMaterial = cardBorderImage.material;
        _outlineMaterial = Resources.Load<Material>("OutlineSpriteMaterial");
        // Instantiate gives this panel its own material copy, so the shader values set here and in
        // Update leave the shared asset unchanged.
        _outlineMaterial = Instantiate(_outlineMaterial);
        _outlineMaterial.SetFloat(SpriteOutline.ShaderProperties.Shrink, -1.0f);
        _outlineMaterial.SetVector(SpriteOutline.ShaderProperties.SpriteBounds, SpriteOutlineHelper.GetSpriteBounds(cardBorderImage));

        InitAvailableRaids();

        // A negative available raid hides the panel and its button and shows the victory object
        // instead; IconResetRaid undoes this.
        if(MainManager.Instance.GetAvailableRaid() < 0) {
            buttonObject.SetActive(false);
            victoryObject.SetActive(true);
            this.gameObject.SetActive(false);
        }
    }

    protected override void Update() {
        base.Update();

        if(!Application.isPlaying) {
            return;
        }

        // The card moves during hover tweens, so its world position is pushed to the outline
        // shader every frame.
        _outlineMaterial.SetVector(SpriteOutline.ShaderProperties.WorldPosition, cardBorderImage.rectTransform.position);
    }

    public void InitAvailableRaids() {
        _currentBossIndex = 0;
        _availableBosses.Clear();
        bool alreadyFindAvailableRaid = false;
        // With raid 0 every boss is added; otherwise bosses are added from the matching one
        // onward. Example: raid titles 1, 2, 3 with available raid 2 give a list of 2 and 3. A
        // negative raid matches nothing and leaves the list empty.
        if(MainManager.Instance.GetAvailableRaid() == 0) {
            alreadyFindAvailableRaid = true;
        }
        foreach (GameObject boss in bosses) {
            BossInfo bossInfo = boss.GetComponentInChildren<BossInfo>();
            bossInfo.tooltip = _tooltip;
            if((int)bossInfo.raidTitle == MainManager.Instance.GetAvailableRaid()) {
                _imageBG.sprite = _cardSpritesBackgrounds[bossInfo.bossBiome];
                _outlineMaterial.SetColor("_OutlineColor", Color.white);
                boss.SetActive(true);
                bossInfo.ShowAllInfo();
                alreadyFindAvailableRaid = true;
            }
            else {
                boss.SetActive(false);
            }

            if(alreadyFindAvailableRaid) {
                _availableBosses.Add(boss);
            }
        }
        DisplayBossCard();
    }

    public void OnPointerClick(PointerEventData eventData) {
        // DisplayBossCard keeps only the current entry active, so only the displayed boss reacts
        // to the click.
        foreach(GameObject availableBoss in _availableBosses) {
            if(availableBoss.gameObject.activeInHierarchy == true) {
                BossInfo bossInfo = availableBoss.GetComponentInChildren<BossInfo>();
                int currentRaid = MainManager.Instance.GetAvailableRaid();
                if((int)bossInfo.raidTitle == currentRaid) {
                    availableBoss.GetComponentInChildren<BossInfo>().StartBattle();
                }
                else if(currentRaid == 0) {
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_REACH_50_VICTORIES", this.gameObject);
                }
                else {
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_CHALLENGE_RAID", this.gameObject);                    
                }
            }
        }
    }

    public override void OnPointerEnter(PointerEventData eventData) {
        cardBorderImage.material = _outlineMaterial;
        _rectTransform.DOAnchorPos(new Vector3(_posOrig.x, _posOrig.y + 8f, _posOrig.z), 0.25f).SetEase(Ease.InOutQuint);
    }

    public override void OnPointerExit(PointerEventData eventData) {
        cardBorderImage.material = _origMaterial;
        _rectTransform.DOAnchorPos(_posOrig, 0.25f).SetEase(Ease.InBack);
    }

    /// <summary>
    /// Restores the border material so the card does not return outlined if it was disabled while
    /// hovered.
    /// </summary>
    protected override void OnDisable() {
        base.OnDisable();
        cardBorderImage.material = _origMaterial;
    }

    public void NextBoss() {
        _currentBossIndex += 1;
        // Wraps forward: with three bosses, index 2 becomes 0.
        if(_currentBossIndex >= _availableBosses.Count) {
            _currentBossIndex = 0;
        }
        DisplayBossCard();
    }

    public void PrevBoss() {
        _currentBossIndex -= 1;
        // Wraps backward: with three bosses, index 0 becomes 2.
        if(_currentBossIndex < 0) {
            _currentBossIndex = _availableBosses.Count - 1;
        }
        DisplayBossCard();
    }

    private void DisplayBossCard() {
        for(int i = 0; i < _availableBosses.Count; i++) {
            BossInfo bossInfo = _availableBosses[i].GetComponentInChildren<BossInfo>();
            if(i == _currentBossIndex) {
                _availableBosses[i].SetActive(true);
                _imageBG.sprite = _cardSpritesBackgrounds[bossInfo.bossBiome];
            }
            else {
                _availableBosses[i].SetActive(false);
            }

            // Only the boss whose raid equals the available raid shows full info; every other one
            // is drawn as a shadow, even while displayed.
            if((int)bossInfo.raidTitle == MainManager.Instance.GetAvailableRaid()) {
                bossInfo.ShowAllInfo();
            }
            else {
                bossInfo.ShowShadow();
            }
        }
    }

    public override void SymbolClicked()
    {
        // OnPointerClick ignores its event data, so a symbol press reuses it with null.
        OnPointerClick(null);
    }
}
