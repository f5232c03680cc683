/*
 * Drives a mystery box from drop to opening. Activate puts the box on the floor with physics, and
 * a click or the timeOutOnFloor timer sends it along a three-point path to a display spot,
 * spinning as it goes. From there a click or timeOutOnToOpen opens it. The open animation plays, a
 * trophy or unlock item spawns with a particle burst at the HUD trophy destination, and the box
 * then destroys itself. GameHandler's trophyIsShowing flag is set while the reward shows and
 * cleared when there is nothing to show.
 */
using UnityEngine;
using System.Collections;

public class MysteryBox : MonoBehaviour
{
	public Trophy trophyInBox;

	public int inventoryCount = 1;
    public float timeOutOnFloor = 5.0f;
	public float timeOutOnToOpen = 5.0f;
    public Vector3 mysteryStartScale = new Vector3(1f, 1f, 1f);
    private Vector3 mysteryTargetScale = new Vector3(1f, 1f, 1f);
    /// <summary>
    /// Index 0 is filled with the box's position when it leaves the floor; indices 1 and 2 come
    /// from the scene markers found in Awake.
    /// </summary>
    private Vector3[] mysteryPath = new Vector3[3];
    
	private Animation mysteryBoxAnim;
    public bool trophyOut = false;
    public Transform myTransform;
    public Collider myCollider;
	public GameObject mysteryPath1;
	public GameObject mysteryPath2;
    public float zoomPathPercentage = 0.0f;
    public float boxMoveSpeed = 6.0f;
	private bool isVisible = false;
	
	private AnimationState mysteryBoxAnimState;
	public GameHandler gameHandler;
	public ParticleEmitter particleEffectOnOpen;
	private ObjectPool objectPool;
	private bool wasClicked; // set true if the box is clicked
	
	public enum MysteryBoxState
	{
	    OnFloor,
	    MovingToPosition,
	    InPosition,
		AllDone,
	}
	
	public MysteryBoxState state = MysteryBoxState.AllDone;
	private Transform trophyDestination;
	
    public bool IsVisible { get { return isVisible; } }

    void Awake()
    {
        // Both markers must exist, because Init reads their positions right away.
        mysteryPath1 = GameObject.Find("MysteryDestination1");
        mysteryPath2 = GameObject.Find("MysteryDestination2");
        state = MysteryBoxState.AllDone;
        Init();
    }

    public void Init()
    {
        myTransform = transform;
        myCollider = collider;
        isVisible = false;
        // Starts as a kinematic trigger, so the box stays inert until Activate turns physics on.
        myCollider.isTrigger = true;
        myTransform.rigidbody.isKinematic = true;
        mysteryBoxAnim = GetComponentInChildren<Animation>();
        if (mysteryBoxAnim)
        {
            mysteryBoxAnimState = mysteryBoxAnim["open"];
        }
        mysteryPath = new Vector3[3];
        mysteryPath[1] = mysteryPath1.transform.position;
        mysteryPath[2] = mysteryPath2.transform.position;
    }

    void Start()
    {
        myTransform.localScale = mysteryStartScale;
        objectPool = ObjectPool.GetInstance;
    }
    
    public void Activate(Vector3 pos)
    {
		if (objectPool == null) { // initialize object pool if it's not quite ready yet.
			objectPool = ObjectPool.GetInstance;
		}
		wasClicked = false;
        // Physics and a solid collider let the box fall and settle on the floor.
        myTransform.rigidbody.isKinematic = false;
        state = MysteryBoxState.OnFloor;
        isVisible = true;
        myTransform.position = pos;
        myCollider.isTrigger = false;
        // Schedules the automatic move off the floor in case the box isn't clicked first.
        Extensions.CheckInvokeAndInvoke(this, "GotoNextMysteryBoxState", timeOutOnFloor);
    }
	
	// Called when the mystery box is clicked
	public void HandleMysteryBoxClick()
	{
		// Recording the click matters because GotoNextMysteryBoxState ignores clicks during
		// MovingToPosition; MoveToLocation checks this flag on arrival and opens the box at once.
		wasClicked = true;
		GotoNextMysteryBoxState();
	}

    // The statemachine is:
    // OnFloor -> MovingToPosition -> InPosition -> AllDone -> Reset
    // The box can be clicked at any time.
    public void GotoNextMysteryBoxState()
    {
        if (state == MysteryBoxState.OnFloor)
        {
            // Back to kinematic so the path tween, not physics, moves the box.
            myTransform.rigidbody.isKinematic = true;
            myCollider.isTrigger = true;
            myTransform.rotation = Quaternion.Euler(Vector3.zero);
            mysteryPath[0] = myTransform.position;
            state = MysteryBoxState.MovingToPosition;
            
            zoomPathPercentage = 0.0f;
            // Tweens zoomPathPercentage from 0 to 1 over boxMoveSpeed / 14 seconds, about 0.43 s
            // at the default 6, while MoveToLocation reads it every frame.
            SlideMysteryPath(1.0f);
            gameObject.active = true;
            
            StartCoroutine(MoveToLocation());
        }
        else if (state == MysteryBoxState.InPosition)
        {
            // AllDone is set before opening, so later clicks or timers fall through to the ignored
            // branch.
            state = MysteryBoxState.AllDone;
            OpenMysteryBox();
        }
        else
        {
            // ignore state change
        }
    }
	
	public void Update()
	{
		// Spin the box if it moving or has stopped
		if ((state == MysteryBoxState.InPosition) ||
		    (state == MysteryBoxState.MovingToPosition))
		{
			// Spins at 100 degrees per second around the up axis.
			myTransform.Rotate(Vector3.up * Time.deltaTime * 100);
		}
	}

    public IEnumerator MoveToLocation()
    {       
        while (zoomPathPercentage < 1)
        {
            // Places the box at the current fraction along the path each frame; the loop ends once
            // the tween reaches 1.
            iTween.PutOnPath(gameObject, mysteryPath, zoomPathPercentage);
            yield return null;
        }
        state = MysteryBoxState.InPosition;
        // A click made during the move opens the box right away; otherwise it waits
        // timeOutOnToOpen seconds.
        if (wasClicked)
        {
			GotoNextMysteryBoxState();
        }
        else
        {
            Extensions.CheckInvokeAndInvoke(this, "GotoNextMysteryBoxState", timeOutOnToOpen);
        }
    }

    public void SlideMysteryPath(float position)
    {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", zoomPathPercentage,
            "to", position,
            "time", boxMoveSpeed / 14.0f,
            "easetype", iTween.EaseType.linear,
            "onupdate", "SlideMysteryPercentage"));
    }

    void SlideMysteryPercentage(float p)
    {
        zoomPathPercentage = p;
    }

    public void OpenMysteryBox()
    {
        if (mysteryBoxAnim)
        {
            mysteryBoxAnim.Play();
            // The trophy spawn and burst wait 0.6 s into the open animation.
            Extensions.CheckInvokeAndInvoke(this, "PlayParticleBurst", .6f);

			// Set the game handler Showing trophy to prevent reset
		    gameHandler.trophyIsShowing = true;
			// Waits for the open animation to finish, then starts the scale tween and destroys the
			// box.
			StartCoroutine(ScaleAndReset());
        }
		else
		{
			// Animation is gone, we must be shutting down, don't wait for animation, just call reset() below.
			Log.L(" Opening box, no animation, just reset.");
			Reset();
		}
		
		// Reports the opening to each of the three mystery achievement counters.
		Achievements.GetInstance().IncrementAchievementCount(Achievements.mystery100, -1);
		Achievements.GetInstance().IncrementAchievementCount(Achievements.mystery1000, -1);
		Achievements.GetInstance().IncrementAchievementCount(Achievements.mystery10000, -1);
        // The action is logged only when a session handler exists.
        if (SessionMHandler.Instance != null)
        {
            SessionMHandler.Instance.LogAction("mysterybox");
        }
    }

    private void PlayParticleBurst()
    {
        DelayedTrophySpawn(myTransform.position);
		if (trophyDestination == null)
		{
			// The HUD destination is looked up on first use and then cached.
			trophyDestination = GameObject.Find("HUDTrophyDestination").transform;
		}
        if (GameValues.isShittyDevice == false)
        {
            // The burst is moved to the HUD popup layer before it plays, and it is skipped when
            // the device flag is set.
            objectPool.mysteryBoxBurst.gameObject.layer = LayerMask.NameToLayer("HudPopup");
            objectPool.PlayParticleBurst(trophyDestination.position);
        }
        trophyOut = false;
    }
    
    public void Reset()
    {
        // Destroys the open particle effect, the animation's object if it still exists, and the
        // box itself.
        DestroyObject(particleEffectOnOpen.gameObject);
        if (mysteryBoxAnim)
        {
            DestroyObject(mysteryBoxAnim.gameObject);
        }
        DestroyObject(gameObject);
    }

    IEnumerator StopAnim()
    {
        while (mysteryBoxAnimState.normalizedTime == 0)
        {
            yield return null;
        }
        mysteryBoxAnim.Stop();
    }

    IEnumerator ScaleAndReset()
    {
        if (mysteryBoxAnim)
        {
            while (mysteryBoxAnim.isPlaying)
            {
                yield return null;
            }
        }
        else
        {
            Reset();
			yield return null;
        }
        
        AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, mysteryTargetScale,
            EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.SinusoidalInOut), boxMoveSpeed / 14.0f, 0.0f, null, null);
        Reset();
    }

    public void DelayedTrophySpawn(Vector3 pos)
    {
        if (trophyInBox != null)
        {
            var trophy = (Trophy)Instantiate(trophyInBox);
            if (trophy)
            {
                // If the trophy unlocks an item and its saved count is exactly 1, the unlock item
                // spawns instead of the trophy.
                if (trophy.thisTrophyUnlocks != null && GameValues.LoadTrophyCount(trophy.trophyName) == 1)
                {
                    var unlock = (UnlockItem)Instantiate(trophy.thisTrophyUnlocks);
                    unlock.Activate(pos);
                }
                else
                {
                    trophy.Activate(pos, true);
                    trophyOut = true;
					// The generic win sound plays only when the trophy has no activation sound of
					// its own; a dollar value above 0 picks the dollar sound.
					if (trophy.activationSound == null)
					{
						if (trophy.dollarValue > 0)
						{
							objectPool.PlayDollarWin();
						}
						else
						{
							objectPool.PlayTrophyWin();
						}
					}
                }
				// Clears the game data's last dropped trophy once a reward has spawned.
				gameHandler.GetGameData.lastTrophyDropped = null;
            }
            else
            {
                gameHandler.trophyIsShowing = false;
                Log.W("FIXME TROPHY IS NULL");
            }
        }
        else
        {
            // With nothing to show, the flag set in OpenMysteryBox is cleared again.
            gameHandler.trophyIsShowing = false;
        }
    }
}
