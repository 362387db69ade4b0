/*
 * Sets the global battlefield light's intensity once at start from the current biome: Forest gets
 * 0.75, Cave 0.8, and Mountain Pass, Glacier and Ruins 1.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

[RequireComponent(typeof(Light2D))]
public class LightControlGlobalBattlefield : MonoBehaviour
{
    Light2D _lightSource;

    void Start()
    {
        _lightSource = GetComponent<Light2D>();

        // A biome with no case here leaves the intensity already set on the Light2D unchanged.
        switch (MainManager.Instance.GetBiome())
        {
            case MainManager.Biome.Forest:
                _lightSource.intensity = 0.75f;
                return;

            case MainManager.Biome.MountainPass:
                _lightSource.intensity = 1f;
                return;

            case MainManager.Biome.Cave:
                _lightSource.intensity = 0.8f;
                return;

            case MainManager.Biome.Glacier:
                _lightSource.intensity = 1f;
                return;

            case MainManager.Biome.Ruins:
                _lightSource.intensity = 1f;
                return;
        }
    }

    void Update() { }
}
