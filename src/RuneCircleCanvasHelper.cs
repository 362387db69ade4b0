/*
 * Makes the canvas scale by height on screens at least twice as wide as tall (for example
 * 2400×1080), and by width otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuneCircleCanvasHelper : MonoBehaviour
{
	private CanvasScaler _canvasScaler;

	private void Awake()
	{
		_canvasScaler = GetComponent<CanvasScaler>();
		if ((float)Screen.width / Screen.height >= 2f)
		{
			_canvasScaler.matchWidthOrHeight = 1f;
		}
		else
		{
			_canvasScaler.matchWidthOrHeight = 0f;
		}
	}
}
