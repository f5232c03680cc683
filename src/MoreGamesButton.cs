/*
 * Handles a more-games button. On Awake it moves the main menu's free bucks button to its own
 * position and destroys its own object. Its other members update a numeric badge, open the
 * more-games screen on tap when the network is reachable, and periodically hide the button when
 * more games are turned off, moving the free bucks button into its place.
 */
using System;
using UnityEngine;
using System.Collections;

public class MoreGamesButton : MonoBehaviour 
{
	private UIButton button;
	private BadgeScript badge;
    
    public MainMenu mainMenu;
    
    void Awake() 
    {
        mainMenu.freeBucksButton.transform.position = transform.position;
        Destroy(gameObject);
    }

	void Start() 
	{
	}
    
    void OnDestroy()
    {
    }
    
    void UpdateBadge(string badgeStr)
    {
        if (GameValues.showMoreGames == false)
        {
            return;
        }
        
        gameObject.SetActiveRecursively(true);
        if (String.IsNullOrEmpty(badgeStr))
        {
            badge.gameObject.SetActiveRecursively(false);
            return;
        }
        
        int number = 0;
        bool success = int.TryParse(badgeStr, out number);
        // Only a parsable count above zero shows the badge; text such as "0", "-2" or "abc" hides
        // it.
        if ( success && number > 0)
        {
            badge.Initialize(badge.gameObject.transform.position,
                "MainMenuHud",number,Vector3.one);
            badge.gameObject.SetActiveRecursively(true);
        }
        else
        {
            badge.gameObject.SetActiveRecursively(false);
        }
    }
    
    void OnBadgeUpdate(int requestId, string badgeStr)
    {
        UpdateBadge(badgeStr);
    }
    
    void MoreGamesDismissed()
    {
    }
	
	void ButtonClicked(ref POINTER_INFO pointer)
	{
		if ( pointer.evt == POINTER_INFO.INPUT_EVENT.TAP )
	    {
            // With no network, an error popup is shown instead of opening more games.
            if (Application.internetReachability != NetworkReachability.NotReachable) {
              PlayhaveniOSMoPubBinding.ShowMoreGames("more_games");
            }
            else {
              PopupManager.GetInstance.InfoPopup("Please verify you are connected to the internet", "Error");
            }
	    }
    }
	
	IEnumerator CheckIfDisabledLoop()
	{            
        //it checks if the more games button has been disabled by default.
        if (GameValues.showMoreGames == false)
        {	
            mainMenu.freeBucksButton.transform.position = transform.position;
            gameObject.SetActiveRecursively(false);
        }
    
        while (true)
		{
            // Waits 40 frames between checks of the showMoreGames setting.
            for (int i = 0; i < 40; i++)
            {
                yield return null;
            }
            
            if (GameValues.showMoreGames == false)
            {       
                mainMenu.freeBucksButton.transform.position = transform.position;
                gameObject.SetActiveRecursively(false);   
            }
		}
	}

}
