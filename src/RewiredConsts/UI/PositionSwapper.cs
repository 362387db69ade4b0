/*
 * Swaps the world positions of pairs of UI elements, and rescales them, when the active control
 * scheme matches an entry's scheme. For any other scheme it restores the cached start positions
 * and scales. Awake caches each pair's start values before anything moves. OnEnable subscribes to
 * control-scheme changes and applies every entry at once. Each Apply works from the cached values,
 * so repeated calls never compound.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Ateo.Common;

using Platforms.Ui;
using Common;

namespace RewiredConsts.UI
{
	public class PositionSwapper : MonoBehaviour
	{
		[SerializeField] private PositionDeviceChangeEntry[] _entries;

		private void Awake() {
			// This must come before any Apply, because the cache is the baseline for both swapping
			// and restoring.
			StoreDefaultValues();
		}

		private void OnEnable() {
			MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
			OnControlSchemeChanged(MainManager.CurrentControlScheme);
		}


		private void OnDisable() {
			MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
		}


		private void StoreDefaultValues() {
			foreach (var entry in _entries) {
				entry.CachePositions();
			}
		}



		private void ApplyInputDeviceOverrides() {
			foreach (var entry in _entries) {
				entry.Apply(MainManager.CurrentControlScheme);
			}
		}

		/// <summary>
		/// The scheme argument is not used; the entries read MainManager.CurrentControlScheme.
		/// </summary>
		private void OnControlSchemeChanged(EControlScheme scheme) {
			ApplyInputDeviceOverrides();
		}

		[Serializable]
		public class PositionDeviceChangeEntry
		{
			/// <summary>
			/// The scheme in which this pair is swapped; any other scheme restores the start
			/// layout.
			/// </summary>
			[SerializeField] private EControlScheme _controlScheme;
			[SerializeField] private RectTransform firstToSwap;
			[SerializeField] private RectTransform secondToSwap;
			[SerializeField] private bool swapX = true;
			[SerializeField] private bool swapY = true;
			[SerializeField] private bool swapZ;
			[SerializeField] private float _swappedScaleFirst = 1f;
			[SerializeField] private float _swappedScaleSecond = 1f;


			private Vector3 _startPosFirst;
			private Vector3 _startPosSecond;
			private Vector3 _startScaleFirst;
			private Vector3 _startScaleSecond;

			public void CachePositions() {
				_startPosFirst = firstToSwap.position;
				_startPosSecond = secondToSwap.position;

				_startScaleFirst = firstToSwap.localScale;
				_startScaleSecond = secondToSwap.localScale;
			}

			public void Apply(EControlScheme currentScheme) {
				if (_controlScheme != currentScheme) {
					ReturnToPreviousPositions();
					return;
				}

				// Example: if first starts at (0,100,0), second starts at (200,50,0) and only
				// swapX is set, first goes to (200,100,0) and second to (0,50,0).
				Vector3 myCurrentPosFirst = _startPosFirst;
				Vector3 myCurrentPosSecond = _startPosSecond;

				Vector3 firstNewPos = _startPosFirst;
				Vector3 secondNewPos = _startPosSecond;

				if (swapX) {
					firstNewPos.x = myCurrentPosSecond.x;
					secondNewPos.x = myCurrentPosFirst.x;
				}

				if (swapY) {
					firstNewPos.y = myCurrentPosSecond.y;
					secondNewPos.y = myCurrentPosFirst.y;
				}

				if (swapZ) {
					firstNewPos.z = myCurrentPosSecond.z;
					secondNewPos.z = myCurrentPosFirst.z;
				}

				// Each element receives its own new position. With all three swap flags false, the
				// two elements stay on their start positions. With all three true, they trade
				// places completely.
				firstToSwap.position = firstNewPos;
				secondToSwap.position = secondNewPos;

				// The factor multiplies the cached start scale, so a start scale of 1 with a
				// factor of 0.8 gives 0.8 on every apply, never 0.64.
				firstToSwap.localScale = _startScaleFirst * _swappedScaleFirst;
				secondToSwap.localScale = _startScaleSecond * _swappedScaleSecond;
			}

			private void ReturnToPreviousPositions() {
				firstToSwap.position = _startPosFirst;
				secondToSwap.position = _startPosSecond;

				firstToSwap.localScale = _startScaleFirst;
				secondToSwap.localScale = _startScaleSecond;
			}



		}
	}
}
