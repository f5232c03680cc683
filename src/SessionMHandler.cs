/*
 * Wraps the SessionM SDK in a singleton that lasts across scene loads, registers itself as the
 * SDK's callback handler, sends game actions to the SDK and tracks whether the service can be
 * shown. Calls go through MaybeDo, so they run only when GameValues.sessionMEnabled is set and
 * Start has fetched the SDK instance. Eligibility is kept in a keychain flag that the SDK
 * callbacks update, and each change raises the static AvailabilityChanged event. Presenting any
 * non-banner activity freezes Time.timeScale until the next dismissal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SessionMHandler : MonoBehaviour, ISessionMCallback {
	
	/// <summary>
	/// Keychain int key; nonzero means the user is eligible. It is set to 1 when the portal or
	/// session becomes available, and callbacks that carry an eligibility bool overwrite it.
	/// </summary>
	private const string SessionMEligibleKey = "SessionMEligibleKey";

	// Prefs key prefix for batched action counters
	private const string BatchedActionPrefsPrefix = "SessionMBatched.";

	/// <summary>
	/// Both events start with an empty delegate, so invoking them with no subscribers does not
	/// throw.
	/// </summary>
	public static System.Action AvailabilityChanged = delegate { };
	public static System.Action AchievementEarned = delegate { };

	public const string ACTION_MYSTERYBOX = "mysterybox";
	public const string ACTION_STREAK = "streakOfTen";
	public const string ACTION_OUT_WINDOW = "outWindow";
	public const string ACTION_BOMB = "bomb";
	public const string ACTION_TROPHY = "trophy";
	public const string ACTION_BUCK = "buck";

	public const string ACTION_LEVEL_PREFIX = "level_";
	public const string ACTION_PROJECTILE_PREFIX = "projectile_";

	/// <summary>
	/// The 20th call to LogAction(ACTION_THROW) sends "twentyThrows" once and then restarts the
	/// count.
	/// </summary>
	public static readonly BatchedAction ACTION_THROW = new BatchedAction("twentyThrows", 20);

	private const string VISIT = "visit";

	/// <summary>
	/// Its counter is stored in the keychain under BatchedActionPrefsPrefix plus Action, so partial
	/// counts survive restarts. Interval is the number of calls per logged action.
	/// </summary>
	public class BatchedAction {
		public string Action;
		public int Interval;

		public BatchedAction(string action, int interval) {
			Action = action;
			Interval = interval;
		}
	}

	private static SessionMHandler sharedInstance = null;
	private static SessionM sharedSessionM = null;
		
	private static Boolean SessionMStarted = false;

	public static bool debugOn = false;

	public static SessionM SharedSessionM {
		get {
			return sharedSessionM;
		}
	}
	
	public static SessionMHandler Instance {
		get {
			return sharedInstance;
		}
	}

	/// <summary>
	/// Skips the action silently when the feature is off or Start has not run yet, so callers need
	/// no null checks.
	/// </summary>
	public static void MaybeDo(Action<SessionM> action) {
		if (IsCloudEnabled() && sharedSessionM != null) {
			action(sharedSessionM);
		}
	}
	
	public static bool SessionMActive {
		get {
			return IsCloudEnabled() && IsSessionMStarted();
		}
	}

	/// <summary>
	/// Requires both a live Available session and the stored eligibility flag.
	/// </summary>
	public static bool SessionMButtonVisible {
		get {
			if (!SessionMActive) {
				return false;
			}
			if (KeychainPrefs.GetInt(SessionMEligibleKey, 0) != 0) {
				return true;
			}
			return false;
		}
	}

	public bool sessionMOpen = false;

	// controls pausing when session M is open
	private float? prevTimeScale = null;
	
	/// <summary>
	/// Asks the SDK for its current state on every call and logs it. Only SessionState.Available
	/// counts as started.
	/// </summary>
	private static Boolean IsSessionMStarted(){

		if(sharedSessionM != null){
			
			SessionState currentState = sharedSessionM.GetSessionState();
			
			UtilScript.Log("[SessionMHandler] session state = "+currentState.ToString());
		
			if (currentState == SessionState.Available) {
				return true;
			}
			
		}else{
			UtilScript.Log("[SessionMHandler] sharedSession is null, couldn't determine session state");
		}
		
		return false;
	}
	
	private static Boolean IsCloudEnabled() {
		return GameValues.sessionMEnabled;
	}
		
	// Use this for initialization
	private void Awake()
	{
		// A later copy destroys its own GameObject and returns, so the first instance stays
		// registered.
		if(sharedInstance != null){
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		sharedInstance = this;  
	}
	
	void Start ()
	{
		// get the sharedSessionM instance
		sharedSessionM = SessionM.GetInstance();
		
		// set the SessionMHandler (i.e. this game object) to be the session's callback handler
		sharedSessionM.SetCallback(this);
		
		// Re-raises AvailabilityChanged after a properties reload, so listeners read availability
		// again.
		FetchProperties.propertiesReloadedEvent += delegate {
			AvailabilityChanged();
		};
		
		if(sharedSessionM.IsActivityAvailable(ActivityType.Portal)){
			Debug.Log("[SessionM] portal is available, thus considering sessionM active");
			SessionMStarted = true;
			AvailabilityChanged();
			KeychainPrefs.SetInt(SessionMEligibleKey, 1);
		}else{
			Debug.Log("[SessionM] portal is NOT available, thus considering sessionM not active");
		}
		
		// assume the user is opting in, as portal is not available in official release version
		sharedSessionM.SetUserOptOutStatus(false);
		
	}
	
	/// <summary>
	/// OptIn and OptOut call the SDK directly rather than through MaybeDo, so they need Start to
	/// have run first.
	/// </summary>
	public void OptIn () 
	{
		Debug.Log("[SessionM] user is opting in");
		sharedSessionM.SetUserOptOutStatus(false);
	}
	
	public void OptOut () 
	{
		Debug.Log("[SessionM] user is opting out");
		sharedSessionM.SetUserOptOutStatus(true);
	}

	/// <summary>
	/// Only resuming (paused == false) counts as a visit.
	/// </summary>
	private void OnApplicationPause(bool paused) {
		if (!paused) {
			LogAction(VISIT);
		}
	}

	public void LogAction(string actionName) {
		MaybeDo(sessionM => { sessionM.LogAction(actionName); });
	}

	/// <summary>
	/// Trace with Interval 20: a stored 18 becomes 19 and is saved, while a stored 19 becomes 20,
	/// which resets the count to 0 and logs. The reset happens even when MaybeDo skips the log, so
	/// that batch is dropped.
	/// </summary>
	public void LogAction(BatchedAction action) {
		string prefsKey = BatchedActionPrefsPrefix + action.Action;
		int numActions = KeychainPrefs.GetInt(prefsKey) + 1;
		if (numActions >= action.Interval) {
			KeychainPrefs.SetInt(prefsKey, 0);
			MaybeDo(sessionM => { sessionM.LogAction(action.Action); });
		} else {
			KeychainPrefs.SetInt(prefsKey, numActions);
		}
	}
	
	/// <summary>
	/// Returns true only when a banner was requested. It returns false when the service is inactive
	/// or another activity is already showing.
	/// </summary>
	public bool ShowBannerIfAvailable () 
	{
		if (SessionMActive) {
			if (sharedSessionM.IsActivityPresented()) {
				return false;
			} else {
				sharedSessionM.PresentActivity(ActivityType.Banner);
				return true;
			}
		}
		return false;
	}

	public int GetUnclaimedAchievementCount () {
		int retVal = 0;
		// retVal stays 0 when MaybeDo skips the lambda.
		MaybeDo(sessionM => { retVal = sessionM.GetUnclaimedAchievementCount(); });
		return retVal;
	}
	
	public void ShowPortal () 
	{
		MaybeDo(sessionM => {
			// Returning from the lambda when offline leaves sessionMOpen false and logs no feature
			// use.
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				// Aborting portal presentation
				return;
			}
			sessionMOpen = true;
			sessionM.PresentActivity(ActivityType.Portal);
			Yerdy.LogFeatureUse("sessionM");
		});
	}
	
	/// <summary>
	/// Any state other than Available clears SessionMStarted but leaves the eligibility flag as it
	/// is.
	/// </summary>
	public void NotifySessionStateChanged (ISessionM sessionM, SessionState state) {
		Debug.Log("[SessionM] NotifySessionStateChanged - "+state.ToString());
		
		SessionMStarted = state == SessionState.Available;
		AvailabilityChanged();

		if(state == SessionState.Available) {
			KeychainPrefs.SetInt(SessionMEligibleKey, 1);
		}
		
		if (state == SessionState.Available) {
			LogAction(VISIT);
		}
	}
	
	public void NotifySessionError (ISessionM sessionM, Int32 code, String description) {
	}
	
	/// <summary>
	/// The null check keeps the first saved scale, so a second presentation does not record 0 as
	/// the scale to restore.
	/// </summary>
	public void NotifyActivityPresented(ISessionM sessionM, ActivityType type) {
		if (type != ActivityType.Banner) {
			if (prevTimeScale == null) {
				prevTimeScale = Time.timeScale;
				Time.timeScale = 0;
			}
		}
	}
	/// <summary>
	/// Any dismissal, a banner's included, clears sessionMOpen. The time scale changes only if an
	/// earlier presentation saved it.
	/// </summary>
	public void NotifyActivityDismissed(ISessionM sessionM, ActivityType type) {
		sessionMOpen = false;
		if (prevTimeScale != null) {
			Time.timeScale = prevTimeScale.Value;
			prevTimeScale = null;
		}
	}
	public void NotifyActivityUnavailable(ISessionM sessionM, ActivityType type) {
	}
	public void NotifyActivityAvailable(ISessionM sessionM, ActivityType type) {
	}
	public void NotifyUserInfoChanged(ISessionM sessionM, IDictionary<string, object> info) {

		object eligibleObj;
		// The flag changes only when "eligible" is present and is a bool. The event fires either
		// way.
		if (info.TryGetValue("eligible", out eligibleObj) && eligibleObj is bool) {
			bool isEligible = (bool) eligibleObj;
			KeychainPrefs.SetInt(SessionMEligibleKey, isEligible ? 1 : 0);
		}

		AvailabilityChanged();

	}
	public void NotifyUnclaimedAchievementDataUpdated(ISessionM sessionM, IAchievementData achievementData) {
		UnityEngine.Debug.Log("AAAAAA SESSION M ACHIEVEMENT TRIGGER");
		// The achievement event goes out only when the SessionM button would be shown.
		if (!IsCloudEnabled() || !SessionMButtonVisible) {
			return;
		}

		AchievementEarned();
	}
	
	public void NotifyUserAction(ISessionM sessionM, UserAction userAction, IDictionary<string, object> data) {
		// only relevant for legacy 2 sdk portal
	}
	
	public void NotifyUserInfoEligibility(ISessionM sessionM, bool isEligible) {
		Debug.Log("SessionMHandler: SessionMHandler, toggling SessionMEligibleKey, isEligible = " + (isEligible ? 1 : 0));
		KeychainPrefs.SetInt(SessionMEligibleKey, isEligible ? 1 : 0);
		AvailabilityChanged();
	}

	public static void DebugLog (string s) {
		// Writes only while debugOn is set.
		if (debugOn) {
			Debug.Log(s);
		}
	}
}
