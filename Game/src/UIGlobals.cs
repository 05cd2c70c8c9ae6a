/*
 * A lazily created singleton holds the current SongSelector and passes back and list-click events
 * on to it. The forwarding methods use the selector without a null check, so one must be
 * registered before they are called.
 */
using UnityEngine;

public class UIGlobals {
	
	private static UIGlobals instance;
	
	SongSelector theSongSelector;
	
	public UIGlobals()
	{
		if (instance != null)
		{
			Debug.LogError("UIGlobals.cs DOH: tried to create a second singleton");
			return;
		}
		
		Reset();
		
		instance = this;
	}
	
	public static UIGlobals Instance
	{
		get {
			if (instance == null)
			{
				new UIGlobals();
			}
			
			return instance;
		}
    }
	
	void Reset()
	{
	}
	
	public void DeRegisterSongSelector()
	{
		theSongSelector = null;
	}
	
	public void RegisterSongSelector(SongSelector asongselector)
	{
		theSongSelector = asongselector;
	}
	
	public void BackOnSongSelector()
	{
		theSongSelector.OnBackSelected( true );
	}

	public void BackOnSongSelectorToTab(int tabNum)
	{
		theSongSelector.BackToHistoryTab( tabNum );
	}
		
	public void UpdateScrollList()
	{	
	}
	
	public void ListItemClickedDelegate(IUIObject obj)
    {
        // Only UIListButton clicks are passed on, together with the button's list index.
        if (obj is UIListButton)
        {
            theSongSelector.OnListItemSelected(((UIListButton)obj).Index);
        }
    }
}
