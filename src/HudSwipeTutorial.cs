/*
 * Every three seconds after an initial 1.5-second delay, resets a hand sprite and tweens it toward
 * a target while fading it out. It repeats until the launcher instance exists and reports a throw.
 */
using UnityEngine;
using System.Collections;

public class HudSwipeTutorial : MonoBehaviour {
	
	public GameObject handSprite;
	public Transform moveTo;
	
	
	Vector3 moveFrom;
	Color initColor;
	
	void Start() {
		moveFrom = handSprite.transform.position;
		initColor = handSprite.renderer.material.color;
		StartCoroutine(CheckForSwipeTutorial());
	}
	
	public void ShowSwipeTutorial() {
		// Restoring the captured start position and color first lets each repeat begin from the
		// same state rather than where the last fade ended.
		handSprite.transform.position = moveFrom;
		handSprite.renderer.material.color = initColor;
		iTween.MoveTo(handSprite,moveTo.position,.8f);
		iTween.FadeTo(handSprite,0,1.5f);
	}

	IEnumerator CheckForSwipeTutorial() {
		yield return new WaitForSeconds(1.5f);
		
		while (Launcher.GetInstance == null) {
			yield return null;	
		}
		
		
		while (!Launcher.GetInstance.hasThrown) {
			ShowSwipeTutorial();
			yield return new WaitForSeconds(3f);
		}
	}
	
}
