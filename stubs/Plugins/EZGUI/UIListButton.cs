// Stand-in for the EZGUI widget kit's UIListButton: a UIButton that is an item of a UIScrollList.
public class UIListButton : UIButton, IUIListObject
{
	public int Index { get; set; }
	public int Index2 { get; set; }
}
