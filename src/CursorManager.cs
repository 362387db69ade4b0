using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton that sets the engine cursor for the current tool (normal pointer, sell,
/// disassemble, lock, beer), scaled by the player's cursor size and, for the pointer, tinted with
/// the cursor colour.
/// </summary>
public class CursorManager : MonoBehaviour
{
	public enum CursorType
	{
		Normal,
		Sell,
		Disassemble,
		Lock,
		Beer
	}

	public static CursorManager Instance;

	/// <summary>
	/// A plain delegate field, not an event: some callers add and remove handlers with
	/// Delegate.Combine/Remove and assign the result. Raised after CurrentCursorType has changed.
	/// </summary>
	public static Action<CursorType> OnCursorChanged;

	// Resources folder of the cursor textures, one per CursorType named after it.
	private const string TextureFolder = "Cursors/";

	private CursorType _currentCursorType = CursorType.Normal;
	private readonly Dictionary<CursorType, Texture2D> _sourceTextures = new Dictionary<CursorType, Texture2D>();
	private readonly Dictionary<(CursorType, float, Color), Texture2D> _builtTextures = new Dictionary<(CursorType, float, Color), Texture2D>();

	/// <summary>
	/// Setting it shows that cursor at once and tells the listeners.
	/// </summary>
	public CursorType CurrentCursorType
	{
		get => _currentCursorType;
		set => ApplyCursor(value);
	}

	private void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		ApplyCursor(CursorType.Normal);
	}

	public void SetNormalCursor() => ApplyCursor(CursorType.Normal);

	public void SetSellCursor() => ApplyCursor(CursorType.Sell);

	public void SetDisassembleCursor() => ApplyCursor(CursorType.Disassemble);

	public void SetLockCursor() => ApplyCursor(CursorType.Lock);

	public void SetBeerCursor() => ApplyCursor(CursorType.Beer);

	private void ApplyCursor(CursorType type)
	{
		_currentCursorType = type;

		float scale = GetCursorScale();
		// Only the pointer takes the colour; the tool cursors are coloured icons.
		Color tint = type == CursorType.Normal ? GetCursorColor() : Color.white;
		Cursor.SetCursor(GetTexture(type, scale, tint), Vector2.zero, CursorMode.ForceSoftware);

		OnCursorChanged?.Invoke(type);
	}

	private Texture2D GetTexture(CursorType type, float scale, Color tint)
	{
		if (_builtTextures.TryGetValue((type, scale, tint), out Texture2D built) && built != null)
		{
			return built;
		}

		if (!_sourceTextures.TryGetValue(type, out Texture2D source) || source == null)
		{
			source = Resources.Load<Texture2D>(TextureFolder + type);
			_sourceTextures[type] = source;
		}

		if (source == null)
		{
			return null;
		}

		built = (scale == 1f && tint == Color.white) ? source : ScaleAndTint(source, scale, tint);
		_builtTextures[(type, scale, tint)] = built;
		return built;
	}

	private static Texture2D ScaleAndTint(Texture2D source, float scale, Color tint)
	{
		int width = Mathf.Max(1, Mathf.RoundToInt(source.width * scale));
		int height = Mathf.Max(1, Mathf.RoundToInt(source.height * scale));
		Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, false);
		Color[] pixels = new Color[width * height];

		// Nearest-neighbour sampling keeps the pixel-art cursor crisp at every size.
		for (int y = 0; y < height; y++)
		{
			int sourceY = Mathf.Min(source.height - 1, (int)(y / scale));
			for (int x = 0; x < width; x++)
			{
				int sourceX = Mathf.Min(source.width - 1, (int)(x / scale));
				pixels[y * width + x] = source.GetPixel(sourceX, sourceY) * tint;
			}
		}

		result.SetPixels(pixels);
		result.Apply();
		return result;
	}

	/// <summary>
	/// The size setting is one of SaveDataManager's steps ("small", "medium", "large").
	/// </summary>
	private static float GetCursorScale()
	{
		switch (SaveDataManager.Instance.playerSettings.cursorSize)
		{
			case "medium":
				return 1.5f;
			case "large":
				return 2f;
			default:
				return 1f;
		}
	}

	/// <summary>
	/// The colour setting is an HTML colour ("#RRGGBBAA"), the same value the settings window shows
	/// in a mark tag.
	/// </summary>
	private static Color GetCursorColor()
	{
		return ColorUtility.TryParseHtmlString(SaveDataManager.Instance.playerSettings.cursorColor, out Color parsed) ? parsed : Color.white;
	}
}
