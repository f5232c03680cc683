/*
 * On the first frame of the first touch, casts a ray from the HUD camera through the touch point.
 * If enough time has passed since the last click, no game-over screen is up and not every tutorial
 * has been seen, it shows each hit whose name contains "ToolTip" and passes CanShow. It destroys
 * the root of each hit whose name contains "Dismiss".
 */
using UnityEngine;

public class ToolTips : MonoBehaviour 
{
	private Ray ray;
	private RaycastHit[] hits;
	private Camera hudCamera;
	private float timeOfLastClick;
	private float clickPadding = .5f;
	
	private void Awake()
	{
		hudCamera = gameObject.GetComponent<Camera>();
	}
	
	private void Start()
	{
	}

	void Update () 
	{
		int tCount = Input.touchCount;
		if(tCount > 0)
		{
			Touch t = Input.GetTouch(0);
			if(t.phase == TouchPhase.Began)
			{
				//--- First a ray towards the GUI ---
				ray = hudCamera.ScreenPointToRay(t.position);
				HandleClicks(ray);
			}
		}
	}

	private void HandleClicks(Ray ray)
	{
		// Touches that come less than 0.5s after the last accepted one are ignored.
		if((Time.time - timeOfLastClick) < clickPadding)return;
		
		if(GameHandler.GetInstance != null && GameHandler.GetInstance.isGameOverUp)
			return;
		
		if(GameValues.HasSeenAllTutorials() )
			return;
		
		// The timestamp is only recorded once every gate has passed, so rejected touches do not
		// restart the padding.
		timeOfLastClick = Time.time;
		hits = Physics.RaycastAll(ray);
		for(int i =0; i < hits.Length;++i)
		{
			string n = hits[i].collider.gameObject.name;
			
			// Every hit is checked, so one touch can show several tooltips or dismiss several
			// roots.
			if(n.Contains("ToolTip") && CanShow(n))
			{
				Tutorial.instance.ShowToolTip(hits[i].collider.gameObject.name);
			}
			else if(n.Contains("Dismiss"))
			{
				Destroy(hits[i].collider.gameObject.transform.root.gameObject);
			}			
		}
	}
	
	/// <summary>
	/// While a coin or mystery meter powerup is active, only that powerup's matching boost tip
	/// passes. Every other tip is refused. Otherwise both boost tips are refused and every other
	/// tip passes.
	/// </summary>
	private bool CanShow(string name)
	{
		GameData.PowerUpData powerUpData = GameData.GetInstance.GetCurrentPowerUp();
		if(powerUpData != null)
		{
			if(powerUpData.type == PowerUp.PowerUpType.CoinMeterTimes || powerUpData.type == PowerUp.PowerUpType.MysteryMeterTimes)
			{
				if(powerUpData.type == PowerUp.PowerUpType.CoinMeterTimes && name.Contains("CoinBoostToolTip")){
					return true;
				}
				if(powerUpData.type == PowerUp.PowerUpType.MysteryMeterTimes && name.Contains("MysteryBoostToolTip")){
					return true;
				}
				return false;
			}
		}
		
		//if tip is a power up tip and we're not using power ups, opt out
		if(name.Contains("CoinBoostToolTip") || name.Contains("MysteryBoostToolTip")){
			return false;
		}
		
		return true;
	}
}
