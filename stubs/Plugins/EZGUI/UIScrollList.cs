// Stand-in for the EZGUI widget kit's UIScrollList: a vertical list of IUIListObject items, itemSpacing apart, scrolled inside viewableArea.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item order sets each Index and height: item i sits at offset minus i times itemSpacing, where
/// offset is scrollPos (0 to 1) times the overflow past viewableArea.y, so five items 1 apart in a
/// 3-high area at 0.5 are lifted by 1. Nothing here reacts to dragging, unlike EZGUI's list, which
/// scrolls under the pointer.
/// </summary>
public class UIScrollList : MonoBehaviour
{
	public float itemSpacing = 1f;
	public Vector2 viewableArea;

	List<IUIListObject> items = new List<IUIListObject>();
	float scrollPos;
	bool scrolling;
	float scrollFrom, scrollTo, scrollDuration, scrollElapsed;
	EZAnimation.EASING_TYPE scrollEasing;

	public IUIListObject CreateItem(GameObject prefab)
	{
		return CreateItem(prefab, items.Count, null);
	}

	public IUIListObject CreateItem(GameObject prefab, int position, string text)
	{
		GameObject go = (GameObject)Instantiate(prefab);
		IUIListObject item = null;
		foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
		{
			item = b as IUIListObject;
			if (item != null)
				break;
		}
		if (item == null)
		{
			Debug.LogError("UIScrollList: prefab " + prefab.name + " has no list item control");
			Destroy(go);
			return null;
		}
		go.transform.parent = transform;
		if (text != null)
			item.Text = text;
		items.Insert(Mathf.Clamp(position, 0, items.Count), item);
		PositionItems();
		return item;
	}

	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < items.Count ? items[index] : null;
	}

	public void RemoveItem(int index, bool destroy)
	{
		if (index < 0 || index >= items.Count)
			return;
		Detach(items[index], destroy);
		items.RemoveAt(index);
		PositionItems();
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in items)
			Detach(item, destroy);
		items.Clear();
		scrolling = false;
		scrollPos = 0f;
	}

	void Detach(IUIListObject item, bool destroy)
	{
		if (destroy)
			Destroy(item.gameObject);
		else
			item.transform.parent = null;
	}

	float MaxScroll()
	{
		return Mathf.Max(0f, items.Count * itemSpacing - viewableArea.y);
	}

	// Renumbers the items and lays them out top-down, shifted up by the scroll offset.
	public void PositionItems()
	{
		float offset = scrollPos * MaxScroll();
		for (int i = 0; i < items.Count; i++)
		{
			items[i].Index = i;
			items[i].transform.localPosition = new Vector3(0f, offset - i * itemSpacing, 0f);
		}
	}

	public float ScrollPosition
	{
		get { return scrollPos; }
		set
		{
			scrolling = false;
			scrollPos = Mathf.Clamp01(value);
			PositionItems();
		}
	}

	public void ScrollToItem(int index, float scrollTime, EZAnimation.EASING_TYPE easing)
	{
		float max = MaxScroll();
		float target = max > 0f ? Mathf.Clamp01(index * itemSpacing / max) : 0f;
		if (scrollTime <= 0f)
		{
			ScrollPosition = target;
			return;
		}
		scrollFrom = scrollPos;
		scrollTo = target;
		scrollDuration = scrollTime;
		scrollElapsed = 0f;
		scrollEasing = easing;
		scrolling = true;
	}

	void Update()
	{
		if (!scrolling)
			return;
		scrollElapsed = Mathf.Min(scrollElapsed + Time.deltaTime, scrollDuration);
		scrollPos = EZAnimation.Ease(scrollEasing, scrollElapsed, scrollFrom, scrollTo - scrollFrom, scrollDuration);
		scrolling = scrollElapsed < scrollDuration;
		PositionItems();
	}
}
