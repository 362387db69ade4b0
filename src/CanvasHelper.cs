/*
 * Anchors an optional RectTransform to the device safe area and publishes padding, aspect ratio
 * and change notifications through statics shared by every instance. Each instance registers in a
 * static list, and only the first one in that list polls the screen in Update, so the cached
 * orientation, resolution and safe area are compared once per frame. A change refreshes the
 * caches, and a safe-area change also re-anchors every registered helper. Each change then raises
 * OnResolutionOrOrientationChanged.
 */
using UnityEngine; 
using System; 
using System.Collections.Generic;

// Place on a top-level gameobject in your canvas. This is the gameobject that we scale in... probably won't work correctly if we start trying to scale in the canvas itself, risk of runaway feedback loops
[RequireComponent(typeof(Canvas))]
[ExecuteAlways]
public class CanvasHelper : MonoBehaviour
{
	/// <summary>
	/// On iOS screens wider than 2:1, the horizontal safe-area inset is dropped on the side chosen
	/// by orientation.
	/// </summary>
	[SerializeField] private bool _ignoreIphoneLandscapeSaveArea = true;
	[SerializeField] private bool _overrideIphoneLandscapeSaveArea;
	/// <summary>
	/// Normalized left anchor used in LandscapeLeft when the override is on; 0.02 is 2% of the
	/// canvas width.
	/// </summary>
	[SerializeField] private float _overrideIphoneLandscapeSaveAreaOffsetX = 0.02f;
	public static event Action OnResolutionOrOrientationChanged;
	public static float AspectRatio;

	public static float LeftPadding { get { return _leftPadding; } }
	public static float BottomPadding { get { return _bottomPadding; } }
	public static float RightPadding { get { return _rightPadding; } }
	public static float TopPadding { get { return _topPadding; } }
	/// <summary>
	/// Right padding minus left padding; for example, 132 left and 0 right gives -132.
	/// </summary>
	public static float HorizontalPaddingOffset { get { return -(_leftPadding) + _rightPadding; } }

	/// <summary>
	/// Safe-area left edge as a fraction of the cached screen width, clamped to 0..1; for example,
	/// 132 of 2436 is about 0.054.
	/// </summary>
	public static float SaveToScreenWidthRatio { get { return Mathf.InverseLerp(0, lastResolution.x, lastSafeArea.x); } }

	private Canvas canvas;
	private RectTransform rectTransform;

	[SerializeField] private RectTransform safeAreaTransform;

	private static List<CanvasHelper> helpers = new List<CanvasHelper>();

	void Awake()
	{
		if (!helpers.Contains(this))
		{
			helpers.Add(this);
		}

		canvas = GetComponent<Canvas>();
		rectTransform = GetComponent<RectTransform>();

		if (!screenChangeVarsInitialized)
		{
			lastOrientation = Screen.orientation;
			lastResolution.x = Screen.width;
			lastResolution.y = Screen.height;
			lastSafeArea = Screen.safeArea;
			AspectRatio = lastResolution.x / lastResolution.y;
			screenChangeVarsInitialized = true;
		}

		ApplySafeArea();
	}

	void Update()
	{
		if (helpers.Count == 0) //because CanvasHelpers were created and not assigned to a gameobject in the scene, so they're holding a reference to outdated canvases that may doing strange things
			return;

		// Only the first registered helper polls, so handlers and the event are not repeated once
		// per instance.
		if (helpers[0] != this)
			return;

		if (Application.isMobilePlatform)
		{
			if (Screen.orientation != lastOrientation)
				OrientationChanged();
		}

		if (Screen.safeArea != lastSafeArea)
			SafeAreaChanged();

		if (Screen.width != lastResolution.x || Screen.height != lastResolution.y)
			ResolutionChanged();
	}
	
	/// <summary>
	/// Turns the pixel safe area into normalized anchors. For example, on a 2436-wide canvas with a
	/// safe area spanning 132 to 2304, the anchors are about 0.054 and 0.946, and the left and
	/// right paddings are both 132.
	/// </summary>
	void ApplySafeArea()
	{
		if (safeAreaTransform == null)
			return;

		Rect safeArea = Screen.safeArea;

		Vector2 anchorMin = safeArea.position;
		Vector2 anchorMax = safeArea.position + safeArea.size;

		Rect canvasRect = canvas.pixelRect;
		anchorMin.x /= canvasRect.width;
		anchorMin.y /= canvasRect.height;
		anchorMax.x /= canvasRect.width;
		anchorMax.y /= canvasRect.height;

		// Paddings are taken before the iOS adjustment, so they report the device insets even when
		// the anchors are widened.
		_leftPadding = safeArea.xMin;
		_bottomPadding = safeArea.yMin;
		_rightPadding = canvasRect.width - safeArea.xMax;
		_topPadding = canvasRect.height - safeArea.yMax;
		
		if (_ignoreIphoneLandscapeSaveArea)
		{
			if (MainManager.CurrentPlatform == EPlatform.Ios)
			{
				// Adding 0f forces float division. For example, 2436/1125 ≈ 2.17 qualifies, while
				// 2048/1536 does not.
				if ((Screen.width / (Screen.height + 0f)) > 2f)
				{
					switch (Screen.orientation)
					{
						case ScreenOrientation.LandscapeLeft:
						{
							anchorMax.x = 1f;
							if (_overrideIphoneLandscapeSaveArea)
							{
								anchorMin.x = _overrideIphoneLandscapeSaveAreaOffsetX;
							}
							break;
						}
						case ScreenOrientation.LandscapeRight:
						{
							anchorMin.x = 0f;
							break;
						}
						
					}
				}
			}
		}

		safeAreaTransform.anchorMin = anchorMin;
		safeAreaTransform.anchorMax = anchorMax;
	}

	/// <summary>
	/// Removing this helper lets the next registered helper become the one that polls.
	/// </summary>
	void OnDestroy()
	{
		if (helpers != null && helpers.Contains(this))
		{
			helpers.Remove(this);
		}
	}

	/// <summary>
	/// The aspect ratio is recomputed here as well, since the resolution is cached here.
	/// </summary>
	static void OrientationChanged()
	{
		// Caching the new size here means a rotation that also swaps width and height does not
		// trigger ResolutionChanged again in the same frame.
		lastOrientation = Screen.orientation;
		lastResolution.x = Screen.width;
		lastResolution.y = Screen.height;
		AspectRatio = lastResolution.x / lastResolution.y;

		if (OnResolutionOrOrientationChanged != null)
			OnResolutionOrOrientationChanged();
	}

	static void ResolutionChanged()
	{
		lastResolution.x = Screen.width;
		lastResolution.y = Screen.height;
		AspectRatio = lastResolution.x / lastResolution.y;

		if (OnResolutionOrOrientationChanged != null)
			OnResolutionOrOrientationChanged();
	}

	/// <summary>
	/// Re-anchors every registered helper, not just the one polling, before notifying listeners.
	/// </summary>
	static void SafeAreaChanged()
	{
		lastSafeArea = Screen.safeArea;

		foreach (CanvasHelper helper in helpers)
		{
			helper.ApplySafeArea();
		}

		if (OnResolutionOrOrientationChanged != null)
			OnResolutionOrOrientationChanged();
	}

	/// <summary>
	/// Static, so the screen caches are filled once by the first Awake and shared from then on.
	/// </summary>
	private static bool screenChangeVarsInitialized = false;
	private static ScreenOrientation lastOrientation = ScreenOrientation.LandscapeLeft;
	private static Vector2 lastResolution = Vector2.zero;
	private static Rect lastSafeArea = Rect.zero;
	private static float _leftPadding = 0;
	private static float _bottomPadding = 0;
	private static float _rightPadding = 0;
	private static float _topPadding = 0;
}
