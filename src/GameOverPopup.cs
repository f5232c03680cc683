/*
 * Shows the end-of-game results popup, fills in its stats and, on some runs, offers to unlock the
 * current game mode with bucks. Awake decides whether the new-high-score badge is visible. Start
 * calls Initialize, and Initialized, given a success flag, does the setup: it records the static
 * instance, wires the buttons, places the score label, submits Amazon GameCircle scores, runs
 * Results and may open the upsell. The upsell goes from ShowUpgradeDialog to UpgradeClicked and
 * then ReloadScene, sharing currentUnlock along the way. The restart and menu paths both end by
 * calling Kill and disabling both buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameOverPopup : PopupBase 
{
	/// <summary>
	/// Passed to ShouldShowPlayhaven together with the firstGameOverUpsellAfter and
	/// showGameOverUpsellEvery settings that decide whether the upsell appears.
	/// </summary>
	private const string gameOverModeUpsellCounts = "GameOverModeUpsellCounts";
	
	#region Inspector Variables
	public SpriteText scoreHits;				// score text
	public SpriteText scoreMisses;				// misses text
	public SpriteText scoreAcc;					// accuracy text
	public Transform projectileSpawn;			// projectile spawn location, for the firework effect
	/// <summary>
	/// Initialized sets x to 0.58 when the GameCircle button is shown and to 0 otherwise, and y is
	/// 0.26 in every case.
	/// </summary>
	public Transform scorePosition; // The position to put the score label, pending if the Game Cirlce button is enabled
	
	public SimpleSprite newHighScore;			// shows when we've reached a new high score

	public GameObject gameStatsParent;			// game's stats parent
	
	public UIButton restartButton;				// restart button
	public UIButton menuButton;					// menu button
	public UIButton gameCenterButton; // The game center button if available
	
	public UIButton gameCircleButton;			// Amazon Game Circle
	/// <summary>
	/// ShowUpgradeDialog picks one of these three by game mode and keeps it in currentUnlock.
	/// </summary>
	public UnlockItem arcadeUnlock;
	public UnlockItem timeattackUnlock;
	public UnlockItem sharpshooterUnlock;
	
	#endregion
	
	#region Private Variables
	private string leaderboardId;
	#endregion

	#region Instance Variable
	/// <summary>
	/// Set in Initialized and cleared by PreKill, so it is non-null only between those two calls.
	/// </summary>
	public static GameOverPopup instance = null;
	#endregion

	/// <summary>
	/// Written by ShowUpgradeDialog and read by UpgradeClicked. For any other mode it stays unset,
	/// but no dialog opens, so UpgradeClicked is not reached from this popup.
	/// </summary>
	private UnlockItem currentUnlock;

	#region Unity Methods
	// Awake is called before Start()
	void Awake() 
	{
		// determine if we achieved a new high score
		if( HUDPopup.GetInstance.achieveNewHighscore == true )
		{
			// Awake runs before Start, so the badge's visibility is settled before Initialize is
			// called.
			newHighScore.renderer.enabled = true;
			
			// Concatenating the enum gives its name, so an Arcade game logs "NewHighScore-Arcade",
			// with the score bucketed by ToRange against scoreRanges.
			StatsTracking.logEvent ("NewHighScore-" + GameHandler.GetInstance.CurrentGameMode, "Score", StatsTracking.ToRange (HUDPopup.GetInstance.ScoreThisGame, StatsTracking.scoreRanges));
		}
		else 
		{
			newHighScore.renderer.enabled = false;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// disable the back button?
		doesBackButtonWork = false;
		
		// get our name
		name = GetType().ToString();	
		
		// The setup work is in Initialized, which receives whether initialization succeeded.
		Initialize();
	}
	#endregion
	
	#region Private Methods
	/// <summary>
	/// Registered as myPreKillDelegate in Initialized so the static instance is dropped when the
	/// popup is killed.
	/// </summary>
	private void PreKill() 
	{
		instance = null;
	}
	#endregion

	#region PopupBase Methods
	private void Initialized(bool successful)
	{
		// our instance
		instance = this;
		
		// setup our delegates
		myPreKillDelegate = new PreKillDelegate(PreKill);
		
		// get our name
		name = GetType().ToString();	
		
		// if we initialized properly
		if (successful) 
		{
			// Buttons are wired only on the success path; a failed init logs a warning and kills
			// the popup instead.
			restartButton.AddInputDelegate(RestartButtonDelegate);
			menuButton.AddInputDelegate(MenuButtonDelegate);
			
			// Disable the game center button
			gameCenterButton.gameObject.SetActiveRecursively(false);
			
			// The GameCircle button appears only on Amazon with GameCircle connected, and then the
			// score label shifts right to make room for it.
			if ("Amazon" == GameValues.app_platform)
			{
				bool agcConnected = Achievements.GetInstance().IsAGCConnected();
				gameCircleButton.gameObject.SetActiveRecursively(agcConnected);
				if (agcConnected)
				{
					scorePosition.localPosition = new Vector3(0.58f, 0.26f, 0.0f);
				}
				else
				{
					scorePosition.localPosition = new Vector3(0.0f, 0.26f, 0.0f);
				}
				
			}
			else
			{
				gameCircleButton.gameObject.SetActiveRecursively(false);
				scorePosition.localPosition = new Vector3(0.0f, 0.26f, 0.0f);
			}
			
			// The "G" format yields the enum name, for example "Arcade", which is used as the
			// GameCircle leaderboard id.
			leaderboardId = gameHandler.CurrentGameMode.ToString("G");
			
			if ("Amazon" == GameValues.app_platform)
			{
				// Amazon GameCircle stuff
				gameCircleButton.AddInputDelegate(GameCircleButtonDelegate);
				// Submitted each time the popup initializes on Amazon: this game's score plus the
				// running totals from GameValues.
				GameCircle.submitScore(leaderboardId, hud.ScoreThisGame);
				GameCircle.submitScore("TotalThrows", GameValues.totalThrows);
				GameCircle.submitScore("TotalHits", GameValues.totalHits);
			}
			
			// Submit achievements, do results
			Results ();
	
			bool popupsAvailable = false;
	
			// The upsell needs all four: the pacing check, an unlock for the current mode, that
			// unlock still locked, and cashplayConnected false. The pacing check is evaluated
			// first, so it runs on every successful init.
			if(		GameValues.ShouldShowPlayhaven( gameOverModeUpsellCounts, GameValues.firstGameOverUpsellAfter, GameValues.showGameOverUpsellEvery )
				&&	gameHandler.currentModeUnlock != null
				&&	gameHandler.currentModeUnlock.IsLocked() 
				&& 	!gameHandler.cashplayConnected)
			{
				Debug.Log( "Showing upsell dialog" );
				
				popupsAvailable = true;
	
				ShowUpgradeDialog();
			}
		} 
		else
		{
			// Log error
			Log.W( name + " DID NOT INITIALIZE SUCCESSFULLY!" );
			
			// kill ourself if we didn't initialize
			Kill();
		}
	}
	#endregion
	
	#region Button Delegates
	/// <summary>
	/// Reacts only to the press event type, then hands navigation to YerdyHandler and logs it.
	/// </summary>
	public void CashplayDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType) 
		{
			YerdyHandler.Instance.HandleNavigation("cashplay");
			StatsTracking.logEvent ("Navigation", "Navigation", "Game Over to Cashplay");
		}
	}
	
	/// <summary>
	/// nextSceneToLoad is set before LoadScene is called. Both buttons are disabled after Kill so a
	/// second press cannot start another load.
	/// </summary>
	public void MenuButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType) 
		{
			gameData.nextSceneToLoad = GameValues.mainMenuScene;
			
			// load the next scene
			gameHandler.LoadScene();
			
			// close the scene
			Kill();
			
			// prevent further clicking
			restartButton.enabled = false;
			menuButton.enabled = false;
		}
	}
	/// <summary>
	/// Checks the platform again, so the handler does nothing off Amazon even if it were wired.
	/// </summary>
	private void GameCircleButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType && "Amazon" == GameValues.app_platform)
		{
			// Show the Amazon Game Circle Overlay
			GameCircle.showLeaderboardsOverlay();
		}
	}
	
	private void GameCenterButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType) 
		{
		}
	}
	#endregion
	
	#region Yerdy Methods
	/// <summary>
	/// A price from FetchPrices overrides the item's unlockPriceInBucks when the mode's key is
	/// present; otherwise the existing value stays. The message is a localized prefix, the price,
	/// then a localized suffix. Modes other than these three return without a dialog.
	/// </summary>
	private void ShowUpgradeDialog()
	{
		Dictionary<string, int> dict = FetchPrices.GetData;
		
		string unlockMessage = "";
		
		if( gameData.gameMode == GameHandler.GameMode.Arcade )
		{
			currentUnlock = arcadeUnlock;
			if( dict != null && dict.ContainsKey( GameValues.UPG_ARCADE1_KEY ) )
				currentUnlock.unlockPriceInBucks = dict[GameValues.UPG_ARCADE1_KEY];
			
			unlockMessage = Localization.LocalizedString( GameValues.UPG_ARCADE1_KEY, GameValues.UPG_ARCADE1_MSG )
				+ currentUnlock.unlockPriceInBucks
				+ Localization.LocalizedString( GameValues.UPG_ARCADE2_KEY, GameValues.UPG_ARCADE2_MSG );
		}
		else if( gameData.gameMode == GameHandler.GameMode.SharpShooter )
		{
			currentUnlock = sharpshooterUnlock;
			if( dict != null && dict.ContainsKey( GameValues.UPG_SHARPSHOOTER1_KEY ) )
				currentUnlock.unlockPriceInBucks = dict[GameValues.UPG_SHARPSHOOTER1_KEY];
			
			unlockMessage = Localization.LocalizedString( GameValues.UPG_SHARPSHOOTER1_KEY, GameValues.UPG_SHARPSHOOTER1_MSG )
				+ currentUnlock.unlockPriceInBucks
				+ Localization.LocalizedString( GameValues.UPG_SHARPSHOOTER2_KEY, GameValues.UPG_SHARPSHOOTER2_MSG );
		}
		else if( gameData.gameMode == GameHandler.GameMode.TimeAttack )
		{
			currentUnlock = timeattackUnlock;
			if( dict != null && dict.ContainsKey( GameValues.UPG_TIMEATTACK1_KEY ) )
				currentUnlock.unlockPriceInBucks = dict[GameValues.UPG_TIMEATTACK1_KEY];
			
			unlockMessage = Localization.LocalizedString( GameValues.UPG_TIMEATTACK1_KEY, GameValues.UPG_TIMEATTACK1_MSG )
				+ currentUnlock.unlockPriceInBucks
				+ Localization.LocalizedString( GameValues.UPG_TIMEATTACK2_KEY, GameValues.UPG_TIMEATTACK2_MSG );
		}
		else
		{
			return;
		}
		
		// The dialog's yes button is routed to UpgradeClicked, which reads the currentUnlock
		// chosen above.
		PopupManager.GetInstance.BuyWaitPopup(
			unlockMessage,
			Localization.LocalizedString(
				GameValues.UPG_TITLE_KEY,
				GameValues.UPG_TITLE_MSG
			)
		).yesClickDelegate = new DialogBuyWait.OnYesClicked( UpgradeClicked );
	}
	
	private void UpgradeClicked()
	{
		// The PlayerStats lookup is used only on the purchase branch.
		PlayerStats stats = FindObjectOfType( typeof( PlayerStats ) ) as PlayerStats;
		
		int unlockCost = currentUnlock.unlockPriceInBucks;
		
		// Equal funds are enough: with a cost of 50, a balance of 40 opens the money popup and a
		// balance of 50 goes ahead with the purchase.
		if( GameValues.GetCurrentBuckAmount() < unlockCost )
		{
			PopupManager.GetInstance.CreateDollarMoneyPopup( "UpgradeGameMode_GameOver", true );
		}
		else
		{
			StatsTracking.LogUnlock( "With Bucks", "Game Over", currentUnlock.unlockItemName, false );

			currentUnlock.PerformItemUnlockWithBucks();
			// The negated cost deducts bucks, tagged as Spent.
			stats.ModifyBuckValue( -unlockCost, GameValues.ModifiedBuckType.Spent);
			
			Yerdy.PurchasedItem( currentUnlock.unlockItemName, "Bucks", unlockCost ,false);
			
			GameValues.SaveItemUnlocked( currentUnlock.unlockItemName, true );
			
			// Persists once both the buck change and the unlocked flag are recorded.
			KeychainPrefs.Save();
			
			// Dismissing the confirmation calls ReloadScene, which starts a fresh game.
			PopupManager.GetInstance.InfoPopup( 
				Localization.LocalizedString(
					GameValues.UPG_COMPLETE_KEY,
					GameValues.UPG_COMPLETE_MSG
				),
				Localization.LocalizedString(
					GameValues.UPG_TITLE_KEY,
					GameValues.UPG_TITLE_MSG
				)
			).cancelClickDelegate = ReloadScene;
		}
		
	}
	
	
	
	/// <summary>
	/// Resets the object pool and game values, then points nextSceneToLoad at the game scene before
	/// calling LoadScene.
	/// </summary>
	void ReloadScene()
	{
		gameHandler.GetObjectPool.ResetGame();
		
		gameHandler.ResetGameValues( false );
		
		gameHandler.GetGameData.nextSceneToLoad = GameValues.gameScene;
		gameHandler.LoadScene();
	}
	
	/// <summary>
	/// Waits two seconds of game time, then loads the level named "Load".
	/// </summary>
	IEnumerator WaitThenLoad()
	{
		yield return new WaitForSeconds( 2.0f );
		
		Application.LoadLevel( "Load" );
	}
	#endregion
	
	public void RestartButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType) 
		{
			Debug.Log ("GameOverPopup - RestartButtonDelegate");
			DoRestart();
		}
	}
	
	/// <summary>
	/// The analytics session is ended with this game's score and a new one started for the same
	/// mode and model only when both singletons exist. It then resets the game state and cancels
	/// every PowerUp in the scene, and clears isGameOverUp before closing.
	/// </summary>
	public void DoRestart()
	{
		// End the analytics session + start a new one
		if (HUDPopup.GetInstance != null && GameData.GetInstance != null)
		{
			StatsTracking.EndGameSession (HUDPopup.GetInstance.ScoreThisGame);
			StatsTracking.StartGameSession (GameData.GetInstance.gameMode.ToString (), GameData.GetInstance.currentModel);
		}
		
		// restart the game
		gameHandler.GetObjectPool.ResetGame();
		gameHandler.ResetGameValues( false );
		
		// Reset all the power ups
		PowerUp[] powerups = (PowerUp[])FindSceneObjectsOfType(typeof(PowerUp));
		foreach (PowerUp target in powerups)
		{
			target.CancelPowerUp();
		}
		
		// Turn off this restriction
		gameHandler.isGameOverUp = false;
		
		// close the scene
		Kill();
		
		// prevent further clicking
		restartButton.enabled = false;
		menuButton.enabled = false;
	}

	/// <summary>
	/// Fills the hits, misses and accuracy labels for the current mode, with accuracy as a rounded
	/// percentage. Zen and the other listed modes each have their own sources; any other mode
	/// leaves the labels untouched.
	/// </summary>
	public void Results()
	{
		switch( gameHandler.CurrentGameMode )
		{
		case GameHandler.GameMode.Arcade:
			scoreHits.Text = "" + hud.ScoreThisGame;
			scoreMisses.Text = "" + GameValues.arcadeLives;
			// The 3f makes this float division. For example, 9 shots made gives 9/12, which is
			// 75%. The misses label shows arcadeLives.
			scoreAcc.Text = Mathf.Round( gameData.arcadeShotsMade / (gameData.arcadeShotsMade + 3f) * 100 ) + "%";
			break;
		case GameHandler.GameMode.SharpShooter:
			scoreHits.Text = "" + hud.ScoreThisGame;
			// Made shots divided by base plus extra shots: 8 made with 8 base and 2 extra gives
			// 80%. The value is clamped to 0 to 100.
			float percentage = Mathf.Round( gameHandler.shotMade / ( (float)hud.sharpShooterShots + gameHandler.extraShotsAwarded ) * 100 );
			percentage = Mathf.Clamp( percentage, 0, 100 );
			scoreAcc.Text = "" + percentage + "%";
			scoreMisses.Text = "" + gameHandler.shotMiss;
		
			// A perfect round increments sharpshot, and marksman as well when no bombs were used.
			if( percentage >= 100 )
			{
				Achievements.GetInstance().IncrementAchievementCount( Achievements.sharpshot, -1 );
				if( gameHandler.bombsUsedThisGame <= 0 )
				{
					Achievements.GetInstance().IncrementAchievementCount( Achievements.marksman, -1 );
				}
			}
			
			break;
		case GameHandler.GameMode.TimeAttack:
			scoreHits.Text = "" + hud.ScoreThisGame;
			// With zero made it shows 0% directly. Otherwise shotMade 6 and 2 missed gives 6/8,
			// which is 75%.
			if( gameData.timeAttackShotsMade == 0 )
				scoreAcc.Text = "0%";
			else
				scoreAcc.Text = Mathf.Round( gameHandler.shotMade / ( (float)gameData.timeAttackShotsMissed + (float)gameHandler.shotMade ) * 100 ) + "%";
			scoreMisses.Text = "" + gameData.timeAttackShotsMissed;
			break;
		case GameHandler.GameMode.Zen:
			scoreHits.Text = "" + hud.ScoreThisGame;
			// Zero made shows 0% and skips the division. For example, 3 made and 1 missed gives
			// 75%.
			if( gameData.zenShotsMade == 0 )
				scoreAcc.Text = "0%";
			else
				scoreAcc.Text = Mathf.Round( gameData.zenShotsMade / ( (float)gameData.zenShotsMissed + (float)gameData.zenShotsMade ) * 100 ) + "%";
			scoreMisses.Text = "" + gameData.zenShotsMissed;
			break;
		}
	}
}
