/*
 * Runs file saves and loads one at a time through a queue of coroutines. Each starts at the end of
 * a frame, and the next waits out a hundred-frame pause. Update reloads the settings file and
 * leaderboard data whenever Game's user counter differs from the last value seen. Settings arrive
 * through a load callback that saves them when the file is missing or empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

using UserProfile;

public class StorageManager : MonoBehaviour {
	public static StorageManager instance;
  public delegate void LoadCallback(byte[] data);
	public enum Content{ User, Shared };
	
	static LoadCallback mg;
	private List<IEnumerator> coroutineQ = new List<IEnumerator>();
	
	private int loadedUser = -1;

	void Start() {
		DontDestroyOnLoad(this);
	}

	
	IEnumerator saveInternals(Content content, string filename, byte[] data) {

		BinaryWriter w = new BinaryWriter(File.Open(filename, FileMode.Create));
		w.Write (data);
		w.Close();
		yield return false;
	}
	
	/// <summary>
	/// Drives the queue head by hand, with safeMoveNext logging its exceptions, then removes it. If
	/// more are queued, it waits 100 frames and runs itself inline for the next one. Only one
	/// runner exists, because queCoroutine starts it only when the queue grows from empty to one.
	/// </summary>
	IEnumerator launchCoroutineWithChaining() {
		IEnumerator cr = coroutineQ[0];
		yield return new WaitForEndOfFrame();
		yield return cr.Current;
		while(safeMoveNext(cr)) {
			yield return cr.Current;
		}
		coroutineQ.RemoveAt(0);
		if (coroutineQ.Count > 0) {
			for (int i = 0; i < 100; i++) {
				yield return new WaitForEndOfFrame();
			}
			IEnumerator ch = launchCoroutineWithChaining();
			yield return ch.Current;
			while(ch.MoveNext()) {
				yield return ch.Current;
			}
		}
		yield return false;
	}
	
	private bool safeMoveNext(IEnumerator cr) {
		try {
			return cr.MoveNext();
		} catch (System.Exception e) {
			Debug.LogException(e);
			return false;
		}
	}
	
	void queCoroutine(IEnumerator cr) {
		coroutineQ.Add(cr);
		if (coroutineQ.Count == 1) {
			StartCoroutine(launchCoroutineWithChaining());
		}
	}
	
	public void save(Content content, string filename, byte[] data) {
		queCoroutine(saveInternals(content, filename, data));
	}
	
	IEnumerator loadInternals(Content content, string filename, LoadCallback callback) {
		byte[] data = null;
		try {
			// A missing file leaves data null. Other IO errors escape MoveNext, where safeMoveNext
			// logs them and the callback is never invoked.
			int flen = (int)new FileInfo(filename).Length;
			BinaryReader w = new BinaryReader(File.Open(filename, FileMode.Open));
			data = new byte[flen];
			w.Read (data, 0, flen);
			w.Close();
		} catch( FileNotFoundException ) {
		}
		// An empty file is treated like a missing one.
		if (data != null && data.Length == 0) {
			data = null;
		}
		callback.Invoke(data);
		yield return false;
	}
	
	
	public void load(Content content, string filename, LoadCallback callback) {

		queCoroutine(loadInternals(content, filename, callback));
	}

	void loadSettings() {
		load(Content.User, "settings.bin", delegate(byte[] data) {
			if (data == null) {
				Game.Instance.settings.save();
			} else {
				Game.Instance.settings.unserialize(data);
			}
		});
	}


  public void Update()
  {
    // loadedUser starts at -1, so the first Update loads unless userChanges is -1 too.
    if (Game.Instance.userChanges != loadedUser)
    {
      loadedUser = Game.Instance.userChanges;
      loadSettings();
      LeaderboardData.instance.loadLocalStorage();
    }
  }

}
