/*
 * Decorative flying birds. Start moves them up for the garden level and turns them off for the
 * golf and halloween levels or on devices flagged in GameValues. Otherwise it gives each wing flap
 * a random start phase and starts Fly, which waits a random time and then launches a random subset
 * of the birds. The shared material gets the seagull texture on the beach level and the goose
 * texture everywhere else.
 */
using UnityEngine;
using System.Collections;

public class BackgroundBirds : MonoBehaviour
{

	public Birds[] birds;

	public Texture2D gooseTexture;
	public Texture2D seagullTexture;
	public Material birdMaterial;
	
	public bool birdsActive = true;
	public bool firstRun = true;
	
	public int minDelay = 5;
	public int maxDelay = 10;
	public float minSpeed = 1;
	public float maxSpeed = 2;
	public int chanceValue = 8;
	public float wingFlapSpeed = 1;

	void Start(){

		if(GameData.GetInstance.levelNameToLoad.Contains(GameValues.gardenLevel))
			transform.position += new Vector3(0,20,0);
		else if (GameData.GetInstance.levelNameToLoad.Contains(GameValues.golfLevel) ||
		         GameData.GetInstance.levelNameToLoad.Contains(GameValues.halloweenLevel)){
			gameObject.SetActiveRecursively(false);
			return;
		}
		
		foreach(Birds bird in birds){
			// A random normalized time keeps the wings of different birds from flapping in step.
			bird.birdFlap.animation["flycycle"].normalizedTime = Random.value;
			bird.bird.SetActiveRecursively(false);
		}
		
		if(GameValues.isShittyDevice)
			gameObject.SetActiveRecursively(false);
		else{
			
			StartCoroutine(Fly());
					
			// Seagulls appear only on the beach level when the next scene is not MainMenu.
			if(GameData.GetInstance != null && 
				 GameData.GetInstance.nextSceneToLoad != "MainMenu" && 
					GameData.GetInstance.levelNameToLoad.Contains(GameValues.beachLevel)){
				birdMaterial.mainTexture = seagullTexture;
			}
			else{
				birdMaterial.mainTexture = gooseTexture;
			}
			
		}
	}
	
	IEnumerator Fly(){
		while(birdsActive){
			
			if(firstRun){
				// The first wait is only 0 to 2 seconds, since the integer Random.Range excludes
				// its upper bound; the later waits take the configured delays.
				yield return new WaitForSeconds(Random.Range(0,3));
				firstRun = false;
			}
			else{
				// The integer Range excludes maxDelay, so the defaults of 5 and 10 give waits of 5
				// to 9 seconds.
				yield return new WaitForSeconds(Random.Range(minDelay,maxDelay));
			}
			
			foreach(Birds bird in birds){
				
				// Integer Range gives 1 to 9. With chanceValue 8, the rolls 1 to 7 launch the
				// bird, so 7 in 9.
				float chance =  Random.Range(1,10);
				float birdSpeed = Random.Range(minSpeed,maxSpeed);
				
				if(chance < chanceValue){
					bird.bird.SetActiveRecursively(true);
					
					bird.bird.animation["bird"].speed = birdSpeed;
					bird.birdFlap.animation["flycycle"].speed = birdSpeed * wingFlapSpeed;
					
					bird.bird.animation.Play();
				}
			}
			
		}	
	}
	
	[System.Serializable]
	public class Birds
	{
		public GameObject bird;
		public GameObject birdFlap;	
	}

}
