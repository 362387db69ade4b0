/*
 * Forwards hover and named sound requests to SoundManager, and does nothing while no SoundManager
 * instance exists.
 */
using UnityEngine;

public class SoundUtils : MonoBehaviour
{
	public void PlayHoverSound()
	{
		if (SoundManager.Instance == null) return;
		SoundManager.Instance.PlayHoverSound();
	}

	public void PlaySound(string soundName)
	{
		if (SoundManager.Instance == null) return;
		// Always plays unpitched.
		SoundManager.Instance.PlaySound(soundName, false, 0.8f, 1.2f);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
