using System;
using System.Collections.Generic;
using Common;
using Common.Display;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Platforms.Ui
{
	/// <summary>
	/// A screen, window or popup that gamepad navigation is confined to. Layers stack in the order
	/// they are enabled: an enabled layer becomes the current one, and a disabled layer leaves the
	/// stack, so the one below it is current again. A sub-layer (a section inside a layer, such as
	/// the rows of a settings page) does not take over when enabled; it is entered with
	/// SelectSubLayer and left with EscapeSubLayer. A layer that becomes current gets back its last
	/// selection (or its first selectable) on gamepad.
	/// </summary>
	public class NavigationLayer : MonoBehaviour
	{
		private static readonly List<NavigationLayer> _layerStack = new List<NavigationLayer>();
		private static NavigationLayer _currentLayer;

		/// <summary>The top of the stack, or null when no layer is enabled.</summary>
		public static NavigationLayer CurrentLayer => _currentLayer;

		/// <summary>Raised before the current layer changes, while the old one is still current.</summary>
		public static event Action OnPreLayerChange;
		/// <summary>Raised after the current layer has changed.</summary>
		public static event Action OnCurrentLayerChanged;

		public event Action OnLayerSelected;
		public event Action OnLayerDeselected;

		[SerializeField] private Selectable _firstSelected;
		[SerializeField] private bool _rememberLastSelection = true;
		[SerializeField] private bool _isSubLayer;
		[SerializeField, Tooltip("Navigation searches only the selectables under this layer")]
		private bool _gatherSelectables;
		[SerializeField, Tooltip("Hides and blocks the quick navigation while this layer is current")]
		private bool _blockQuickNavigation;
		[SerializeField] private GlyphSelection _glyphSelection;
		[SerializeField] private TooltipFollowMouse.TooltipPositionPriority[] _tooltipPositionPriorityOverride;

		private readonly List<Selectable> _selectablesUnderLayer = new List<Selectable>();
		private bool _interactable = true;
		private bool _restoreSelectionPending;

		public Selectable FirstSelected => _firstSelected;
		public bool RememberLastSelection => _rememberLastSelection;
		public bool GatherSelectables => _gatherSelectables;
		public bool BlockQuickNavigation => _blockQuickNavigation;
		public GlyphSelection GlyphSelection => _glyphSelection;
		public TooltipFollowMouse.TooltipPositionPriority[] TooltipPositionPriorityOverride => _tooltipPositionPriorityOverride;

		/// <summary>
		/// The selection under this layer when it was last left (or last seen while current); given
		/// back when the layer is current again and RememberLastSelection is set.
		/// </summary>
		public GameObject LastSelectedGameObject { get; set; }

		/// <summary>The active selectables under this layer (not under a nested layer), gathered when it becomes current.</summary>
		public List<Selectable> SelectablesUnderLayer => _selectablesUnderLayer;

		/// <summary>
		/// Whether the layer's controls take input (through its CanvasGroup, when it has one). A
		/// layer becomes interactable again when it becomes current.
		/// </summary>
		public bool Interactable
		{
			get => _interactable;
			set
			{
				_interactable = value;
				CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
				if (canvasGroup != null)
				{
					canvasGroup.interactable = value;
				}
			}
		}

		public static bool IsCurrentLayer(GameObject target)
		{
			if (_currentLayer == null || target == null)
			{
				return false;
			}

			return target.GetComponentInParent<NavigationLayer>() == _currentLayer;
		}

		/// <summary>
		/// Enters the enabled sub-layer directly under the current layer.
		/// </summary>
		public static void SelectSubLayer()
		{
			if (_currentLayer == null)
			{
				return;
			}

			foreach (NavigationLayer layer in _currentLayer.GetComponentsInChildren<NavigationLayer>())
			{
				if (layer == _currentLayer || !layer._isSubLayer || layer.ParentLayer() != _currentLayer)
				{
					continue;
				}

				Push(layer);
				return;
			}
		}

		/// <summary>
		/// Leaves the current sub-layer, back to the layer it was entered from.
		/// </summary>
		public static void EscapeSubLayer()
		{
			if (_currentLayer == null || !_currentLayer._isSubLayer)
			{
				return;
			}

			_layerStack.Remove(_currentLayer);
			UpdateCurrentLayer();
		}

		/// <summary>
		/// Gathers again after selectables under the layer were shown or hidden.
		/// </summary>
		public void RegatherSelectables()
		{
			_selectablesUnderLayer.Clear();
			foreach (Selectable selectable in GetComponentsInChildren<Selectable>())
			{
				if (selectable.GetComponentInParent<NavigationLayer>() == this)
				{
					_selectablesUnderLayer.Add(selectable);
				}
			}
		}

		private void OnEnable()
		{
			MainManager.OnControlSchemeChanged += OnControlSchemeChanged;

			if (!_isSubLayer)
			{
				Push(this);
			}
		}

		private void OnDisable()
		{
			MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;

			// Sub-layers entered from this layer go with it.
			bool changed = false;
			for (int i = _layerStack.Count - 1; i >= 0; i--)
			{
				NavigationLayer layer = _layerStack[i];
				if (layer == null || layer == this || (layer._isSubLayer && layer.transform.IsChildOf(transform)))
				{
					_layerStack.RemoveAt(i);
					changed = true;
				}
			}

			if (changed)
			{
				UpdateCurrentLayer();
			}
		}

		private void Update()
		{
			if (_currentLayer != this)
			{
				return;
			}

			if (_restoreSelectionPending)
			{
				_restoreSelectionPending = false;
				RestoreSelection();
			}

			if (_rememberLastSelection && EventSystem.current != null)
			{
				GameObject selected = EventSystem.current.currentSelectedGameObject;
				if (selected != null && selected != LastSelectedGameObject && IsUnderThisLayer(selected))
				{
					LastSelectedGameObject = selected;
				}
			}
		}

		private static void Push(NavigationLayer layer)
		{
			_layerStack.Remove(layer);
			_layerStack.Add(layer);
			UpdateCurrentLayer();
		}

		private static void UpdateCurrentLayer()
		{
			_layerStack.RemoveAll(layer => layer == null);
			NavigationLayer next = _layerStack.Count > 0 ? _layerStack[_layerStack.Count - 1] : null;
			if (next == _currentLayer)
			{
				return;
			}

			OnPreLayerChange?.Invoke();

			NavigationLayer previous = _currentLayer;
			_currentLayer = next;

			if (previous != null)
			{
				previous.Deselected();
			}

			if (next != null)
			{
				next.Selected();
			}

			OnCurrentLayerChanged?.Invoke();
		}

		private void Selected()
		{
			Interactable = true;
			if (_gatherSelectables)
			{
				RegatherSelectables();
			}

			// Given back on the layer's next Update, once the objects enabled with it are active,
			// unless a listener selects something under the layer first.
			_restoreSelectionPending = true;
			OnLayerSelected?.Invoke();
		}

		private void Deselected()
		{
			_restoreSelectionPending = false;
			if (_rememberLastSelection && EventSystem.current != null)
			{
				GameObject selected = EventSystem.current.currentSelectedGameObject;
				if (selected != null && IsUnderThisLayer(selected))
				{
					LastSelectedGameObject = selected;
				}
			}

			// Listeners may still replace the remembered object.
			OnLayerDeselected?.Invoke();
		}

		private void RestoreSelection()
		{
			if (MainManager.CurrentControlScheme != EControlScheme.Gamepad || EventSystem.current == null)
			{
				return;
			}

			GameObject selected = EventSystem.current.currentSelectedGameObject;
			if (selected != null && selected.activeInHierarchy && IsUnderThisLayer(selected))
			{
				return;
			}

			if (_rememberLastSelection && LastSelectedGameObject != null && LastSelectedGameObject.activeInHierarchy)
			{
				EventSystem.current.SetSelectedGameObject(LastSelectedGameObject);
				return;
			}

			if (_firstSelected != null && _firstSelected.gameObject.activeInHierarchy && _firstSelected.IsInteractable())
			{
				_firstSelected.Select();
			}
		}

		private void OnControlSchemeChanged(EControlScheme scheme)
		{
			// Switching to gamepad needs a selection to navigate from.
			if (scheme == EControlScheme.Gamepad && _currentLayer == this)
			{
				_restoreSelectionPending = true;
			}
		}

		private NavigationLayer ParentLayer()
		{
			return transform.parent != null ? transform.parent.GetComponentInParent<NavigationLayer>() : null;
		}

		private bool IsUnderThisLayer(GameObject target)
		{
			return target.transform.IsChildOf(transform) && target.GetComponentInParent<NavigationLayer>() == this;
		}
	}
}
