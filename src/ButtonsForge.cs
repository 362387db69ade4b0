/*
 * Forge scene button handler whose back action unloads the current scene through
 * SceneControlManager.
 */
using UnityEngine;

public class ButtonsForge : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void BackButton()
	{
		SceneControlManager.Instance.UnloadCurrentScene();
	}
} // End of class ButtonsForge
