// Stand-in for EZ GUI's UIManager and EZCameraSettings, written from the game's calls alone.
// UIManager keeps the list of UI cameras and the ray camera the popups swap in and out, and delivers
// taps: the host calls UIManager.SimulateTap(controlObject) in place of a finger on the screen.
using UnityEngine;

[System.Serializable]
public class EZCameraSettings
{
	public Camera camera;
	public LayerMask mask = -1;
	public float rayDepth = float.PositiveInfinity;
}

public class UIManager : MonoBehaviour
{
	static UIManager s_instance;

	public EZCameraSettings[] uiCameras = new EZCameraSettings[0];
	public Camera rayCamera;

	// The scene's UIManager; one is made when the scene has none.
	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
				s_instance = FindObjectOfType(typeof(UIManager)) as UIManager;
			if (s_instance == null)
				s_instance = new GameObject("UIManager").AddComponent<UIManager>();
			return s_instance;
		}
	}

	// The UIManager if there is one (none is made).
	internal static UIManager Current { get { return s_instance; } }

	protected virtual void Awake()
	{
		if (s_instance == null)
			s_instance = this;
	}

	// Inserts a camera at index (the list is replaced, so arrays read before stay as they were).
	public void AddCamera(Camera cam, LayerMask mask, float depth, int index)
	{
		EZCameraSettings s = new EZCameraSettings();
		s.camera = cam;
		s.mask = mask;
		s.rayDepth = depth;
		index = Mathf.Clamp(index, 0, uiCameras.Length);
		EZCameraSettings[] a = new EZCameraSettings[uiCameras.Length + 1];
		for (int i = 0, j = 0; i < a.Length; ++i)
			a[i] = i == index ? s : uiCameras[j++];
		uiCameras = a;
	}

	public void RemoveCamera(int index)
	{
		if (index < 0 || index >= uiCameras.Length)
			return;
		EZCameraSettings[] a = new EZCameraSettings[uiCameras.Length - 1];
		for (int i = 0, j = 0; i < uiCameras.Length; ++i)
			if (i != index)
				a[j++] = uiCameras[i];
		uiCameras = a;
	}

	// A finger's tap on the EZ GUI control on controlObject: PRESS, then RELEASE and TAP, each given
	// to the control's input delegates. Delivered only while the control is
	// enabled (component enabled, controlIsEnabled, collider not switched off) and its object active;
	// the sequence stops if a handler disables or deactivates it. Returns whether the tap was delivered.
	public static bool SimulateTap(GameObject controlObject)
	{
		if (controlObject == null)
			return false;
		AutoSpriteControlBase ctl = controlObject.GetComponent<AutoSpriteControlBase>();
		if (!TakesInput(ctl))
			return false;
		POINTER_INFO.INPUT_EVENT[] events = { POINTER_INFO.INPUT_EVENT.PRESS, POINTER_INFO.INPUT_EVENT.RELEASE, POINTER_INFO.INPUT_EVENT.TAP };
		for (int i = 0; i < events.Length; ++i)
		{
			if (i > 0 && !TakesInput(ctl))
				break;
			POINTER_INFO ptr = new POINTER_INFO();
			ptr.evt = events[i];
			ptr.targetObj = ctl;
			ctl.OnInput(ref ptr);
		}
		return true;
	}

	// Whether a tap reaches the control (the host also marks the others "(off)").
	public static bool TakesInput(AutoSpriteControlBase ctl)
	{
		return ctl != null && ctl.enabled && ctl.gameObject.activeInHierarchy && ctl.controlIsEnabled
			&& (ctl.collider == null || ctl.collider.enabled);
	}
}
