/*
 * At Start, fills the UIScrollList on the same GameObject with 55 placeholder items titled
 * songtitle_0 to songtitle_54, each wired to the shared list-item click delegate. It can also
 * append one large item on request.
 */
using UnityEngine;

public class ScrollListFiller : MonoBehaviour
{
    public GameObject prefab_ListItem;
    public GameObject prefab_ListItemBig;

    
    private UIScrollList theList;
    
    
    void Start() {
        theList = gameObject.GetComponent<UIScrollList>();
        int numItems = 55;

        if (theList == null) {
            Debug.LogError("ScrollListFiller: scroller not found");
            return;
        }

        for (int i = 0; i < numItems; i ++) {
            IUIListObject obj = theList.CreateItem(prefab_ListItem);
            obj.Text = "songtitle_" + i;
            obj.AddValueChangedDelegate(UIGlobals.Instance.ListItemClickedDelegate);
        }
    }   
    
    public void AddBigItem() {
        // Relies on theList having been found in Start; PositionItems lays the list out again so
        // the new item gets a place.
        theList.CreateItem(prefab_ListItemBig, 2, "bigItem");
        theList.PositionItems();
    }
    
    void Update() {
        
    }   
    
}
