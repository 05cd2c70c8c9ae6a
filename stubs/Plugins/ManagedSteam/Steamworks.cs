// Stand-in for the Steam client wrapper's engine component (Steamworks): starts the client on first use and pumps its callbacks every frame.
using ManagedSteam;
using UnityEngine;

public class Steamworks : MonoBehaviour
{
	static Steam steam;
	static Steamworks pump;

	// The client, with its pump on an object kept across scene loads; a new run of the engine (the pump gone) starts a new client.
	public static Steam SteamInterface
	{
		get
		{
			if (pump == null)
			{
				GameObject go = new GameObject("Steamworks");
				DontDestroyOnLoad(go);
				pump = go.AddComponent<Steamworks>();
				steam = new Steam();
			}
			return steam;
		}
	}

	void Update()
	{
		if (this == pump)
		{
			steam.RunCallbacks();
		}
	}
}
