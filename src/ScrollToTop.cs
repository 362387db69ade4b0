/*
 * Keeps a ScrollRect showing the top of its content on start and on every enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollToTop : MonoBehaviour
{
    private ScrollRect scrollRect;

    void Start()
    {
        scrollRect = GetComponent<ScrollRect>();

        ScrollToTopOfContent();
    }

    public void ScrollToTopOfContent()
    {
        if (scrollRect != null)
        {
            scrollRect.verticalNormalizedPosition = 1f;
        }
    }

    void OnEnable()
    {
        StartCoroutine(ScrollToTopAfterLayoutRebuild());
    }

    public System.Collections.IEnumerator ScrollToTopAfterLayoutRebuild()
    {
        // Waiting two frames lets the layout settle first, and on the first enable it also gives
        // Start time to cache the ScrollRect.
        yield return null;
        yield return null;
        ScrollToTopOfContent();
    }
}
