using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the bonus formations of the player's clan and of the tavern roster (ClanHelpers'
/// formation rules over MainManager.playerDwarfs / tavernDwarfs) and the phalanx speed per position.
/// Formations are computed when first asked for after a change and kept until the next one.
/// </summary>
public class ClanManager : MonoBehaviour
{
    public static ClanManager Instance;

    /// <summary>
    /// Raised once at the end of a frame in which a player slot changed, after both rosters are
    /// settled (a moved dwarf changes one slot, then the lists, then the other slot).
    /// </summary>
    public event EventHandler onPlayerClanChanged;

    /// <summary>
    /// Phalanx speed by dwarf position; a position without a key needs computing.
    /// </summary>
    [HideInInspector] public Dictionary<int, int> phalanxSpeeds = new Dictionary<int, int>();

    private Dictionary<ClanHelpers.Formation, int> _formationsPlayer;
    private Dictionary<ClanHelpers.Formation, int> _formationsTavern;
    private bool _playerClanChangedPending = false;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void LateUpdate()
    {
        if (_playerClanChangedPending)
        {
            _playerClanChangedPending = false;
            onPlayerClanChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public Dictionary<ClanHelpers.Formation, int> GetFormationsPlayer()
    {
        if (_formationsPlayer == null)
        {
            _formationsPlayer = ClanHelpers.CalculateAllFormations(MainManager.Instance.playerDwarfs);
        }
        return _formationsPlayer;
    }

    public Dictionary<ClanHelpers.Formation, int> GetFormationsTavern()
    {
        if (_formationsTavern == null)
        {
            _formationsTavern = ClanHelpers.CalculateAllFormations(MainManager.Instance.tavernDwarfs);
        }
        return _formationsTavern;
    }

    public void RecalculateAllFormations()
    {
        ClearPhalanxSpeeds();
        _formationsPlayer = ClanHelpers.CalculateAllFormations(MainManager.Instance.playerDwarfs);
        _formationsTavern = ClanHelpers.CalculateAllFormations(MainManager.Instance.tavernDwarfs);
    }

    /// <summary>
    /// Drops both rosters' formations; they are worked out again from the dwarves next time.
    /// </summary>
    public void ClearAllFormations()
    {
        _formationsPlayer = null;
        _formationsTavern = null;
    }

    /// <summary>
    /// A dwarf or its items changed in a slot. A move between the party and the tavern changes both
    /// lists, so both rosters' formations and the phalanx speeds are dropped either way.
    /// </summary>
    public void PlayerDwarfChanged(bool isTavernSlot)
    {
        ClearAllFormations();
        ClearPhalanxSpeeds();
        if (!isTavernSlot)
        {
            _playerClanChangedPending = true;
        }
    }

    public bool GetPhalanxSpeedNeedsUpdate(int position)
    {
        return !phalanxSpeeds.ContainsKey(position);
    }

    public void SetPhalanxSpeed(int position, int speed)
    {
        phalanxSpeeds[position] = speed;
    }

    public void ClearPhalanxSpeeds()
    {
        phalanxSpeeds.Clear();
    }
}
