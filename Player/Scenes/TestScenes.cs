// The start's builders of the scenes only --scene reaches: the stick-driven main menu and the socket test clients.
using UnityEngine;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		// The rows of MainMenu (Fire1 on Jump or Puzzle goes on to CharacterSelector).
		static void MainMenu()
		{
			Camera();
			var pivot = Go("Pivot");
			Obj<MainMenu>("MainMenu", pivot, m =>
			{
				m.songListText = Obj<TextMesh>("Rows", pivot);
				m.rowHighlighter = Go("RowHighlighter", pivot).transform;
				m.playerNameEntry = Obj<SongBrowser_NameCaptureField>("PlayerName", pivot);
			});
		}

		// Two channel clients, a load tester making copies of its client prefab, and the plain tcp client.
		static void SocketTest()
		{
			Camera();
			Obj<SocketUser>("SocketUser1");
			Obj<SocketUser>("SocketUser2");
			Obj<SocketLoadTester>("SocketLoadTester", null, t => t.client = Prefab("SocketClient"));
			Obj<tcpUser>("tcpUser");
		}
	}
}
