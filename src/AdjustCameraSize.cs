/*
 * Once at wake-up, sets the orthographic size of the camera on this object from the screen's
 * width-to-height ratio, then divides that size by dividingFactor.
 */
using UnityEngine;

public class AdjustCameraSize : MonoBehaviour
{
	private Camera _camera;

	public float dividingFactor = 1f;

	private void Awake()
	{
		_camera = GetComponent<Camera>();

		float aspect = (float)Screen.width / (float)Screen.height;

		// Bands are checked from the widest ratio down. For example, 1920x1080 gives 1.778 and
		// size 270, and 1440x900 gives 1.6 and size 300.
		if (aspect >= 1.7)
		{
			_camera.orthographicSize = 270f;
		}
		else if (aspect > 1.625)
		{
			_camera.orthographicSize = 288f;
		}
		else if (aspect > 1.575)
		{
			_camera.orthographicSize = 300f;
		}
		else if (aspect > 1.475)
		{
			_camera.orthographicSize = 320f;
		}
		else // Anything below
		{
			_camera.orthographicSize = 360f;
		}

		// A factor of 2 turns 270 into 135, and a factor of 1 leaves the size as set. The factor
		// must not be 0.
		if (dividingFactor != 1)
		{
			_camera.orthographicSize /= dividingFactor;
		}
	}
}
