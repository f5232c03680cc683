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
		achievements.CheckAchievementProgress();
		float y = 5f;
		foreach (Achievements.AchievementDetails achievement in Achievements.KEY_TO_ACHIEVEMENT.Values)
		{
			// Progress is the percent CheckAchievementProgress stores under the code; done at 100.
			float percent = KeychainPrefs.GetFloat(achievement.code);
			bool done = percent >= 100;
			SpriteText line = (SpriteText)Instantiate(linePrefab);
			line.transform.parent = transform;
			line.transform.localPosition = new Vector3(0, y, 1f);
			line.Text = achievement.name + " - " + (done ? achievement.oldDesc : achievement.newDesc) + " - " + Mathf.Round(percent) + "%"
				+ (achievements.IsNewAchievement(achievement.code) ? " (new)" : "");
			y -= 0.18f;
		}
		achievements.ResetNewAchievementCount();
	}
}
