/*
 * Lets the user edit a username in an on-screen text field. The name is restored from PlayerPrefs
 * on Start, and when disabled it is saved and copied to Game.Instance.username.
 */
using UnityEngine;

public class Login : MonoBehaviour
{
	string stringToEdit = "username";

	void Start()
	{
		string defaultName = "username";
		stringToEdit = PlayerPrefs.GetString("asausername", defaultName);
	}

	void OnDisable()
	{
		PlayerPrefs.SetString("asausername", stringToEdit);
		PlayerPrefs.Save();
		Game.Instance.username = stringToEdit;
	}


	void OnGUI()
	{
		// Make a text field that modifies stringToEdit.
		stringToEdit = GUI.TextField(new Rect(10, 10, 200, 20), stringToEdit, 25);
		}

}
