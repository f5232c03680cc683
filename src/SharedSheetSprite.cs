using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sprite control with two states, NORMAL and DISABLED. A state's int value indexes states,
/// transitions, stateLabels, animations and the columns of stateIndices, so these arrays must stay
/// in CONTROL_STATE order.
/// </summary>
[AddComponentMenu("Store/SharedSheetSprite")]
public class SharedSheetSprite : AutoSpriteControlBase
{
    #region Enums

    /// <summary>
    /// Defines the two possible control states.
    /// </summary>
    public enum CONTROL_STATE
    {
        NORMAL = 0,
        DISABLED
    }

    #endregion


    #region Exposed and Public Variables
    /// <summary>
    /// The TextureAnims associated with each MultiSprite state.
    /// </summary>
    [HideInInspector]
    public TextureAnim[] states = new TextureAnim[]
										{
											new TextureAnim("Normal"),
											new TextureAnim("Disabled")
										};

    /// <summary>
    /// The EZTransitions controlling the transition animations for each MultiSprite state.
    /// Each 2D array index represents one MultiSprite state and contains an array of EZTransitions
    /// </summary>
    [HideInInspector]
    public EZTransitionList[] transitions = new EZTransitionList[]
                                                {
                                                    new EZTransitionList(new EZTransition[] {new EZTransition("From Over"),
                                                                                            new EZTransition("From Active"),
                                                                                            new EZTransition("From Disabled")}),
                                                    new EZTransitionList(new EZTransition[] {new EZTransition("From Normal"),
                                                                                            new EZTransition("From Over"),
                                                                                            new EZTransition("From Active")})
                                                };

    /// <summary>
    /// Labels to be assigned to the SpriteText associated with this MultiSprite.
    /// </summary>
    [HideInInspector]
    public string[] stateLabels = new string[]
    {
        "[\"]",
        "[\"]"
    };

    /// <summary>
    /// List of SpriteRoots that this control should manage.
    /// These are used in addition to any other layers specified in the text field of EZAnimation files.
    /// </summary>
    public SpriteRoot[] layers = new SpriteRoot[0];
    #endregion


    #region Protected and Private Storage Variables

    /// <summary>
    /// The current display state of the MultiSprite.
    /// </summary>
    protected SharedSheetSprite.CONTROL_STATE m_ctrlState;

    /// <summary>
    /// Reference to the last played transition so that it can be stopped if the state changes before the transition completes.
    /// </summary>
    private EZTransition prevTransition;

    /// <summary>
    /// If true and the MultiSprite's state is changed while a transition is running,
    /// the new state waits until the current transition has finished.
    /// This flag should be set to false when a smooth transition through a complex result is desired
    /// (e.g. Over -> ButtonDown -> Active -> newSpriteState)
    /// </summary>
    public bool alwaysFinishActiveTransition;

    /// <summary>
    /// True if transition queue is enabled via alwaysFinish and if transitionQueued is true, then this script has registered for the active transition's OnTransitionEnd event.
    /// </summary>
    protected bool transitionQueued;

    /// <summary>
    /// Transition that should be run when the prevTransition has completed.
    /// </summary>
    protected EZTransition nextTransition;

    /// <summary>
    /// MultiSprite State of nextTransition - necessary to apply when the nextTransition has completed.
    /// </summary>
    protected SharedSheetSprite.CONTROL_STATE nextState;

    /// <summary>
    /// This array stores pre-computed indices of specific state frame names on the layers.
    /// </summary>
    protected int[,] stateIndices;
    #endregion


    #region Properties
    /// <summary>
    /// Returns the current visibilty state.
    /// </summary>
    public SharedSheetSprite.CONTROL_STATE controlState
    {
        get { return m_ctrlState; }
    }

    /// <summary>
    /// Read-only property that return true if the visibiity state is not PAUSED or DISABLED, and the item is not transitioning to the in/out states.
    /// </summary>
    public override bool controlIsEnabled
    {
        get { return this.m_controlIsEnabled; }
        set
        {
            // Disabling always switches to DISABLED. Enabling only switches to NORMAL when the
            // control was disabled before, so setting true twice does not reset the state.
            bool prevState = m_controlIsEnabled;
            m_controlIsEnabled = value;
            if (value == false)
                SetControlState(SharedSheetSprite.CONTROL_STATE.DISABLED);
            else if (prevState == false)
                SetControlState(SharedSheetSprite.CONTROL_STATE.NORMAL);
        }
    }

    /// <summary>
    /// Returns the array of TextureAnims associated with this MultiSprite's visibility states.
    /// </summary>
    public override TextureAnim[] States
    {
        get { return states; }
        set { states = value; }
    }
    
    /// <summary>
    /// Returns the EZTransition for the given MultiSprite state from the states transitions array.
    /// </summary>
    /// <param name="index">Index of the transition to return.</param>
    /// <returns>Returns the EZTransition referenced by the given index.</returns>
    public override EZTransitionList GetTransitions(int index)
    {
       // Indices past the end return null rather than throwing.
       if (index >= transitions.Length)
           return null;
       return transitions[index];
    }

    /// <summary>
    /// An array of EZTransition arrays containing all of the state transitions for this MultiSprite.
    /// </summary>
    public override EZTransitionList[] Transitions
    {
        get { return transitions; }
        set { transitions = value; }
    }
    
    /// <summary>
    /// Returns the state label text for the given state.
    /// </summary>
    /// <param name="index">Index of the label to return.</param>
    /// <returns>Returns the state label for the given state.</returns>
    public override string GetStateLabel(int index)
    {
        return stateLabels[index];
    }

    /// <summary>
    /// Sets the state label text for the given state.
    /// </summary>
    /// <param name="index">Index of the label to set.</param>
    /// <returns>Sets the state label for the given state.</returns>
    public override void SetStateLabel(int index, string label)
    {
        stateLabels[index] = label;
        // The shown text changes only when the edited label belongs to the current state.
        if (index == (int)m_ctrlState)
            UseStateLabel(index);
    }

    #endregion


    #region Animation System

    public override void Start()
    {
        // Guarded by m_started so the setup below is not repeated if Start is called again.
        if (m_started)
            return;

        base.Start();

        // Layer, transition and collider setup happens only in play mode.
        if (Application.isPlaying)
        {
            aggregateLayers = new SpriteRoot[1][];
            aggregateLayers[0] = layers;


            // add delegate sub-subjects for fully running transitions
            for (int i = 0; i < transitions.Length; ++i)
                for (int j = 0; j < transitions[i].list.Length; ++j)
                {
                    // Each transition drives this object and, when there is one, the label's
                    // object too.
                    transitions[i].list[j].MainSubject = this.gameObject;
                    if (spriteText != null)
                        transitions[i].list[j].AddSubSubject(spriteText.gameObject);
                }

            // make sure state transitions operate on ALL layers
            stateIndices = new int[layers.Length, 4];
            // stateIndices has one row per layer and one column per state value. GetStateIndex
            // gives -1 when a layer has no frame for that state.
            for (int i = 0; i < layers.Length; ++i)
            {
                if (layers[i] == null)
                {
                    Log.E("A null layer sprite was encountered on control \"" + name + "\". Please fill in the layer reference, or remove the empty element.");
                    continue;
                }
                stateIndices[i, 0] = layers[i].GetStateIndex("normal");
                stateIndices[i, 1] = layers[i].GetStateIndex("disabled");

                // If any animation state CAN reference this layer, be sure that all of those states also reference the layer.
                // This ensures that when the transitions play for enabling and disabling, they don't cause an im-determinate state
                // when they interact since they all run at the same time.
                if (stateIndices[i, 0] != -1)
                {
                    transitions[0].list[0].AddSubSubject(layers[i].gameObject);
                    transitions[0].list[1].AddSubSubject(layers[i].gameObject);
                    transitions[0].list[2].AddSubSubject(layers[i].gameObject);
                }
                if (stateIndices[i, 1] != -1)
                {
                    transitions[1].list[0].AddSubSubject(layers[i].gameObject);
                    transitions[1].list[1].AddSubSubject(layers[i].gameObject);
                }

                // set layers to the appropriate initial state
                if (stateIndices[i, (int)m_ctrlState] != -1)
                    layers[i].SetState(stateIndices[i, (int)m_ctrlState]);
                else
                    layers[i].Hide(true);
            }

            // add a collider if necessary
            if (this.collider == null)
                AddCollider();

            // Applies the initial state's animation to this sprite after its layers are set.
            this.SetState((int)m_ctrlState);
        }
        // Hiding is re-applied to managed sprites once setup has finished.
        if (this.managed && this.m_hidden)
            Hide(true);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Only runs after Start. The first enable is handled by Start itself.
        if (Application.isPlaying && m_started)
        {
            // -1 matches neither state, so the equality check in SetControlState cannot skip the
            // update. Transitions are suppressed so re-enabling shows the state without animating.
            m_ctrlState = (SharedSheetSprite.CONTROL_STATE)(-1);
            if (this.controlIsEnabled)
                SetControlState(SharedSheetSprite.CONTROL_STATE.NORMAL, true);
            else
                SetControlState(SharedSheetSprite.CONTROL_STATE.DISABLED, true);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Unhooks the queued follow-up so RunFollowupTrans does not fire after the control is
        // disabled.
        if (transitionQueued)
        {
            prevTransition.RemoveTransitionEndDelegate(this.RunFollowupTrans);
            transitionQueued = false;
        }

        if (EZAnimator.Exists() && !deleted)
        {
            // The setting is cleared only while ending the running transition and is then
            // restored, so the configured value survives.
            bool ignoreFinishSetting = alwaysFinishActiveTransition;
            alwaysFinishActiveTransition = false;
            if (prevTransition != null && prevTransition.IsRunning())
                prevTransition.End();
            alwaysFinishActiveTransition = ignoreFinishSetting;
        }
        prevTransition = null;
    }

    /// <summary>
    /// Sets the state of the MultiSprite to the specifed state.
    /// </summary>
    /// <param name="index">State to set.</param>
    public virtual void SetControlState(SharedSheetSprite.CONTROL_STATE s)
    {
        SetControlState(s, false);
    }

    /// <summary>
    /// Sets the state of the MultiSprite to the specifed state.
    /// </summary>
    /// <param name="index">State to set.</param>
    public virtual void SetControlState(SharedSheetSprite.CONTROL_STATE s, bool suppressTransitions)
    {
        // don't change state if we're already in it
        if (m_ctrlState == s)
            return;

        // with alwaysFinishActiveTransition, a state change that comes while a transition is
        // running is queued until that transition ends
        if (!alwaysFinishActiveTransition || prevTransition == null || !prevTransition.IsRunning())
        {
            // prevState is kept to choose the transition to play. Below, m_controlIsEnabled is
            // written directly because the controlIsEnabled setter would call back into this
            // method.
            int prevState = (int)m_ctrlState;
            m_ctrlState = s;

            // display the state unless we don't have an animation for the state
            if (animations[(int)s].GetFrameCount() > 0)
                this.SetState((int)s);

            // tell the spriteText to display the new state's label
            UseStateLabel((int)s);

            // update the inputs enabled flag, and enable/disable the collider
            if (s == SharedSheetSprite.CONTROL_STATE.DISABLED)
                m_controlIsEnabled = false;
            else
                m_controlIsEnabled = true;

            UpdateCollider();

            // update all sub-layers to use the new visual state
            for (int i = 0; i < layers.Length; ++i)
            {
                // Empty layer elements are skipped, as in Start.
                if (layers[i] == null)
                    continue;
                // Layers with a frame for the new state follow this control's hidden flag; layers
                // without one are hidden.
                if (stateIndices[i, (int)s] != -1)
                {
                    layers[i].Hide(this.IsHidden());
                    layers[i].SetState(stateIndices[i, (int)s]);
                }
                else
                    layers[i].Hide(true);
            }

            // run any transitions for the new state
            if (suppressTransitions)
                return;
            // try to stop any previous transition
            if (prevTransition != null)
                prevTransition.StopSafe();
            // Suppressed calls have already returned by this point with the visuals applied. The
            // previous transition is stopped before the new one starts.
            StartTransition((int)s, prevState);
        }
        // queue up the new transition
        else
        {
            if (suppressTransitions)
                return;

            QueueTransition((int)s, 2);
        }
    }

    /// <summary>
    /// Determines which transition to play based on the previous state, and the current state.
    /// </summary>
    /// <param name="newState"></param>
    /// <param name="prevState"></param>
    /// <returns></returns>
    protected int DetermineNextTransition(int newState, int prevState)
    {
        // The result indexes transitions[newState].list and depends on prevState; pairs not listed
        // fall back to 0. For the two states here, NORMAL from DISABLED gives 2 ("From Disabled")
        // and DISABLED from NORMAL gives 0 ("From Normal"); the -1 set in OnEnable gives 0.
        int idx = 0;

        switch (newState)
        {
            case 0:
                switch (prevState)
                {
                    case 1: idx = 2; break;
                    case 2: idx = 1; break;
                    case 3: idx = 2; break;
                }
                break;

            case 1:
                switch (prevState)
                {
                    case 0: idx = 0; break;
                    case 2: idx = 1; break;
                }
                break;

            case 2:
                switch (prevState)
                {
                    case 0: idx = 0; break;
                    case 1: idx = 1; break;
                }
                break;

            case 3:
                switch (prevState)
                {
                    case 0: idx = 0; break;
                    case 1: idx = 1; break;
                    case 2: idx = 2; break;
                }
                break;
        }

        return idx;
    }

    /// <summary>
    /// Plays the given transition, turning off other transitions if options are enabled.
    /// </summary>
    /// <param name="newState"></param>
    /// <param name="prevState"></param>
    protected void StartTransition(int newState, int prevState)
    {
        int idx = DetermineNextTransition(newState, prevState);

        // play the new transition, falling back to the default if there isn't a specific one for this state
        prevTransition = transitions[newState].list[idx];
        // A transition with no animation types is dropped, leaving prevTransition null so later
        // state changes have nothing to stop or wait on.
        if (prevTransition.animationTypes == null || prevTransition.animationTypes.Length < 1)
            prevTransition = null;
        else
            prevTransition.Start();
    }

    protected void QueueTransition(int newState, int prevState)
    {
        if (deleted)
            return;
        nextTransition = transitions[newState].list[DetermineNextTransition(newState, prevState)];
        nextState = (CONTROL_STATE)newState;
        // The end delegate is added only once. Further calls just replace nextTransition and
        // nextState, so only the latest requested state follows.
        if (!transitionQueued)
            prevTransition.AddTransitionEndDelegate(this.RunFollowupTrans);
        transitionQueued = true;
    }

    protected void RunFollowupTrans(EZTransition trans)
    {
        // After deletion the delegate is only removed and no state is applied.
        if (deleted)
        {
            trans.RemoveTransitionEndDelegate(this.RunFollowupTrans);
            return;
        }
        // References and the delegate are cleared before applying the queued state, so the
        // follow-up runs once and starts from an empty transition slot.
        prevTransition = null;
        nextTransition = null;
        trans.RemoveTransitionEndDelegate(this.RunFollowupTrans);
        transitionQueued = false;
        SetControlState(nextState);
    }

    #endregion

#region Editor Convenience Methods
    
    /// <summary>
    /// Updates the UVs to match the current asset.
    /// This method is necessary to keep in sync with the Sprite class.
    /// This method is called in both the editor and runtime environs.
    /// </summary>
    public override void InitUVs()
    {
        // UVs come from the first frame of the NORMAL state. With no frames, frameInfo is left as
        // it is.
        if (states[0].spriteFrames.Length != 0)
            frameInfo.Copy(states[0].spriteFrames[0]);
        base.InitUVs();
    }

#endregion
}
