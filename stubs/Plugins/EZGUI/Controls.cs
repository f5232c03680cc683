// Stand-in for EZ GUI's controls (POINTER_INFO, IUIObject, AutoSpriteControlBase, UIButton,
// UIStateToggleBtn, UITextField), written from the game's calls alone. Input reaches a control through
// UIManager.SimulateTap; a control passes each event to its input delegates.
using UnityEngine;

public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT { PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }

	public INPUT_EVENT evt;
	public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	[SerializeField] protected bool m_controlIsEnabled = true;
	protected SpriteText spriteText;
	protected SpriteRoot[][] aggregateLayers;
	protected EZInputDelegate inputDelegate;
	[SerializeField] string m_text = "";
	[SerializeField] Camera renderCamera;
	[SerializeField] EZTransitionList[] m_transitions = new EZTransitionList[0];

	protected override void Awake()
	{
		base.Awake();
		if (spriteText == null)
			spriteText = GetComponentInChildren<SpriteText>();
	}

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public virtual EZTransitionList[] Transitions
	{
		get { return m_transitions; }
		set { m_transitions = value; }
	}

	public virtual EZTransitionList GetTransitions(int index)
	{
		return index >= 0 && index < m_transitions.Length ? m_transitions[index] : null;
	}

	public virtual string GetStateLabel(int index) { return null; }
	public virtual void SetStateLabel(int index, string label) { }

	public Camera RenderCamera
	{
		get { return renderCamera; }
		set { renderCamera = value; }
	}

	public string Text
	{
		get { return spriteText != null ? spriteText.Text : m_text; }
		set
		{
			m_text = value;
			if (spriteText == null)
				spriteText = GetComponentInChildren<SpriteText>();
			if (spriteText != null)
				spriteText.Text = value;
		}
	}

	public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }
	public void RemoveInputDelegate(EZInputDelegate del) { inputDelegate -= del; }

	// Shows the given state's label on the control's text; EZ GUI's ditto label "[\"]" keeps the current text.
	protected void UseStateLabel(int index)
	{
		string label = GetStateLabel(index);
		if (spriteText != null && label != null && label != "[\"]")
			spriteText.Text = label;
	}

	public override void Hide(bool tf)
	{
		base.Hide(tf);
		if (spriteText != null && spriteText.renderer != null)
			spriteText.renderer.enabled = !tf;
	}

	protected void AddCollider()
	{
		if (collider == null)
			gameObject.AddComponent<BoxCollider>();
		UpdateCollider();
	}

	// Fits a box collider to the control's size.
	protected void UpdateCollider()
	{
		BoxCollider box = collider as BoxCollider;
		if (box != null)
			box.size = new Vector3(width, height, 0.001f);
	}

	// One pointer event, already checked to be for this enabled, active control.
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (inputDelegate != null)
			inputDelegate(ref ptr);
	}
}

public class UIButton : AutoSpriteControlBase
{
}

// A button with several states; StateNum is the current one. Tapped with no input delegate attached it
// advances to the next state itself; the game's own handlers set the state (ToggleState/SetToggleState).
public class UIStateToggleBtn : AutoSpriteControlBase
{
	public TextureAnim[] states = new TextureAnim[] { new TextureAnim("State 0"), new TextureAnim("State 1") };
	[SerializeField] protected int curStateIndex;

	public override TextureAnim[] States
	{
		get { return states; }
		set { states = value; }
	}

	public int StateNum
	{
		get { return curStateIndex; }
	}

	public void SetToggleState(int s)
	{
		curStateIndex = s;
		SetState(s);
	}

	public void SetToggleState(string stateName)
	{
		int i = GetStateIndex(stateName);
		if (i >= 0)
			SetToggleState(i);
	}

	public int ToggleState()
	{
		SetToggleState((curStateIndex + 1) % Mathf.Max(1, states.Length));
		return curStateIndex;
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && inputDelegate == null)
			ToggleState();
		base.OnInput(ref ptr);
	}
}

public class UITextField : AutoSpriteControlBase
{
}
