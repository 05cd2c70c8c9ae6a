/// <summary>
/// A menu with two buttons, How to Play and Settings, labelled with nothing (which is empty) and
/// startSettings (which opens SettingsMenu).
/// </summary>
public class HelpOptions : Menu
{
	public HelpOptions ()
		{
		}
	
	public override void Start ()
	{
		base.Start ();
		Item[] stuff = {
			new ButtonItem("How to Play", "nothing"),
			new ButtonItem("Settings", "startSettings")
		};
		setContents(stuff);
	}
	
	public void nothing()
	{
	}

	public void startSettings()
	{
		startOtherMenu("SettingsMenu", 1);
	}
}
