/*
 * Pans and zooms an orthographic camera over a map whose bounds come from this object's
 * RectTransform, and does nothing while any closable window is open. Mouse and keyboard use the
 * scroll wheel and left-drag, touch uses pinch and swipe from TouchController, and gamepad zooms
 * with an axis and follows the last selected object. Touch and gamepad act only on their
 * navigation layer. Every move passes through ClampCamera.
 */
using Platforms.Ui;
using Rewired;
using UnityEngine;
using UnityEngine.Serialization;

public class CameraMovement : MonoBehaviour
{
    public Camera cam;
    public IconGemClose iconGemCloseRef;
    /// <summary>
    /// Touch and gamepad input are ignored unless this layer is NavigationLayer.CurrentLayer. Its
    /// last selected object is also the gamepad follow target.
    /// </summary>
    [SerializeField] private NavigationLayer _onlyActiveOnLayer;
    [SerializeField] private float _smoothTime = 0.1f;

    private Vector3 dragOrigin;
    private RectTransform _rectTransform;
    private float _mapMinX, _mapMaxX, _mapMinY, _mapMaxY;
    private Vector3 _smoothDampedVelocity;
    /// <summary>
    /// The factor is negative, so scrolling up (positive delta) shrinks orthographicSize, which
    /// zooms in. A scroll of 1 changes the size by -25.
    /// </summary>
    private float _zoomChangeAmount = -25f;
    /// <summary>
    /// Bounds for orthographicSize, which is half the visible height in world units. Awake lowers
    /// the maximum to 340 on touch or on wide screens.
    /// </summary>
    private float _minCamSize = 135f;
    private float _maxCamSize = 540f;

    private void Awake()
    {
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            _maxCamSize = 340f;
        }

        // Cast to float before dividing so the ratio is not truncated. For example, 2560x1080
        // gives about 2.37, which lowers the maximum zoom-out.
        float aspectRatio = (float)Screen.width / Screen.height;
        if (aspectRatio >= 2f)
        {
            _maxCamSize = 340f;
        }

        _rectTransform = GetComponent<RectTransform>();
        // Treats the position as the rect's centre, so a 2000-wide rect at x 0 gives bounds
        // -1000..1000. These bounds are computed once, so later moves or resizes of the rect are
        // ignored.
        _mapMinX = _rectTransform.position.x - _rectTransform.rect.width / 2f;
        _mapMaxX = _rectTransform.position.x + _rectTransform.rect.width / 2f;
        _mapMinY = _rectTransform.position.y - _rectTransform.rect.height / 2f;
        _mapMaxY = _rectTransform.position.y + _rectTransform.rect.height / 2f;
    }

    private void OnEnable()
    {
        TouchController touchController = TouchController.Instance;
        if (touchController == null) return;
        touchController.EnableSwipeDetection(true);
        touchController.EnableTwoFingerGestures(true);
    }

    private void OnDisable()
    {
        TouchController touchController = TouchController.Instance;
        if (touchController == null) return;
        touchController.EnableSwipeDetection(false);
        touchController.EnableTwoFingerGestures(false);
    }

    private void Update()
    {
        if (iconGemCloseRef.AreAnyClosableWindowsOpen()) return;
        switch (MainManager.CurrentControlScheme)
        {
            case Common.EControlScheme.Mouse:
            case Common.EControlScheme.Keyboard:
                float scrollDelta = Input.mouseScrollDelta.y;
                if (scrollDelta != 0)
                {
                    ChangeZoom(scrollDelta * _zoomChangeAmount);
                }
                PanCamera();
                break;
            
            case Common.EControlScheme.Gamepad:
                HandleControllerSupport();
                break;

            case Common.EControlScheme.Touch:
                HandleTouchInput();
                break;
        }
    }

    private void ChangeZoom(float delta)
    {
        cam.orthographicSize += delta;
        cam.orthographicSize = Mathf.Clamp(cam.orthographicSize, _minCamSize, _maxCamSize);
        cam.transform.position = ClampCamera(cam.transform.position);
    }

    private void PanCamera()
    {
        if (Input.GetMouseButtonDown(0))
        {
            dragOrigin = cam.ScreenToWorldPoint(Input.mousePosition);
        }

        if (Input.GetMouseButton(0))
        {
            // The drag origin stays fixed in world space. Moving the camera by origin minus the
            // current pointer world point keeps the grabbed spot under the pointer.
            Vector3 difference = dragOrigin - cam.ScreenToWorldPoint(Input.mousePosition);
            cam.transform.position = ClampCamera(cam.transform.position + difference);
        }
    }

    private Vector3 ClampCamera(Vector3 targetPosition)
    {
        float camHeight = cam.orthographicSize;
        float camWidth = cam.orthographicSize * cam.aspect;

        // The view's half height is orthographicSize and its half width is that times aspect, and
        // the bounds are inset by these. For example, a map of x -1000..1000 with size 300 and
        // aspect 1.6 gives a half width of 480, so the centre x stays within -520..520.
        float minX = _mapMinX + camWidth;
        float maxX = _mapMaxX - camWidth;
        float minY = _mapMinY + camHeight;
        float maxY = _mapMaxY - camHeight;

        float newX = Mathf.Clamp(targetPosition.x, minX, maxX);
        float newY = Mathf.Clamp(targetPosition.y, minY, maxY);

        return new Vector3(newX, newY, targetPosition.z);
    }

    private void HandleTouchInput()
    {
        if (NavigationLayer.CurrentLayer != _onlyActiveOnLayer) return;

        TouchController touchController = TouchController.Instance;
        if (touchController == null) return;
        
        if (touchController.PinchActive)
        {
            // PinchDelta is applied unscaled, while mouse and gamepad zoom are multiplied by
            // _zoomChangeAmount.
            float scaleDelta = touchController.PinchDelta;
            ChangeZoom(scaleDelta);
        }

        if (touchController.PressDown)
        {
            dragOrigin = cam.ScreenToWorldPoint(touchController.ScreenPosition);
        }
        
        if (touchController.SwipeActive)
        {
            Vector3 difference = dragOrigin - cam.ScreenToWorldPoint(touchController.ScreenPosition);
            cam.transform.position = ClampCamera(cam.transform.position + difference);
        }
    }

    private void HandleControllerSupport()
    {
        if (NavigationLayer.CurrentLayer != _onlyActiveOnLayer) return;
        
        Player player = ReInput.players.GetPlayer(0);
        if (player == null) return;
        
        float zoomDelta = player.GetAxis((int)PlayerActions.Zoom);
        if (zoomDelta != 0)
        {
            ChangeZoom(zoomDelta * _zoomChangeAmount);
        }

        CenterCameraOnSelected();
    }

    private void CenterCameraOnSelected()
    {
        if (NavigationLayer.CurrentLayer != _onlyActiveOnLayer) return;

        GameObject selected = _onlyActiveOnLayer.LastSelectedGameObject;
        if (selected == null) return;

        Vector3 currentPosition = cam.transform.position;
        Vector3 targetPosition = ClampCamera(selected.transform.position);
        targetPosition.z = currentPosition.z;

        // SmoothDamp eases toward the clamped target over roughly _smoothTime seconds and keeps
        // its velocity in _smoothDampedVelocity between frames.
        Vector3 newPosition = Vector3.SmoothDamp(currentPosition, targetPosition, ref _smoothDampedVelocity, _smoothTime);
        cam.transform.position = newPosition;
    }
}
