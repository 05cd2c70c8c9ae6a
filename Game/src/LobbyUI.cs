/// <summary>
/// Lobby screen state: whether the player is in the multiplayer lobby.
/// </summary>
public static class LobbyUI
{
	public static bool inLobby;
}
