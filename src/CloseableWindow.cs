using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Windows tracked in _activeCloseableWindows can be closed with a hotkey; HasWindowsOpen is true
/// while any window is in that list.
/// </summary>
public class CloseableWindow : MonoBehaviour
{
	public IconGemClose iconGemClose;

	private ObjectFadeInOutAnimations _objectFadeInOutAnimations;

	public static List<CloseableWindow> _activeCloseableWindows = new List<CloseableWindow>();
	public static bool HasWindowsOpen { get { return _activeCloseableWindows.Count > 0; } }

	private void Awake()
	{
		_objectFadeInOutAnimations = GetComponent<ObjectFadeInOutAnimations>();

		if (iconGemClose == null)
		{
			// Happens when started the game from main menu and we need to open up a popup.
			// BF close button keeps Actives to be empty so Confirm popup thinks it was the only one being active and directly closes when ECR keycode is pressed.
			// Confirm popup Awake executes before BF close button can add to the Actives list because of Unity order of operations (child being woken up before parent).
			iconGemClose = FindAnyObjectByType<IconGemClose>(FindObjectsInactive.Include);
		}
	}

	// Automatically call Actives list add on enable
	private void OnEnable()
	{
		if (iconGemClose == null) return;

		// When IconGemClose refuses the window, it is neither animated nor tracked.
		if (!iconGemClose.AddObjectToClose(this))
		{
			return;
		}

		OpenWindow();
	}
	// Automatically remove Actives item on OnDisable (like from tooltip etc)
	private void OnDisable()
	{
		// Disabling a window by any means removes it from the list, so the list only holds enabled
		// windows.
		if (_activeCloseableWindows.Contains(this))
		{
			_activeCloseableWindows.Remove(this);
		}
	}

	public void OpenWindow()
	{
		// Runs animation
		if (_objectFadeInOutAnimations != null)
		{
			_objectFadeInOutAnimations.PanelFadeIn();
		}

		// Add object to be closed with hotkey
		if (!_activeCloseableWindows.Contains(this))
		{
			_activeCloseableWindows.Add(this);
		}
	}

	public void OpenInstant()
	{
		if (_objectFadeInOutAnimations != null)
		{
			_objectFadeInOutAnimations.OpenInstant();
		}
	}

	public void CloseWindow()
	{
		// Happens when we're closing EquipmentCopyWindow but did not open it, so window is deactivated and closeableObject already removed.
		if (iconGemClose == null)
		{
			// With no close icon the window is hidden at once, then still fades out if it has an
			// animation component.
			gameObject.SetActive(false);
		}
		else if (!iconGemClose.RemoveObjectToClose(this))
		{
			// Return if it's not on active list
			return;
		}

		// Runs animation
		if (_objectFadeInOutAnimations != null)
		{
			_objectFadeInOutAnimations.PanelFadeOut();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
