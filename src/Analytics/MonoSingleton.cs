/*
 * Gives each MonoBehaviour subclass T one shared instance, found in the scene or created on first
 * access, and stops handing it out once any instance of T is destroyed.
 */
using UnityEngine;

namespace Analytics
{
    /// <summary>
    /// Inherit from this base class to create a singleton.
    /// e.g. public class MyClassName : MonoSingleton<MyClassName>
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_Instance;
        private static bool s_IsDestroyed = false;

        public static T Instance
        {
            get
            {
                // After OnDestroy has run, the getter returns null for the rest of the run instead
                // of creating a new object.
                if (s_IsDestroyed) return null;
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType(typeof (T)) as T;
                    if (s_Instance == null)
                    {
                        // The new GameObject is named after T and survives scene loads.
                        var singleton = new GameObject(typeof (T).Name);
                        DontDestroyOnLoad(singleton);
                        s_Instance = singleton.AddComponent(typeof (T)) as T;
                    }
                }
                return s_Instance;
            }
        }


        protected virtual void OnDestroy()
        {
            if (s_Instance) Destroy(s_Instance);
            s_Instance = null;
            s_IsDestroyed = true;
        }
    }
}
