/*
 * Shows one indicator for each profession present among the player's dwarfs, with its symbol and a
 * count such as x3. Start builds the indicators. Afterwards, any key press, held mouse button or
 * touch starts a coroutine that rebuilds them 0.1 seconds later. The _isCoroutineRunning flag
 * keeps at most one rebuild pending. Professions with a zero count get no indicator.
 */
using OPS.AntiCheat;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClassIndicatorGroup : MonoBehaviour
{
    public GameObject classIndicatorPrefab;
    /// <summary>
    /// Indicator instances owned by this group, destroyed and recreated on every rebuild.
    /// </summary>
    private List<GameObject> _classIndicators = new List<GameObject>();

    private TooltipInfoFormation _tooltip;
    private Dictionary<Profession, string> _classSymbols;
    private bool _isCoroutineRunning;

    private void Awake()
    {
        _classSymbols = DwarfDatabase.ProfessionSymbols;
        _tooltip = PersistentSingleton<FindableManager>.Exists ? PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipInfoFormation>() : GameObject.Find("TooltipInfoFormation").GetComponent<TooltipInfoFormation>();
    }

    void Start()
    {
        UpdateSymbols();
    }

    private void UpdateSymbols()
    {
        List<Dwarf> playerDwarfs = MainManager.Instance.playerDwarfs;

        // destroy indicators first
        foreach (GameObject indicatorGo in _classIndicators)
        {
            Destroy(indicatorGo);
        }
        _classIndicators.Clear();

        // Indicator order follows DwarfDatabase.ProfessionAttributes; its stat lists are not used
        // here.
        foreach (KeyValuePair<Profession, List<MainStat>> kvp in DwarfDatabase.ProfessionAttributes)
        {
            int professionAmount = ClanHelpers.CountProfession(playerDwarfs, kvp.Key);

            if (professionAmount != 0)
            {
                GameObject classIndicotorGameobject = Instantiate(classIndicatorPrefab);
                _classIndicators.Add(classIndicotorGameobject);
                classIndicotorGameobject.transform.SetParent(this.transform);
                classIndicotorGameobject.transform.localScale = new Vector3(1, 1, 1);
                ClassIndicatorScript classIndicator = classIndicotorGameobject.GetComponentInChildren<ClassIndicatorScript>();
                // The sprite path is Sprites/Skills/ plus the profession's symbol name; a
                // profession missing from ProfessionSymbols makes the indexer throw.
                classIndicator.symbol.sprite = Resources.Load<Sprite>("Sprites/Skills/" + _classSymbols[kvp.Key]);
                // For example, three dwarfs of one profession show as x3.
                classIndicator.amountText.text = "x" + professionAmount.ToString();
                classIndicator.profession = kvp.Key;
                classIndicator.tooltip = _tooltip;
            }
        }
    }

    private void Update()
    {
        if (!_isCoroutineRunning && IsUserInputDetected())
        {
            StartCoroutine(UpdateSymbolsDelayed());
        }
    }

    private IEnumerator UpdateSymbolsDelayed()
    {
        _isCoroutineRunning = true;

        // WaitForSeconds uses scaled time, so while timeScale is 0 the rebuild waits until time
        // resumes.
        yield return new WaitForSeconds(0.1f);
        UpdateSymbols();

        _isCoroutineRunning = false;
    }

    /// <summary>
    /// A coroutine stopped by deactivation never reaches its last line, so the flag is cleared here
    /// to keep later refreshes from being blocked.
    /// </summary>
    private void OnDisable()
    {
        _isCoroutineRunning = false;
    }

    private bool IsUserInputDetected()
    {
        if (Input.anyKeyDown)
        {
            return true;
        }

        // Buttons count while held, so holding one triggers a rebuild about every 0.1 s.
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
        {
            return true;
        }

        if (Input.touchCount > 0)
        {
            return true;
        }

        if (IsControllerInputDetected())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false, so it adds no detection beyond the checks above.
    /// </summary>
    private bool IsControllerInputDetected()
    {
        return false;
    }
}
