using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows the banked beerExp amount and its tooltip on hover.
/// </summary>
public class BeerExpDisplay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private TMP_Text _beerCounter;

    public TooltipInfo infoTooltip;
    // Start is called before the first frame update
    void Start()
    {
        _beerCounter = GetComponentInChildren<TMP_Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Refreshed every frame; the value is truncated to an int before formatting.
        _beerCounter.text = "x" + UIHelpers.NumberToDisplayString((int)MainManager.Instance.beerExp);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        infoTooltip.ShowBeerExpTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        infoTooltip.gameObject.SetActive(false);
    }
}
