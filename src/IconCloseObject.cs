/*
 * Close button that, on a click or on Escape, either swaps scenes through SceneControlManager or
 * hides one object and shows another.
 */
using Common.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class IconCloseObject : RewiredSelectable, IPointerClickHandler
{
    public GameObject objectToClose;
    public GameObject objectToOpen;

    public bool unloadScene = false;
    public string sceneToUnload = "";
    public string sceneToLoad = "";

    public void OnPointerClick(PointerEventData eventData)
    {
        SymbolClicked();
    }

    public override void SymbolClicked()
    {
        if (unloadScene)
        {
            SceneControlManager.Instance.UnloadAndLoadScene(sceneToUnload, sceneToLoad);
        }
        else
        {
            CloseAndOpenObject();
        }
    }

    void CloseAndOpenObject()
    {
        TryAnimateDeactivate(objectToClose);

        // objectToOpen is optional; leaving it empty only closes.
        if (objectToOpen != null)
        {
            objectToOpen.SetActive(true);
        }
    }
    
    protected override void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // Escape is polled every frame, so it triggers this button exactly as a click would.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SymbolClicked();
        }

        base.Update();
    }

    /// <summary>
    /// Prefers a fade-out through ObjectFadeInOutAnimations and falls back to deactivating the
    /// object directly; it returns true only when the animation was started.
    /// </summary>
    bool TryAnimateDeactivate(GameObject obj)
    {
        var animator = obj.GetComponent<ObjectFadeInOutAnimations>();
        if (animator != null)
        {
            animator.MenuFadeOut();
            return true;
        }
        else
        {
            obj.SetActive(false);
        }
        return false;
    }
}
