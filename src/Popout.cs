/*
 * Plays a pop effect at a given position: the object scales up by scaleMultiplier, shrinks back to
 * the scale read at Start, then moves to the pool transform's position. IsInPool reports whether
 * it is free for reuse, and SetPoolTransform must be set before a pop finishes.
 */
using UnityEngine;

public class Popout : MonoBehaviour
{
    public Transform SetPoolTransform { set { poolTransform = value; } }
    public bool IsInPool {
        get { return isInPool; } }
    
    private Transform myTransform;
    private Transform poolTransform;
    private bool isInPool = false;
    public float scaleMultiplier = 2.0f;
    private Vector3 originalScale;
    private float animationTime = .25f;

    private void Start()
    {
        // The object reads as available only once Start has run.
        isInPool = true;
        myTransform = transform;
        originalScale = myTransform.lossyScale;
    }

    public void Activate(Vector3 pos)
    {
        isInPool = false;
        myTransform.position = pos;
        // The target is the current world scale times scaleMultiplier, so 1 becomes 2 with the
        // default; completion chains into the shrink.
        AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, myTransform.lossyScale * scaleMultiplier, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.SinusoidalIn), animationTime, 0.0f, null, CompleteOutDelegate);
    }

    private void CompleteOutDelegate(EZAnimation anim)
    {
        AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, originalScale, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.SinusoidalOut), animationTime, 0.0f, null, CompleteInDelegate);
    }

    private void CompleteInDelegate(EZAnimation anim)
    {
        isInPool = true;
        // Skips the move if the transform has already been destroyed.
        if (myTransform)
        {
            myTransform.position = poolTransform.position;
        }
        
    }

}
