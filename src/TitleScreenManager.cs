/*
 * Runs the scene's pointer input and session counters, and keeps the first instance in a static
 * field. Start applies the saved volumes, resets the clan, starts the menu theme, writes the
 * version label and hides both counters. Each frame, a mouse click or touch press becomes a 2D
 * raycast that makes a hit dwarf jump or opens a hit gem chest. A one-minute check grants an
 * achievement if no dwarf was sent. AddGemsCollected and AddDwarfSentToWar update the totals and
 * labels, and SaveAndResetCollectedGems moves the gem total into the save.
 */
using OPS.AntiCheat;
using Platforms.Ui;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

public class TitleScreenManager : MonoBehaviour
{
    public static TitleScreenManager Instance;
    public TMP_Text versionNumText;
    
    public TMP_Text gemCounterText;
    private int _totalGemsCollected = 0;
    public TMP_Text dwarfCounterText;
    private int _dwarvesSentToWar = 0;
    
    public Camera mainCamera;
    
    void Awake()
    {
        // A later duplicate destroys its whole GameObject and leaves the first instance in place.
        if (Instance != null)
        {
           Destroy(gameObject);
           return;
        }
        
        Instance = this;
    }
    
    void Start()
    {
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        SoundManager.Instance.SetSoundVolume(SaveDataManager.Instance.playerSettings.volumeSound);
        SoundManager.Instance.SetMusicVolume(SaveDataManager.Instance.playerSettings.volumeMusic);

        MainManager.Instance.ResetClan(true);
        
        SoundManager.Instance.PlayMenuTheme();

        versionNumText.text = "";
        if (MainManager.IS_PLAYTEST)
        {
            versionNumText.text += "PLAYTEST ";
        }

        versionNumText.text += SaveDataManager.versionString;

        gemCounterText.gameObject.SetActive(false);
        dwarfCounterText.gameObject.SetActive(false);

        // Start time for the one-minute check in Update.
        _titleTimer = Time.time;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Input is ignored while more than one scene is loaded, and this early return also
            // skips the touch and timer checks for that frame.
            if (SceneManager.sceneCount > 1)
            {
                return;
            }
            DetectClick(Input.mousePosition);
        }

        if (TouchController.Instance != null)
        {
            if (TouchController.Instance.PressDown)
            {
                if (SceneManager.sceneCount > 1)
                {
                    return;
                }
                DetectClick(TouchController.Instance.ScreenPosition);
            }
        }

        // The flag latches after 60 s, so the achievement is tried only at that moment, and
        // dwarves sent later do not matter.
        if (!_oneMinutePassed)
        {
            if (Time.time - _titleTimer > 60.0f)
            {
                _oneMinutePassed = true;
                if (_dwarvesSentToWar == 0)
                {
                    MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_PACIFIST);
                }
            }
        }
    }

    private float _titleTimer = 0.0f;
    private bool _oneMinutePassed = false;

    private void DetectClick(Vector3 screenPosition)
    {
        var worldPoint = mainCamera.ScreenToWorldPoint(screenPosition);
        // A zero-direction raycast returns the collider under the point.
        var raycast = Physics2D.Raycast(new UnityEngine.Vector2(worldPoint.x, worldPoint.y), UnityEngine.Vector2.zero);
        
        // Both components are looked up on the same hit collider, so one object can both jump and
        // open.
        if (raycast.collider != null)
        {
            var dwarf = raycast.collider.gameObject.GetComponent<DwarfControllerTitle>();
            if (dwarf != null)
            {
                dwarf.Jump();
            }

            var gemChest = raycast.collider.gameObject.GetComponent<IdleGemChest>();
            if (gemChest != null)
            {
                gemChest.OpenChest();
            }
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void SaveAndResetCollectedGems()
    {
        // Nothing is granted or shown while the total is zero.
        if (_totalGemsCollected == 0)
        {
            return;
        }
        
        SaveDataManager.Instance.GrantGems(_totalGemsCollected);
        _totalGemsCollected = 0;
        // Refreshes the label to show 0.
        this.AddGemsCollected(0);
    }

    public void AddGemsCollected(int amount)
    {
        gemCounterText.gameObject.SetActive(true);
        _totalGemsCollected += amount;
        gemCounterText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "GEMS_COLLECTED_INFO") 
                              + " <color=white>" + _totalGemsCollected.ToString() + "</color>";

        // Fires on every call once the total is 101 or more.
        if (_totalGemsCollected > 100)
        {
            MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_TREASURE_HUNTER);
        }
    }

    public void AddDwarfSentToWar()
    {
        dwarfCounterText.gameObject.SetActive(true);
        
        _dwarvesSentToWar++;
        // The label shows the localized text followed by the running count.
        dwarfCounterText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "DWARVES_SENT_INFO") 
                              + " <color=white>" + _dwarvesSentToWar.ToString() + "</color>";
    }
}
