// Stand-in for OPS.AntiCheat's PersistentSingleton<T>: a MonoBehaviour base whose first instance
// registers itself in Awake as the Singleton; a later instance destroys its object. Subclasses call
// DontDestroyOnLoad themselves.
using UnityEngine;

namespace OPS.AntiCheat
{
    public class PersistentSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T s_Singleton;

        /// <summary>The registered instance; null when there is none or it was destroyed.</summary>
        public static T Singleton => s_Singleton != null ? s_Singleton : null;
        public static bool Exists => s_Singleton != null;

        protected virtual void Awake()
        {
            if (s_Singleton != null && s_Singleton != this)
            {
                Destroy(gameObject);
                return;
            }
            s_Singleton = (T)(object)this;
        }
    }
}
