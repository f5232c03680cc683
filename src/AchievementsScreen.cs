using UnityEngine;

/// <summary>
/// The achievements scene's list: a line per achievement with its name, its description for where
/// it stands, its progress and a "new" mark. The visit clears the new marks, so the menu's badge goes.
/// </summary>
public class AchievementsScreen : MonoBehaviour
{
	public SpriteText linePrefab;

	void Start()
	{
		Achievements achievements = Achievements.GetInstance();
		float y = 5f;
		foreach (Achievements.AchievementDetails a in Achievements.KEY_TO_ACHIEVEMENT.Values)
		{
			// Done once the stored percent reached 100; progress is the stored counter.
			bool done = KeychainPrefs.GetFloat(a.code) >= 100;
			SpriteText line = (SpriteText)Instantiate(linePrefab);
			line.transform.parent = transform;
			line.transform.localPosition = new Vector3(0, y, 1f);
			line.Text = a.name + " - " + (done ? a.oldDesc : a.newDesc) + " - " + (done ? a.count : KeychainPrefs.GetInt(a.code + Achievements.countSuffix)) + "/" + a.count
				+ (achievements.IsNewAchievement(a.code) ? " (new)" : "");
			y -= 0.18f;
		}
		achievements.ResetNewAchievementCount();
	}
}
