/*
 * Draws gamepad navigation hints around the selected UI element. A center marker follows the
 * selection, and up to four arrows point toward its down, left, right and up neighbours, bobbing
 * through a pivot animation. Selection changes are acted on only in gamepad mode. The canvas group
 * fades out when the parent navigation layer is not current, when the selection has no Selectable,
 * or when the scheme leaves gamepad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using DG.Tweening;
using Ateo.Common;
using OPS.AntiCheat;
using Platforms.Ui;
using Common;

namespace RewiredConsts.RuneCircleScene
{
	public class NavigationVisuals : MonoBehaviour
	{
		[SerializeField] private float _fadeDuration = 0.1f;
		[SerializeField] private RectTransform _center;
		[SerializeField] private List<Image> _availableArrows = new List<Image>();
		[SerializeField] private CanvasGroup _canvasGroup;
		[SerializeField] private Vector2 _arrowAnimation;


		private GameObject _target;
		private NavigationLayer _navigationLayer;

		private void Start() {
			_navigationLayer = GetComponentInParent<NavigationLayer>();

			if (_availableArrows.Count < 4) {
				Debug.LogWarning("Navigation Visuals: Not enough Arrows Referenced!");
			}

			// Starts hidden: the instant path sets alpha to 0 without a tween.
			ChangeVisibilityArrows(false, true);
			MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
		}

		private void OnDestroy() {
			MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
		}

		private void OnEnable() {
			SelectableChangeManager.OnSelectionChanged += OnSelectionChanged;

			if (SelectableChangeManager.Singleton != null) {
				// Syncs once with the selection that already exists, so the visuals match even
				// before the next change event.
				OnSelectionChanged(SelectableChangeManager.Singleton.CurrentSelection);
			}
		}

		private void OnDisable() {
			SelectableChangeManager.OnSelectionChanged -= OnSelectionChanged;
		}


		private void OnControlSchemeChanged(EControlScheme scheme) {
			ChangeVisibilityArrows(scheme == EControlScheme.Gamepad, false);
		}

		private void OnSelectionChanged(GameObject newSelection) {
			// If we're not in gamepad mode, we don't need to continue
			if (MainManager.CurrentControlScheme != EControlScheme.Gamepad) {
				return;
			}

			_target = newSelection;
			TryVisualizeNavigation();
		}

		private void PositionCenterOnSelected() {
			_center.transform.position = _target.transform.position;
		}

		private void TryVisualizeNavigation() {
			if (_target == null) {
				return;
			}


			if (_navigationLayer != null && _navigationLayer != NavigationLayer.CurrentLayer) {
				ChangeVisibilityArrows(false, false);
				return;
			}


			var selectable = _target.GetComponent<Selectable>();

			if (selectable == null) {
				ChangeVisibilityArrows(false, false);
				return;
			}


			ChangeVisibilityArrows(true, false);

			// Center the Visual
			PositionCenterOnSelected();
			// Position each Arrow if available
			PositionArrows(selectable);
		}



		private void PositionArrows(Selectable selectable) {
			// Starts at -1 because the local function increments first; the four calls below map
			// to index 0 down, 1 left, 2 right and 3 up.
			int counter = -1;

			void DisplayArrowIfAvailable(Selectable other) {
				counter++;

				// When fewer than four arrows are referenced, the directions beyond the list are
				// skipped.
				if (_availableArrows.Count <= counter) {
					return;
				}

				Image item = _availableArrows[counter];

				RectTransform rT = item.rectTransform;
				// Kills tweens on the RectTransform, such as the endless pivot loop, before new
				// ones start, so loops don't stack on repeated selections.
				rT.DOKill();

				// Not a Selectable -> Fade out!
				if (other == null) {
					item.DOFade(0, _fadeDuration);
					return;
				}
				
				// Direction from the selected element to the neighbour, flattened to the UI plane;
				// the arrow's up axis is aimed along it.
				var target = other.transform.position - selectable.transform.position;
				target.z = 0;

				item.transform.up = target.normalized;
				item.DOFade(1, _fadeDuration);
				
				Vector2 pivot = rT.pivot;

				// The pivot y goes from _arrowAnimation.x to _arrowAnimation.y over 2 seconds and
				// back, without end, which shifts the arrow along its own axis.
				pivot.y = _arrowAnimation.x;
				rT.pivot = pivot;
				rT.DOPivotY(_arrowAnimation.y, 2).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
			}


			DisplayArrowIfAvailable(selectable.navigation.selectOnDown);
			DisplayArrowIfAvailable(selectable.navigation.selectOnLeft);
			DisplayArrowIfAvailable(selectable.navigation.selectOnRight);
			DisplayArrowIfAvailable(selectable.navigation.selectOnUp);
		}

		private void ChangeVisibilityArrows(bool visible, bool instant = false) {
			if (instant) {
				_canvasGroup.alpha = 0f;
				return;
			}

			_canvasGroup.DOFade(visible ? 1 : 0, _fadeDuration);
		}
	}
}
