/*
 * Shows or hides the bubble with its child objects and displays a number. Each show resets the
 * text colour to white.
 */
using UnityEngine;

public class SharpShooterBubble : MonoBehaviour 
{
	private SpriteText spriteText;
	
	private void Awake()
	{
		spriteText = GetComponentInChildren<SpriteText>();
	}
	
	public void myStart()
	{
		Show(false);
	}
	
	public void Show(bool show)
	{
		// Activation is only changed when it differs from the requested state.
		if (gameObject.active != show) 
        {
			gameObject.SetActiveRecursively(show);
		}
		
		if(show)
		{
			spriteText.color = Color.white;
		}
	}
	
	public void SetVal(int val)
	{
		spriteText.Text = val.ToString();
	}
}
