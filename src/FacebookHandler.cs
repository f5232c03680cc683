/*
 * Keeps a single persistent FacebookHandler: later copies destroy their whole GameObject, and the
 * kept one initializes FacebookCombo once in Start.
 */
using UnityEngine;

public class FacebookHandler : MonoBehaviour {
	public static FacebookHandler Instance;
	private bool hasInit = false;
	
	void Awake() {
		if (Instance == null)
			Instance = this;
		if (Instance != this) {
			Destroy(gameObject);
			return;
		} else {
			DontDestroyOnLoad(gameObject);
		}
	}
	
	void Start() {
		if (!hasInit) {
			Debug.Log ("Init Facebook Combo...");
		    FacebookCombo.init();
			hasInit = true;
		}
		
	}
}
