/*
 * Base behaviour that registers itself with FindableManager's singleton on Awake and, if the
 * manager still exists, unregisters on destroy; SceneId reports its scene's build index.
 */
using UnityEngine;

public class FindableMonoBehaviour : MonoBehaviour, IFindable
{
    protected virtual void Awake()
    {
        FindableManager.Singleton.AddFindable(this);
    }

    protected virtual void OnDestroy()
    {
        if (FindableManager.Exists)
        {
            FindableManager.Singleton.RemoveFindable(this);
        }
    }

    public int SceneId()
    {
        return gameObject.scene.buildIndex;
    }
} // End of class FindableMonoBehaviour
