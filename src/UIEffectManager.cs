/*
 * A singleton that spawns sprite effects on a shared canvas: a gold sprite for a sale, and for a
 * disassembly one sprite per rarity string, spaced 0.2 s apart. Every effect goes through
 * CreateImageEffect, which instantiates the prefab, parents it to effectCanvas and starts its
 * fade.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIEffectManager : MonoBehaviour 
{
    public static UIEffectManager Instance;
    public Canvas effectCanvas;
    public ImageEffect imageEffectPrefab;

    public Sprite mythrilNormal;
    public Sprite mythrilGood;
    public Sprite mythrilRare;
    public Sprite mythrilEpic;
    public Sprite mythrilLegendary;
    public Sprite mythrilMythic;
    public Sprite goldSprite;

    void Awake() {
        // A second instance destroys its own GameObject and leaves the first one registered.
        if(Instance != null) {
            Destroy(gameObject);
        }
        else {
            Instance = this;
        }
    }

    public void ShowSellEffect(Vector3 position) {
        CreateImageEffect(position, goldSprite);
    }

    // This method shows the disassemble effect which includes "mythrils"
    public void ShowDisassembleEffect(Vector3 position, List<string> mythrils) {
        // Handle the mythril effects
        if (mythrils != null && mythrils.Count > 0) {
            // At most ten entries are shown; with ten, the last appears 1.8 s after the first.
            if (mythrils.Count > 10)
                mythrils = mythrils.Take(10).ToList();
            StartCoroutine(MythrilEffectRoutine(position, mythrils));
        }
    }

    IEnumerator MythrilEffectRoutine(Vector3 position, List<string> mythrils) {
        // Show the mythril effects one by one
        foreach (var mythril in mythrils) {
            ShowMythrilEffect(position, mythril);
            yield return new WaitForSeconds(0.2f);
        }
    }

    void ShowMythrilEffect(Vector3 position, string rarity) {
        Sprite mythrilSprite = null;
        // Matching is exact and case-sensitive; an unknown rarity leaves the sprite null and shows
        // nothing, but the routine still waits its 0.2 s.
        switch(rarity) {
            case "normal":
                mythrilSprite = mythrilNormal;
                break;
            case "good":
                mythrilSprite = mythrilGood;
                break;
            case "rare":
                mythrilSprite = mythrilRare;
                break;
            case "epic":
                mythrilSprite = mythrilEpic;
                break;
            case "legendary":
                mythrilSprite = mythrilLegendary;
                break;
            case "mythic":
                mythrilSprite = mythrilMythic;
                break;
        }
        
        if (mythrilSprite != null)
        {
            CreateImageEffect(position, mythrilSprite);
        }
    }

    void CreateImageEffect(Vector3 position, Sprite sprite) {
        ImageEffect imageEffect = Instantiate(imageEffectPrefab, position, Quaternion.identity);
        // SetParent keeps the world position that was passed to Instantiate.
        imageEffect.transform.SetParent(effectCanvas.transform);
        // As the last sibling, the new effect draws on top of the earlier ones on the canvas.
        imageEffect.transform.SetAsLastSibling();
        imageEffect.UpdateSprite(sprite);
        imageEffect.FadeUp();
    }
}
