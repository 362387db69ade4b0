/*
 * Tooltip that, unless _addAsFindable is cleared, registers itself with FindableManager on Awake
 * and unregisters on destroy, skipping both when no manager exists. Its execution order of -2
 * places its Awake after the manager's (-3).
 */
using UnityEngine;

[DefaultExecutionOrder(-2)]
public class FindableBaseTooltip : BaseTooltip, IFindable
{
    [SerializeField]
    private bool _addAsFindable = true;

    protected virtual void Awake()
    {
        if (!_addAsFindable)
            return;

        if (FindableManager.Exists)
        {
            FindableManager.Singleton.AddFindable(this);
        }
    }

    protected virtual void OnDestroy()
    {
        if (!_addAsFindable)
            return;

        if (FindableManager.Exists)
        {
            FindableManager.Singleton.RemoveFindable(this);
        }
    }

    public int SceneId()
    {
        return gameObject.scene.buildIndex;
    }
} // End of class FindableBaseTooltip
