/*
 * Controls whether the dwarves' and the enemies' DPS windows are shown, keeping the choice as two
 * flags. Startup reads both saved "on"/"off" settings. Every change writes both settings back and
 * then activates each window from its flag; a change either cycles through all four states from
 * the input action or flips one flag.
 */
using Platforms.Ui;
using UnityEngine;
using UnityEngine.UI;

public class ToggleDpsVisibility : MonoBehaviour
{
    [System.Serializable]
    [System.Flags]
    private enum DpsVisibleOptions
    {
        None    = 0,
        Dwarves = 1 << 0,
        Enemies = 1 << 1,
        Both    = Dwarves | Enemies,
    }

    [SerializeField]
    private GameObject _dwarvesDpsWindow;
    
    [SerializeField]
    private GameObject _enemyDpsWindow;
    
    [SerializeField]
    private RewiredActionHandler _rewiredActionHandler;
    
    private DpsVisibleOptions _currentOption;
    
    private void Start()
    {
        DetermineStartupOption();

        if (_rewiredActionHandler != null)
        {
            // The listener is removed again in OnDestroy.
            _rewiredActionHandler.OnActionTriggered.AddListener(Toggle);
        }
    }
    
    private void OnDestroy()
    {
        if (_rewiredActionHandler != null)
        {
            _rewiredActionHandler.OnActionTriggered.RemoveListener(Toggle);
        }
    }
    
    public void Toggle()
    {
        GoToNextState();
        SaveSettings();
        UpdateVisuals();
    }

    public void ToggleDwarves()
    {
        // XOR flips only the dwarves bit, so Both becomes Enemies and None becomes Dwarves.
        _currentOption ^= DpsVisibleOptions.Dwarves;
        SaveSettings();
        UpdateVisuals();
    }
	
    public void ToggleEnemies()
    {
        _currentOption ^= DpsVisibleOptions.Enemies;
        SaveSettings();
        UpdateVisuals();
    }

    private void GoToNextState()
    {
        // Cycles None, Dwarves, Enemies, Both and back to None. All four combinations of the two
        // bits are covered.
        switch(_currentOption)
        {
            case DpsVisibleOptions.None:
                _currentOption = DpsVisibleOptions.Dwarves;
                break;
            
            case DpsVisibleOptions.Dwarves:
                _currentOption = DpsVisibleOptions.Enemies;
                break;
            
            case DpsVisibleOptions.Enemies:
                _currentOption = DpsVisibleOptions.Both;
                break;
            
            case DpsVisibleOptions.Both:
                _currentOption = DpsVisibleOptions.None;
                break;
            
            default:
                break;
        }
    }
 
    private void DetermineStartupOption()
    {
        DpsVisibleOptions option = DpsVisibleOptions.None;
        // Any saved value other than exactly "on" counts as hidden.
        bool shouldShowEnemyDps = SaveDataManager.Instance.playerSettings.dpsMeterEnemy == "on";
        bool shouldShowDwarvesDps = SaveDataManager.Instance.playerSettings.dpsMeterDwarves == "on";

        if(shouldShowEnemyDps)
        {
            option |= DpsVisibleOptions.Enemies;
        }

        if(shouldShowDwarvesDps)
        {
            option |= DpsVisibleOptions.Dwarves;
        }
        
        // Windows are synced to the loaded setting right away, without saving.
        _currentOption = option;

        UpdateVisuals();        
    }
    
    private void SaveSettings()
    {
        // Both settings are written on every change, even when only one flag moved.
        bool dwarvesVisible = _currentOption.HasFlag(DpsVisibleOptions.Dwarves);
        bool enemiesVisible = _currentOption.HasFlag(DpsVisibleOptions.Enemies);

        SaveDataManager.Instance.playerSettings.dpsMeterDwarves = dwarvesVisible ? "on" : "off";
        SaveDataManager.Instance.playerSettings.dpsMeterEnemy = enemiesVisible ? "on" : "off";
    }
    
    private void UpdateVisuals()
    {
        bool dwarvesVisible = _currentOption.HasFlag(DpsVisibleOptions.Dwarves);
        bool enemiesVisible = _currentOption.HasFlag(DpsVisibleOptions.Enemies);

        _dwarvesDpsWindow.SetActive(dwarvesVisible);
        _enemyDpsWindow.SetActive(enemiesVisible);
    }
}
