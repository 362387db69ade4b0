/*
 * Switches the UI layout by screen aspect ratio. Once the ratio reaches an entry's threshold, that
 * entry reparents its targets under a new parent and turns two sets of objects off and on. Below
 * the threshold it puts the targets back under their original parents. Awake records the starting
 * parents, and OnEnable subscribes to resolution or orientation changes and applies every entry at
 * once against CanvasHelper's current ratio.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Ateo.Common;

using Platforms.Ui;

namespace Platforms.Ui
{
	public class AspectRatioUiLayoutOverrider : MonoBehaviour
	{
		[SerializeField] private UiLayoutOverrideEntry[] _sceneOverrides;

		private void Awake() {
			// This must run before any Apply, because restoring reads the parents captured here;
			// running it later would record parents that were already moved.
			StoreDefaultValues();
		}

		private void OnEnable() {
			CanvasHelper.OnResolutionOrOrientationChanged += OnScreenSizeChanged;
			OnScreenSizeChanged();
		}


		private void OnDisable() {
			CanvasHelper.OnResolutionOrOrientationChanged -= OnScreenSizeChanged;
		}


		private void StoreDefaultValues() {
			foreach (var entry in _sceneOverrides) {
				entry.StoreValues();
			}
		}



		private void ApplyLayoutOverrides() {
			float currentAspectRatio = CanvasHelper.AspectRatio;

			foreach (var entry in _sceneOverrides) {
				entry.Apply(currentAspectRatio);
			}
		}

		private void OnScreenSizeChanged() {
			ApplyLayoutOverrides();
		}


		[Serializable]
		public class UiLayoutOverrideEntry
		{
			public float MinAspectRatioToActivate;
			public Transform[] Targets;
			public Transform NewParent;
			public GameObject[] ObjectsToDisable;
			public GameObject[] ObjectsToEnable;
			private Transform[] _startParents;

			public void StoreValues() {
				_startParents = new Transform[Targets.Length];

				for (int i = 0; i < Targets.Length; i++) {
					var target = Targets[i];
					_startParents[i] = target.parent;
				}
			}

			public void Apply(float aspectRatio) {
				// Example: with a threshold of 1.5, a ratio of 2.0 gives true and the override
				// applies, while a ratio of 1.33 gives false and the start parents are restored.
				bool overrideParent = aspectRatio >= MinAspectRatioToActivate;

				foreach (var obj in ObjectsToDisable) {
					obj.SetActive(!overrideParent);
				}

				foreach (var obj in ObjectsToEnable) {
					obj.SetActive(overrideParent);
				}

				if (overrideParent) {
					// Without a NewParent the targets stay where they are, but the object toggles
					// above still take effect.
					if (NewParent != null) {
						SetParent(Targets, NewParent);
					}
				} else {
					SetParent(Targets, _startParents);
				}
			}

			private void SetParent(Transform[] targets, Transform parent) {
				foreach (var target in targets) {
					target.SetParent(parent, true);
				}
			}

			private void SetParent(Transform[] targets, Transform[] parents) {
				for (int i = 0; i < targets.Length; i++) {
					targets[i].SetParent(parents[i], true);
				}
			}
		}
	}
}
