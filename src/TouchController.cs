using System;
using UnityEngine;

/// <summary>
/// Persistent singleton that reads the touches each frame and tells the UI what the finger does: a
/// press, a long press (held still), a drag of an item, a swipe or a two-finger pinch. The state of
/// a touch stays readable on the frame it ends, so click, drop and end-drag handlers of that frame
/// still see it; it is cleared on the next frame without touches. Runs before other scripts, so
/// their updates see this frame's touch.
/// </summary>
[DefaultExecutionOrder(-10)]
public class TouchController : MonoBehaviour
{
	public static TouchController Instance;

	public static event Action OnLongPressDetected;
	public static event Action OnLongPressReleased;

	// Seconds a finger must stay down, within the move tolerance, to make a long press.
	[SerializeField] private float _longPressDuration = 0.5f;
	// Pixels a finger may move before the touch counts as moving (no long press, a swipe).
	[SerializeField] private float _moveTolerance = 20f;

	private bool _swipeDetectionEnabled;
	private bool _twoFingerGesturesEnabled;
	private TouchType _touchType = TouchType.None;
	private bool _touching;
	private bool _moved;
	private float _pressStartTime;
	private Vector2 _pressStartPosition;
	private float _lastPinchDistance;

	/// <summary>True only on the frame a finger goes down.</summary>
	public bool PressDown { get; private set; }

	/// <summary>A finger is down (or lifted this frame) and the touch has not become a long press.</summary>
	public bool PressActive { get; private set; }

	/// <summary>The current touch was held still long enough; stays true on the frame it ends.</summary>
	public bool LongPressActive { get; private set; }

	/// <summary>The current touch drags an item (SetTouchType(TouchType.Drag)).</summary>
	public bool DragActive => _touchType == TouchType.Drag;

	/// <summary>Set by drop targets during a drag, read when the drag ends.</summary>
	public bool Dropped { get; set; }

	/// <summary>A single finger moved beyond the tolerance while swipe detection is on.</summary>
	public bool SwipeActive { get; private set; }

	/// <summary>Two fingers are down while two-finger gestures are on.</summary>
	public bool PinchActive { get; private set; }

	/// <summary>
	/// Change of the distance between the two fingers this frame, in pixels; negative while they
	/// spread apart (zoom in).
	/// </summary>
	public float PinchDelta { get; private set; }

	/// <summary>Screen position of the touch (the midpoint of two fingers while pinching).</summary>
	public Vector3 ScreenPosition { get; private set; }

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

	public void EnableSwipeDetection(bool enable)
	{
		_swipeDetectionEnabled = enable;
		if (!enable)
		{
			SwipeActive = false;
		}
	}

	public void EnableTwoFingerGestures(bool enable)
	{
		_twoFingerGesturesEnabled = enable;
		if (!enable)
		{
			PinchActive = false;
			PinchDelta = 0f;
		}
	}

	/// <summary>
	/// Tells what the current touch is used for; it falls back to None when the touch ends.
	/// </summary>
	public void SetTouchType(TouchType touchType)
	{
		_touchType = touchType;
	}

	private void Update()
	{
		PressDown = false;
		PinchDelta = 0f;

		if (Input.touchCount == 0)
		{
			ResetTouch();
			return;
		}

		Touch touch = Input.GetTouch(0);
		bool ending = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;

		// A finger already lifted on an earlier frame is no touch any more.
		if (ending && !_touching)
		{
			ResetTouch();
			return;
		}

		if (!_touching || touch.phase == TouchPhase.Began)
		{
			BeginTouch(touch);
		}

		if (Input.touchCount >= 2 && _twoFingerGesturesEnabled)
		{
			UpdatePinch(touch, Input.GetTouch(1));
		}
		else
		{
			PinchActive = false;
			ScreenPosition = touch.position;
			UpdateSingleTouch(touch);
		}

		if (ending && Input.touchCount == 1)
		{
			EndTouch();
		}
	}

	private void BeginTouch(Touch touch)
	{
		_touching = true;
		_moved = false;
		_touchType = TouchType.None;
		_pressStartTime = Time.unscaledTime;
		_pressStartPosition = touch.position;
		ScreenPosition = touch.position;
		PressDown = true;
		PressActive = true;
		LongPressActive = false;
		SwipeActive = false;
	}

	private void UpdateSingleTouch(Touch touch)
	{
		if (!_moved && (touch.position - _pressStartPosition).magnitude > _moveTolerance)
		{
			_moved = true;
		}

		if (_moved && _swipeDetectionEnabled && _touchType != TouchType.Drag && !LongPressActive)
		{
			SwipeActive = true;
		}

		// A long press needs a finger held still, and not one that drags an item.
		if (!LongPressActive && !_moved && _touchType != TouchType.Drag &&
		    Time.unscaledTime - _pressStartTime >= _longPressDuration)
		{
			LongPressActive = true;
			PressActive = false;
			OnLongPressDetected?.Invoke();
		}
	}

	private void UpdatePinch(Touch first, Touch second)
	{
		float distance = (first.position - second.position).magnitude;
		ScreenPosition = (first.position + second.position) * 0.5f;

		if (PinchActive)
		{
			PinchDelta = _lastPinchDistance - distance;
		}

		_lastPinchDistance = distance;
		PinchActive = true;
		// Two fingers are a gesture, neither a press nor a swipe.
		_moved = true;
		PressActive = false;
		SwipeActive = false;
	}

	private void EndTouch()
	{
		// The flags stay as they are for this frame's handlers; only the release is told now.
		_touching = false;
		if (LongPressActive)
		{
			OnLongPressReleased?.Invoke();
		}
	}

	private void ResetTouch()
	{
		_touching = false;
		_moved = false;
		_touchType = TouchType.None;
		PressActive = false;
		LongPressActive = false;
		SwipeActive = false;
		PinchActive = false;
	}
}
