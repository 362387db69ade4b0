/*
 * Places a tooltip's RectTransform each LateUpdate so it stays beside the pointer or the selected
 * UI element and inside the visible camera area. Start picks a camera and computes the world-space
 * edges of its viewport. LateUpdate measures the tooltip and scales it by the camera's
 * orthographic size. It then positions the tooltip by control scheme: gamepad anchors it to the
 * current EventSystem selection using a side priority list, touch puts it on the side of the
 * finger facing the screen centre, and the default case follows the mouse and flips left or right
 * when it would overflow. Every branch ends by clamping the tooltip's top-left corner to the
 * stored edges.
 */
using System.Runtime.CompilerServices;
using Common;
using Platforms.Ui;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class TooltipFollowMouse : MonoBehaviour {
  /// <summary>
  /// Names which corner of the pointer the tooltip extends toward; CalculateOffsets turns each into
  /// an offset from the pointer's world position.
  /// </summary>
  public enum TooltipPosition {
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
  }

  /// <summary>
  /// Sides of a selected element the gamepad branch may use; TryPlaceAt tests one side per entry,
  /// in list order.
  /// </summary>
  public enum TooltipPositionPriority {
    Up,
    Right,
    Left,
    Down,
  }

  /// <summary>
  /// Used only when no camera tagged MainCamera is found in this object's scene.
  /// </summary>
  public Camera overrideCamera;
  /// <summary>
  /// When set, the viewport edges are recomputed every frame before clamping, so camera movement or
  /// a control-scheme change is picked up; otherwise they are fixed at Start.
  /// </summary>
  public bool recalculateClamping;
  /// <summary>
  /// Chooses whether the clamped result is written to localPosition or to world position; the clamp
  /// edges are world coordinates from the camera either way.
  /// </summary>
  public bool useLocalPosition;
  /// <summary>
  /// When assigned, its rect size replaces the tooltip's own for placement and clamping.
  /// </summary>
  public RectTransform objectSizeReference;

  public TooltipPosition tooltipPosition = TooltipPosition.BottomRight;
  /// <summary>
  /// Configured corner saved in Start; the mouse branch restores tooltipPosition to it after each
  /// temporary flip.
  /// </summary>
  private TooltipPosition _tooltipPositionOriginal;

  private Canvas _canvas;

  /// <summary>
  /// World-space viewport edges filled by CalculateClamping.
  /// </summary>
  private float _xMin, _xMax, _yMin, _yMax;

  private Camera _mainCamera;

  /// <summary>
  /// Orthographic size at which rect sizes count one-to-one; e.g. with orthographicSize 540 a
  /// 200-wide rect counts as 400 world units.
  /// </summary>
  private readonly float _referenceOrthographicSize = 270;
  /// <summary>
  /// Extra margin added to the bottom edge while a gamepad is the control scheme.
  /// </summary>
  private readonly float _yMinClampAddition = 60;

  /// <summary>
  /// Fallback side order for the gamepad branch: below, right, left, then above.
  /// </summary>
  private readonly TooltipPositionPriority[] _defaultPositioningListController = {
    TooltipPositionPriority.Down,
    TooltipPositionPriority.Right,
    TooltipPositionPriority.Left,
    TooltipPositionPriority.Up,
  };

  /// <summary>
  /// Reused buffer for GetWorldCorners, which fills four corners, so no array is allocated per
  /// frame.
  /// </summary>
  private readonly Vector3[] _corners = new Vector3[4];
  public GameObject SelectedDebug;
  public RectTransform RectDebug;

  private void Awake() {
    _canvas = GetComponentInParent<Canvas>();    
  }

  private void Start()
  {
    Scene scene = gameObject.scene;
    var cameras = FindObjectsByType<Camera>(FindObjectsInactive.Include, FindObjectsSortMode.None);

    _tooltipPositionOriginal = tooltipPosition;

    // Takes a camera tagged MainCamera in this object's scene, inactive ones included; if several
    // match, the last one enumerated wins, and FindObjectsSortMode.None gives no defined order.
    foreach (Camera cam in cameras)
    {
       if (cam.CompareTag("MainCamera") && cam.gameObject.scene == scene)
       {
        _mainCamera = cam;
       }
    }

    if (_mainCamera == null)
    {
      Debug.Log("Could not find a MainCamera in the scene.");

      if (overrideCamera != null)
      {
        Debug.Log("Using override camera.");
        _mainCamera = overrideCamera;
      } else {
        Debug.Log("Using Camera.main.");
        _mainCamera = Camera.main;
      }
    }

    // Needs _mainCamera, so it must run after the fallback above.
    CalculateClamping();
  }

  private void CalculateClamping() {

    // Depth between tooltip and camera, used as the viewport z so a perspective camera yields the
    // edges at the tooltip's own depth.
    float heightFactor = Mathf.Abs(transform.position.z - _mainCamera.transform.position.z);
    _xMin = _mainCamera.ViewportToWorldPoint(new Vector3(0, 0, heightFactor)).x;
    _xMax = _mainCamera.ViewportToWorldPoint(new Vector3(1, 0, heightFactor)).x;
    _yMin = _mainCamera.ViewportToWorldPoint(new Vector3(0, 0, heightFactor)).y;
    _yMax = _mainCamera.ViewportToWorldPoint(new Vector3(0, 1, heightFactor)).y;

    // The scheme is read only when this runs, so without recalculateClamping the gamepad margin
    // reflects the scheme at Start.
    if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
    {
      _yMin += _yMinClampAddition;
    }
  }

  /// <summary>
  /// Returns the displacement from the pointer to the tooltip's top-left corner: top corners lift
  /// it by its height, left corners shift it left by its width, and bottom corners use fixed
  /// 15-unit nudges.
  /// </summary>
  private Vector2 CalculateOffsets(float objectWidth, float objectHeight) {

    Vector2 offset = Vector2.zero;

    switch (tooltipPosition) {
      case TooltipFollowMouse.TooltipPosition.TopRight:
        offset.x = 0 - 0;
        offset.y = 0 + objectHeight;
        break;

      case TooltipFollowMouse.TooltipPosition.TopLeft:
        offset.x = 0 - objectWidth;
        offset.y = 0 + objectHeight;
        break;

      case TooltipFollowMouse.TooltipPosition.BottomRight:
        offset.x = 0 + 15;
        offset.y = 0 - 15;
        break;

      case TooltipFollowMouse.TooltipPosition.BottomLeft:
        offset.x = 0 - 0 - objectWidth;
        offset.y = 0 - 15;
        break;
    }

    // Touch pushes the tooltip 55 units further from the finger horizontally and sets the vertical
    // offset to half the height, centring it vertically on the touch point; e.g. BottomRight (15,
    // -15) becomes (70, height / 2).
    if (MainManager.CurrentControlScheme == EControlScheme.Touch)
    {
      if (offset.x < 0)
        offset.x -= 55;
      else
        offset.x += 55;

      offset.y = objectHeight * 0.5f;
    }

    return offset;
  }

  /// <summary>
  /// Tooltip size in world units and its computed top-left position, passed by ref through the
  /// placement helpers.
  /// </summary>
  private struct TooltipLayout{
    public float tooltipWidth;
    public float tooltipHeight;
    public Vector2 toolTipPositon;
  }

  /// <summary>
  /// Selected element's world bounds and the absolute distance from each of its edges to the
  /// matching viewport edge.
  /// </summary>
  private struct TargetBounds{
    public Vector2 center;
    public Vector2 size;
    public float spaceRight;
    public float spaceLeft;
    public float spaceTop;
    public float spaceBottom;
  }

  private struct PlacementOptions{
    public float gap;
  }

  private void LateUpdate() {

    var tooltip = new TooltipLayout{
      tooltipWidth = ((RectTransform)transform).rect.width,
      tooltipHeight = ((RectTransform)transform).rect.height,
      toolTipPositon = new Vector2()};

    if (objectSizeReference != null) {
      tooltip.tooltipWidth = objectSizeReference.rect.width;
      tooltip.tooltipHeight = objectSizeReference.rect.height;
    }

    // Converts rect units into world units relative to the reference orthographic size.
    tooltip.tooltipWidth = tooltip.tooltipWidth * (_mainCamera.orthographicSize / _referenceOrthographicSize);
    tooltip.tooltipHeight = tooltip.tooltipHeight * (_mainCamera.orthographicSize / _referenceOrthographicSize);

    var controlScheme = MainManager.CurrentControlScheme;
    tooltip.toolTipPositon = new Vector2();

    switch(controlScheme){
      case EControlScheme.Gamepad:

        var eventSystem = EventSystem.current;

        // With no selection the position stays at (0,0) and is only clamped below.
        if (eventSystem != null && eventSystem.currentSelectedGameObject != null){
          var gameObject = eventSystem.currentSelectedGameObject;

          SelectedDebug = gameObject;

          if (TryRectTransform(gameObject, out var rectTransform)){
            RectDebug = rectTransform;
            rectTransform.GetWorldCorners(_corners);

            var max = new float2(float.MinValue);
            var min = new float2(float.MaxValue);

            // Reduces the four world corners to an axis-aligned min/max box, which still holds if
            // the element is rotated.
            for (var i = 0; i < 4; i++)
            {
                max = math.max(max, (Vector2)_corners[i]);
                min = math.min(min, (Vector2)_corners[i]);
            }

            var bounds = new TargetBounds{
              size = new Vector2(max.x - min.x, max.y - min.y),
            };
            bounds.center = new Vector2(min.x + (bounds.size.x * .5f), min.y + (bounds.size.y * .5f));
            bounds.spaceRight = math.abs(_xMax - max.x);
            bounds.spaceLeft = math.abs(_xMin - min.x);
            bounds.spaceTop = math.abs(_yMax - max.y);
            bounds.spaceBottom = math.abs(_yMin - min.y);

            // The current layer's priority list is tried first; if it is null or no side fits, the
            // default order is tried, and if that also fails the position stays at (0,0) before
            // clamping.
            if (!TryPlaceByPriority(NavigationLayer.CurrentLayer.TooltipPositionPriorityOverride, ref tooltip, ref bounds))
            {
              TryPlaceByPriority(_defaultPositioningListController, ref tooltip, ref bounds);
            }
          }
        }

        break;

      case EControlScheme.Touch:
        var mousePosition = Input.mousePosition;
        tooltip.toolTipPositon = _mainCamera.ScreenToWorldPoint(mousePosition);

        // A touch on the left half puts the tooltip on its right and vice versa; the choice stays
        // in tooltipPosition until changed again.
        bool toolTipShouldGoOnTheRight = mousePosition.x < Screen.width * 0.5f;
        tooltipPosition = toolTipShouldGoOnTheRight ? TooltipPosition.BottomRight : TooltipPosition.BottomLeft;

        tooltip.toolTipPositon += CalculateOffsets(tooltip.tooltipWidth, tooltip.tooltipHeight);
        break;

      default:
        tooltip.toolTipPositon = _mainCamera.ScreenToWorldPoint(Input.mousePosition);
        // Trial position used only for the fit test. E.g. with _xMax 10, width 3 and trial x 8,
        // the clamp yields 7, the values differ, and a BottomRight tooltip flips to BottomLeft.
        var toolTipPosition = tooltip.toolTipPositon + CalculateOffsets(tooltip.tooltipWidth, tooltip.tooltipHeight);

        // We check if the tooltip fits using the initially calculated position
        if (toolTipPosition.x != Mathf.Clamp(toolTipPosition.x, _xMin, _xMax - tooltip.tooltipWidth))
        {
          // If the tooltip doesn't fit horizontally, we first change the offset properly
          if (tooltipPosition == TooltipPosition.BottomRight)
          {
            tooltipPosition = TooltipPosition.BottomLeft;
          }
          else if (tooltipPosition == TooltipPosition.BottomLeft)
          {
            tooltipPosition = TooltipPosition.BottomRight;
          }
          else if (tooltipPosition == TooltipPosition.TopRight)
          {
            tooltipPosition = TooltipPosition.TopLeft;
          }
          else if (tooltipPosition == TooltipPosition.TopLeft)
          {
            tooltipPosition = TooltipPosition.TopRight;
          }
        }

        // Calculate the final tooltip position using the potentially re-worked offset
        tooltip.toolTipPositon = tooltip.toolTipPositon + CalculateOffsets(tooltip.tooltipWidth, tooltip.tooltipHeight);

        // Reset the default offset for future calculations
        tooltipPosition = _tooltipPositionOriginal;
        break;
    }

    // Runs before clamping so this frame uses fresh edges.
    if (recalculateClamping) {
      CalculateClamping();
    }

    // Since the position is the top-left corner, x may range from _xMin to _xMax minus width and y
    // from _yMin plus height up to _yMax, keeping the whole tooltip inside.
    tooltip.toolTipPositon.x = Mathf.Clamp(tooltip.toolTipPositon.x, _xMin, _xMax - tooltip.tooltipWidth);
    tooltip.toolTipPositon.y = Mathf.Clamp(tooltip.toolTipPositon.y, _yMin + tooltip.tooltipHeight, _yMax);

    if (useLocalPosition) {
      transform.localPosition = tooltip.toolTipPositon; 
    } else {
      transform.position = tooltip.toolTipPositon;
    }
  }

  /// <summary>
  /// Walks the list in order and stops at the first side that fits; a null list returns false so
  /// the caller can fall back. gap is the spacing kept between element and tooltip.
  /// </summary>
  private static bool TryPlaceByPriority(TooltipPositionPriority[] priorityList, ref TooltipLayout tooltip, ref TargetBounds bounds, float gap = 3f)
  {
    var options = new PlacementOptions
    {
      gap = gap
    };

    if (priorityList == null)
    {
      return false;
    }

    for (int i = 0; i < priorityList.Length; i++)
    {
      if (TryPlaceAt(priorityList[i], ref tooltip, ref bounds, ref options))
        return true;
    }
    return false;
  }

  /// <summary>
  /// Checks only the requested side. It succeeds when that side's free space covers the tooltip's
  /// height (down, up) or width (left, right), then writes the top-left corner so the tooltip is
  /// centred along that edge and gap away from it.
  /// </summary>
  private static bool TryPlaceAt(TooltipPositionPriority priority, ref TooltipLayout tooltip, ref TargetBounds bounds, ref PlacementOptions options)
  {
    var spaceDown = priority == TooltipPositionPriority.Down;
    var spaceRight = priority == TooltipPositionPriority.Right;
    var spaceLeft = priority == TooltipPositionPriority.Left;
    var spaceUp = priority == TooltipPositionPriority.Up;

    if (spaceDown && bounds.spaceBottom >= tooltip.tooltipHeight)
    {
      tooltip.toolTipPositon = bounds.center + Vector2.left * (tooltip.tooltipWidth * .5f) + Vector2.down * ((bounds.size.y * .5f) + options.gap);
      return true;
    }

    if (spaceRight && bounds.spaceRight >= tooltip.tooltipWidth)
    {
      tooltip.toolTipPositon = bounds.center + Vector2.up * (tooltip.tooltipHeight * .5f) + Vector2.right * ((bounds.size.x * .5f) + options.gap);
      return true;
    }

    if (spaceLeft && bounds.spaceLeft >= tooltip.tooltipWidth)
    {
      // Left also subtracts the tooltip width because the position is its left edge; e.g. centre x
      // 0, element width 4, tooltip width 3 and gap 3 give x = -2 - 3 - 3 = -8.
      tooltip.toolTipPositon = bounds.center + Vector2.up * (tooltip.tooltipHeight * .5f) + Vector2.left * ((bounds.size.x * .5f) + tooltip.tooltipWidth + options.gap);
      return true;
    }

    if (spaceUp && bounds.spaceTop >= tooltip.tooltipHeight)
    {
      // Up adds the tooltip height because the position is its top edge.
      tooltip.toolTipPositon = bounds.center + Vector2.left * (tooltip.tooltipWidth * .5f) + Vector2.up * ((bounds.size.y * .5f) + tooltip.tooltipHeight + options.gap);
      return true;
    }

    return false;
  }

  /// <summary>
  /// Resolves the rect to place against, in order: a TooltipFrameReference's assigned rect, the
  /// object's own RectTransform, one in its parents, then one in its children. Unity's bool
  /// conversion treats destroyed components as missing.
  /// </summary>
  private bool TryRectTransform(GameObject target, out RectTransform rectTransform){

    rectTransform = null;
    if (target.TryGetComponent<TooltipFrameReference>(out var tooltip))
    {
      rectTransform = tooltip.RectTransform;
    }

    if (!rectTransform)
    {
      rectTransform = target.GetComponent<RectTransform>();
    }

    if (!rectTransform)
    {
      rectTransform = target.GetComponentInParent<RectTransform>();
    }
    
    if (!rectTransform)
    {
      rectTransform = target.GetComponentInChildren<RectTransform>();
    }

    return (rectTransform != null);
  }
}
