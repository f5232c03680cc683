/*
 * Pooled popup that shows a bonus-point count. Activate sets the text, starts the popup at zero
 * scale and grows it with elastic easing over 1.7 s while it drifts 0.5 right and 0.25 down. When
 * the grow ends, StartFadeOut passes FadeOut to Extensions.CheckInvokeAndInvoke with a 0.5 s
 * delay. FadeOut flies the popup to the score destination while shrinking it, and the end of the
 * shrink passes SendBackToPool with a 0.6 s delay.
 */
using UnityEngine;

public class BonusPointPopup : MonoBehaviour {

	public SpriteText comboText;
	GameObject comboDest;
	public float timeToPlay = 2.0f;

	public ObjectPool objectPool;
	
	Transform myTransform;
	Transform poolTransform;
	bool isInPool;

	public Vector3 inGameScale = new Vector3(1.1f,1.3f,1);
	Vector3 disappearScale = new Vector3(0,0,0);
	EZAnimation.Interpolator EASING = EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.ElasticInOut);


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
		comboDest = GameObject.Find("ScoreDestination");
	}
	
	public void Activate(Vector3 pos, int bonusPoints){
		
		// For example, 250 displays as "250 POINTS!".
		comboText.Text = bonusPoints + " POINTS!";

		isInPool = false;
		
		myTransform.position = pos;
		myTransform.localScale = disappearScale;
		myTransform.rotation = Quaternion.Euler(0,-10,0);
		
		Vector3 moveDest = new Vector3(myTransform.position.x + .5f, myTransform.position.y - .25f, myTransform.position.z);
		AnimatePosition.Do(this.gameObject, EZAnimation.ANIM_MODE.To, moveDest, EASING, 1.7f,0f);
		AnimateScale.Do(this.gameObject, EZAnimation.ANIM_MODE.To, inGameScale, EASING, 1.7f,0f,null,StartFadeOut);
	}
	
	private void StartFadeOut(EZAnimation anim){
		
		// FadeOut is passed as a string, so renaming the private method breaks the fade.
		Extensions.CheckInvokeAndInvoke(this, "FadeOut", 0.5f);
		
	}
	
	private void FadeOut(){
		AnimatePosition.Do(this.gameObject, EZAnimation.ANIM_MODE.To, comboDest.transform.position,EASING,0.8f,0f);
		AnimateScale.Do(this.gameObject, EZAnimation.ANIM_MODE.To, disappearScale,EASING,0.81f,0f,null, SendBackToPool);
	}
	

	public void SendBackToPool(EZAnimation anim){
		Extensions.CheckInvokeAndInvoke(this, "SendBackToPool", 0.6f);
	}
	
	public void SendBackToPool(){
       	// SetPoolTransform must have been called first, or this line has no position to read.
       	myTransform.position = poolTransform.position;
      	isInPool = true;
    }
}
