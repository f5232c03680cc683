/*
 * Drives the bomb button on the HUD. It shows the bomb count and colours that text by how many
 * bombs are left. It picks one of six button states from the count band and whether the button is
 * held. A press that tapDelegate accepts starts a half-second cooldown that shows the explosion
 * sprite. It also slides the regen countdown panel in and out. The static instance points at this
 * component only while it is enabled.
 */
using UnityEngine;
using System.Collections;

public class BombCounter : MonoBehaviour 
{
	public const int RegularUpState = (0);
	public const int RegularDownState = (1);
	public const int LowUpState = (2);
	public const int LowDownState = (3);
	public const int EmptyUpState = (4);
	public const int EmptyDownState = (5);
	public const float CooldownTime = (0.5f);
	public const int BombCountLow = (5);
	
	public static BombCounter instance = null;
	
	public UIStateToggleBtn bombButton;
	
	public SpriteText bombCountText;

	public PackedSprite explosionSprite;

	public ThrobbingIcon bombEarnedThrobber;

	public SpriteText bombRegenCountdownText;
	public PackedSprite bombRegenBG;
	private bool bombRegenVisible = false;
	private float bombRegenBGRegularHeight = 1.78f;

	public Color regularTextColor;
	public Color lowTextColor;
	public Color emptyTextColor;

	public BombCounterTapDelegate tapDelegate;
	
	private int bombCount;
	private bool isDown = false;
	private bool isOnCooldown = false;
	private float animationTime;
	
	void Start() 
	{
		bombButton.AddInputDelegate(BombButtonDelegate);

		explosionSprite.renderer.enabled = false;
		
		// A zero duration skips the fade loop, so the panel collapses to zero height with
		// transparent text on the first frame.
		StartCoroutine(FadeRegen(false, 0)); //instatnly go away
		bombRegenVisible = false;
	}
	
	void OnEnable()
	{
		instance = this;
	}
	
	void OnDisable()
	{
		instance = null;
	}

	public void EnableButton(bool enable)
	{
		try
		{
			// Control state and collider are switched together so a disabled button also stops
			// receiving hits. Any exception thrown here is caught and ignored.
			if(bombButton.collider != null)
			{
				bombButton.controlIsEnabled = enable;	
				bombButton.collider.enabled = enable;
			}
		}
		catch
		{
		}
	}
	
	private void BombButtonDelegate(ref POINTER_INFO pointer)
	{
    	// Because of short-circuit evaluation, tapDelegate is only called for a PRESS outside the
    	// cooldown, and only a true result starts the cooldown. Presses during the cooldown still
    	// update the pressed look below.
    	if( ! isOnCooldown && pointer.evt == POINTER_INFO.INPUT_EVENT.PRESS && tapDelegate())
    	{
    		StartCoroutine(Cooldown());
    	}
		
    	switch (pointer.evt)
    	{
			case POINTER_INFO.INPUT_EVENT.PRESS:
			case POINTER_INFO.INPUT_EVENT.DRAG:
				this.isDown = true;
				UpdateState();
				break;
			
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF: 
                this.isDown = false;
                UpdateState();
				break;
		}
    }
	
	private void UpdateState()
	{
		// Example: a count of 5 falls in the low band because the check is inclusive, so it gives
		// LowDownState (3) when held. A count of 6 gives a regular state, and 0 or less gives an
		// empty state.
		int state = 0;
			
		if(this.bombCount <= 0)
		{
			state = this.isDown ? EmptyDownState : EmptyUpState;
		}
		else if(this.bombCount <= BombCountLow)
		{
			state = this.isDown ? LowDownState : LowUpState;
		}
		else
		{
			state = this.isDown ? RegularDownState : RegularUpState;
		}
		
		bombButton.SetState(state);
	}
	
	
	public void UpdateBombCount(int bombs)
	{
		UpdateBombCount(bombs, true);
	}

	public void UpdateBombCount(int bombs, bool animated)
	{
		// This compares against the previous count before it is overwritten, so the throb only
		// plays when the count rises.
		if(bombs > this.bombCount && animated)
			bombEarnedThrobber.Throb(0.2f, 3f, 2f);

		this.bombCount = bombs;
		
		bombCountText.Text = bombs.ToString();

		if(bombs <= 0)
		{
			bombCountText.SetColor(emptyTextColor);
		}
		else if (this.bombCount <= BombCountLow)
		{
			bombCountText.SetColor(lowTextColor);
		}
		else
		{
			bombCountText.SetColor(regularTextColor);
		}
			
		// This runs after the count is stored so that the button band matches the new count.
		UpdateState();
	}

	string SecondsToString(float input)
	{
		// Fractions are dropped before the split, so 125.7 becomes 125 seconds and shows as
		// "2:05".
		int seconds = (int)input;
		int min = seconds / 60;
		int sec = seconds - (min * 60);

		string outString = min.ToString() + ":" + sec.ToString("D2");
		return outString;
	}
	
	public void UpdateSecondsTillNextBomb(bool visible, float timeLeft)
	{
		bombRegenCountdownText.Text = SecondsToString(timeLeft);

		// The text is refreshed on every call, but a fade only restarts when visibility actually
		// changes, which stops the running fade first.
		if(visible != this.bombRegenVisible)
		{
			StopCoroutine("FadeRegen");

			if(visible)
			{
				StartCoroutine("FadeRegen", true);
			}
			else 
			{
				StartCoroutine("FadeRegen", false);
			}

			this.bombRegenVisible = visible;
		}
	}

	// Started by name (one argument) so that StopCoroutine("FadeRegen") stops it.
	IEnumerator FadeRegen(bool fadeIn) { return FadeRegen(fadeIn, 0.15f); }

	public IEnumerator FadeRegen(bool fadeIn, float animationDuration)
	{
		// animationTime is a field, so every FadeRegen that starts resets the shared timer.
		animationTime = 0;
		
		if (fadeIn)
		{
			this.bombRegenBG.SetSize(this.bombRegenBG.width, 0);
			Color old = this.bombRegenCountdownText.color;
			this.bombRegenCountdownText.SetColor(new Color(old.r, old.g, old.b, 0));
		}
		else
		{
			this.bombRegenBG.SetSize(this.bombRegenBG.width, bombRegenBGRegularHeight);
			Color old = this.bombRegenCountdownText.color;
			this.bombRegenCountdownText.SetColor(new Color(old.r, old.g, old.b, 1));
		}
		
		// For example, fading in over 0.15s with 0.1s elapsed gives a progression of 0.667. That
		// sets the height to about 1.19 and the text alpha to (0.667-0.5)/0.5, about 0.33. When
		// fading out, the progression is inverted.
		while (animationTime < animationDuration)
		{
			animationTime += Time.deltaTime;
			float progression = Mathf.Clamp01(animationTime/animationDuration);
			
			if (!fadeIn)
			{
				progression = 1 - progression;
			}
			
			this.bombRegenBG.SetSize(this.bombRegenBG.width, (bombRegenBGRegularHeight * progression));
			
			Color old = this.bombRegenCountdownText.color;
			// Text alpha is only written in the upper half of the progression, so while fading out
			// it stops changing once the progression drops below 0.5.
			if(progression > 0.50f)
			{
				this.bombRegenCountdownText.SetColor(new Color(old.r, old.g, old.b, (progression - 0.50f)/0.50f));
			}
			
			yield return null;
		}
		
		// The final values are set here because a fade-out never takes the text alpha to 0 inside
		// the loop.
		if (fadeIn)
		{
			this.bombRegenBG.SetSize(this.bombRegenBG.width, bombRegenBGRegularHeight);
			Color old = this.bombRegenCountdownText.color;
			this.bombRegenCountdownText.SetColor(new Color(old.r, old.g, old.b, 1));
		}
		else
		{
			this.bombRegenBG.SetSize(this.bombRegenBG.width, 0);
			Color old = this.bombRegenCountdownText.color;
			this.bombRegenCountdownText.SetColor(new Color(old.r, old.g, old.b, 0));
		}
	}
	
    private IEnumerator Cooldown()
    {
    	explosionSprite.renderer.enabled = true;
    	isOnCooldown = true;
    	yield return new WaitForSeconds(CooldownTime);
    	isOnCooldown = false;
    	explosionSprite.renderer.enabled = false;
    }
}
