using UnityEngine;

/// <summary>
/// The player's name as entered on the menus; the game's current name while none was entered.
/// </summary>
public class SongBrowser_NameCaptureField : MonoBehaviour
{
	public string playerName = "";

	public string GetPlayerName()
	{
		return string.IsNullOrEmpty(playerName) ? Game.Instance.username : playerName;
	}
}
