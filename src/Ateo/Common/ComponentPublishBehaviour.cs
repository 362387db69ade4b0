using UnityEngine;

namespace Ateo.Common
{
    /// <summary>
    /// Base for a component of type T that publishes itself when it comes alive: Awake calls
    /// OnPublish, where the subclass sets itself up for the running build (or removes itself).
    /// </summary>
    public abstract class ComponentPublishBehaviour<T> : MonoBehaviour where T : ComponentPublishBehaviour<T>
    {
        protected virtual void Awake()
        {
            OnPublish();
        }

        protected virtual void OnPublish()
        {
        }
    }
}
