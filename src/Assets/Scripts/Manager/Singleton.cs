/*
 * Gives each MonoBehaviour subclass T a static instance found lazily in the scene and calls Init
 * each time a lookup finds one. OnDestroy clears the cache so the next access searches again, and
 * once the application is quitting every access returns null.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T> {
    private static T m_Instance = null;

    private static bool isApplicationQuit = false;

	public static T instance {
		get {
			if (m_Instance == null) {
				if (isApplicationQuit) {
					return null;
				}
                m_Instance = FindObjectOfType(typeof(T)) as T;
				if (m_Instance != null) m_Instance.Init();
			}
            return m_Instance;
		}
    }

    protected Singleton() {
    }

    protected virtual void Init() { }
    protected virtual void Destroy() { }
    private void OnDestroy() {
        Destroy();
        m_Instance = null;
    }

    private void OnApplicationQuit() {
        isApplicationQuit = true;
    }
}
