/*
 * Moves this object to the mouse position, or, with a gamepad, to the selected UI element. It runs
 * in LateUpdate, after that frame's Update calls have changed the selection.
 */
using Common;
using Platforms.Ui;
using OPS.AntiCheat;
using UnityEngine;

public class ItemFollowMouse : MonoBehaviour
{
	private void Awake()
	{
		this._mainCamera = Camera.main;
	}

	private void LateUpdate()
	{
		if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
		{
			this.FollowCurrentSelection();
			return;
		}
		this.FollowMouse();
	}

	private void FollowMouse()
	{
		// Assigning a Vector2 sets z to 0, so the object sits on the z = 0 plane.
		Vector3 vector = this._mainCamera.ScreenToWorldPoint(Input.mousePosition);
		Vector2 v = new Vector2(vector.x, vector.y);
		base.transform.position = v;
	}

	private void FollowCurrentSelection()
	{
		if (!PersistentSingleton<SelectableChangeManager>.Exists)
		{
			return;
		}
		GameObject currentSelection = PersistentSingleton<SelectableChangeManager>.Singleton.CurrentSelection;
		if (currentSelection == null)
		{
			return;
		}
		Vector3 position = currentSelection.transform.position;
		Vector3 position2 = base.transform.position;
		position.z = position2.z;
		// Eases toward the selection over about 0.1 seconds while keeping its own z. The velocity
		// field carries SmoothDamp's state from frame to frame.
		position2 = Vector3.SmoothDamp(position2, position, ref this._smoothDampVelocity, 0.1f, 20000f);
		base.transform.position = position2;
	}

	private Camera _mainCamera;

	private Vector3 _smoothDampVelocity;
}
