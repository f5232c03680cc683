// Stand-in for EZ GUI's UIScrollList, UIListItemContainer and IUIListObject, written from the game's
// calls alone. The list holds its items and a scroll position from 0 (first item) to 1 (last item);
// ScrollToItem moves there over the given real time, with autoScrolling true meanwhile. A list given a
// viewable width lays its items out side by side, one width apart, the item at the scroll position in
// its middle, so only that one lies in the viewable area.
using System.Collections.Generic;
using UnityEngine;

public interface IUIListObject
{
	int Index { get; set; }
	GameObject gameObject { get; }
	string name { get; set; }
}

public delegate void ItemSnappedDelegate(IUIListObject item);

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	int index;

	public int Index
	{
		get { return index; }
		set { index = value; }
	}

	// Makes go part of this item.
	public void MakeChild(GameObject go)
	{
		go.transform.parent = transform;
	}
}

public class UIScrollList : MonoBehaviour
{
	public Vector2 viewableArea;
	public float extraEndSpacing;
	public bool snap;
	[HideInInspector] public bool autoScrolling;

	List<IUIListObject> items;
	float scrollPos;
	float scrollFrom, scrollTo, scrollTime, scrollElapsed, lastTime;
	ItemSnappedDelegate itemSnapped;

	public List<IUIListObject> Items
	{
		get
		{
			if (items == null)
				items = new List<IUIListObject>();
			return items;
		}
	}

	public float ScrollPosition
	{
		get { return scrollPos; }
		set
		{
			autoScrolling = false;
			scrollPos = Mathf.Clamp01(value);
			Place();
			if (snap)
				Snapped();
		}
	}

	public void AddItemSnappedDelegate(ItemSnappedDelegate del) { itemSnapped += del; }

	public void AddItem(IUIListObject item)
	{
		Items.Add(item);
		PositionItems();
	}

	// Numbers the items in list order.
	public void PositionItems()
	{
		for (int i = 0; i < Items.Count; ++i)
			Items[i].Index = i;
		Place();
	}

	void Place()
	{
		if (viewableArea.x <= 0f)
			return;
		float at = scrollPos * Mathf.Max(0, Items.Count - 1);
		for (int i = 0; i < Items.Count; ++i)
		{
			Transform t = Items[i].gameObject.transform;
			t.parent = transform;
			t.localPosition = new Vector3((i - at) * viewableArea.x, 0f, 0f);
		}
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in Items)
		{
			Component c = item as Component;
			if (destroy && c != null)
				Destroy(c.gameObject);
		}
		Items.Clear();
		scrollPos = 0f;
		autoScrolling = false;
	}

	public void ScrollToItem(int index, float scrollTime)
	{
		float target = Items.Count > 1 ? Mathf.Clamp01(index / (float)(Items.Count - 1)) : 0f;
		if (scrollTime <= 0f)
		{
			ScrollPosition = target;
			return;
		}
		scrollFrom = scrollPos;
		scrollTo = target;
		this.scrollTime = scrollTime;
		scrollElapsed = 0f;
		lastTime = Time.realtimeSinceStartup;
		autoScrolling = true;
	}

	void Update()
	{
		if (!autoScrolling)
			return;
		float now = Time.realtimeSinceStartup;
		scrollElapsed += Mathf.Max(0f, now - lastTime);
		lastTime = now;
		if (scrollElapsed >= scrollTime)
		{
			scrollPos = scrollTo;
			autoScrolling = false;
			Snapped();
		}
		else
			scrollPos = Mathf.Lerp(scrollFrom, scrollTo, scrollElapsed / scrollTime);
		Place();
	}

	// Tells the snapped delegates which item the position rests on.
	void Snapped()
	{
		if (itemSnapped == null || Items.Count == 0)
			return;
		int i = Mathf.Clamp(Mathf.RoundToInt(scrollPos * (Items.Count - 1)), 0, Items.Count - 1);
		itemSnapped(Items[i]);
	}
}
