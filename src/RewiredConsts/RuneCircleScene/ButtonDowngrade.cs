/*
 * Touch-only rune circle button that toggles downgrade mode on click and swaps its image as the
 * mode changes. Start hides the button for non-touch control schemes or when the rune circle
 * manager cannot reset. Otherwise it subscribes to the rune circle's downgrade-state event and
 * syncs the image once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


using TMPro;

using DG.Tweening;

using Ateo.Common;
using Common;

namespace RewiredConsts.RuneCircleScene
{
	/// <summary>
	/// Button used in the rune Circle to downgrade modifiers.
	/// </summary>
	public class ButtonDowngrade : IconButton
	{
		[SerializeField] private Sprite _upgradeSprite;
		[SerializeField] private Sprite _downgradeSprite;
		[SerializeField] private Image _image;

		protected override void Start()
		{
			base.Start ();

			if (!Application.isPlaying) {
				return;
			}
			// If the button is hidden here, it never subscribes, so OnDestroy's unsubscribe has
			// nothing to remove.
			if (MainManager.CurrentControlScheme != EControlScheme.Touch || !RuneCircleManager.Instance.canReset) {
				base.gameObject.SetActive(false);
				return;
			}

			RuneCircle.Instance.OnDowngradeStateChanged += OnDowngradeStateChanged;
			OnDowngradeStateChanged();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (RuneCircle.Instance != null) {
				RuneCircle.Instance.OnDowngradeStateChanged -= OnDowngradeStateChanged;
			}
		}


		private void OnDowngradeStateChanged()
		{
			// The sprite names the opposite mode: the downgrade sprite shows while not
			// downgrading, and the upgrade sprite shows while downgrading.
			_image.sprite = !RuneCircle.Instance.IsDowngrading ? _downgradeSprite : _upgradeSprite;
		}

		public override void SymbolClicked ()
		{
			RuneCircle.Instance.ToggleDowngrade();
		}

		protected override void CreateTooltipText()
		{
			_tooltipText = LocalizationManager.Instance.GetLocalizedString("Mobile", "DOWNGRADE_INFO");
		}
	}
}
