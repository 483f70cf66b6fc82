/*
 * Generic base that gives each MonoBehaviour subclass T one shared instance, which is found in the
 * scene, registered in Awake, or created on first access.
 */
using UnityEngine;

public abstract class MonoSingleton <T> : MonoBehaviour where T:MonoSingleton<T>
{

    private static T m_Instance = null;

    public static T instance { 
        get{                        
            if (m_Instance == null) {
                m_Instance= FindObjectOfType(typeof(T)) as T;                    
                if (m_Instance == null) {
                    // Init is called only on an instance created here; an instance found in the
                    // scene or registered in Awake does not get it.
                    m_Instance= new GameObject("Singleton of " + typeof(T).ToString(),typeof(T)).GetComponent<T>();
                    m_Instance.Init();
                }
            }
            return m_Instance;  
        }           
    }
    
    void Awake()
    {
        if (m_Instance == null) {
            // A later T's Awake leaves the first registered instance in place.
            m_Instance =  this as T;
        } 
    }
    
    public virtual void Init ()
    {

    }
    
    void OnApplicationQuit(){       
        // Clearing the cached reference makes the next access search again.
        m_Instance = null;
    }
    
}
