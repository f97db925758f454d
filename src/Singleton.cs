/*
 * Gives each subclass an instance added to the scene object named "Singleton", which is kept
 * across scene loads.
 */
using UnityEngine;
using DG.Tweening;

public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            // It does not look for a component already present, so the first access always adds a
            // new one.
            if (instance == null)
            {
                GameObject obj = GameObject.Find("Singleton");
                instance = obj.AddComponent<T>();
                DontDestroyOnLoad(obj);
            }

            return instance;
        }
    }


    protected Singleton()
    {

    }
}
