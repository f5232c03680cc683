using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene-persistent singleton that turns a TUT_* key into its message and shows it once per player
/// (the keys already seen are kept in KeychainPrefs). Messages open as a DialogTutorial through the
/// PopupManager, tool tips as the pooled HudTutorial bubble. Nothing shows while the options say
/// every tutorial has been seen.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public static Tutorial instance;

	public delegate void TutorialCloseDelegate();
	/// <summary>
	/// Runs when the next tutorial shown closes. It belongs to the next ShowMessage call only: a
	/// message that does not show drops it.
	/// </summary>
	public TutorialCloseDelegate closeDelegate;

	const string seenKeyPrefix = "TutorialSeen_";
	const string firstRunDoneKey = "TutorialFirstRunDone";

	/// <summary>
	/// The messages of the tutorials that are shown, by key.
	/// </summary>
	static Dictionary<string, string> messages = new Dictionary<string, string>()
	{
		{ GameValues.TUT_TAP_ZEN, "Tap Zen to play without limits!" },
		{ GameValues.TUT_ARCADE, "Arcade: every miss is a strike. Run out of strikes and the game is over!" },
		{ GameValues.TUT_TIME, "Time Attack: land as many throws as you can before the clock runs out!" },
		{ GameValues.TUT_SHARP, "Sharp Shooter: you only have so many throws. Make every one count!" },
		{ GameValues.TUT_SLOW_SWIPE, "Swipe up quicker to throw!" },
		{ GameValues.TUT_COIN, "Coins fill the coin meter. Fill it up to earn a buck!" },
		{ GameValues.TUT_MYSTERY, "Every hit fills the mystery meter. Fill it up for a mystery box!" },
		{ GameValues.TUT_MULTIPLIER, "Keep hitting the crack to raise your coin multiplier!" },
		{ GameValues.TUT_BOMB, "A miss drops your multiplier! Tap the bomb to blow up throws before they miss." },
		{ GameValues.TUT_BOMB_BAD, "Bombs only work while something is flying. Tap the bomb while a throw is in the air!" },
		{ GameValues.TUT_GOT_TROPHY, "You found a trophy! Collect a whole set to unlock a prize." },
		{ GameValues.TUT_CRACK_BUCK, "You earned a buck! Spend your bucks in the store." },
		{ GameValues.TUT_ENOUGH_BUCKS, "You have enough bucks to buy something in the store!" },
		{ GameValues.TUT_STORE_SREEN, "Buy outfits, tattoos, things to throw and power-ups here." },
		{ GameValues.TUT_TATTOO, "Tattoos change your luck: each one shows its coin, buck and trophy bonus." },
		{ GameValues.TUT_STORE_CLEAN, "Closing the store. Your items are saved!" },
		{ GameValues.TUT_TROPHY_SCREEN, "Tap a trophy to see it up close." },
		{ GameValues.TIP_CLEANING_UP, "Cleaning up..." }
	};

	/// <summary>
	/// Tool tip texts, matched against the tapped object's name in this order.
	/// </summary>
	static string[,] toolTips = new string[,]
	{
		{ "CoinBoost", "Coin boost: your coins are worth more for a while!" },
		{ "MysteryBoost", "Mystery boost: the mystery meter fills faster for a while!" },
		{ "Mystery", "Every hit fills the mystery meter. Fill it up for a mystery box!" },
		{ "Coin", "Coins fill the coin meter. Fill it up to earn a buck!" },
		{ "Multiplier", "Keep hitting the crack to raise your coin multiplier!" },
		{ "Bomb", "Tap the bomb to blow up everything in the air." }
	};

	DialogTutorial currentDialog;
	bool dialogUp;
	bool bombTutorialUp;
	bool doingFirstRun;

	public bool IsDoingFirstRun { get { return doingFirstRun; } }

	void Awake()
	{
		// A second copy, from a scene loaded again, goes away so instance stays the first one.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public bool ShowMessage(string tutKey)
	{
		return Show(tutKey, false, false);
	}

	/// <summary>
	/// The flag says whether the player can dismiss the message; a dismissable one pauses the game.
	/// </summary>
	public bool ShowMessage(string tutKey, bool userDismissable)
	{
		return Show(tutKey, true, userDismissable);
	}

	/// <summary>
	/// Shows a tip whether or not the tutorials are on and whatever was seen before. An unknown key
	/// is shown as the text itself.
	/// </summary>
	public void ShowNonTutorialMessage(string key, bool userDismissable)
	{
		if (PopupManager.GetInstance == null)
			return;
		string text;
		if (!messages.TryGetValue(key, out text))
			text = key;
		Open(key, text, true, userDismissable, null);
	}

	public void ShowToolTip(string colliderObjectName)
	{
		for (int i = 0; i < toolTips.GetLength(0); i++)
		{
			if (colliderObjectName.Contains(toolTips[i, 0]))
			{
				GameObject tipObject = GameObject.Find(colliderObjectName);
				Vector3 pos = tipObject != null ? tipObject.transform.position : Vector3.zero;
				HudTutorial.MakeTutorial(toolTips[i, 1], pos);
				return;
			}
		}
	}

	public void CloseTutorial()
	{
		if (dialogUp && currentDialog != null)
			currentDialog.CloseTutorial();
	}

	/// <summary>
	/// True from the moment the bomb tutorial shows until its close delegate has run.
	/// </summary>
	public bool IsBombTutorialRunning()
	{
		return bombTutorialUp;
	}

	/// <summary>
	/// Called at every Zen start. Until it has once run to its end, the first run waits for the
	/// first throw (HudSwipeTutorial shows the swipe meanwhile), then explains the coin and mystery
	/// meters. Leaving the game before the end runs it again next time.
	/// </summary>
	public void FirstTimeTutorials()
	{
		if (doingFirstRun || GameValues.HasSeenAllTutorials() || KeychainPrefs.GetInt(firstRunDoneKey, 0) == 1)
			return;
		doingFirstRun = true;
		StartCoroutine(FirstRun());
	}

	IEnumerator FirstRun()
	{
		while (Launcher.GetInstance == null || !Launcher.GetInstance.hasThrown)
		{
			if (GameHandler.GetInstance == null)
			{
				doingFirstRun = false;
				yield break;
			}
			yield return null;
		}
		yield return new WaitForSeconds(2f);

		string[] steps = { GameValues.TUT_COIN, GameValues.TUT_MYSTERY };
		foreach (string step in steps)
		{
			// Another tutorial that is up is waited for rather than skipped.
			while (PopupManager.tutorialUp || dialogUp)
			{
				if (GameHandler.GetInstance == null)
				{
					doingFirstRun = false;
					yield break;
				}
				yield return null;
			}
			if (GameHandler.GetInstance == null)
			{
				doingFirstRun = false;
				yield break;
			}
			ShowMessage(step);
			while (dialogUp)
				yield return null;
		}

		KeychainPrefs.SetInt(firstRunDoneKey, 1);
		KeychainPrefs.Save();
		doingFirstRun = false;
	}

	bool Show(string key, bool setDismissable, bool userDismissable)
	{
		TutorialCloseDelegate onClose = closeDelegate;
		closeDelegate = null;

		string text;
		if (key == null || !messages.TryGetValue(key, out text))
			return false;
		if (GameValues.HasSeenAllTutorials() || HasSeen(key))
			return false;
		if (PopupManager.tutorialUp || dialogUp || PopupManager.GetInstance == null)
			return false;

		Open(key, text, setDismissable, userDismissable, onClose);
		KeychainPrefs.SetInt(seenKeyPrefix + key, 1);
		KeychainPrefs.Save();

		// Once every message has been seen, the options show tutorials as off and tool tips stop.
		bool allSeen = true;
		foreach (string k in messages.Keys)
		{
			if (k != GameValues.TIP_CLEANING_UP && !HasSeen(k))
				allSeen = false;
		}
		if (allSeen)
			GameValues.SetHasSeenAllTutorials(true);
		return true;
	}

	void Open(string key, string text, bool setDismissable, bool userDismissable, TutorialCloseDelegate onClose)
	{
		DialogTutorial dialog = PopupManager.GetInstance.TutorialPopup(text);
		dialog.tutorialKey = key;
		if (setDismissable)
			dialog.SetUserDismissable(userDismissable);
		TutorialArrow arrow;
		if (GameValues.TUTORIAL_ARROWS.TryGetValue(key, out arrow))
			dialog.SetArrow(arrow);

		bool isBomb = key == GameValues.TUT_BOMB;
		currentDialog = dialog;
		dialogUp = true;
		bombTutorialUp = isBomb;
		dialog.destroyDelegate = () => {
			// The close delegate runs while IsBombTutorialRunning still answers true.
			if (onClose != null)
				onClose();
			if (object.ReferenceEquals(currentDialog, dialog))
			{
				currentDialog = null;
				dialogUp = false;
				bombTutorialUp = false;
			}
		};
	}

	static bool HasSeen(string key)
	{
		return KeychainPrefs.GetInt(seenKeyPrefix + key, 0) == 1;
	}
}
