/*
 * A pooled coin or hit-box object that waits in the pool as kinematic and trigger-only, is dropped
 * into play by Activate, and goes back after its timeout or when asked. Activate applies any coin
 * multiplier power-up, turns on gravity and starts AutoCollectCoins. Reset sweeps the object aside
 * with an eased animation, and 0.9 seconds later CleanUp credits the coins if they were collected,
 * moves the object to the pool transform and deactivates it. isInPool guards against returning it
 * twice.
 */
using UnityEngine;
using System.Collections;

public class LegObjectTimeout : MonoBehaviour {

	public float timeOut;
	public int coinValue = 1;
	public int dollarValue = 1;
	public bool makeSound = true;
	
	public enum ItemType {HitBox, Coin};
	
	private ParticleEmitter particles;
	private GameHandler gameHandler;
	private GameData gameData;
	private CoinSoundControl coinSoundControl;
	public ItemType itemType;
	
	#region Private fields
	
	private Transform myTransform;
	
	private Transform poolTransform;
	public Transform SetPoolTransform {
		set { poolTransform = value; }
	}
	
	private Transform coinCluster;
	
	private Vector3[] coinPath = new Vector3[2];
	
	private Collider myCollider;
	
	private bool isInPool;
	public bool IsInPool {
		get { return isInPool; }
	}
	
	public float coinMoveSpeed = 6;
	
	private float pathPercentage;
	
	private EZAnimation.Interpolator EASING = EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.ElasticInOut);
	
	[HideInInspector]
	private ObjectPool objectPool;
	private bool killWhenVelocityZero;

    [HideInInspector]
    public bool isWaitingForCollection = false;
	#endregion

	private PlumberController plumberController;
	
	#region Pool Methods
	ObjectPool GetObjectPool(){
		if (objectPool == null){
			objectPool = ObjectPool.GetInstance;
		}
		return objectPool;
	}
	
	#endregion
	
	#region MonoDevelop Methods
	
	/// <summary>
	/// Start, this component is preloaded into the scene. Initialize from 
	/// active object pool.
	/// </summary>
	void Awake() {
		// Awake puts the object in its pool state before any Activate: a trigger collider and a
		// kinematic body.
		myTransform = transform;		
		myCollider = collider;
		
		myCollider.isTrigger = true;
		myTransform.rigidbody.isKinematic = true;
		
		isInPool = true;
	}
	
	void Start () {
		particles = GetComponentInChildren<ParticleEmitter>();
		if(particles){
			particles.emit = false;
		}
		gameHandler = GameHandler.GetInstance;
		gameData = GameData.GetInstance;
		coinSoundControl = CoinSoundControl.instance;
		GameObject findCoinDest = null;
		// Only the end point of coinPath is set, taken from the pool's coinPathDest when the pool
		// and that object exist.
		if(GetObjectPool()){
			findCoinDest = GetObjectPool().coinPathDest;
		}else {
		}
		if(findCoinDest){
			coinPath[1] = findCoinDest.transform.position;
		}
	}
	
	public Vector3 getPosition(){
		return myTransform.position;
	}
	
	public void Activate(Vector3 pos, int newCoinValue) {
		
		int tmpCoinValue = newCoinValue;
		if (gameData == null) {
			gameData = GameData.GetInstance;
		}
		// With a CoinMeterTimes power-up, the value is multiplied by its boost and truncated, so 3
		// coins at a boost of 1.5 become 4.
		GameData.PowerUpData tmpPU = gameData.GetCurrentPowerUp();
		if(tmpPU != null) {
            if (tmpPU.type == PowerUp.PowerUpType.CoinMeterTimes) {
				tmpCoinValue = (int)(tmpCoinValue * tmpPU.boost);
			}
		}
		
		killWhenVelocityZero = false;
		isInPool = false;
		myTransform.position = pos;
		myCollider.isTrigger = false;
		myTransform.rigidbody.useGravity = true;
		myTransform.rigidbody.isKinematic = false;
		gameObject.active = true;
		
		coinValue = tmpCoinValue;
		
		// Started by name so that CleanUp can stop it with StopCoroutine using the same name.
		StartCoroutine("AutoCollectCoins", timeOut);
	}
	
	public void CollectCoinAfter (float time) {
		StartCoroutine("AutoCollectCoins", time);
	}
	
	IEnumerator AutoCollectCoins(float time){
		yield return new WaitForSeconds(time);
		Reset(true);
	}
	
	public void Update() {
		
		// Once WaitAndKillPhysics has armed it, the body is frozen as soon as its speed drops
		// below 0.1.
		if(rigidbody.velocity.magnitude < 0.1 && !myTransform.rigidbody.isKinematic && killWhenVelocityZero){
			myTransform.rigidbody.isKinematic = true;
		}
		
		// A trigger collider turns solid once the object falls below a y of 4.
		if(collider.isTrigger){
			if(transform.position.y < 4){
				collider.isTrigger = false;
			}
		}
	}
	
	public void WaitAndKillPhysics () {
		if(gameObject.active){
			StartCoroutine(WaitToKillPhysics());
		}
	}
	
	IEnumerator WaitToKillPhysics () {
		yield return new WaitForSeconds(1.5f);
		killWhenVelocityZero = true;
	}

    /// <summary>
    /// Sets isWaitingForCollection after wait seconds, but only starts the wait if the object is
    /// active at the time of the call.
    /// </summary>
    public void MarkForCollection(float wait) {
        if (gameObject.active) {
            StartCoroutine(MarkMeForCollection(wait));
        }
    }

    IEnumerator MarkMeForCollection(float wait) {
        yield return new WaitForSeconds(wait);

        isWaitingForCollection = true;
    }
	
	/// <summary>
	/// Moves the object along its path to the bottom middle of the screen and kills itself.
	/// </summary>	
	public void Reset(bool coinsCollected) {
		// If the object is already in the pool, exit immediately.
		if (isInPool) {
			return;
		}
		
		// Freezes the body and makes the collider a trigger before the animated move, so the move
		// is not driven by physics.
		myTransform.rotation = Quaternion.identity;
		myTransform.rigidbody.isKinematic = true;
		myTransform.collider.isTrigger = true;
		
		pathPercentage = 0;
		
		// Move to retrieval location for pool
		StartCoroutine(NewMoveToLocation(coinsCollected, 0.9f));
		
		// Eases the object 10 units left and 2 up over 0.9 s, the same time NewMoveToLocation
		// waits before calling CleanUp.
		AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.To, myTransform.localPosition + new Vector3(-10, 2, 0), EASING, 0.9f);
		

	}
	
	public IEnumerator NewMoveToLocation(bool coinsCollected, float wait) {
		yield return new WaitForSeconds(wait);
		CleanUp(coinsCollected);
	}
	
	/// <summary>
	/// Places the object along coinPath at pathPercentage each frame until the value reaches 1.
	/// SlideCoinPath drives that value through CoinPathPercentage.
	/// </summary>
	public IEnumerator MoveToLocation(bool coinsCollected) {
		while (pathPercentage < 1) {
				iTween.PutOnPath(gameObject, coinPath, pathPercentage);
				
				yield return null;
		}
		
		CleanUp(coinsCollected);
	}
	
	void SlideCoinPath (float position) {
		iTween.ValueTo(gameObject, iTween.Hash("from", pathPercentage, "to", position, "time", coinMoveSpeed/14, "easetype", iTween.EaseType.linear, "onupdate", "CoinPathPercentage"));
	}
	
	void CoinPathPercentage (float p) {
		pathPercentage = p;
	}
	
	public void CleanUp(bool coinsCollected){
		// Coins are credited only when coinsCollected is true and both the sound control and the
		// game handler exist. A timeout through AutoCollectCoins passes true.
		if(coinSoundControl && coinsCollected && gameHandler){
			coinSoundControl.StartSound();
			gameHandler.CoinCollected(coinValue);
		}
		if(itemType == ItemType.Coin && myTransform){
			myTransform.rotation = poolTransform.rotation;
			myTransform.position = poolTransform.position;
		}
		
		StopCoroutine("AutoCollectCoins");
		// Once isInPool is marked, further Reset calls do nothing until the next Activate.
		isInPool = true;
		if(myCollider && myTransform){
			myCollider.isTrigger = true;
			myTransform.rigidbody.isKinematic = true;
			myTransform.rotation = poolTransform.rotation;
			myTransform.position = poolTransform.position;
		}
		
		if(particles){
			particles.emit = false;
		}
		
        if (gameObject) {
            gameObject.active = false;
        }
	}
	
	#endregion

    private PlumberController GetPlumberController(){
        if (plumberController == null){
             plumberController = PlumberController.instance;
        }

        return plumberController;
    }

}
