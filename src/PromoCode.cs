/*
 * Redeems promo codes against a web service. ValidatePromoCode screens the code, builds a GET URL
 * with the device id, the escaped code, the app id and the app version, then starts a timeout
 * coroutine and a response coroutine. Whichever finishes first wins through the shared didTimeOut
 * and didSucceed flags. A successful response credits coins and bucks to PlayerStats, shows a
 * popup and logs a stats event, while failures show an error popup. The typed code 'reset' instead
 * asks to wipe all saved data.
 */
using System.Collections;
using UnityEngine;
using FLU;

public class PromoCode : MonoBehaviour {
    
    protected GameHandler gameHandler;
    protected PlayerStats playerStats;
    protected PopupManager popupManager;
    private GameData gameData;

    private bool didTimeOut = false;
    private bool didSucceed = false;
    private bool validatingCode = false;
    
    /// <summary>
    /// Static, so the five-second duplicate guard applies across every PromoCode instance.
    /// </summary>
    private static float timeOfLastRequest = 0;
    private static string codeOfLastRequest = null;
    private  string codeEntered;
    
    public float timeOut = 15f; // in seconds
    
    /// <summary>
    /// Already carries a first query parameter, so each parameter below starts with '&amp;'.
    /// </summary>
    private static string serviceURL = "http://promo-service.example/stats/validatePromoCode.php?x=1";
    private static string idParam = "&udid=";
    private static string codeParam = "&code=";
    /// <summary>
    /// Built once, when the class is first used, from the value of GameValues.app_id at that
    /// moment.
    /// </summary>
    private static string appParam = "&appid="+GameValues.app_id;
    private static string appVersion = "&version=";
        
    void Start(){
        // Looked up once here; only gameHandler is null-checked before use, so the other three
        // must exist in the scene.
        playerStats = FindObjectOfType(typeof(PlayerStats)) as PlayerStats;
        gameHandler = FindObjectOfType(typeof(GameHandler)) as GameHandler;
        popupManager = FindObjectOfType(typeof(PopupManager)) as PopupManager;
        gameData = FindObjectOfType(typeof(GameData)) as GameData;
    }

    public void ResetData()
    {
        StatsTracking.logEvent("Promo Code Entered", "Code", "RESET");
        // The wipe comes first, so the refreshes below read the emptied store.
        KeychainPrefs.DeleteAll();
        playerStats.UpdateValues();
        if (gameHandler)
            gameHandler.Hud.UpdateMoneyValues();
    }

    public void ValidatePromoCode(string id, string code)
    {
        // Matched case-insensitively and handled before every other check, so 'reset' only opens
        // the confirmation dialog and never reaches the server.
        if (code.ToLower() == "reset")
        {
            DialogYesNo d = popupManager.YesNoPopup("Are You Sure You Want To Delete All Save Data?",
                                                    "Delete All Data");
            d.yesClickDelegate = new DialogYesNo.OnYesClicked(ResetData);
            return;
        }
        
        if (validatingCode)
        {
            Debug.Log("Already validating a code, returning.");
            return;
        }

        // A code sent at Time.time 10 and resent at 13 passes 10 > 8 and is ignored; resent at 16,
        // 10 > 11 fails and the code is sent again.
        if (!string.IsNullOrEmpty(codeOfLastRequest) 
            && codeOfLastRequest == code
            && timeOfLastRequest > Time.time - 5)
        {
            Debug.Log("Duplicate promo code submission? ignoring...");
            validatingCode = false;
                //If the user does the same code within 5 seconds, only validate once.
            return;
        }
        validatingCode = true;
        
        int tempTest;
        // A purely numeric code such as '12' sets testCollectionIdx to 12 and testTrophyIdx to 0,
        // and is still sent to the server below.
        if (int.TryParse(code, out tempTest))
        {
            //We have a test code
            RandomDropScript.testCollectionIdx = tempTest;
            RandomDropScript.testTrophyIdx = 0;
        }
        
        codeEntered = code;
        
        // Blank or whitespace-only codes fail locally with the message for error code '0'.
        if (code == null || code.Length == 0 || code.Trim().Length == 0)
        {
            validatingCode = false;
            popupManager.InfoPopup("Redemption failed: " +
                                    GameValues.LookupErrorCode("0"),
                                    "Shucks!!!");
            return;
        }
        
        string versionNum = Platform.getAppVersion();
        Log.L(versionNum + " VERSION NUMBER");
        
        // Only the code is URL-escaped; the id and the version are appended as given.
        string requestURL         =   serviceURL + idParam + id + codeParam +
                                    WWW.EscapeURL(code) + appParam + appVersion + versionNum;
        
        didTimeOut                = false;
        didSucceed                = false;
        // Recorded only for codes that are actually sent, so blank entries never trigger the
        // duplicate guard.
        codeOfLastRequest        = codeEntered;
        timeOfLastRequest        = Time.time;
            
        Debug.Log("Submitting promo code validation request");
        // An earlier request's timer is stopped, so it cannot time out this one.
        StopCoroutine("TimeOut");
        StartCoroutine("TimeOut", timeOut);

        WWW request             = new WWW(requestURL);
        
        StartCoroutine(WaitForRequest(request));
    }
    
    // Just a little coroutine to handle a timeout
    IEnumerator TimeOut(float timeout)
    {
        float waitTime = Time.realtimeSinceStartup + timeout; 
        // Counts real time, unlike the duplicate guard, which uses Time.time.
        while (Time.realtimeSinceStartup < waitTime)
        {
            yield return null;
        }
        
        // didSucceed is set only when a response arrives in time; otherwise didTimeOut makes
        // WaitForRequest drop the late response.
        if (!didSucceed)
        {
            didTimeOut = true;
            // the www timed out, handle it
            popupManager.InfoPopup("Redemption failed, looks like we couldn't connect to the Internet",
                                    "Shucks!!!");
        }
    }
    
    /*
        If the request ever returns in time, process the result
    */
    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
        // validatingCode is still cleared below for a late response, so after a timeout new codes
        // are refused until the request itself returns.
        if (!didTimeOut)
        {
            didSucceed  = true;
            if (www.error == null)
            {
                string xml = www.text;
               
                string successContent   = XmlUtility.getXMLTagContents(xml, "success");
                // Any success value other than '1' is treated as a rejected code.
                if (successContent == "1")
                {
                    string coinAmount       = XmlUtility.getXMLTagContents(xml, "common_currency");
                    string buckAmount       = XmlUtility.getXMLTagContents(xml, "rare_currency");
                    
                    string msg              = "You have redeemed a promo code and received ";
                    // Amounts that are '0' or null are neither credited nor mentioned; coins '100'
                    // and bucks '5' give 'received 100 coins and 5 ' followed by the bucks name.
                    if (coinAmount != null && coinAmount != "0")
                    {
                        msg                 += coinAmount + " coins";
                        playerStats.ModifyCoinValue(coinAmount);
                    }
                    
                    if (buckAmount != null && buckAmount != "0")
                    {
                        
                        if (coinAmount != null && coinAmount != "0")
                            msg             += " and ";
                        msg                 += buckAmount + " " + GameValues.bucksString;
                        playerStats.ModifyBuckValue(buckAmount,GameValues.ModifiedBuckType.Earned);
                    }
                    
                    // These three codes, compared case-insensitively, also switch RandomDropScript
                    // into test mode.
                    if(codeEntered.ToUpper() == "TSTTRP1" ||
                        codeEntered.ToUpper() == "TSTTRP2" ||
                        codeEntered.ToUpper() == "TSTTRP3"){
                        RandomDropScript.testMode = true;
                    }
                        
                    StatsTracking.logEvent("Promo Code Entered", "Code", codeEntered.ToUpper());
                    popupManager.InfoPopup(msg, "Yay!!!");
                    

                    playerStats.UpdateValues();
                    if (gameHandler)
                    {
                        gameHandler.Hud.UpdateMoneyValues();
                    }
                    
                }
                else
                {
                    string errorCode        = XmlUtility.getXMLTagContents(xml, "error-code");
					Log.L(" Error code = " + errorCode);
                    popupManager.InfoPopup("Redemption failed: " + 
                                            GameValues.LookupErrorCode(errorCode), "Shucks!!!");
                    StatsTracking.logEvent("Promo Code Entered", "Code", "Invalid");
                    StatsTracking.logEvent("Promo Code Errors", "Error Code", GameValues.LookupErrorCode(errorCode));
                }
            }
            else
            {
                // Transport errors show a connection popup; the server's error code is read only
                // when the request itself succeeded.
                Log.L("WWW Error: "+ www.error);
                popupManager.InfoPopup("Could not connect to promo code server", "Error");
                StatsTracking.logEvent("Promo Code Errors", "Error Code", "Failed to Connect");
            }
        }
        validatingCode = false;
    }
}
