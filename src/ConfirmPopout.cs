using System;
using UnityEngine;
using TMPro;

public class ConfirmPopoutEventArgs : EventArgs
{
	public string confirmMessage;
}

public class ConfirmPopout : MonoBehaviour
{
	public TMP_Text confirmText;
	[HideInInspector] public event EventHandler<ConfirmPopoutEventArgs> OnConfirmClicked;
	[HideInInspector] public event Action OnDeclined;

	private string _confirmMessage = "";
	private bool _hasbeenConfirmed = false;

	public void SetConfirmText(string entryText)
	{
		confirmText.text = entryText;
	}

	public void SetConfirmMessage(string confirmMessage)
	{
		_confirmMessage = confirmMessage;
	}

	public void Confirm()
	{
		// Confirm fires at most once per enable; OnEnable resets the flag.
		if (_hasbeenConfirmed) { return; }
		OnConfirmClicked?.Invoke(this, new ConfirmPopoutEventArgs { confirmMessage = _confirmMessage });
		_hasbeenConfirmed = true;
	}

	public void Decline()
	{
		OnDeclined?.Invoke();
	}

	/// <summary>
	/// To be used in BF UI Action Button, so they can dynamically change confirm action. 
	/// Takes in a parameterless action, which applies to the right subscribed action here.
	/// </summary>
	public void SetConfirmAction(Action action)
	{
		// Replaces every earlier subscriber with the single given action.
		OnConfirmClicked = null;
		OnConfirmClicked += (sender, args) => action();
	}

	private void OnEnable()
	{
		_hasbeenConfirmed = false;
	}
	private void OnDisable()
	{
		// Handlers are dropped on disable, so subscribers must resubscribe each time the popup
		// opens.
		OnConfirmClicked = null;
		OnDeclined = null;
	}
}
