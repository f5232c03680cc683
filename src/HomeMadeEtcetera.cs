using UnityEngine;

/// <summary>
/// The game's own stand-in for the native "etcetera" helpers: one instance kept for the session.
/// </summary>
public class HomeMadeEtcetera : MonoBehaviour
{
	public static HomeMadeEtcetera instance;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		name = GetType().ToString();
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}
}
