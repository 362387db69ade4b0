/*
 * Shows a mythril drop whose sprite and particle effect are chosen by the rarity string, plays
 * that effect, and destroys the object 60 seconds later. Rarity is read only once in Start, so it
 * must be assigned before Start runs for it to have any effect.
 */
using UnityEngine;
using static MainManager;

public class MythrilDropBehaviour : MonoBehaviour
{
    [HideInInspector]
    public string rarity = "normal";

    ParticleSystem _particleSystem;

    public Sprite mythrilNormal;
    public Sprite mythrilGood;
    public Sprite mythrilRare;
    public Sprite mythrilEpic;
    public Sprite mythrilLegendary;
    public Sprite mythrilMythic;

    public SpriteRenderer spriteRenderer;

    void Start()
    {
        // Each rarity uses a child named after it with a "PS" suffix. If that child is missing,
        // Find returns null and the GetComponent call on it throws.
        switch (rarity)
        {
            case "normal":
                spriteRenderer.sprite = mythrilNormal;

                _particleSystem = transform.Find("NormalPS").GetComponent<ParticleSystem>();
                break;

            case "good":
                spriteRenderer.sprite = mythrilGood;

                _particleSystem = transform.Find("GoodPS").GetComponent<ParticleSystem>();
                break;

            case "rare":
                spriteRenderer.sprite = mythrilRare;

                _particleSystem = transform.Find("RarePS").GetComponent<ParticleSystem>();
                break;

            case "epic":
                spriteRenderer.sprite = mythrilEpic;

                _particleSystem = transform.Find("EpicPS").GetComponent<ParticleSystem>();
                break;

            case "legendary":
                spriteRenderer.sprite = mythrilLegendary;

                _particleSystem = transform.Find("LegendaryPS").GetComponent<ParticleSystem>();
                break;

            case "mythic":
                spriteRenderer.sprite = mythrilMythic;

                _particleSystem = transform.Find("MythicPS").GetComponent<ParticleSystem>();
                break;


            // An unknown rarity plays the normal effect but keeps whatever sprite the renderer
            // already had.
            default:
                _particleSystem = transform.Find("NormalPS").GetComponent<ParticleSystem>();
                break;
        }

        _particleSystem.Play();

        // Removal is scheduled 60 seconds after Start.
        Destroy(gameObject, 60f);
    }
}
