/*
 * On the GameplayStart message, fills this object's SpriteText with the current song's name and
 * its artist's name on a second line, skipping if either is missing.
 */
using UnityEngine;

public class PutSongNameInText : MonoBehaviour {
	
	void OnGameplayStart () {
		SpriteText spriteText = gameObject.GetComponent<SpriteText>();
		if (spriteText != null) {
			Song song = Music.Instance.GetCurrentSong();
			if (song != null) {
				spriteText.text = song.Name + "\n" + song.artist.Name;
			}
		}
	}

	void OnEnable() {
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}

	void OnDisable() {
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
	}
}
