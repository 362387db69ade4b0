using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Platforms.Ui;

namespace EventScene
{
	/// <summary>
	/// Automatically scales layout spacing and icon sizes based on icon count.
	/// Supports both VerticalLayoutGroup and HorizontalLayoutGroup.
	/// - 3 or less icons: normal size and spacing
	/// - 4-6 icons: gradually scales both down
	/// - 7+ icons: stays at minimum size
	/// </summary>
	[DefaultExecutionOrder(100)] // Runs after layout groups and other scaling components
	public class DynamicLayoutScaler : MonoBehaviour
	{
	[Header("Target Icons (Manual Assignment)")]
	[Tooltip("Drag all icon RectTransforms here that should be scaled")]
	[SerializeField] private List<RectTransform> _iconsToScale = new List<RectTransform>();

	[Header("Additional Layout Groups")]
	[Tooltip("Optional nested/additional layout groups to apply same spacing to")]
	[SerializeField] private VerticalLayoutGroup[] _additionalVerticalLayouts;
	[Tooltip("Optional nested/additional horizontal layout groups")]
	[SerializeField] private HorizontalLayoutGroup[] _additionalHorizontalLayouts;

		[SerializeField] private NavigationLayer[] _navigationLayers;
	
		[Header("Size Settings")]
	[Tooltip("Base size when there are few icons (3 or less)")]
	[SerializeField] private float _baseSize = 44f;
	[Tooltip("Minimum size when at maximum icons (6)")]
	[SerializeField] private float _minSize = 36f;
	[Tooltip("Icon count for full size (0% reduction)")]
	[SerializeField] private int _minIconCount = 3;
	[Tooltip("Icon count for minimum size (100% reduction)")]
	[SerializeField] private int _maxIconCount = 6;

	[Header("Spacing Settings")]
	[Tooltip("Base spacing when there are few items (≤5)")]
	[SerializeField] private float _baseSpacing = 15f;
	[Tooltip("Minimum spacing when there are many items")]
	[SerializeField] private float _minSpacing = 10f;

	[Header("Apply On Mobile Only")]
	[Tooltip("Only apply scaling on Android/iOS")]
	[SerializeField] private bool _mobileOnly = true;
	
	private VerticalLayoutGroup _verticalLayoutGroup;
	private HorizontalLayoutGroup _horizontalLayoutGroup;
	private bool _isVertical;

	private void Start()
	{
		// Skip for desktop
		if (_mobileOnly && !Application.isMobilePlatform)
			return;

		// Detect which layout group we have
		_verticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
		_horizontalLayoutGroup = GetComponent<HorizontalLayoutGroup>();

		if (_navigationLayers != null) {
			foreach (var layer in _navigationLayers) {
				if (layer == null) {
					continue;
				}

				// Re-selecting a layer re-runs OnEnable, which schedules a delayed rescale.
				layer.OnLayerSelected += OnEnable;
			}
		}
		
		// Prefer layout group present
		if (_verticalLayoutGroup != null)
		{
			_isVertical = true;
		}
		else if (_horizontalLayoutGroup != null)
		{
			_isVertical = false;
		}
		else
		{
			Debug.LogWarning("[DynamicLayoutScaler] No VerticalLayoutGroup or HorizontalLayoutGroup found on " + gameObject.name);
			return;
		}

		// Apply scaling after layout group has initialized
		ApplyDynamicScaling();
	}

		private void OnDestroy() {
			if (_navigationLayers == null) {
				return;
			}

			foreach (var layer in _navigationLayers) {
				if (layer == null) {
					continue;
				}

				layer.OnLayerSelected -= OnEnable;
			}
		}

		private void OnEnable()
	{
		// Re-apply scaling when icons are enabled/disabled
		if (Application.isPlaying)
		{
			// Use Invoke to ensure layout groups have recalculated
			Invoke(nameof(ApplyDynamicScaling), 0.1f);
		}
	}

	/// <summary>
	/// Call this manually to re-apply scaling after adding/removing icons
	/// </summary>
	public void RefreshScaling()
	{
		ApplyDynamicScaling();
	}

	private void ApplyDynamicScaling()
	{
		// Skip for desktop
		if (_mobileOnly && !Application.isMobilePlatform)
			return;

		if (_verticalLayoutGroup == null && _horizontalLayoutGroup == null)
			return;

		// Use manual icon list
		if (_iconsToScale == null || _iconsToScale.Count == 0)
		{
			Debug.LogWarning("[DynamicLayoutScaler] No icons assigned to scale on " + gameObject.name + ". Drag icon RectTransforms into the list.");
			return;
		}

		// Count active icons from our manual list
		int activeIconCount = 0;
		foreach (var iconRect in _iconsToScale)
		{
			if (iconRect != null && iconRect.gameObject.activeInHierarchy)
			{
				activeIconCount++;
			}
		}

		// If no icons are active, don't change spacing (layout group might not be ready yet)
		if (activeIconCount == 0)
		{
			return;
		}

		// Calculate scaling factor (0 = full size, 1 = minimum size)
		float scaleFactor = CalculateScaleFactor(activeIconCount);

		// Calculate target values
		float targetSize = Mathf.Lerp(_baseSize, _minSize, scaleFactor);
		float targetSpacing = Mathf.Lerp(_baseSpacing, _minSpacing, scaleFactor);

		// Apply spacing to main layout group
		if (_isVertical && _verticalLayoutGroup != null)
		{
			_verticalLayoutGroup.spacing = targetSpacing;
		}
		else if (!_isVertical && _horizontalLayoutGroup != null)
		{
			_horizontalLayoutGroup.spacing = targetSpacing;
		}

		// Apply same spacing to all nested vertical layout groups
		if (_additionalVerticalLayouts != null)
		{
			foreach (var layoutGroup in _additionalVerticalLayouts)
			{
				if (layoutGroup != null)
				{
					layoutGroup.spacing = targetSpacing;
				}
			}
		}

		// Apply same spacing to all nested horizontal layout groups
		if (_additionalHorizontalLayouts != null)
		{
			foreach (var layoutGroup in _additionalHorizontalLayouts)
			{
				if (layoutGroup != null)
				{
					layoutGroup.spacing = targetSpacing;
				}
			}
		}

		// Apply size to each icon
		foreach (var iconRect in _iconsToScale)
		{
			if (iconRect == null || !iconRect.gameObject.activeInHierarchy)
				continue;

			// Only active icons are resized. Hidden ones keep their last size until they are
			// active during a rescale.
			iconRect.sizeDelta = new Vector2(targetSize, targetSize);
		}

		int nestedCount = (_additionalVerticalLayouts?.Length ?? 0) + (_additionalHorizontalLayouts?.Length ?? 0);
		string nestedInfo = nestedCount > 0 ? $" + {nestedCount} nested layout(s)" : "";
		
		Debug.Log($"[DynamicLayoutScaler] Applied scaling: {activeIconCount} active icons, size={targetSize:F1}px, spacing={targetSpacing:F1}px{nestedInfo}");
	}

	/// <summary>
	/// Calculates scale factor based on icon count.
	/// Returns 0.0 for full size (≤3 icons) to 1.0 for minimum size (≥6 icons).
	/// </summary>
	private float CalculateScaleFactor(int iconCount)
	{
		// These checks come first, so a range of zero (_minIconCount equal to _maxIconCount) never
		// reaches the division.
		if (iconCount <= _minIconCount)
			return 0f; // Full size and spacing
		if (iconCount >= _maxIconCount)
			return 1f; // Minimum size and spacing

		// Linear interpolation between min and max icon counts
		float range = _maxIconCount - _minIconCount;
		float progress = iconCount - _minIconCount;
		return Mathf.Clamp01(progress / range);
	}
	}
}
