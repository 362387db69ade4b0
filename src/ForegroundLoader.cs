/*
 * At start-up, loads the foreground sprite for the current biome from Resources. The path is built
 * from a base name, a biome suffix and, when bgSpriteNumber is above 1, a number suffix.
 */
using UnityEngine;

public class ForegroundLoader : MonoBehaviour
{
    public int bgSpriteNumber;
    // Start is called before the first frame update
    void Start()
    {
        var spriteName = "foreground";

        var ultimateName = spriteName;
        var biome = MainManager.Instance.GetBiome();
        if(biome == MainManager.Biome.Forest)
            ultimateName = spriteName + "_forest";
        else if (biome == MainManager.Biome.MountainPass)
        {
            ultimateName = spriteName + "_mountain_pass";
            // Returns before the load below, so the renderer keeps its current sprite; the glacier
            // branch does the same.
            return;
        }
        else if(biome == MainManager.Biome.Cave)
        {
            ultimateName = spriteName + "_cave";
        }
        else if (biome == MainManager.Biome.Glacier)
        {
            ultimateName = spriteName + "_glacier";
            return;
        }

        spriteName = ultimateName;

        if(bgSpriteNumber > 1)
        {
            // Forest with bgSpriteNumber 2 loads "Sprites/foreground_forest_2"; a value of 0 or 1
            // adds no suffix.
            spriteName = spriteName + "_" + bgSpriteNumber.ToString();
        }
        this.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/" + spriteName);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
