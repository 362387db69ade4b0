/*
 * Debug keyboard shortcuts, ignored while the user is typing: S saves a numbered screenshot, F
 * sets a fixed software cursor, and G hands the cursor back to CursorManager. SetCustomCursor
 * applies a software cursor scaled by a factor that cycles from 1 to 4 on each call.
 */
using UnityEngine;

public class UtilityManager : MonoBehaviour
{
	public static UtilityManager Instance;

	public Texture2D mouseTexture;
	
	int	_counter = 0;
	int _cursorSize = 1;

	private void Awake() {
		// Disabling the object here means Update runs only once something re-enables it.
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (MainManager.Instance.userIsTyping)
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.S))
		{
			Debug.Log("Took Screenshot #" + _counter);
			// The counter is padded to four digits, so shot 7 is saved as 0007.png.
			ScreenCapture.CaptureScreenshot("Screenshots/" + _counter.ToString("0000") + ".png");
			_counter++;
		}

		if (Input.GetKeyDown(KeyCode.F))
		{
			Debug.Log("Cursor is now recording");
			Cursor.SetCursor(mouseTexture, Vector2.zero, CursorMode.ForceSoftware);
		}

		if (Input.GetKeyDown(KeyCode.G))
		{
			Debug.Log("Applying cursor settings!");
			CursorManager.Instance.SetNormalCursor();
		}
	}

	public void SetCustomCursor(Texture2D texture)
	{
		float scaleFactor = _cursorSize;

		int newWidth = Mathf.RoundToInt(texture.width * scaleFactor);
		int newHeight = Mathf.RoundToInt(texture.height * scaleFactor);

		Cursor.SetCursor(ScaleTexture(texture, newWidth, newHeight), Vector2.zero, CursorMode.ForceSoftware);

		// The size used is the value before this step, so the sequence is 1, 2, 3, 4, then back to
		// 1 (4 % 4 + 1).
		_cursorSize = (_cursorSize % 4) + 1;
	}

	private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
	{
		Texture2D scaledTexture = new Texture2D(targetWidth, targetHeight, source.format, false);

		// This is read only to get an array of the right length, since the loop overwrites every
		// entry.
		Color[] pixels = scaledTexture.GetPixels();
		float incX = (1.0f / targetWidth);
		float incY = (1.0f / targetHeight);

		for (int y = 0; y < targetHeight; y++)
		{
			for (int x = 0; x < targetWidth; x++)
			{
				// The source is sampled at normalized coordinates, so x = 32 in a 64-pixel-wide
				// target reads u = 0.5.
				pixels[y * targetWidth + x] = source.GetPixelBilinear(x * incX, y * incY);
			}
		}

		scaledTexture.SetPixels(pixels);
		scaledTexture.Apply();
		return scaledTexture;
	}
}
