/*
 * A coroutine that waits one frame and then hides the object when the network is unreachable.
 * Otherwise it sets the object active to match force and runs the callback.
 */
using UnityEngine;
using System.Collections;

public class InternetStatus : MonoBehaviour {
	public delegate void buttonStateCallback();	
	public static IEnumerator SetButtonStateIfConnected( GameObject _object, bool force=true, buttonStateCallback myCallback=null){
		yield return null;
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			_object.SetActiveRecursively(false);
		}
		else{
			_object.SetActiveRecursively(true&&force);
			if(myCallback != null) myCallback();
		}
	}
}
