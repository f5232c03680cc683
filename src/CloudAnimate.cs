/*
 * Scrolls a cloud along x and wraps it between minX and maxX. The garden level raises it and
 * widens the range; the golf and halloween levels turn it off.
 */
using UnityEngine;

public class CloudAnimate : MonoBehaviour
{

	public float minX;
	public float maxX;
	public float scrollSpeed;
	float lastTime;
    
    
     void Start(){
	
		if(GameData.GetInstance.levelNameToLoad.Contains(GameValues.gardenLevel)){
			transform.position += new Vector3(0,20,0);
			minX = -80;
			maxX = 50;
		}			
		else if (GameData.GetInstance.levelNameToLoad.Contains(GameValues.golfLevel) ||
		         GameData.GetInstance.levelNameToLoad.Contains(GameValues.halloweenLevel))
			gameObject.SetActiveRecursively(false);
	}
	
	void Update(){
		
		if(scrollSpeed > 0){			
			Vector3 currPosition = transform.position;
			// lastTime starts at 0, so the first frame moves by the full Time.time. With a speed
			// of 2 and a 0.5 s frame, the cloud moves 1 unit.
			float deltatime = Time.time - lastTime;
			lastTime = Time.time;
	
				
	 		currPosition.x +=  (scrollSpeed * deltatime);
			
			if(currPosition.x > maxX)
				currPosition.x = minX;

			if(currPosition.x < minX)
				currPosition.x = maxX;

			transform.position = currPosition;
		}
    }
	
}
