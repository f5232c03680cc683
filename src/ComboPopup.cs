/*
 * Pooled popup that names a special shot. Activate sets the text, picks one of three colours,
 * places the popup below the HUD trophy destination and takes the next of four offset-and-tilt
 * destinations from a queue that all instances share. It then spins the popup with RotateMe, moves
 * and scales it, and may spawn bonus coins. When the scale ends, StartFadeOut passes FadeOut with
 * half the combo's duration as the delay. FadeOut awards the point bonus and shrinks the popup,
 * and the end of the shrink calls SendBackToPool. Shuffle refills the shared queue and avoids
 * repeating the last destination first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ComboPopup : MonoBehaviour {

	public SpriteText comboText;
	public SpriteText comboCoinText;
	GameObject comboDest;
	GameObject coinSpawnPoint;
	public float timeToPlay = 2.0f;
	public static int combosActive = 0;

	Transform myTransform;
	Transform poolTransform;
	public bool isInPool;
	
	GameValues.SpecialShot currCombo;

	Color originalColor;

	public Vector3 inGameScale = new Vector3(.003f, .005f, 1);
	Vector3 disappearScale = new Vector3(0,0,0);
	EZAnimation.Interpolator EASING2 = EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear);
	/// <summary>
	/// The template list is filled once, by the first instance to wake, from that instance's four
	/// destinations.
	/// </summary>
	static List<ComboAltDestination> staticComboAltDestinations = null;
	/// <summary>
	/// All instances share one queue. Each Awake appends a shuffled four, and each Activate takes
	/// one entry from the front.
	/// </summary>
	static List<ComboAltDestination> comboAltDestinations = new List<ComboAltDestination>();
	/// <summary>
	/// Holds the destination used most recently, so the next Shuffle does not put it first.
	/// </summary>
	static ComboAltDestination comboAltDestLast = null;
	ComboAltDestination comboAltDest1 = new ComboAltDestination(new Vector3(-1f, 1f, 1f), 30);
	ComboAltDestination comboAltDest2 = new ComboAltDestination(new Vector3(-.5f, 1.5f, 1f), 15);
	ComboAltDestination comboAltDest3 = new ComboAltDestination(new Vector3(.5f, 1.5f, 1f), -15);
	ComboAltDestination comboAltDest4 = new ComboAltDestination(new Vector3(1f, 1f, 1f), -30);
		
	static Color[] possibleColors = new Color[] {new Color(1f,0,0,1f), //red
												new Color(1f,0.33f,0f,1f), //orange
												new Color(1f,0.9f,0f,1f)}; //yellow
  	
	public SimpleSprite coinImage;
	Vector2 coinImageOriginalSize;
	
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

    GameHandler gameHandler;
    GameData gameData;
    float defaultWidth;
    ObjectPool objectPool;
    /// <summary>
    /// Fetches ObjectPool.GetInstance on first use and keeps it.
    /// </summary>
    ObjectPool GetObjectPool()
    {
        if(objectPool == null)
            objectPool = ObjectPool.GetInstance;

        return objectPool;
    }

	void Awake (){
	
		myTransform = transform;
		isInPool = true;
		
		if(staticComboAltDestinations == null)
		{
			staticComboAltDestinations = new List<ComboAltDestination>(4);
			staticComboAltDestinations.Add(comboAltDest1);
			staticComboAltDestinations.Add(comboAltDest2);
			staticComboAltDestinations.Add(comboAltDest3);
			staticComboAltDestinations.Add(comboAltDest4);
		}
		Shuffle();
	}
	
	void Start () {
		
		comboDest = GameObject.Find("HUDTrophyDestination");		
		coinImage = GetComponentInChildren<SimpleSprite>();
		if(coinImage)
            coinImage.gameObject.SetActiveRecursively(false);
		if(comboCoinText)
			comboCoinText.gameObject.SetActiveRecursively(false);
		originalColor = renderer.material.color;
        gameHandler = GameHandler.GetInstance;
        gameData = GameData.GetInstance;	
        defaultWidth = comboText.maxWidth;
	}
	
	public void Activate(GameValues.SpecialShot combo, float textWidth){
	   	
        comboText.gameObject.layer = LayerMask.NameToLayer("HudPopup");

		if(comboAltDestinations.Count <= 0)
			Shuffle();
			
		// A width of zero or less restores the width captured in Start.
		if(textWidth <= 0)
            comboText.maxWidth = defaultWidth;
        else
            comboText.maxWidth = textWidth;
        
  		comboText.Text = combo.name.ToUpper();
		
		// Integer Range excludes 3, so the index is 0 to 2 and covers all three colours.
		comboText.SetColor(possibleColors[Random.Range(0,3)]);
	
		currCombo = combo;
		
		if(comboDest == null)
			comboDest = GameObject.Find("HUDTrophyDestination");
		
		isInPool = false;

		// Starts 2 units below the trophy destination, shifted by the combo's yOffset, and 0.3
		// forward on z.
		myTransform.position = new Vector3(comboDest.transform.position.x, comboDest.transform.position.y - 2 + combo.yOffset, comboDest.transform.position.z + .3f);
		myTransform.rotation = Quaternion.Euler(0,-10,180);
		myTransform.localScale = disappearScale;
	    renderer.material.color = originalColor;
		
		Vector3 newScale = inGameScale;
        if(combo.scale > 0) {
		    newScale  = new Vector3(combo.scale, combo.scale, combo.scale);
			
		}
		ComboAltDestination comboAltDest = comboAltDestinations[0];
		comboAltDestinations.RemoveAt(0);
		comboAltDestLast = comboAltDest;
		if(currCombo.coinBonus > 0) {
			if(coinSpawnPoint == null)
				coinSpawnPoint = GameObject.Find("ComboCoinSpawnPoint");
			// The coin position spreads x by three times the destination offset and sits 4 units
			// lower.
			Vector3 coinPos = new Vector3(coinSpawnPoint.transform.position.x + comboAltDest.position.x * 3, coinSpawnPoint.transform.position.y - 4 + comboAltDest.position.y, coinSpawnPoint.transform.position.z);
		
			StartCoroutine(SpawnCoins(currCombo.coinBonus, coinPos));
		}
		
		rotateTotal = 0;
		// For example, destination 1 with a tilt of 30 gives a target of 210 degrees.
		rotateTarget = 180f + comboAltDest.rotation;
		StartCoroutine(RotateMe());
		// The destination is an offset added to the popup's current position, so the move stays
		// relative to where Activate placed it.
		AnimatePosition.Do(this.gameObject, EZAnimation.ANIM_MODE.To, comboAltDest.position + base.transform.position, EASING2, 0.2f, 0f);
		AnimateScale.Do(this.gameObject, EZAnimation.ANIM_MODE.To, newScale, EASING2, 0.2f, 0f, null, StartFadeOut);

		if(currCombo.pointBonus > 0 && gameData.gameMode != GameHandler.GameMode.Zen)
			comboText.Text = (comboText.Text + "\n" + currCombo.pointBonus + " POINTS!").ToUpper();
	}
	
	float rotateTotal;
	float rotateTarget = 720;
	
	IEnumerator RotateMe(){
		
		while(rotateTotal < rotateTarget){
			// The spin speeds up from 580 to 1280 degrees per second as rotateTotal nears
			// rotateTarget.
			Vector3 rotateTo = Vector3.forward * Time.deltaTime * (580f + 700f * (rotateTotal / rotateTarget));
			rotateTotal += rotateTo.z;
			transform.Rotate(rotateTo);
			yield return null;
		}
		
		// The popup snaps to the target plus 180. For a target of 210 that is 390, which equals a
		// 30 degree tilt.
		Vector3 finalRot = Vector3.forward * (rotateTarget + 180);
		transform.rotation = Quaternion.Euler(finalRot);
	}
	
	IEnumerator SpawnCoins(int _coinsToSpawn, Vector3 startPos) {
		int count = 0;
		// This rounds up. With a divider of 5, 12 coins gives (11/5)+1 = 3 coins, each with its
		// value multiplied by 5.
		int coinsToSpawn = ((_coinsToSpawn - 1) / GameValues.coinDivider) + 1;
		while (coinsToSpawn > 0) {
			//fire coin
			LegObjectTimeout coin = GetObjectPool().GetActivatedRegularCoin(startPos);

			if(coin != null){
				coin.coinValue = coin.coinValue * GameValues.coinDivider;
				coin.rigidbody.isKinematic = false;
				coin.MarkForCollection(.3f);
				coin.rigidbody.velocity = new Vector3(Random.Range(-5f, 5f), 5f, Random.Range(0f, -2f));
				coin.collider.isTrigger = true;
			}

			coinsToSpawn--;
		
			count++;
			// The sound starts after the second coin with the count still left, so a one-coin
			// combo plays no drop sound.
			if(count == 2)
				StartCoroutine(PlayCoinSounds(coinsToSpawn));
				
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	IEnumerator PlayCoinSounds(int coins){
		yield return new WaitForSeconds(1.5f);
		
		// Fewer than 6 coins left play the single drop sound; more play the multiple-drop sound
		// with the count.
		if(coins < 6)
			GetObjectPool().PlayCoinDropSound();
		else 
			GetObjectPool().PlayMultipleCoinDropSound(coins);
	}

	void StartFadeOut(EZAnimation anim){
		
		// FadeOut is passed by name, and the delay is half the combo's duration.
		Extensions.CheckInvokeAndInvoke(this, "FadeOut", currCombo.duration / 2);
		
	}
	
	void FadeOut(){
		
		if(currCombo.pointBonus > 0)
			gameHandler.AwardPoints(currCombo.pointBonus, false);

		AnimateScale.Do(this.gameObject, EZAnimation.ANIM_MODE.To, disappearScale, EASING2, 0.3f, 0f, null, SendBackToPool);
	}
	
	public void Reset(){
		SendBackToPool();
	}
		
	public void SendBackToPool(EZAnimation anim){
		SendBackToPool();
	}
	
	public void SendBackToPool(){
		// The null check covers a call made before Awake has set myTransform.
		if(myTransform != null)
      		myTransform.position = poolTransform.position;
		isInPool = true;
	}
	
	void Shuffle()
	{
		int length = staticComboAltDestinations.Count;
		List<ComboAltDestination> tempCollection = new List<ComboAltDestination>();
		for(int i = 0; i < length; i++)
		    tempCollection.Add(staticComboAltDestinations[i]);
		// Each pass removes its pick from tempCollection, so the template's four entries are
		// appended once each in random order.
		for(int i = 0; i < length; i++)
	    {
	     	 // Range's upper bound is exclusive: 0 to Count-2, or 0 when one entry is left.
	     	 int rand = Random.Range(1, tempCollection.Count) - 1;
			 if(i == 0)
			 {
				ComboAltDestination cA = tempCollection[rand];
				// Only the first pick is checked. If it matches the last destination, the next
				// index is used, wrapping to 0.
				if(comboAltDestLast != null && cA.position == comboAltDestLast.position && cA.rotation == comboAltDestLast.rotation)
				{
					rand++;
					if(rand >= tempCollection.Count)
						rand = 0;
				}
			 }
			 comboAltDestinations.Add(tempCollection[rand]);
		     tempCollection.RemoveAt(rand);
	     }
	 }
	 
	 class ComboAltDestination
	 {
	 	 public Vector3 position;
		 public float rotation;
		 
		 public ComboAltDestination(Vector3 position, float rotation)
		 {
		 	 this.position = position;
			 this.rotation = rotation;
		 }
	 }
	 }
