using UnityEngine;

/// <summary>
/// The small count badge shown on the trophy, store, achievement and more-games buttons.
/// </summary>
public class BadgeScript : MonoBehaviour
{
	/// <summary>
	/// The number; the first SpriteText below the badge when not set.
	/// </summary>
	public SpriteText countText;

	public void Initialize(Vector3 position, string layerName, int count, Vector3 scale)
	{
		transform.position = position;
		SetLayerRecursively(gameObject, LayerMask.NameToLayer(layerName));
		if (countText == null)
			countText = GetComponentInChildren<SpriteText>();
		if (countText != null)
			countText.Text = count.ToString();
		transform.localScale = scale;
	}

	void SetLayerRecursively(GameObject obj, int layer)
	{
		obj.layer = layer;
		foreach (Transform child in obj.transform)
			SetLayerRecursively(child.gameObject, layer);
	}
}
