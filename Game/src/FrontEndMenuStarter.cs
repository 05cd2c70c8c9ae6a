/// <summary>
/// On start, opens the HelpOptionsMenu menu; activating it loads TitleScreen.
/// </summary>
public class FrontEndMenuStarter : Menu
{
    public override void Start()
    {
        startOtherMenu("HelpOptionsMenu", -1);
    }

    public override void activate()
    {
        UnityEngine.Application.LoadLevel("TitleScreen");
    }
}
