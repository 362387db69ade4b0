/*
 * Plays a particle effect for a dropped item, picking the child particle system named after the
 * item's rarity.
 */
using UnityEngine;

public class ItemDropBehaviour : MonoBehaviour {
    private ParticleSystem _particleSystem;

    public Item item;

    void Awake() {

    }

    // Start is called before the first frame update
    void Start() {
        // item must be assigned before Start runs. An unknown rarity string falls back to the
        // normal effect, as "normal" does.
        switch (item.rarity) {
            case "normal":
                _particleSystem = transform.Find("NormalPS").GetComponent<ParticleSystem>();
            break;
            case "good":
                _particleSystem = transform.Find("GoodPS").GetComponent<ParticleSystem>();
            break;
            case "rare":
                _particleSystem = transform.Find("RarePS").GetComponent<ParticleSystem>();
            break;
            case "epic":
                _particleSystem = transform.Find("EpicPS").GetComponent<ParticleSystem>();
            break;
            case "legendary":
                _particleSystem = transform.Find("LegendaryPS").GetComponent<ParticleSystem>();
            break;
            case "mythic":
                _particleSystem = transform.Find("MythicPS").GetComponent<ParticleSystem>();
            break;
            default:
                _particleSystem = transform.Find("NormalPS").GetComponent<ParticleSystem>();
            break;
        }
        // Played once at start and not restarted afterwards.
        _particleSystem.Play();
    }

    // Update is called once per frame
    void Update() {

    }
}
