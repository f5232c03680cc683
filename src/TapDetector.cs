using UnityEngine;

/// <summary>
/// Calls myOnTapDelegate when a touch begins (or the mouse goes down) over this object's collider,
/// picked by a ray from the main camera as the game picks its other objects.
/// </summary>
public class TapDetector : MonoBehaviour
{
	public delegate void OnTapDelegate();
	public OnTapDelegate myOnTapDelegate;

	void Update()
	{
		if (myOnTapDelegate == null || collider == null || Camera.main == null)
			return;

		Vector3 position;
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			if (touch.phase != TouchPhase.Began)
				return;
			position = touch.position;
		}
		else if (Input.GetMouseButtonDown(0))
		{
			position = Input.mousePosition;
		}
		else
		{
			return;
		}

		RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(position));
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider == collider)
			{
				myOnTapDelegate();
				return;
			}
		}
	}
}
