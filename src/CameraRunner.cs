/*
 * Moves and zooms the orthographic battle camera. Update reads zoom input for the current control
 * scheme, clamps it, saves it when it changed and eases the lens toward it. LateUpdate then either
 * tracks the frontline dwarf with optional shake or, when the saved camera mode is "manual", pans
 * by mouse drag, touch drag or gamepad stick. frontline_pos_last carries the camera x across
 * frames and modes, so returning to automatic eases from wherever manual panning left the view.
 * Mode changes show a localized message that fades out through a coroutine.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using Rewired;
using System;

public class CameraRunner : MonoBehaviour
{
  public TeamManager teamManager;

  public GameObject infoDisplay;
  public DPSMeter dpsMeter;
  public DPSMeter dpsMeterEnemy;

  [SerializeField]
  private AnimationCurve _rampCurve;

  [SerializeField]
  private float _controllerYOffset;
  [SerializeField]
  private float _mobileYOffset;
  /// <summary>
  /// Extra vertical offset per control scheme; mouse and keyboard get none.
  /// </summary>
  public float YOffset {
    get {
      switch (MainManager.CurrentControlScheme) {
        case Common.EControlScheme.Gamepad:
          return _controllerYOffset;
        case Common.EControlScheme.Touch:
          return _mobileYOffset;
        default:
          return 0f;
      }
    }
  }

  Camera _camera;
  float _cameraZoom;
  float frontline_pos_last;
  Vector3 _startMousePosition;
  private Coroutine fadeTextRoutine;
  private Coroutine shakeCameraRoutine;
  private Vector3 _newCameraPos;
  private float _shakeCameraTimer = 0f;
  private float _shakeCameraMagnitude;
  private float _stableY;
  private float _stableZ;

  /// <summary>
  /// The unshifted y and z are stored before YOffset is applied, so automatic following can rebuild
  /// y as _stableY + YOffset without adding the offset twice. The first periodic frontline refresh
  /// is held off for one second.
  /// </summary>
  void Start() {
    _stableY = transform.position.y;
    _stableZ = transform.position.z;
    infoDisplay.SetActive(false);
    frontline_pos_last = 0f;
    _camera = GetComponent<Camera>();
    _cameraZoom = SaveDataManager.Instance.playerSettings.cameraZoom;
    _camera.orthographicSize = _cameraZoom;

    _cameraTimer = Time.time + 1f;
    _newCameraPos = transform.position;
    _newCameraPos.y += YOffset;
    transform.position = _newCameraPos;
  }

  /// <summary>
  /// Each frame the lens moves by diff times 2·deltaTime, e.g. a size of 1.5 aiming at 2.0 with
  /// deltaTime 0.016 gains 0.016. When deltaTime is zero, one frame at the target frame rate is
  /// used instead, and the result is clamped so it never overshoots the target.
  /// </summary>
  private void HandleZoom() {
    float diff = _cameraZoom - _camera.orthographicSize;
    float mult = 2f;
    if (Time.deltaTime != 0) {
      mult *= Time.deltaTime;
    } else {
      mult *= 1f / (Application.targetFrameRate);
    }
    _camera.orthographicSize += diff * mult;
    if (diff > 0) {
      if (_camera.orthographicSize > _cameraZoom) {
        _camera.orthographicSize = _cameraZoom;
      }
    } else {
      if (_camera.orthographicSize < _cameraZoom) {
        _camera.orthographicSize = _cameraZoom;
      }
    }
  }

  void Update() {
    this.CheckInput();
  }

  void LateUpdate() {
    if (SaveDataManager.Instance.playerSettings.cameraMode != "manual") {
      this.FollowFrontline();
      // The jitter is added after FollowFrontline has recorded frontline_pos_last, and
      // _newCameraPos is rebuilt on every call, so the shake does not accumulate.
      if (this._shakeCameraTimer > Time.time) {
        float randX = UnityEngine.Random.Range(-1f, 1f) * _shakeCameraMagnitude;
        float randY = UnityEngine.Random.Range(-1f, 1f) * _shakeCameraMagnitude;
        this._newCameraPos = new Vector3(this._newCameraPos.x + randX, this._newCameraPos.y + randY, this.transform.position.z);
      }
      // Snaps x and y to hundredths, e.g. 3.14159 becomes 3.14.
      transform.position = new Vector3(Mathf.Round(this._newCameraPos.x * 100f) / 100f, Mathf.Round(this._newCameraPos.y * 100f) / 100f, this._newCameraPos.z);
    } else {
      switch (MainManager.CurrentControlScheme) {
        case Common.EControlScheme.Mouse:
        case Common.EControlScheme.Keyboard:
          FollowMouse();
          // Cleared because CheckControllerInput only reacts to the stick when no gamepad pan is
          // in progress.
          _controllerCameraMoving = false;
          break;
        case Common.EControlScheme.Gamepad:
          FollowController();
          break;
        case Common.EControlScheme.Touch:
          FollowTouch();
          _controllerCameraMoving = false;
          break;
      }
    }
  }

  /// <summary>
  /// Any mode other than "automatic" switches to automatic, which also picks the frontline dwarf at
  /// once. The localization key is the mode plus " camera", e.g. "manual camera".
  /// </summary>
  public void SwitchCameraMode() {
    if (SaveDataManager.Instance.playerSettings.cameraMode == "automatic") {
      SaveDataManager.Instance.playerSettings.cameraMode = "manual";
    } else {
      SaveDataManager.Instance.playerSettings.cameraMode = "automatic";
      _cameraDwarf = teamManager.FindFrontline(false);
    }
    string switchModeText = LocalizationManager.Instance.GetLocalizedString("Battlefield", SaveDataManager.Instance.playerSettings.cameraMode + " camera");
    this.DisplayInfoText(switchModeText, 2f);
  }

  /// <summary>
  /// Positive scroll shrinks the orthographic size, zooming in by 0.05 per scroll unit; scrolling
  /// over either DPS meter is ignored.
  /// </summary>
  private void CheckInput() {
    float zoomSpeed = 0.05f;

    bool saveNewZoomSetting = false;
    const float ZOOM_MAX = 2.7f;
    const float ZOOM_MIN = 1.35f;

    switch (MainManager.CurrentControlScheme) {
      case Common.EControlScheme.Mouse:
      case Common.EControlScheme.Keyboard:
        if (Input.mouseScrollDelta.y != 0
            && !dpsMeter.IsPointerOverUIElement() && !dpsMeterEnemy.IsPointerOverUIElement()) {
          _cameraZoom -= Input.mouseScrollDelta.y * zoomSpeed;
          saveNewZoomSetting = true;
        }
        break;
      case Common.EControlScheme.Gamepad:
        Player player = Rewired.ReInput.players.GetPlayer(0);

        float axis = player.GetAxis((int)PlayerActions.Zoom);
        if (Mathf.Abs(axis) > 0.01f) {
          _cameraZoom -= axis * zoomSpeed;
          saveNewZoomSetting = true;
        }

        this.CheckControllerInput(player);
        break;
      case Common.EControlScheme.Touch:
        // Spreading two fingers makes the current distance larger than the previous one, so the
        // difference is negative and the view zooms in; e.g. going from 100 to 110 pixels lowers
        // the size by 0.5.
        if (Input.touchSupported && Input.touchCount == 2) {
          // Store both touches.
          Touch touchZero = Input.GetTouch(0);
          Touch touchOne = Input.GetTouch(1);

          // Find the position in the previous frame of each touch.
          Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
          Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

          // Find the magnitude of the vector (the distance) between the touches in each frame.
          float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
          float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

          // Find the difference in the distances between each frame.
          float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
          _cameraZoom += deltaMagnitudeDiff * zoomSpeed;
          saveNewZoomSetting = true;
        }
        break;
    }

    // The clamp runs every frame, but the setting is written back only when input changed the
    // zoom, and easing continues either way.
    _cameraZoom = Mathf.Clamp(_cameraZoom, ZOOM_MIN, ZOOM_MAX);
    if (saveNewZoomSetting) {
      SaveDataManager.Instance.playerSettings.cameraZoom = _cameraZoom;
    }
    HandleZoom();
  }

  /// <summary>
  /// A new message restarts the fade so it gets its full time; with fadeTime 0 the text stays until
  /// a later fade hides it.
  /// </summary>
  private void DisplayInfoText(string text, float fadeTime = 0f) {
    infoDisplay.SetActive(true);
    TMP_Text infoText = infoDisplay.GetComponent<TMP_Text>();
    infoText.text = text;
    if (fadeTime > 0) {
      if (fadeTextRoutine != null) {
        StopCoroutine(fadeTextRoutine);
      }
      fadeTextRoutine = StartCoroutine(FadeTextToZeroAlpha(fadeTime, infoText));
    }
  }

  /// <summary>
  /// Holds the text opaque for one second, then lowers alpha by deltaTime/time per frame, so a
  /// 2-second fade is gone about three seconds after it starts.
  /// </summary>
  public IEnumerator FadeTextToZeroAlpha(float time, TMP_Text text) {
    text.color = new Color(text.color.r, text.color.g, text.color.b, 1f);
    yield return new WaitForSeconds(1f);
    while (text.color.a > 0.0f) {
      text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a - (Time.deltaTime / time));
      yield return null;
    }
    this.infoDisplay.SetActive(false);
  }

  /// <summary>
  /// Pans only on x, by ten times the viewport-space movement since the last frame. The sign is
  /// reversed so the scene follows the cursor, e.g. dragging right moves the camera left, and
  /// frontline_pos_last is updated so automatic mode resumes from here.
  /// </summary>
  void FollowMouse() {
    if (Input.GetMouseButtonDown(0)) {
      _startMousePosition = Input.mousePosition;
    } else if (Input.GetMouseButton(0)) {
      Vector3 difference = Camera.main.ScreenToViewportPoint(_startMousePosition - Input.mousePosition);
      Vector3 translation = new Vector3(difference.x * 10f, 0f, 0f);
      transform.Translate(translation, Space.World);

      _startMousePosition = Input.mousePosition;
      this.frontline_pos_last = transform.position.x;
    }
  }

  void FollowTouch() {
    TouchController touch = TouchController.Instance;
    if (TouchController.Instance == null) {
      return;
    }

    Vector3 mousePosition = touch.ScreenPosition;

    if (touch.PressDown) {
      _startMousePosition = mousePosition;
    }

    if (touch.PressActive) {
      Vector3 difference = Camera.main.ScreenToViewportPoint(_startMousePosition - mousePosition);
      Vector3 translation = new Vector3(difference.x * 10f, 0f, 0f);
      transform.Translate(translation, Space.World);

      _startMousePosition = mousePosition;
      this.frontline_pos_last = transform.position.x;
    }
  }

  DwarfCombat _cameraDwarf;
  float _cameraTimer;
  /// <summary>
  /// A focus dwarf from BattleManager overrides everything. Otherwise the current target is kept,
  /// replaced at once when it is not grounded, and refreshed every 0.5 seconds.
  /// </summary>
  private void FindCameraDwarf() {
    if (BattleManager.Instance.GetFocusDwarf() != null) {
      _cameraDwarf = BattleManager.Instance.GetFocusDwarf();
    } else {
      if (_cameraDwarf == null) {
        _cameraDwarf = teamManager.FindFrontline(false);
      }

      if (_cameraDwarf != null && !_cameraDwarf.IsGrounded()) {
        _cameraDwarf = teamManager.FindFrontline(false);
      } else if (Time.time > _cameraTimer) {
        _cameraTimer = Time.time + 0.5f;
        _cameraDwarf = teamManager.FindFrontline(false);
      }
    }
  }

  void FollowFrontline() {
    this.FindCameraDwarf();

    float x = 0f;
    if (_cameraDwarf == null) {
      x = this.frontline_pos_last;
    } else {
      x = (_cameraDwarf.transform.position.x + 0.36f);
    }

    _newCameraPos = new Vector3(x, _stableY + YOffset, _stableZ);

    // Gaps over 0.1 are closed a fifth at a time per call, capped at 5 units, e.g. last x 10 and
    // target 15 gives 11; smaller gaps snap straight to the target.
    float distanceFromLast = this.frontline_pos_last - x;
    if (Mathf.Abs(distanceFromLast) > 0.1f) {
      float speedMultiplier = Mathf.Clamp(distanceFromLast / 5f, -5f, 5f);
      _newCameraPos = new Vector3(this.frontline_pos_last - speedMultiplier, _stableY + YOffset, _stableZ);
    }

    this.frontline_pos_last = _newCameraPos.x;
  }

  bool _controllerCameraMoving;
  float _rampValue;
  float _rampStartValue;
  /// <summary>
  /// While the stick is held, _rampValue accumulates elapsed time and _rampCurve turns it into a
  /// pan speed scaled by the axis. It resets only when the stick is released after moving.
  /// </summary>
  void FollowController() {
    Player player = Rewired.ReInput.players.GetPlayer(0);
    float axis = player.GetAxis((int)PlayerActions.Scroll);
    if (Mathf.Abs(axis) <= 0.01) {
      if (_controllerCameraMoving == true) {
        this._rampValue = 0f;
      }
      _controllerCameraMoving = false;
      return;
    }

    _rampValue += Time.deltaTime;
    Vector3 translation = new Vector3(_rampCurve.Evaluate(_rampValue) * axis, 0f, 0f);
    transform.Translate(translation, Space.World);

    _controllerCameraMoving = true;
  }

  /// <summary>
  /// Releasing the mode button toggles the mode. Otherwise a stick push from rest while in
  /// automatic mode switches to manual, and because this runs in Update, the same frame's
  /// LateUpdate already pans manually.
  /// </summary>
  void CheckControllerInput(Player player) {
    if (player.GetButtonUp((int)PlayerActions.ChangeCameraScrollMode)) {
      this.SwitchCameraMode();
    } else if (!_controllerCameraMoving) {
      float axis = player.GetAxis((int)PlayerActions.Scroll);
      if (Mathf.Abs(axis) <= 0.01) { return; }
      if (SaveDataManager.Instance.playerSettings.cameraMode == "automatic") {
        SaveDataManager.Instance.playerSettings.cameraMode = "manual";
        string switchModeText = LocalizationManager.Instance.GetLocalizedString("Battlefield", SaveDataManager.Instance.playerSettings.cameraMode + " camera");
        this.DisplayInfoText(switchModeText, 2f);
      }
    }
  }

  /// <summary>
  /// Ignored in manual mode or when screen shake is not "on"; a new call replaces the end time and
  /// magnitude of any shake in progress.
  /// </summary>
  public void ShakeCamera(float duration, float magnitude) {
    if (SaveDataManager.Instance.playerSettings.cameraMode == "manual") {
      return;
    }

    if (SaveDataManager.Instance.playerSettings.screenShake != "on") { return; }

    this._shakeCameraTimer = Time.time + duration;
    this._shakeCameraMagnitude = magnitude;
  }
}
