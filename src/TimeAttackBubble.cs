/*
 * A bubble that shows a number in its child SpriteText. It starts with the time-attack time, and
 * callers can hide it, recolour it or throb it.
 */
using UnityEngine;

public class TimeAttackBubble : MonoBehaviour {

	private SpriteText spriteText;
	
	private void Awake()
	{
		spriteText = GetComponentInChildren<SpriteText>();
		spriteText.Text = GameValues.timeAttackTime + "";
	}
	
	public void myStart()
	{
		Show(false);
	}
	
	public void Show(bool show)
	{
		if (gameObject.active != show) 
        {
			gameObject.SetActiveRecursively(show);
		}
	}
	
	public void SetVal(int val)
	{
		spriteText.Text = val.ToString();
	}

	public ThrobbingIcon GetThrobbable()
	{
		// This returns the ThrobbingIcon on the text object, if it has one.
		return spriteText.gameObject.GetComponent<ThrobbingIcon>();
	}

	public void SetColor(Color c)
	{
		spriteText.SetColor(c);
	}
}
