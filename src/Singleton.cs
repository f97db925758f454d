using UnityEngine;
using DG.Tweening;

/// <summary>
/// Unlike MonoSingleton, this needs a scene object named "Singleton"; T is added to it and kept
/// across scenes.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    protected static T instacne;

    public static T Instance
    {
        get
        {
            if (instacne == null)
            {
                GameObject obj = GameObject.Find("Singleton");
                instacne = obj.AddComponent<T>();
                DontDestroyOnLoad(obj);
            }

            return instacne;
        }
    }


    protected Singleton()
    {

    }
}
