// Stand-in for the SessionM rewards SDK (SessionM, ISessionM, ISessionMCallback, IAchievementData, SessionState,
// ActivityType, UserAction): the session never becomes available and no portal is available. A presented
// activity is dismissed at once: on the next frame the callback gets NotifyActivityPresented and then
// NotifyActivityDismissed, so the game is never left paused.
using System.Collections.Generic;

public enum SessionState { Stopped, Available }

public enum ActivityType { Portal, Banner }

public enum UserAction { }

public interface ISessionM { }

public interface IAchievementData { }

public interface ISessionMCallback
{
	void NotifySessionStateChanged(ISessionM sessionM, SessionState state);
	void NotifySessionError(ISessionM sessionM, int code, string description);
	void NotifyActivityPresented(ISessionM sessionM, ActivityType type);
	void NotifyActivityDismissed(ISessionM sessionM, ActivityType type);
	void NotifyActivityUnavailable(ISessionM sessionM, ActivityType type);
	void NotifyActivityAvailable(ISessionM sessionM, ActivityType type);
	void NotifyUserInfoChanged(ISessionM sessionM, IDictionary<string, object> info);
	void NotifyUnclaimedAchievementDataUpdated(ISessionM sessionM, IAchievementData achievementData);
	void NotifyUserAction(ISessionM sessionM, UserAction userAction, IDictionary<string, object> data);
}

public class SessionM : ISessionM
{
	static readonly SessionM instance = new SessionM();

	ISessionMCallback callback;

	public static SessionM GetInstance() { return instance; }

	public void SetCallback(ISessionMCallback callback) { this.callback = callback; }

	public SessionState GetSessionState() { return SessionState.Stopped; }

	public bool IsActivityAvailable(ActivityType type) { return false; }

	public bool IsActivityPresented() { return false; }

	public int GetUnclaimedAchievementCount() { return 0; }

	public void LogAction(string action) { }

	public void SetUserOptOutStatus(bool status) { }

	public bool PresentActivity(ActivityType type)
	{
		ISessionMCallback target = callback;
		if (target != null)
		{
			SdkAnswers.Post(() => {
				target.NotifyActivityPresented(this, type);
				target.NotifyActivityDismissed(this, type);
			});
		}
		return true;
	}
}
