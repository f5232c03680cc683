/*
 * Abstract base for store item previews that holds the store manager and the last selected
 * category.
 */
using UnityEngine;

public abstract class Preview : MonoBehaviour {
	
	public StoreManager storeManager;
	public CategoryButton currentCategory;
	
	public void CategorySelected(CategoryButton category) {
		currentCategory = category;
	}
	
	public abstract void ItemSelected(StoreItem item);
	public abstract void Clear();
	public abstract void DestroyPreview();
}
