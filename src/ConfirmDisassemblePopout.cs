/*
 * Popout that asks to confirm a disassemble: confirming calls ForgeManager's DisassembleItem, and
 * either choice hides the popout itself.
 */
using UnityEngine;

public class ConfirmDisassemblePopout : MonoBehaviour
{
	public void ConfirmDisassemble()
	{
		ForgeManager.Instance.DisassembleItem();
		base.gameObject.SetActive(value: false);
	}

	public void CancelDisassemble()
	{
		base.gameObject.SetActive(value: false);
	}
} // End of class ConfirmDisassemblePopout
