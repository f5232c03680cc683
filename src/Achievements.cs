/*
 * Tracks achievement progress. A fixed table of AchievementDetails gives each achievement a code,
 * a display name and a target count. Progress is stored in KeychainPrefs under two keys per
 * achievement: the running count under the code plus ".c", and the last reported percent under the
 * bare code. Gameplay calls CheckAchievement, IncrementAchievementCount or the Update and Check
 * helpers, which feed ReportToGameCenter. That method stores the percent and announces first
 * completions through AchievementsPopup and a comma-separated new list. On Amazon it also forwards
 * progress to GameCircle once the connection, retried with growing delays, is ready.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Kept as one persistent instance reachable through GetInstance; any later copy destroys itself in
/// Awake.
/// </summary>
public class Achievements : MonoBehaviour
{   
    /// <summary>
    /// Limit on GameCircle init retries. With the &gt; check in ConnectAGC, counter values 0
    /// through 4 each schedule an attempt, so at most five init calls are made, after 2, 4, 8, 16
    /// and 32 seconds.
    /// </summary>
    private const int AGC_CONNECT_ATTEMPTS = 4;
    
    /// <summary>
    /// Static description of one achievement; the instances below are shared, so changing a field
    /// affects every caller.
    /// </summary>
    public class AchievementDetails
    {
        public string code;
        public string name;
        public string newDesc;
        public string oldDesc;
        /// <summary>
        /// Target count held as a float, so an int progress count divided by it gives a fraction:
        /// 10 of 25 gives 0.4 rather than integer division's 0.
        /// </summary>
        public float count;

        public AchievementDetails(string c, string nm, string n, string o, int cnt)
        {
            code = c;
            name = nm;
            newDesc = n;
            oldDesc = o;
            count = cnt;
        }

        /// <summary>
        /// GameCircle form of the code, with every dot replaced by an underscore, e.g.
        /// "bomb.amateur" becomes "bomb_amateur".
        /// </summary>
        public string AmazonCode
        {
            get
            {
                return code.Replace('.', '_');
            }
        }
    }
    
    /// <summary>
    /// Each code doubles as a KeychainPrefs key, so changing a code leaves the progress saved under
    /// the old code behind.
    /// </summary>
    public static AchievementDetails bombs50 = new AchievementDetails("bomb.amateur", "Bomb Amateur", "Detonate 20 bombs", "20 bombs detonated", 20);
    public static AchievementDetails bombs100 = new AchievementDetails("bomb.shell", "Bomb Shell", "Detonate 50 bombs", "50 bombs detonated", 50);
    public static AchievementDetails bombs1000 = new AchievementDetails("bomb.hurt", "Hurt Locker", "Detonate 500 bombs", "500 bombs detonated", 500);
    public static AchievementDetails bombs5000 = new AchievementDetails("bomb.crack", "Crack Bomber", "Detonate 1,000 bombs", "1000 bombs detonated", 1000);

    public static AchievementDetails dumpTriple = new AchievementDetails("dump.triple", "Triple Dumpster", "Get 50 Triple Dump Combos", "Got 50 Triple Dump Combos", 50);
    public static AchievementDetails dumpMinor = new AchievementDetails("dump.minor", "Minor Dumpster", "Get 30 Minor Dump Combos", "Got 30 Minor Dump Combos", 30);
    public static AchievementDetails dumpMajor = new AchievementDetails("dump.major", "Massive Dumpster", "Get 20 Massive Dump Combos", "Got 20 Massive Dump Combos", 20);
    public static AchievementDetails dumpKing = new AchievementDetails("dump.king", "King of Deuces", "Get 'The Deuce' combo", "Got 'The Deuce' combo", 1);

    public static AchievementDetails inARow10 = new AchievementDetails("combo.inarow10", "Steady Shot", "Get 10 in a row", "Got 10 in a row", 1);
    public static AchievementDetails inARow30 = new AchievementDetails("combo.inarow30", "Precision", "Get 30 in a row", "Got 30 in a row", 1);
    public static AchievementDetails inARow100 = new AchievementDetails("combo.inarow100", "Flawless", "Get 100 in a row", "Got 100 in a row", 1);

    public static AchievementDetails fashion5 = new AchievementDetails("fashion.5diff", "Fashionable", "Play 5 different outfits", "Played 5 different outfits", 1);
    public static AchievementDetails fashionCross = new AchievementDetails("fashion.cross", "Cross Dresser", "Play all cross dresser outfits", "Played all cross dresser outfits", 1);
    public static AchievementDetails fashionTop = new AchievementDetails("fashion.top", "Top Model", "Play all outfits", "Played all outfits", 1);

    public static AchievementDetails collect1 = new AchievementDetails("collections.1", "Dabbler", "Complete 1 collection", "Completed 1 collection", 1);
    public static AchievementDetails collect4 = new AchievementDetails("collections.4", "Enthusiast", "Complete 4 collections", "Completed 5 collections", 1);
    public static AchievementDetails collect7 = new AchievementDetails("collections.7", "Hobbyist", "Complete 7 collections", "Completed 7 collections", 1);
    public static AchievementDetails collect10 = new AchievementDetails("collections.10", "Collector", "Complete 10 collections", "Completed 10 collections", 1);

    public static AchievementDetails gas10 = new AchievementDetails("gas.10", "Gas Man", "Get Can o' Beans 10 times", "Got Can o' Beans 10 times", 10);
    public static AchievementDetails gas25 = new AchievementDetails("gas.25", "Conflatulations!", "Get Can o' Beans 25 times", "Got Can o' Beans 25 times", 25);

    public static AchievementDetails mystery100 = new AchievementDetails("mystery.100", "Mystery Man", "Collect 50 mystery boxes", "Collected 50 mystery boxes", 50);
    public static AchievementDetails mystery1000 = new AchievementDetails("mystery.1000", "Mystery Master", "Collect 100 mystery boxes", "Collected 100 mystery boxes", 100);
    public static AchievementDetails mystery10000 = new AchievementDetails("mystery.10000", "Mystery Elite", "Collect 1,000 mystery boxes", "Collected 1,000 mystery boxes", 1000);

    public static AchievementDetails throwVariety = new AchievementDetails("throw.variety", "Variety Club", "Throw all objects", "Threw all objects", 1);
    public static AchievementDetails throw1000 = new AchievementDetails("grinder.1000", "Grinder", "Throw 1,000 objects", "Throw 1,000 objects", 1000);
    public static AchievementDetails throw10000 = new AchievementDetails("grinder.10000", "Swiper", "Throw 10,000 objects", "Throw 10,000 objects", 10000);
    public static AchievementDetails throw100000 = new AchievementDetails("grinder.100000", "Fanatic", "Throw 100,000 objects", "Throw 100,000 objects", 100000);
    public static AchievementDetails window100 = new AchievementDetails("window.100", "Brawny", "Throw 100 objects out the window", "Threw 100 objects out the window", 100);
    public static AchievementDetails spine100 = new AchievementDetails("spine.100", "Chiropractor", "Get Spine Rider 100 times", "Got Spine Rider 100 times", 100);
    public static AchievementDetails rim100 = new AchievementDetails("rim.100", "Rimtastic", "Get Rim Shot 100 times", "Got Rim Shot 100 times", 100);
    public static AchievementDetails sniper1000 = new AchievementDetails("sniper.1000", "Sniper", "Get Sniper 500 times", "Got Sniper 500 times", 500);

    public static AchievementDetails marksman = new AchievementDetails("marksman", "Marksman", "Get 100% Accuracy in Sharpshooter, no bombs", "Got 100% Accuracy in Sharpshooter, no bombs", 1);
    public static AchievementDetails sharpshot = new AchievementDetails("sharpshot", "Sharp Shooter", "Get 100% Accuracy in Sharpshooter", "Got 100% Accuracy in Sharpshooter", 1);
    public static AchievementDetails quickdraw = new AchievementDetails("quickdraw", "Quick Draw", "Throw 100 objects with 100% Accuracy in Time Attack", "Threw 100 objects with 100% Accuracy in Time Attack", 1);
    public static AchievementDetails triggerFinger = new AchievementDetails("triggerfing", "Trigger Finger", "Throw 300 objects in Time Attack", "Threw 300 objects in Time Attack", 1);

    public static AchievementDetails mulligan = new AchievementDetails("mulligan5", "Mulligan Man", "Get 5 extra lives in one game of Arcade", "Got 5 extra lives in one game of Arcade", 1);

    /// <summary>
    /// The currency name from GameValues is concatenated in when this class is first initialised.
    /// </summary>
    public static AchievementDetails miser50 = new AchievementDetails("miser50", "Miser", "Earn and save up 50 " + GameValues.bucksString, "Earned and saved up 50 " + GameValues.bucksString, 1);
    public static AchievementDetails miser100 = new AchievementDetails("miser100", "Scrooge", "Earn and save up 100 " + GameValues.bucksString, "Earned and saved up 100 " + GameValues.bucksString, 1);

    public static AchievementDetails cleaner100 = new AchievementDetails("cleaner100", "Cleaner", "Tap to collect coins/boxes 100 times", "Tapped to collect coins/boxes 100 times", 100);
    public static AchievementDetails cleaner1000 = new AchievementDetails("cleaner1000", "Neat Freak", "Tap to collect coins/boxes 1,000 times", "Tapped to collect coins/boxes 1,000 times", 1000);

    public static AchievementDetails luckybuck25 = new AchievementDetails("luckybuck25", "Lucky Duck", "Get the 4x coin boost 25 times", "Got the 4x coin boost 25 times", 25);
    public static AchievementDetails bigcoin25 = new AchievementDetails("bigcoin25", "Big Coin", "Get the 10x multiplier 25 times", "Got the 10x multiplier 25 times", 25);
    public static AchievementDetails boxoplenty25 = new AchievementDetails("boxoplenty25", "Box o' Plenty", "Get the 4x surprise boost 25 times", "Got the 4x surprise boost 25 times", 25);
    public static AchievementDetails speedy25 = new AchievementDetails("speedy25", "Speedy", "Get Rapid Immunity 25 times", "Got Rapid Immunity 25 times", 25);

    public static AchievementDetails trophies25 = new AchievementDetails("trophies25", "Trophy Shelf", "Collect 25 trophies", "Collected 25 trophies", 25);
    public static AchievementDetails trophies50 = new AchievementDetails("trophies50", "Trophy Wall", "Collect 50 trophies", "Collected 50 trophies", 50);
    public static AchievementDetails trophies100 = new AchievementDetails("trophies100", "Trophy Room", "Collect 100 trophies", "Collected 100 trophies", 100);
    public static AchievementDetails trophies1000 = new AchievementDetails("trophies1000", "Trophy House", "Collect 1,000 trophies", "Collected 1,000 trophies", 1000);

    public static AchievementDetails score100 = new AchievementDetails("score100", "100 Club", "Score 100 points in one game", "Scored 100 points in one game", 1);
    public static AchievementDetails score250 = new AchievementDetails("score250", "250 Club", "Score 250 points in one game", "Scored 250 points in one game", 1);
    public static AchievementDetails score1k = new AchievementDetails("score1000", "1,000 Club", "Score 1,000 points in one game", "Scored 1,000 points in one game", 1);
    public static AchievementDetails score10k = new AchievementDetails("score10000", "10K Club", "Score 10,000 points in one game", "Scored 10,000 points in one game", 1);

    public static AchievementDetails shop50 = new AchievementDetails("shop50", "Bargain Hunter", "Spend 50 "+ GameValues.bucksString + " in the store", "Spend 50 " + GameValues.bucksString + " in the store", 50);
    public static AchievementDetails shop250 = new AchievementDetails("shop250", "Shop-a-holic", "Spend 250 " + GameValues.bucksString + " in the store", "Spend 250 " + GameValues.bucksString + " in the store", 250);
    public static AchievementDetails shop500 = new AchievementDetails("shop500", "Big Spender", "Spend 500 " + GameValues.bucksString + " in the store", "Spend 500 " + GameValues.bucksString + " in the store", 500);

    public static AchievementDetails bigmoneyEasy = new AchievementDetails("money.easy", "Easy Money", "Keep 10x multiplier for 100 shots", "Kept 10x multiplier for 100 shots", 1);
    public static AchievementDetails bigmoneyHard = new AchievementDetails("money.hard", "Tough Money", "Keep 10x multiplier for 100 shots (no bombs)", "Kept 10x multiplier for 100 shots (no bombs)", 1);

    /// <summary>
    /// Lookup from code to details. A collection initialiser calls Add for each entry, so a
    /// repeated code would throw while the class is being initialised.
    /// </summary>
    public static readonly Dictionary<string, AchievementDetails> KEY_TO_ACHIEVEMENT
    = new Dictionary<string, AchievementDetails>
        () {
            {bombs50.code, bombs50},
            {bombs100.code, bombs100},
            {bombs1000.code, bombs1000},
            {bombs5000.code, bombs5000},
            {dumpTriple.code, dumpTriple},
            {dumpMinor.code, dumpMinor},
            {dumpMajor.code, dumpMajor},
            {dumpKing.code, dumpKing},
            {inARow10.code, inARow10},
            {inARow30.code, inARow30},
            {inARow100.code, inARow100},
            {fashion5.code, fashion5},
            {fashionCross.code, fashionCross},
            {fashionTop.code, fashionTop},
            {collect1.code, collect1},
            {collect4.code, collect4},
            {collect7.code, collect7},
            {gas10.code, gas10},
            {gas25.code, gas25},
            {mystery100.code, mystery100},
            {mystery1000.code, mystery1000},
            {mystery10000.code, mystery10000},
            {throwVariety.code, throwVariety},
            {throw1000.code, throw1000},
            {throw10000.code, throw10000},
            {throw100000.code, throw100000},
            {window100.code, window100},
            {spine100.code, spine100},
            {rim100.code, rim100},
            {sniper1000.code, sniper1000},
            {sharpshot.code, sharpshot},
            {quickdraw.code, quickdraw},
            {triggerFinger.code, triggerFinger},
            {mulligan.code, mulligan},
            {miser50.code, miser50},
            {miser100.code, miser100},
            {cleaner100.code, cleaner100},
            {cleaner1000.code, cleaner1000},
            {luckybuck25.code, luckybuck25},
            {bigcoin25.code, bigcoin25},
            {boxoplenty25.code, boxoplenty25},
            {speedy25.code, speedy25},
            {trophies25.code, trophies25},
            {trophies50.code, trophies50},
            {trophies100.code, trophies100},
            {trophies1000.code, trophies1000},
            {score100.code, score100},
            {score250.code, score250},
            {score1k.code, score1k},
            {score10k.code, score10k},
            {bigmoneyEasy.code, bigmoneyEasy},
            {bigmoneyHard.code, bigmoneyHard},
            {marksman.code, marksman},
            {shop50.code, shop50},
            {shop250.code, shop250},
            {shop500.code, shop500},
        };
    
    /// <summary>
    /// Set by the first Awake to run; GetInstance returns null until then.
    /// </summary>
    private static Achievements myInstance = null;
    
    /// <summary>
    /// Appended to a code to form the key for the raw count. The bare code holds the percent, so
    /// the two keys must stay different.
    /// </summary>
    private static string countSuffix = ".c";

    /// <summary>
    /// Holds the last state string from the not-ready report, or the "A-OK" marker once the service
    /// is ready; IsAGCConnected compares against that exact marker.
    /// </summary>
    private string agcConnectState = string.Empty;
    /// <summary>
    /// Number of init calls scheduled so far. It also sets the retry delay, which is 2 to the power
    /// of this value, in seconds.
    /// </summary>
    private int agcConnectAttempt;
    
    private int achieveBombsUsed;
    private int saveAttempts = 3;
    private bool triggeredCrossAppEvent;

    /// <summary>
    /// Key for the comma-separated list of projectile types already thrown.
    /// </summary>
    public string usedProjectilesKey = "achieve.usedProjectiles";

    public const string newAchievementListKey = "achieve.newlist";
    public const string usedOutfitsKey = "achieve.usedOutfits";

    /// <summary>
    /// Names that must all appear in the used-outfit list to earn fashionCross; they are matched
    /// exactly, case included.
    /// </summary>
    public List<string> crossDresserOutfits = new List<string>()
    {
        "Cheerleader",
        "HotPants",
        "Maid",
        "Schoolgirl",
    };
    
    void Awake()
    {
      	// A duplicate destroys its own GameObject and returns before subscribing to any events or
      	// replacing the stored instance.
      	if (myInstance != null) {
      	  	Destroy(gameObject);
      	  	return;
      	}
        
        // Handlers are attached before ConnectAGC so that the ready or not-ready answer to the
        // first init is caught.
        if (GameValues.app_platform == "Amazon")
        {
            GameCircleManager.updateAchievementSucceededEvent += reportAchievementSucceeded;
            GameCircleManager.updateAchievementFailedEvent += reportAchievementFailed;
            GameCircleManager.serviceReadyEvent += reportServiceReady;
            GameCircleManager.serviceNotReadyEvent += reportServiceNotReady;
	        ConnectAGC();
        }

        myInstance = this;
        // Lets the first instance survive scene changes, with the null check above turning away
        // any later ones.
        DontDestroyOnLoad (gameObject);
    }
    
    //gets the instance
	public static Achievements GetInstance()
	{
		return myInstance;
	}
    
	void Start()
	{
	}

    /// <summary>
    /// Schedules AGCInit with exponential backoff, waiting 2, 4, 8, 16 and then 32 seconds. Each
    /// not-ready report calls this again, so every failed answer drives the next attempt. Once the
    /// counter passes AGC_CONNECT_ATTEMPTS, nothing more is scheduled.
    /// </summary>
    private void ConnectAGC()
    {
        if (agcConnectAttempt > AGC_CONNECT_ATTEMPTS)
        {
            // Giving up, will only call if triggered.
            return;
        }
        agcConnectAttempt++;
        // Invoke finds the method by its name string, so renaming AGCInit stops the retries
        // without a compile error.
        Invoke("AGCInit", Mathf.Pow(2, agcConnectAttempt));
    }

    private void AGCInit()
    {
        GameCircle.init(false, true, true, false);        
    }

    /// <summary>
    /// Handles the not-ready event: it records the reported state, which replaces any earlier
    /// "A-OK", and asks for the next attempt.
    /// </summary>
    public void reportServiceNotReady(string state)
    {
        agcConnectState = state;
        ConnectAGC();
    }

    public void reportServiceReady()
    {
        agcConnectState = "A-OK";
    }

    public void reportAchievementSucceeded()
    {
    }

    /// <summary>
    /// True only after a ready report and before any later not-ready report.
    /// </summary>
    public bool IsAGCConnected()
    {
        return "A-OK".Equals(agcConnectState);
    }
    	
    public void reportAchievementFinished(string msg)
    {
    }

    public void reportAchievementFailed(string error)
    {
    }

    /// <summary>
    /// Core progress check. With externalCount false, count is an increment added to the value
    /// stored under code plus ".c", and the new total is saved. With externalCount true, count is
    /// already the total and nothing is stored. Reaching the target reports 100 percent. Example:
    /// gas10 has target 10; a stored 9 plus an increment of 1 gives 10, so the call reports
    /// completion, stores 10 and returns true.
    /// </summary>
    public bool CheckAchievement(AchievementDetails details, int count, bool externalCount)
    {
        int realCount = count;
        if (!externalCount)
        {
            int detailsCount = 0;
            if (KeychainPrefs.HasKey(details.code + countSuffix))
            {
                detailsCount = KeychainPrefs.GetInt(details.code + countSuffix);
            }
            detailsCount += count;
            realCount = detailsCount;
        }

        // Only completion is reported here; partial progress reaches ReportToGameCenter through
        // CheckAchievementProgress.
        if (realCount >= details.count)
        {
            ReportToGameCenter(details, 1f);
        }
        
        if (!externalCount)
        {
            // Saved even when the target is not yet reached, so increments build up across calls.
            KeychainPrefs.SetInt(details.code + countSuffix, realCount);
        }

        return realCount >= details.count;
    }
    
    /// <summary>
    /// byAmount defaults to the -1 marker, which counts as a single step. An explicit -1 is also
    /// treated as 1, so this method cannot lower a count.
    /// </summary>
    public bool IncrementAchievementCount(AchievementDetails details, int byAmount = -1)
    {
        if (byAmount == -1)
        {
            return CheckAchievement(details, 1, false);
        }
        return CheckAchievement(details, byAmount, false);
    }

    /// <summary>
    /// Pushes the saved progress of each listed achievement through ReportToGameCenter. On Amazon
    /// it first submits the throw and hit totals as GameCircle scores. If the service is not ready,
    /// it reschedules itself by name to run after the next connect attempt and reports nothing
    /// locally. Once retries are used up, it simply returns.
    /// </summary>
    public void CheckAchievementProgress()
    {
        if (GameValues.app_platform == "Amazon")
        {
            if (IsAGCConnected()) {
                GameCircle.submitScore("TotalThrows", GameValues.totalThrows);
                GameCircle.submitScore("TotalHits", GameValues.totalHits);
            } else {
                if (agcConnectAttempt <= AGC_CONNECT_ATTEMPTS)
                {
                    // Not connected yet, check again after the next connect attempt.
                    Invoke("CheckAchievementProgress", Mathf.Pow(2, agcConnectAttempt));
                }
                return;
            }
        }

        // Bomb progress comes from the GameValues total rather than stored counts: 30 bombs gives
        // 30 / 20 = 1.5 for bombs50 and 30 / 50 = 0.6 for bombs100.
        achieveBombsUsed = GameValues.bombsUsed;

        ReportToGameCenter(bombs5000, 
            achieveBombsUsed / bombs5000.count);
        ReportToGameCenter(bombs1000, 
            achieveBombsUsed / bombs1000.count);
        ReportToGameCenter(bombs100, 
            achieveBombsUsed / bombs100.count);
        ReportToGameCenter(bombs50, 
            achieveBombsUsed / bombs50.count);
        // The remaining achievements use their stored count through the single-argument overload.
        ReportToGameCenter(dumpTriple);
        ReportToGameCenter(dumpMinor); 
        ReportToGameCenter(dumpMajor); 
        ReportToGameCenter(dumpKing); 
        ReportToGameCenter(inARow10);
        ReportToGameCenter(inARow30);
        ReportToGameCenter(inARow100);
        ReportToGameCenter(fashion5);
        ReportToGameCenter(fashionCross);
        ReportToGameCenter(fashionTop);
        ReportToGameCenter(collect1);
        ReportToGameCenter(collect4);
        ReportToGameCenter(collect7);
        ReportToGameCenter(collect10);
        ReportToGameCenter(gas10);
        ReportToGameCenter(gas25);
        ReportToGameCenter(mystery100);
        ReportToGameCenter(mystery1000);
        ReportToGameCenter(mystery10000);
        ReportToGameCenter(throwVariety);
        ReportToGameCenter(throw1000);
        ReportToGameCenter(throw10000);
        ReportToGameCenter(throw100000);
        ReportToGameCenter(window100);
        ReportToGameCenter(spine100);
        ReportToGameCenter(rim100);
        ReportToGameCenter(sniper1000);
        ReportToGameCenter(quickdraw);
        ReportToGameCenter(sharpshot);
        ReportToGameCenter(triggerFinger);
        ReportToGameCenter(mulligan);
        ReportToGameCenter(miser50);
        ReportToGameCenter(miser100);
        ReportToGameCenter(cleaner100);
        ReportToGameCenter(cleaner1000);
        ReportToGameCenter(luckybuck25);
        ReportToGameCenter(bigcoin25);
        ReportToGameCenter(boxoplenty25);
        ReportToGameCenter(speedy25);
        ReportToGameCenter(trophies25);
        ReportToGameCenter(trophies50);
        ReportToGameCenter(trophies100);
        ReportToGameCenter(trophies1000);
        ReportToGameCenter(score100);
        ReportToGameCenter(score250);
        ReportToGameCenter(score1k);
        ReportToGameCenter(score10k);
        ReportToGameCenter(bigmoneyEasy);
        ReportToGameCenter(bigmoneyHard);
        ReportToGameCenter(marksman);
        ReportToGameCenter(shop50);
        ReportToGameCenter(shop250);
        ReportToGameCenter(shop500);
    }
    
    /// <summary>
    /// Turns the stored count into a fraction of the target, e.g. a count of 40 against 100 gives
    /// 0.4.
    /// </summary>
    private void ReportToGameCenter(AchievementDetails details)
    {
        // The count key is only written by CheckAchievement when externalCount is false.
        int count = KeychainPrefs.GetInt(details.code + countSuffix);
        ReportToGameCenter(details, count / details.count);
    }

    /// <summary>
    /// Takes progress as a fraction and works in percent, so 0.4 becomes 40. The previous percent
    /// is read before it is overwritten. This lets the popup and the new list fire only when this
    /// call lands on 100 and the stored value was below it. If no popup instance exists at that
    /// moment, the 100 is still stored, so a later call will not announce that completion.
    /// </summary>
    private void ReportToGameCenter(AchievementDetails achievement, float prct)
    {
        float realPrct = prct * 100;
        float oldPct = 0;
        if (KeychainPrefs.HasKey(achievement.code))
        {
            oldPct = KeychainPrefs.GetFloat(achievement.code);
        }

        if (AchievementsPopup.instance != null && realPrct == 100 && oldPct < 100)
        {
            AddNewAchievement(achievement.code);
            AchievementsPopup.instance.ShowAchievement(achievement.name);
        }

        // The stored percent is capped at 100, so 1.5 from the bomb totals is saved as 100.
        KeychainPrefs.SetFloat(achievement.code, realPrct > 100 ? 100 : realPrct);
        
        // GameCircle gets progress only while connected and only for achievements whose stored
        // percent was below 100, so finished ones are not sent again.
        if (GameValues.app_platform == "Amazon" && IsAGCConnected() && realPrct <= 100 && oldPct < 100)
        {
            GameCircle.updateAchievementProgress(achievement.AmazonCode, realPrct > 100 ? 100 : realPrct);
            GameCircle.loadIcon(achievement.AmazonCode);
        }
    }
    
    /// <summary>
    /// Counts the comma-separated entries in the new list; only ResetNewAchievementCount clears
    /// that list.
    /// </summary>
    public int GetNewAchievementCount()
    {
        if (KeychainPrefs.HasKey(newAchievementListKey)) {
            string joined = KeychainPrefs.GetString(newAchievementListKey);

            string[] split = joined.Split (new char[] {','});
            return split.Length;
        }
        return 0;
    }

    /// <summary>
    /// Reads the list, appends the code and writes the whole string back. Codes must therefore not
    /// contain commas, or they would split into several entries.
    /// </summary>
    public void AddNewAchievement(string achievementCode)
    {
        List<string> codes = new List<string>();
        if (KeychainPrefs.HasKey(newAchievementListKey))
        {
            string joined = KeychainPrefs.GetString(newAchievementListKey);

            string[] split = joined.Split (new char[] {','});
            codes = new List<string>(split);
        }
        codes.Add(achievementCode);
        KeychainPrefs.SetString(newAchievementListKey, String.Join(",",codes.ToArray()));
    }
    
    /// <summary>
    /// Needs an exact entry match, so a code that is only part of another entry does not count as
    /// new.
    /// </summary>
    public bool IsNewAchievement(string achieveCode)
    {
        if (KeychainPrefs.HasKey(newAchievementListKey)) {
            string joined = KeychainPrefs.GetString(newAchievementListKey);
            
            string[] split = joined.Split (new char[] {','});
            List<string> codes = new List<string>(split);
            return codes.Contains(achieveCode);
        }
        return false;
    }
    
    /// <summary>
    /// Clears every new marker at once; after this, IsNewAchievement returns false for every code
    /// and the count is 0.
    /// </summary>
    public void ResetNewAchievementCount()
    {
        KeychainPrefs.DeleteKey(newAchievementListKey);
        KeychainPrefs.Save();
    }

    /// <summary>
    /// A public method named Destroy. On Amazon it detaches the succeeded and failed handlers, then
    /// flushes KeychainPrefs, ignoring any exception from the save.
    /// </summary>
    public void Destroy()
    {
        if (GameValues.app_platform == "Amazon")
        {
            GameCircleManager.updateAchievementSucceededEvent -= reportAchievementSucceeded;
            GameCircleManager.updateAchievementFailedEvent -= reportAchievementFailed;
        }

        try
        {
            KeychainPrefs.Save();
        }
        catch
        {
        }
    }
    
    /// <summary>
    /// Passes the GameValues total with externalCount true, so the bomb targets are compared
    /// against it directly and no count is stored. For example, 60 bombs completes bombs50 (20) and
    /// bombs100 (50) but not bombs1000 (500).
    /// </summary>
    public void CheckBombsUsed()
    {
        achieveBombsUsed = GameValues.bombsUsed;
        CheckAchievement(bombs5000, achieveBombsUsed, true);
        CheckAchievement(bombs1000, achieveBombsUsed, true);
        CheckAchievement(bombs100, achieveBombsUsed, true);
        CheckAchievement(bombs50, achieveBombsUsed, true);
    }

    /// <summary>
    /// Records a projectile type in the used list, then checks throwVariety once the list holds
    /// GameValues.numberOfProjectiles distinct types.
    /// </summary>
    public void UpdateUsedProjectiles(string projType)
    {
        string joinedList = String.Empty;
        if (KeychainPrefs.HasKey(usedProjectilesKey))
        {
            joinedList = KeychainPrefs.GetString(usedProjectilesKey);
        }

        // Empty entries are dropped so that a missing key or a stray comma does not count as a
        // projectile type.
        string[] split = joinedList.Split (new char[] {','});
        List<string> projsUsed = new List<string>(split);
        List<string> cleanList = new List<string>();
        foreach (string proj in projsUsed)
        {
            if (proj != string.Empty)
            {
                cleanList.Add(proj);
            }
        }

        // The list is rewritten only when the type is new, so repeated throws of a known type
        // cause no write.
        if (!cleanList.Contains(projType))
        {
            cleanList.Add(projType);
            KeychainPrefs.SetString(usedProjectilesKey, String.Join(",", cleanList.ToArray()));
        }

        if (cleanList.Count >= GameValues.numberOfProjectiles)
        {
            // Adds 1 to the stored count on each qualifying call; the target is 1, so the first
            // such call completes it.
            CheckAchievement(throwVariety, 1, false);
        }
    }

    /// <summary>
    /// Uses the same list handling as UpdateUsedProjectiles, under usedOutfitsKey. It then runs
    /// three checks: five distinct outfits, as many outfits as StorePopup's cached count, and every
    /// crossDresserOutfits name present.
    /// </summary>
    public void UpdateUsedOutfits(string outfit)
    {
        string joinedList = String.Empty;
        if (KeychainPrefs.HasKey(usedOutfitsKey))
        {
            joinedList = KeychainPrefs.GetString(usedOutfitsKey);
        }
        
        string[] split = joinedList.Split (new char[] {','});
        List<string> outfitsUsed = new List<string>(split);
        List<string> cleanList = new List<string>();
        foreach (string used in outfitsUsed)
        {
            if (used != string.Empty)
            {
                cleanList.Add(used);
            }
        }

        if (!cleanList.Contains(outfit))
        {
            cleanList.Add(outfit);
            KeychainPrefs.SetString(usedOutfitsKey, String.Join(",", cleanList.ToArray()));
        }

        // Each check passes an increment of 1 against a target of 1, so it completes the first
        // time its condition holds.
        if (cleanList.Count >= 5)
        {
            CheckAchievement(fashion5, 1, false);
        }

        if (cleanList.Count >= StorePopup.GetCachedOutfitsCount())
        {
            CheckAchievement(fashionTop, 1, false);
        }
        // Check all cross dresser for fashionCross
        bool allCross = true;
        foreach (string outfitName in crossDresserOutfits)
        {
            if (!cleanList.Contains(outfitName))
            {
                allCross = false;
            }
        }
        if (allCross)
        {
            CheckAchievement(fashionCross, 1, false);
        }
    }

    /// <summary>
    /// Grants the collection tiers from CollectionTracker's completed count. For example, 7
    /// completed meets collect1, collect4 and collect7 but not collect10. Returns without changes
    /// when there is no tracker instance.
    /// </summary>
    public void UpdateCollectAchievements()
    {
        if (CollectionTracker.GetInstance == null)
        {
            return;
        }

        int completedCount = CollectionTracker.GetInstance.GetCompletedCollectionsCount();
        if (completedCount >= 1)
        {
            CheckAchievement(collect1, 1, false);
        }
        if (completedCount >= 4)
        {
            CheckAchievement(collect4, 1, false);
        }
        if (completedCount >= 7)
        {
            CheckAchievement(collect7, 1, false);
        }
        if (completedCount >= 10)
        {
            CheckAchievement(collect10, 1, false);
        }
    }
}
