/*
 * Shows a powerup's progress by moving the helix along local z. It starts hidden at zero. Any
 * positive update shows the meter and starts one 0.2s fade to a random colour if none is running.
 * A zero update calls Reset, which stops that fade, turns the sprite white and hides all child
 * renderers.
 */
using UnityEngine;

public class PowerupMeter : MonoBehaviour 
{
	public GameObject helix;
	public GameObject mask;
	public SpriteRoot spriteToColorAnimate;
	
	private EZAnimation rendererAnim = null;
	
	static private float helixBaseZ = 0.18f;
	static private float helixFullLengthZ = -0.38f;
	private float percent = .02f;

	void Start() 
	{
		UpdatePercentage(0);
		UpdateVisibility(false);
	}
	
	public void UpdateVisibility(bool visible)
	{
		if (visible && mask)
		{
			// The helix base is measured from the mask each time the meter is shown. It is stored
			// in a static, so every instance shares it.
			helixBaseZ = mask.transform.localPosition.z + 0.18f;
		}

		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		foreach(Renderer r in renderers)
		{
			r.enabled = visible;
		}
	}
	
	public void Reset()
	{
		if (rendererAnim != null) 
		{
			rendererAnim.Stop();
			rendererAnim = null;
		}
		
		if (spriteToColorAnimate != null)
		{
			// Both the material colour that the fade changed and the sprite's own colour are set
			// back to white.
			spriteToColorAnimate.renderer.material.color = Color.white;
			spriteToColorAnimate.SetColor(Color.white);
		}
		
		UpdateVisibility(false);
	}

	void DoneAnimatingColor(EZAnimation anim)
	{
		if (rendererAnim != null) 
		{
			rendererAnim.Stop();
			rendererAnim = null;
		}
	}
	
	public void UpdatePercentage(float newPercent)
	{	
		if (rendererAnim == null && newPercent > 0 && spriteToColorAnimate != null) 
		{
			// When the fade ends, DoneAnimatingColor clears rendererAnim, so the next positive
			// update starts a new random colour.
			rendererAnim = FadeMaterial.Do
				(
					spriteToColorAnimate.renderer.material,
					EZAnimation.ANIM_MODE.To,
					new Color(Random.value, Random.value, Random.value, 1),
					EZAnimation.GetInterpolator( EZAnimation.EASING_TYPE.Linear ),
					0.2f, 
					0, null, DoneAnimatingColor
				);
		}
		
		percent = Mathf.Clamp01(newPercent);
		
		// Zero progress calls Reset, which stops the colour animation and hides the meter. Showing
		// the meter measures the helix base first, so the helix below is placed from it.
		if(percent > 0)
		{
			UpdateVisibility(true);
		}
		else
		{
			Reset();
		}

        Vector3 pos = helix.transform.localPosition;
        // Example: a percent of 0.5 puts the helix at base - 0.19 + 0.01. A percent of 1 gives
        // base - 0.38, and 0 gives base + 0.02.
        pos.z = helixBaseZ + percent * helixFullLengthZ + (1 - percent) * 0.02F;
        helix.transform.localPosition = pos;
	}
}
