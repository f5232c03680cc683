using UnityEngine;
using System.Collections;

/// <summary>
/// Script of the "Load" scene every scene change goes through: it shows for a frame, then loads
/// GameData.nextSceneToLoad (the main menu when none is set) with time running again.
/// </summary>
public class LoadingLevel : MonoBehaviour
{
	/// <summary>
	/// True while the Load scene is up.
	/// </summary>
	public static bool IsShowing;

	void Awake()
	{
		IsShowing = true;
	}

	void Start()
	{
		StartCoroutine(LoadNext());
	}

	IEnumerator LoadNext()
	{
		// One frame so the loading screen is drawn before the next scene loads.
		yield return null;
		string next = GameData.GetInstance != null ? GameData.GetInstance.nextSceneToLoad : null;
		if (string.IsNullOrEmpty(next))
			next = GameValues.mainMenuScene;
		// A game leaves with time stopped (GameHandler.WaitThenLoad); the next scene runs again.
		Time.timeScale = 1;
		Application.LoadLevel(next);
	}

	void OnDestroy()
	{
		IsShowing = false;
	}
}
