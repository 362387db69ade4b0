/*
 * Once at wake-up, sets this object's CanvasScaler to match height for screen ratios of 1.7 and
 * above, and to match width for every narrower ratio.
 */
using UnityEngine;

public class CanvasResolution : MonoBehaviour
{
	private void Awake()
	{
		float aspect = (float)Screen.width / (float)Screen.height;
		// For example, 1920x1080 (1.778) gives 1, which matches height. 1280x800 (1.6) falls into
		// a later band and gives 0, which matches width.
		if (aspect >= 1.7)
		{
			GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 1;
		}
		else if (aspect > 1.625)
		{
			GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 0;
		}
		else if (aspect > 1.575)
		{
			GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 0;
		}
		else if (aspect > 1.475)
		{
			GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 0;
		}
		else // Anything below
		{
			GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 0;
		}
	}
}
