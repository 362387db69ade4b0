/*
 * Sends rumble to each vibration-capable joystick of the first player, with the requested strength
 * and length scaled by inspector multipliers. It does nothing when the player settings set camera
 * mode to manual or rumble to anything but on, and disabling the component stops all vibration.
 */
using Rewired;
using UnityEngine;

public class RumbleManager : MonoBehaviour
{
    private Player _player;

    [SerializeField] private float intensityMultiplier = 1f;
    [SerializeField] private float durationMultiplier = 1f;

    private void Start()
    {
        _player = ReInput.players.GetPlayer(0);
    }

    private void OnDisable()
    {
        StopAll();
    }

    public void ShakeController(float intensity, float duration)
    {
        if (SaveDataManager.Instance.playerSettings.cameraMode == "manual") return;
        if (SaveDataManager.Instance.playerSettings.controllerRumble != "on") return;

        foreach (Joystick stick in _player.controllers.Joysticks)
        {
            if(stick.supportsVibration)
            {

                // Motors 0 and 1 get the same values. For example, intensity 0.5 and duration 0.2
                // with multipliers 1 and 2 give strength 0.5 for 0.4 seconds.
                if (stick.vibrationMotorCount > 0)
                {
                    stick.SetVibration(0, intensity * intensityMultiplier, duration * durationMultiplier);
                }

                if (stick.vibrationMotorCount > 1)
                {
                    stick.SetVibration(1, intensity * intensityMultiplier, duration * durationMultiplier);
                }
            }
        }
    }

    public void StopAll()
    {
        _player.StopVibration();
    }
}
