/*
 * Randomizes a background Light2D once at start by drawing its intensity, a small horizontal
 * offset and its outer angle from inspector ranges. Mountain Pass, Glacier and Ruins switch the
 * object off instead.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

[RequireComponent(typeof(Light2D))]
public class LightControlBattlefieldBackground : MonoBehaviour
{
    public float intensityMin;
    public float intensityMax;

    public float outerSpotAngleMin;
    public float outerSpotAngleMax;

    Light2D _lightSource;

    void Start()
    {
        var biome = MainManager.Instance.GetBiome();
        switch (biome)
        {
            case MainManager.Biome.MountainPass: gameObject.SetActive(false); break;
            case MainManager.Biome.Glacier: gameObject.SetActive(false); break;
            case MainManager.Biome.Ruins: gameObject.SetActive(false); break;
            default: break;
        }

        // The Mountain Pass branch multiplies the drawn angle by 1.5 and both intensity bounds by
        // 0.7, so an angle range of 10 to 20 becomes 15 to 30.
        var angleMultiplier = 1f;
        if (biome == MainManager.Biome.MountainPass)
        {
            angleMultiplier = 1.5f;
            intensityMin *= 0.7f;
            intensityMax *= 0.7f;
        }

        _lightSource = GetComponent<Light2D>();
        _lightSource.intensity = Random.Range(intensityMin, intensityMax);

        var position = _lightSource.transform.position;
        // The light moves by up to one unit either way on x, while y and z keep their scene
        // values.
        position.x = position.x + Random.Range(-1f, 1f);
        _lightSource.transform.position = position;

        _lightSource.pointLightOuterAngle = Random.Range(outerSpotAngleMin, outerSpotAngleMax) * angleMultiplier;
    }

    void Update() { }
}
