// Stand-in for EZ GUI's EZScreenPlacement, written from the game's calls alone. Places its object at
// screenPos pixels from the chosen screen edges (Screen.width/height), screenPos.z away from the camera.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
	public enum HORIZONTAL_ALIGN { SCREEN_LEFT, SCREEN_RIGHT }
	public enum VERTICAL_ALIGN { SCREEN_TOP, SCREEN_BOTTOM }

	[System.Serializable]
	public class RelativeTo
	{
		public HORIZONTAL_ALIGN horizontal = HORIZONTAL_ALIGN.SCREEN_LEFT;
		public VERTICAL_ALIGN vertical = VERTICAL_ALIGN.SCREEN_TOP;

		RelativeTo() { }

		public RelativeTo(EZScreenPlacement sp, RelativeTo rt)
		{
			if (rt != null)
			{
				horizontal = rt.horizontal;
				vertical = rt.vertical;
			}
		}
	}

	// x right from the left edge (or from the right edge when negative inward), y up from the bottom
	// (or from the top edge), z distance from the camera.
	public Vector3 screenPos;
	public RelativeTo relativeTo = new RelativeTo(null, null);

	void Start()
	{
		PositionOnScreen();
	}

	public void PositionOnScreen()
	{
		float x = relativeTo.horizontal == HORIZONTAL_ALIGN.SCREEN_RIGHT ? Screen.width + screenPos.x : screenPos.x;
		float y = relativeTo.vertical == VERTICAL_ALIGN.SCREEN_TOP ? Screen.height + screenPos.y : screenPos.y;
		Vector3 p = new Vector3(x, y, screenPos.z);
		// Placed against the first UI camera, else the main camera.
		Camera cam = null;
		UIManager ui = UIManager.Current;
		if (ui != null && ui.uiCameras.Length > 0)
			cam = ui.uiCameras[0].camera;
		if (cam == null)
			cam = Camera.main;
		transform.position = cam != null ? cam.ScreenToWorldPoint(p) : p;
	}

	// Places this object, then every placed object below it.
	public void PositionOnScreenRecursively()
	{
		foreach (EZScreenPlacement sp in GetComponentsInChildren<EZScreenPlacement>())
			sp.PositionOnScreen();
	}
}
