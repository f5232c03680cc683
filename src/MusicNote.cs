/*
 * A pooled floating note. Activate moves it to a point, it drifts up and sideways while fading to
 * clear over fadeSpeed seconds, and when the fade completes it returns to the pool position with
 * its colour restored at once.
 */
using UnityEngine;

public class MusicNote : MonoBehaviour
{
	private Material myMaterial;
	private Color originalColor;

	public float upSpeed = 2.0f;
	public float maxSideSpeed = 3.0f;
	public float fadeSpeed = 3.0f;

	private float sideSpeed;
	private int myIndex;
	private Transform myTransform;
	private Transform poolTransform;

	private bool isInPool = false;

	public Transform SetPoolTransform { set { poolTransform = value; } }
	public bool IsInPool { get { return isInPool; } }

	void Awake()
	{
		isInPool = true;
		myTransform = transform;
		// The side speed is picked once per note, so a note keeps the same drift each time it is
		// reused.
		sideSpeed = Random.Range(-maxSideSpeed, maxSideSpeed);
		myMaterial = renderer.material;
		originalColor = myMaterial.color;
	}

	void Update()
	{
		if (!isInPool)
		{
			myTransform.Translate(Time.deltaTime * sideSpeed,
				Time.deltaTime * upSpeed, 0);
		}
	}

	public void Activate(Vector3 pos)
	{
		isInPool = false;
		myTransform.position = pos;
		
		FadeMaterial.Do(myMaterial, EZAnimation.ANIM_MODE.To, Color.clear,
			EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), fadeSpeed, 0.0f, null,
						CompleteDelegate);
	}

	private void CompleteDelegate(EZAnimation anim)
	{
		isInPool = true;
		if (myTransform)
		{
			// poolTransform must be set through SetPoolTransform before a fade completes.
			myTransform.position = poolTransform.position;
		}
		FadeMaterial.Do(myMaterial, EZAnimation.ANIM_MODE.To, originalColor, 
			EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.0f, 0.0f, null, null);
	}
}
