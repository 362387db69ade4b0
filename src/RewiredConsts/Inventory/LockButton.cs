/*
 * Icon button that switches the cursor between the lock cursor and the normal cursor on each
 * click. It keeps its symbol's outline in step with whether the lock cursor is active. OnEnable
 * subscribes to cursor changes and syncs once at once, and OnDisable unsubscribes only while
 * playing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Ateo.Common;

using DG.Tweening;

namespace RewiredConsts.Inventory
{
	public class LockButton : IconButton
	{
		private UISymbol _uiSymbol;



		protected override void Awake()
		{
			base.Awake();

			_uiSymbol = GetComponent<UISymbol>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			CursorManager.OnCursorChanged += OnCursorChanged;
			OnCursorChanged(CursorManager.Instance.CurrentCursorType);

		}


		protected override void OnDisable()
		{
			base.OnDisable();

			if (!Application.isPlaying) {
				return;
			}

			CursorManager.OnCursorChanged -= OnCursorChanged;
		}

		public override void SymbolClicked()
		{
			if (CursorManager.Instance.CurrentCursorType != CursorManager.CursorType.Lock) {
				CursorManager.Instance.SetLockCursor();
			} else {
				CursorManager.Instance.SetNormalCursor();
			}
		}

		private void OnCursorChanged(CursorManager.CursorType type)
		{
			// The type argument is not used; the manager's current cursor type is read instead.
			SellButton.SetOutlineDependingOnCursorState(_uiSymbol, CursorManager.Instance.CurrentCursorType, CursorManager.CursorType.Lock);
		}
	}
}
