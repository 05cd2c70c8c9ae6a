// Stand-in for the EZGUI widget kit's IUIListObject: an item of a UIScrollList.
using UnityEngine;

public interface IUIListObject : IUIObject
{
	Transform transform { get; }
	int Index { get; set; }
	int Index2 { get; set; }
	string Text { get; set; }
}
