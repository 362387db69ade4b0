/*
 * Runs the event scene's interface: it shows one of three card decks (battles, items, recruits)
 * chosen by the current navigation, hides tooltips when switching, and writes the shop tier,
 * inventory, dwarf, battle and artifact pick texts. Awake resets artifact choices and picks, Start
 * hooks scene unloads and navigation changes and shows the bookmarked deck, and OnDestroy unhooks
 * the static events. A deck switch passes through CardDeckClicked's guards, SetCardDeck's
 * animation choice and UpdateCardDecks, then UpdateUI, which raises OnUpdateUi for other
 * listeners. Update polls the inventory count and refreshes the texts when it changes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using NavigationLayer = Platforms.Ui.NavigationLayer;

public class UIManagerEventScene : MonoBehaviour
{
	public TMP_Text inventoryText;

	public TMP_Text dwarfText;

	public TMP_Text battlesText;

	public TMP_Text artifactPicksLeftText;

	public NavigationPanel navigationPanel;

	public GameObject[] iconsItemDeck;

	public GameObject[] iconsRecruitDeck;

	public GameObject shopPopout;

	public CardDeck cardDeckBattles;

	public CardDeck cardDeckItems;

	public CardDeck cardDeckRecruits;

	public RerollButton rerollButton;

	public TooltipInfoForge tooltipInfoForge;

	public GameObject tooltipItem;

	public GameObject tooltipDwarf;

	public GameObject tooltipEnemy;

	public GameObject tooltipInfo;

	public GameObject tooltipShopInfo;

	public ShopButton shopButton;

	public IconBookmark iconBookmark;

	private NavigationOption _currentNavigation;

	/// <summary>
	/// Animation passed to every deck's Disable and Enable calls; CheckCardAnimation sets it before
	/// each switch.
	/// </summary>
	private CardAnimation _cardAnimation = CardAnimation.None;

	/// <summary>
	/// Last seen inventory count, compared each frame in Update.
	/// </summary>
	private int _inventoryAmount;

    [SerializeField]
    private CanvasGroup _canvasGroup;

	public static event Action OnUpdateUi;

	private void Awake()
	{
		ArtifactDatabase.Instance.ResetArtifactChoiceList();
		MainManager.Instance.ResetRemainingArtifactPicks();
		_inventoryAmount = MainManager.Instance.playerItems.Count;
		NavigationLayer.OnCurrentLayerChanged += OnLayerChanged;
	}

	private void Start()
	{
		SceneManager.sceneUnloaded += OnSceneUnloaded;
		navigationPanel.onNavigationChanged += CheckCardDecks;
		SetCardDeck(MainManager.Instance.GetBookmark());
		MainManager.Instance.ResetLastBattleStats();
	}

	private void OnDestroy()
	{
        NavigationLayer.OnCurrentLayerChanged -= OnLayerChanged;
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
	}

    private void OnLayerChanged()
    {
        // The canvas accepts input only while SceneControlManager reports EventScene as the
        // current scene.
        _canvasGroup.interactable = SceneControlManager.Instance.GetCurrentScene() == "EventScene";
    }

    private void OnSceneUnloaded(Scene current)
	{
        // When the unloaded scene has the same build index as the active scene, this handler
        // unhooks itself and stops.
        if (SceneManager.GetActiveScene().buildIndex == current.buildIndex)
        {
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
            return;
        }

        // Otherwise, if the event scene is current again, the deck, navigation visuals and texts
        // are synced to the current navigation.
        if (SceneControlManager.Instance.GetCurrentScene() == "EventScene") {
            CardDeckClicked(SceneControlManager.Instance.GetCurrentNavigation());
            navigationPanel.UpdateNavigationVisuals();
            UpdateUI(false);
        }
	}

	public void CheckCardDecks(object sender, EventArgs e)
	{
		NavigationOption currentNavigation = SceneControlManager.Instance.GetCurrentNavigation();
		// Only the three card navigations switch decks; any other option is ignored here.
		if (currentNavigation == NavigationOption.BattleCards || currentNavigation == NavigationOption.ItemCards || currentNavigation == NavigationOption.RecruitCards)
		{
			CardDeckClicked(currentNavigation);
		}
	}

	public bool CardDeckClicked(NavigationOption navigationOption)
	{
		// Each guard returns false without changing anything: no card can be picked, the option is
		// already shown, or any deck is not ready.
		if (!rerollButton.CanPickCard())
		{
			return false;
		}
		if (_currentNavigation == navigationOption)
		{
			return false;
		}
		if (!cardDeckBattles.IsReady() || !cardDeckItems.IsReady() || !cardDeckRecruits.IsReady())
		{
			return false;
		}
		DisableAllTooltips();
		SetCardDeck(navigationOption);
		return true;
	}

	private void SetCardDeck(NavigationOption navigationOption)
	{
		// The animation compares SceneControlManager's previous navigation with the new option,
		// not _currentNavigation with it.
		_cardAnimation = CheckCardAnimation(SceneControlManager.Instance.GetPreviousNavigation(), navigationOption);
		_currentNavigation = navigationOption;
		UpdateCardDecks();
		UpdateUI();
		iconBookmark.CheckBookmark();
	}

	private CardAnimation CheckCardAnimation(NavigationOption fromNavigation, NavigationOption toNavigation)
	{
		// The animation is None when the setting is off, either side is Invalid, or the navigation
		// does not change; otherwise it is MoveUp, for example from BattleCards to ItemCards.
		if (SaveDataManager.Instance.playerSettings.cardFlipAnimation == "off")
		{
			return CardAnimation.None;
		}
		if (fromNavigation == NavigationOption.Invalid || toNavigation == NavigationOption.Invalid)
		{
			return CardAnimation.None;
		}
		if (fromNavigation == toNavigation)
		{
			return CardAnimation.None;
		}
		return CardAnimation.MoveUp;
	}

	public void DisableAllTooltips()
	{
		tooltipItem.SetActive(value: false);
		tooltipDwarf.SetActive(value: false);
		tooltipEnemy.SetActive(value: false);
		tooltipInfo.SetActive(value: false);
		tooltipShopInfo.SetActive(value: false);
	}

	private void UpdateCardDecks()
	{
		// All decks, icon groups and the shop popout are hidden first, and then the switch
		// re-enables only the deck of SceneControlManager's current navigation, which is read
		// there and not taken from _currentNavigation.
		cardDeckBattles.DisableDeck(_cardAnimation);
		cardDeckItems.DisableDeck(_cardAnimation);
		cardDeckRecruits.DisableDeck(_cardAnimation);
		SetGameObjectsActive(active: false, iconsItemDeck);
		SetGameObjectsActive(active: false, iconsRecruitDeck);
		shopPopout.SetActive(value: false);
		switch (SceneControlManager.Instance.GetCurrentNavigation())
		{
		case NavigationOption.BattleCards:
			cardDeckBattles.EnableDeck(_cardAnimation);
			break;
		case NavigationOption.ItemCards:
			cardDeckItems.EnableDeck(_cardAnimation);
			SetGameObjectsActive(active: true, iconsItemDeck);
			shopButton.CheckShopButtonUnlocked();
			break;
		case NavigationOption.RecruitCards:
			cardDeckRecruits.EnableDeck(_cardAnimation);
			SetGameObjectsActive(active: true, iconsRecruitDeck);
			break;
		// An unexpected option logs an error and returns before reroll costs are updated, which
		// leaves every deck hidden.
		default:
			Debug.LogError("Invalid Navigation Option: " + SceneControlManager.Instance.GetCurrentNavigation());
			return;
		}
		rerollButton.UpdateRerollCosts();
	}

	private void SetGameObjectsActive(bool active, GameObject[] icons)
	{
		foreach (GameObject icon in icons)
		{
			icon.SetActive(active);
		}
	}

	public void UpdateUI(bool checkSelectionEvents = false)
	{
		// With checkSelectionEvents set, when the active deck is not a selection event, the item
		// and recruit navigation symbols are asked to deactivate their selection events.
		if (checkSelectionEvents && !rerollButton.GetActiveCardDeck().IsSelectionEvent())
		{
			navigationPanel.GetNavigationSymbol(NavigationOption.ItemCards).CheckDeactivateSelectionEvents();
			navigationPanel.GetNavigationSymbol(NavigationOption.RecruitCards).CheckDeactivateSelectionEvents();
		}
		inventoryText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "shop tier") + ": <color=#40c4ffff>" + MainManager.Instance.shopTier.ToString() + "</color>\n";
		// The inventory count turns red at 22 or more out of 22.
		if (MainManager.Instance.playerItems.Count >= 22)
		{
			inventoryText.text = inventoryText.text + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "inventory") + ": <color=red>" + MainManager.Instance.playerItems.Count.ToString() + "</color>/22";
		}
		else
		{
			inventoryText.text = inventoryText.text + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "inventory") + ": <color=#40c4ffff>" + MainManager.Instance.playerItems.Count.ToString() + "</color>/22";
		}
		// The dwarf count is shown without colour only at exactly 10.
		if (MainManager.Instance.playerDwarfs.Count == 10)
		{
			dwarfText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "dwarves") + ": " + MainManager.Instance.playerDwarfs.Count.ToString() + "/10";
		}
		else
		{
			dwarfText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "dwarves") + ": <color=#40c4ffff>" + MainManager.Instance.playerDwarfs.Count.ToString() + "</color>/10";
		}
		// Battles won is the level minus one, clamped at zero, so level 1 or 0 shows 0.
		int battlesWon = MainManager.Instance.level - 1;
		if (battlesWon < 0)
		{
			battlesWon = 0;
		}
		battlesText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "battles won") + ": " + battlesWon.ToString();
		// The text shows remaining picks plus one, and only when that value exceeds 1: 0 remaining
		// hides the text, and 2 remaining shows 3.
		int artifactPicksShown = MainManager.Instance.GetRemainingArtifactPicks() + 1;
		if (artifactPicksShown > 1)
		{
			artifactPicksLeftText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "ARTIFACT_PICKS_LEFT") + ": <color=black>" + artifactPicksShown.ToString() + "</color>";
		}
		else
		{
			artifactPicksLeftText.text = "";
		}
		UIManagerEventScene.OnUpdateUi?.Invoke();
	}

	private void Update()
	{
		// Polling here catches inventory changes made anywhere, with no callback needed.
		if (_inventoryAmount != MainManager.Instance.playerItems.Count)
		{
			_inventoryAmount = MainManager.Instance.playerItems.Count;
			UpdateUI();
		}
	}

	public enum CardAnimation
	{
		None,
		MoveUp,
		MoveDown
	}
} // End of class UIManagerEventScene
