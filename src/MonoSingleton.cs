/*
 * Gives each subclass one lazily found instance. It first searches the scene, and otherwise adds
 * the component to a persistent "MonoGameObject", which it creates if missing.
 */
using UnityEngine;
using DG.Tweening;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static readonly object obj = new object();
	private static T instance = default(T);

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				lock (obj)
				{
					instance = FindObjectOfType<T>();
					if (instance == null)
					{
						GameObject obj = GameObject.Find("MonoGameObject");
						if (obj == null)
						{
							obj = new GameObject("MonoGameObject");
						}

						DontDestroyOnLoad(obj);
						instance = obj.AddComponent<T>();
					}
				}
			}

			return instance;
		}
	}

	/// <summary>
	/// Drops the cached reference at quit, so a lookup made during shutdown searches again.
	/// </summary>
	private void OnApplicationQuit()
	{
		instance = null;
	}

}
