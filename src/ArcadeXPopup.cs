/*
 * Pooled popup shown when an arcade shot misses. Activate plays the miss sound, places the popup
 * just above the miss point at zero scale and starts a chain of EZAnimation callbacks: ThrobUp and
 * ThrobDown alternate twice, StartMove grows it and flies it to the trophy destination, and
 * StartFadeOut shrinks it toward the arcade destination before SendBackToPool parks it at the pool
 * transform. enabledX marks a run in progress, so GameHandler hears FinishArcadeShotMissed only
 * for an active run. Reset stops the animations and returns the popup early. ZoomToLocation and
 * SlideMysteryPath drive a separate path motion through zoomPathPercentage.
 */
using UnityEngine;
using System.Collections;

public class ArcadeXPopup : MonoBehaviour {

	GameObject trophyDest;
	GameObject arcadeXDest;
	public float timeToPlay = 2.0f;

	Transform myTransform;
	Transform poolTransform;
	bool isInPool;

	public Vector3 inGameScale = new Vector3(2,2,2);
	Vector3 disappearScale = new Vector3(0,0,0);
	Vector3 smallScale = new Vector3(.65f, .65f, .65f);
	Vector3 largeScale = new Vector3(3.2f, 3.2f, 3.2f);

	EZAnimation.Interpolator EASING = EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.CubicInOut);
	Vector3[] zoomPath = new Vector3[3];

	public GameObject zoomPath1;
	public GameObject zoomPath2;
	
	public float zoomPathPercentage;
	
	public float zoomMoveSpeed = 10.0f;
	int throbCount = 0;

	AudioClip missSound;

	public bool enabledX = false;
	GameHandler gameHandler;
	GameData gameData;

	/// <summary>
	/// Must be assigned before the first return to the pool, because SendBackToPool moves the popup
	/// to this transform's position.
	/// </summary>
	public Transform SetPoolTransform
	{
		set{
			poolTransform = value;
		}
	}

	public bool IsInPool{
		get{
			return isInPool;	
		}	
	}
	
	// Use this for initialization
	void Awake (){

		myTransform = transform;
		isInPool = true;
	}
	
	void Start () {
		gameHandler = GameHandler.GetInstance;
		gameData = GameData.GetInstance;
		
		trophyDest = GameObject.Find("TrophyDestination");
		arcadeXDest = GameObject.Find("ArcadeDestination");
		
		Vector3 finalDest = arcadeXDest.transform.position;
		// With the shrunk HUD, the last path point sits 30 units lower.
		if(gameHandler.usingShrunkHud)
			finalDest.y -= 30;
		
		zoomPath = new Vector3[3];
		zoomPath[1] = trophyDest.transform.position;
		zoomPath[2] = finalDest;	
	}
	
	public void Activate(Vector3 start){
		try{
			enabledX = true;
			
			if(missSound == null){
				missSound = (AudioClip)Resources.Load("Sounds/missed");
			}

			// Without GameData or its sound manager, Activate returns before any animation starts,
			// and isInPool stays true.
			if(gameData == null || gameData.soundManager == null)
				return;
			
			gameHandler.StartArcadeShotMissed();
			gameData.soundManager.PlaySound(gameHandler.BorrowAudio(),missSound);

			zoomPathPercentage = 0;
			isInPool = false;
			
			// Lifts the popup 1.35 units above the miss point and moves it one unit back on z.
			myTransform.position = new Vector3(start.x, start.y + 1.35f, start.z - 1);
			
			myTransform.rotation = Quaternion.Euler(0,-10,0);
			
			myTransform.localScale = disappearScale;
			
			// ThrobUp raises throbCount before its animation, so this run is up, down, up, down,
			// then StartMove.
			throbCount = 0;
			ThrobUp(null);
		}
		catch(System.Exception ex){
			Debug.LogError("ERROR " + ex);
		}			
	}
	
	public void ThrobUp(EZAnimation anim)
	{
		throbCount++;
		
		try{
			AnimateScale.Do(this.gameObject, EZAnimation.ANIM_MODE.To, inGameScale,EASING,0.2f,0f, null, ThrobDown);
		}
		catch(System.Exception ex){
			Debug.LogError("ERROR " + ex);
		}	
	}

	public void ThrobDown(EZAnimation anim)
	{
		try{
			// throbCount is 1 after the first ThrobUp, so this branch loops back once. At 2 the
			// shrink hands off to StartMove.
			if(throbCount < 2)
				AnimateScale.Do(this.gameObject, EZAnimation.ANIM_MODE.To, smallScale,EASING,0.2f,0f, null, ThrobUp);
			else
				AnimateScale.Do(this.gameObject, EZAnimation.ANIM_MODE.To, smallScale,EASING,0.2f,0f, null, StartMove);
		}
		catch(System.Exception ex){
			Debug.LogError("ERROR " + ex);
		}			
	}

	public void StartMove(EZAnimation anim)
	{
		try{
			AnimateScale.Do(this.gameObject, EZAnimation.ANIM_MODE.To, largeScale,EASING,0.4f,0f);
			// Only the 0.35 s move has a callback, so the fade starts while the 0.4 s grow is
			// still running.
			AnimatePosition.Do(this.gameObject, EZAnimation.ANIM_MODE.To, trophyDest.transform.position,EASING,0.35f,0f, null, StartFadeOut);
		}
		catch(System.Exception ex){
			Debug.LogError("ERROR " + ex);
		}					
	}
	
	public IEnumerator ZoomToLocation(){
		// Reset sets the percentage to 1.1, which ends this loop. A PutOnPath error also forces it
		// to 1.
		while(zoomPathPercentage < 1){
			try{
				iTween.PutOnPath(gameObject, zoomPath, zoomPathPercentage);			
			}catch(System.Exception ex){
				Debug.LogError("ERROR " + ex);
				zoomPathPercentage = 1;
			}	
			yield return null;
		}
	}

	
	public void SlideMysteryPath(float position){
		
		try{
			// With the default zoomMoveSpeed of 10, the slide takes 10/14, about 0.71 s. iTween
			// calls the onupdate method by name, so SlideMysteryPercentage must keep that name.
			iTween.ValueTo(gameObject, iTween.Hash("from", zoomPathPercentage, 
											 "to", position,
											 "time", zoomMoveSpeed/14,
											 "easetype", iTween.EaseType.linear,
											 "onupdate", "SlideMysteryPercentage" ) ) ;
		}catch(System.Exception ex){
			Debug.LogError("ERROR " + ex);
		}	
	}
	
	void SlideMysteryPercentage(float p){
		zoomPathPercentage = p;
	}
	
	private void StartFadeOut(EZAnimation anim){
		try{
			Vector3 finalDest = arcadeXDest.transform.position;
			// Here the shrunk HUD lowers the target by 3.75, not by the 30 used for zoomPath in
			// Start.
			if(gameHandler.usingShrunkHud)
				finalDest.y -= 3.75f;
			
			AnimateScale.Do(this.gameObject, EZAnimation.ANIM_MODE.To, disappearScale,EASING,0.35f,0f, null, SendBackToPool);
			AnimatePosition.Do(this.gameObject, EZAnimation.ANIM_MODE.To, finalDest, EASING,0.3f,0f);
		}
		catch(System.Exception ex){
			Debug.LogError("ERROR " + ex);
		}
	}
	
	public void SendBackToPool(EZAnimation anim){
	   SendBackToPool();
	}
	
	public void Reset(){
		try{
			EZAnimator.instance.Stop(this);
			
			zoomPathPercentage = 1.1f;
			enabledX = false;
			SendBackToPool();
		}catch(System.Exception ex){
			Debug.LogError("ERROR " + ex);
		}	
	}
			
	public void SendBackToPool(){
		try{
			// Only a run still marked active reports FinishArcadeShotMissed, so a second return
			// does not report again.
			if(enabledX)
				gameHandler.FinishArcadeShotMissed();
            myTransform.position = poolTransform.position;
            isInPool = true;
			enabledX = false;
		}catch(System.Exception ex){
			Debug.LogError("ERROR " + ex);
		}	
    	
    }
}
