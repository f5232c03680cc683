/*
 * Slides a banner showing an achievement name in to the centre and back out, queueing requests so
 * only one banner plays at a time. Achievements reaches it through the static instance set in
 * Awake.
 */
using System;
using System.Collections;
using UnityEngine;

public class AchievementsPopup : MonoBehaviour
{
    public static AchievementsPopup instance;
    private bool animating;

    public SpriteText achievementText;

    private EZAnimation.Interpolator EASING = 
        EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.ElasticInOut);

    void Awake()
    {
        // Instance reference for static call in Achievements.
        instance = this;
    }

	void Start()
    {	    
	}

    private static int achieveBombsUsed = 0;
    private static Vector3 startPos = new Vector3(-8, -1.15f, 0);
    private static Vector3 endPos = new Vector3(0f, -1.15f, 0);
    
    public void ShowAchievement(string name)
    {
        StartCoroutine(WaitAndShowAchievement(name));
    }

    /// <summary>
    /// Polls every 0.1 seconds while another banner is animating; only AnimationComplete clears the
    /// flag, after the slide out.
    /// </summary>
    public IEnumerator WaitAndShowAchievement(string name)
    {
        while (animating)
        {
            yield return new WaitForSeconds(0.1f);
        }
        animating = true;

        if (achievementText != null)
        {
            achievementText.Text = name.ToUpper();
        }
        AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.To, endPos, EASING, 1.5f, 0f, null,
            new EZAnimation.CompletionDelegate(HideAchievement));
    }

    public void HideAchievement(EZAnimation anim)
    {
        // The slide out uses a 1 in the slot where the slide in passes 0.
        AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.To, startPos, EASING, 1.5f, 1f, null, 
            new EZAnimation.CompletionDelegate(AnimationComplete));
    }

    private void AnimationComplete(EZAnimation anim)
    {
        animating = false;
    }
}
