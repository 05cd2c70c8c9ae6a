using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The gameplay scene's own manager: knows the scene's vehicle and its prototype objects (templates
/// that mods clone by name; each holds its visual object as child 0), and starts the ride once every
/// object of the scene has run its Start.
/// </summary>
public class SceneManager : MonoBehaviour
{
	public static SceneManager instance = null;

	public class Prototype
	{
		public GameObject go;
	}

	public GameObject vehicle;
	public List<GameObject> prototypeObjects = new List<GameObject>();
	public Dictionary<string, Prototype> prototypes = new Dictionary<string, Prototype>();

	/// <summary>
	/// Set by the code editor: true when the skin code runs because the highway was just built.
	/// </summary>
	public bool isFirstRun = true;

	void Awake()
	{
		instance = this;
		// The flags belong to the previous ride until this scene's ride is launched.
		Game.Instance.gameplayStarted = false;
		Game.Instance.highwayBuilt = false;
		foreach (GameObject go in prototypeObjects)
		{
			go.SetActive(false);
			prototypes[go.name] = new Prototype { go = go };
		}
	}

	// The scene holds this manager last, so every other Start has run (and every listener of the build is in)
	// and the track exists before the first Update.
	void Start()
	{
		Game.Instance.LaunchGame(true);
	}

	public void DestroyGameObject(GameObject go)
	{
		Destroy(go);
	}

	// Leaving the scene before the ride's end (the pause's "To Title" or "Restart", the tutorial's rewind) ends the
	// running game, so the mode's Lua Update stops and the next ride starts from a stopped game.
	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
		Game.Instance.gameIsRunning = false;
	}
}
