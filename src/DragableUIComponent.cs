/*
 * Moves this object with the mouse while the left button is held. Each press records the object's
 * position and the pointer's world point, and each held frame offsets the object by how far the
 * pointer has moved since.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragableUIComponent : EventTrigger
{
	private bool _startDragging = false;
	private Vector2 _mouseOffset;
	private Camera _cam;
	private Vector3 _dragOrigin;
	private Vector3 _posOrigin;

	private void Awake()
	{
		_cam = Camera.main;
		_mouseOffset = Vector2.zero;
	}

	private void Start()
	{

	}

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			_posOrigin = transform.position;
			_dragOrigin = _cam.ScreenToWorldPoint(Input.mousePosition);
		}

		if (Input.GetMouseButton(0))
		{
			Vector3 pos = _cam.ScreenToWorldPoint(Input.mousePosition);
			// For example, a press at world (0,0) with the pointer now at (3,1) gives a move of
			// (-3,-1), which places the object 3 right and 1 up of where it started.
			Vector3 move = _dragOrigin - pos;

			transform.position = _posOrigin - move;
		}
	}
}
