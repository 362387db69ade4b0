/*
 * When this element is selected through axis navigation rather than other events, scrolls the
 * nearest parent ScrollRect, if any, to center it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Platforms.Ui;

namespace RewiredConsts.MainMenu
{
	public class DropdownSelectionHelper : MonoBehaviour, ISelectHandler
	{
		private void CheckIfOutOfBounds() {
			var scrollRect = GetComponentInParent<ScrollRect>();

			if (scrollRect != null) {
				scrollRect.ScrollToCenter(transform as RectTransform);
			}
		}


		public void OnSelect(BaseEventData eventData) {
			if (eventData is not AxisEventData) {
				return;
			}


			CheckIfOutOfBounds();
		}
	}
}
