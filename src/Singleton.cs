/*
 * Gives each MonoBehaviour type T one shared instance, with separate static fields per T. Awake
 * records the first component of type T and keeps it across scene loads, while Instance finds an
 * existing T or creates a new GameObject holding one. Once any instance of T is destroyed,
 * Instance returns null.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

	static T _instance;
	static object _lock = new object();

	static bool applicationIsQuitting = false;

	void Awake()
	{
		Create();
		OnAwake();
	}

	/// <summary>
	/// Subclasses put their startup here, since Awake is private and non-virtual.
	/// </summary>
	public virtual void OnAwake()
	{
		// Used instead of Awake
	}

	void Create()
	{
		lock (_lock)
		{
			if (_instance != null)
			{
				return;
			}

			_instance = gameObject.GetComponent<T>();

			if (_instance == null)
			{
				Debug.LogError("Singleton Not Created.");
				return;
			}

			DontDestroyOnLoad(_instance);
		}
	}

	public static T Instance
	{
		get
		{
			if (applicationIsQuitting)
			{
				return null;
			}

			lock (_lock)
			{
				if (_instance == null)
				{
					_instance = (T)FindObjectOfType(typeof(T));

					if (FindObjectsOfType(typeof(T)).Length > 1)
					{
						return _instance;
					}

					if (_instance == null)
					{
						var singleton = new GameObject();
						_instance = singleton.AddComponent<T>();
						singleton.name = "(singleton) " + typeof(T).ToString();
						DontDestroyOnLoad(singleton);
					}
				}
				return _instance;
			}
		}
	}

	public void OnDestroy()
	{
		applicationIsQuitting = true;
	}

}
