using UnityEngine;

// Sets the volume of all sounds played to the volume set in the settings
[RequireComponent(typeof(AudioSource))]
public class AdjustAudioToSettings : MonoBehaviour
{
	private AudioSource _audioSource;

	private void Awake()
	{
		_audioSource = GetComponent<AudioSource>();
		// Reads SoundManager.Instance in Awake, so the manager must exist first; later volume
		// changes are not applied.
		_audioSource.volume = SoundManager.Instance.soundVolume;
	}
}
