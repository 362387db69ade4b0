using System;
using OPS.AntiCheat;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Platforms.Ui
{
	/// <summary>
	/// Persistent singleton that watches the EventSystem's selection and tells listeners whenever the
	/// selected object changes, whatever changed it (navigation, a click, code).
	/// </summary>
	public class SelectableChangeManager : PersistentSingleton<SelectableChangeManager>
	{
		/// <summary>Raised with the new selection (null when nothing is selected).</summary>
		public static event Action<GameObject> OnSelectionChanged;

		public GameObject CurrentSelection { get; private set; }

		protected override void Awake()
		{
			// Only the first instance is kept across scene loads.
			if (!Exists)
			{
				DontDestroyOnLoad(gameObject);
			}

			base.Awake();
		}

		// Late, so a selection made anywhere during this frame's updates is seen this frame.
		private void LateUpdate()
		{
			GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
			if (selected == CurrentSelection)
			{
				return;
			}

			CurrentSelection = selected;
			OnSelectionChanged?.Invoke(selected);
		}

		/// <summary>
		/// Selects the selected object again, so its select handlers (tooltips, frames) run anew.
		/// </summary>
		public void ReselectSelectedObject()
		{
			if (EventSystem.current == null)
			{
				return;
			}

			GameObject selected = EventSystem.current.currentSelectedGameObject;
			if (selected == null)
			{
				return;
			}

			EventSystem.current.SetSelectedGameObject(null);
			EventSystem.current.SetSelectedGameObject(selected);
		}
	}
}
