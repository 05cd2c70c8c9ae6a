using UnityEngine;

/// <summary>
/// The leaderboard as this machine holds it: rides are filed into the local score store
/// (LeaderboardData.instance.data, saved as scores.bin), which keeps the best score per song key
/// and universe.
/// </summary>
public class LeaderboardContents : MonoBehaviour
{
	public static LeaderboardContents instance;

	void Start()
	{
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Called every frame; the board is ready once the local store exists.
	/// </summary>
	public bool leaderboardRun(int player)
	{
		return LeaderboardData.instance != null && LeaderboardData.instance.data != null;
	}

	/// <summary>
	/// Files a ride under namekey and universe; returns true when it became the stored best.
	/// </summary>
	public bool leaderboardSet(string username, string title, string artist, string namekey, int universe, int score, int characterId, int duration, int density, byte[] shape)
	{
		Data store = LeaderboardData.instance.data;
		Data.Item before;
		bool had = store.data.TryGetValue(namekey + universe, out before);
		store.mergeScore(namekey, universe, duration, score, characterId, density, 0);
		Data.Item after;
		return store.data.TryGetValue(namekey + universe, out after) && (!had || after.score != before.score);
	}

	/// <summary>
	/// Number of entries the board holds for the song in that universe (the local store keeps one,
	/// the best).
	/// </summary>
	public int leaderboardGet(string title, string artist, string namekey, int universe, int duration, int rating)
	{
		return LeaderboardData.instance.data.data.ContainsKey(namekey + universe) ? 1 : 0;
	}

	/// <summary>
	/// The current song's place in the local store, or -1 when nothing is stored for it yet.
	/// </summary>
	public int GetSongID()
	{
		int id = 0;
		foreach (Data.Item item in LeaderboardData.instance.data.data.Values)
		{
			if (item.songName == LeaderboardData.instance.currentSongKey)
			{
				return id;
			}
			id++;
		}
		return -1;
	}
}
