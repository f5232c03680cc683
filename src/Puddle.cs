using UnityEngine;

/*
 * The puddle that forms from a projectile after it hits the plumber.
 */
public class Puddle : MonoBehaviour {

  private Transform myTransform;
  private Transform poolTransform;

	// if they are in the pool they are available to be activated. Otherwise they are melting.
	private bool isInPool;

	private Material mat;
	private Color originalColor;
	private Vector3 originalScale;
	/// <summary>
	/// Grows over 1.2 s, waits 1.5 s, then fades over 1.5 s: about 4.2 s from Activate to back in
	/// the pool.
	/// </summary>
	private float meltTime = 1.2f;
	private float fadeTime = 1.5f;
	private float delayToFade = 1.5f;

  public Transform SetPoolTransform
  {
    set
    {
      this.poolTransform = value;
    }
  }

  public bool IsInPool
  {
    get
    {
      return this.isInPool;
    }
  }
  /*
   * Record common info and variables.
   */
  void Awake () {

	mat = this.renderer.material;
    this.myTransform = this.transform;
	originalScale = this.myTransform.localScale;
	// Scale zero keeps a pooled puddle invisible while the real size is kept for Activate.
	this.myTransform.localScale = Vector3.zero;
	originalColor = mat.color;
	isInPool = true;
  }

	/*
	 * To melt, scale object up to fill, then fade it out after delayToFade.
	 */
	public void Activate( Vector3 pos )
	{
		isInPool = false;
		this.myTransform.position = pos;
		AnimateScale.Do (this.gameObject, EZAnimation.ANIM_MODE.To, originalScale, EZAnimation.GetInterpolator( EZAnimation.EASING_TYPE.QuadraticOut), meltTime, 0f, null, this.MeltStart );
	}

	void MeltStart(EZAnimation anim)
	{
		FadeMaterial.Do (mat, EZAnimation.ANIM_MODE.To, Color.clear, EZAnimation.GetInterpolator( EZAnimation.EASING_TYPE.Linear), fadeTime, delayToFade, null, this.MeltComplete );
	}

	void MeltComplete(EZAnimation anim)
	{
		isInPool = true;
		// reset the position
		if (myTransform)
		{
			// Ends in the same state as Reset, so either path leaves the puddle ready to reuse.
			this.myTransform.position = poolTransform.position;
			this.myTransform.localScale = Vector3.zero;
		}
		mat.color = originalColor;
	}

	/*
	 * Return the puddle to the pool immediately.
	 */
	public void Reset()
	{
		// Any running grow or fade is stopped first, so its completion cannot fire on a reused
		// puddle.
		if ( this.myTransform)
		{
			EZAnimator.instance.Stop(this.gameObject);
			EZAnimator.instance.Stop(mat);
			isInPool = true;
			this.myTransform.position = poolTransform.position;
			this.myTransform.localScale = Vector3.zero;
			mat.color = originalColor;
		}
	}
}
