/*
 * Builds parallel arrays for bundled sample songs at Start: each clip's resource name, a title and
 * an artist split from a matching "title;artist" string, and the clip length. A malformed pair, a
 * clip that will not load from Resources, or a missing ASHTEXT_ text asset empties the title,
 * artist and name arrays, so callers then see no sample songs. Durations stay private and are read
 * by index through GetSampleSongDuration, which only works after Start has run.
 */
using UnityEngine;

public class SampleSongs : MonoBehaviour {

    public AudioClip[] sampleSongs;
    /// <summary>
    /// Matched to sampleSongs by index, so it needs at least as many entries; "Song;Band" gives
    /// title Song and artist Band.
    /// </summary>
    public string[] titleSemicolonArtist;

    [HideInInspector]
    public string[] sampleSongTitles;
    [HideInInspector]
    public string[] sampleSongArtists;
    [HideInInspector]
    public string[] sampleSongResourcesName;
      

    private float[] sampleSongDurations;

    public float GetSampleSongDuration(int index) {
        return sampleSongDurations[index];
    }
      
    void Start() {
        sampleSongDurations = new float[sampleSongs.Length];
        sampleSongResourcesName = new string[sampleSongs.Length];
        sampleSongTitles = new string[sampleSongs.Length];
        sampleSongArtists = new string[sampleSongs.Length];

        for (int i = 0; i < sampleSongs.Length; i++) {
            sampleSongResourcesName[i] = sampleSongs[i].name;
            // A string with no semicolon or with two semicolons splits into 1 or 3 parts and
            // disables the whole set.
            string[] titleAndArtist = titleSemicolonArtist[i].Split(';');
            if (titleAndArtist.Length != 2) {
                Logger.LogError("Disabling Sample SONGS!!! TitleArtist Typo: " + titleSemicolonArtist[i]);
                Debug.LogError("Disabling Sample SONGS!!! TitleArtist Typo: " + titleSemicolonArtist[i]);
                DisableSampleSongs();
                break;
            }
            sampleSongTitles[i] = titleAndArtist[0];
            sampleSongArtists[i] = titleAndArtist[1];
            // The clip is loaded again by name, so it must also exist under Resources; its length
            // in seconds becomes the duration.
            AudioClip s = (AudioClip)Resources.Load(sampleSongResourcesName[i], typeof(AudioClip));
            if (s != null) {
                sampleSongDurations[i] = s.length;
            }
            else {
                DisableSampleSongs();
                break;
            }

            // Each song also needs a text asset named ASHTEXT_ plus its resource name, for example
            // ASHTEXT_Track1 for a clip named Track1.
            TextAsset ta = (TextAsset)Resources.Load("ASHTEXT_" + sampleSongResourcesName[i], typeof(TextAsset));
            if (ta == null) {
                Logger.LogError("Disabling Sample SONGS!!! Ashtext typo: " + sampleSongResourcesName[i]);
                Debug.LogError("Disabling Sample SONGS!!! Ashtext typo: " + sampleSongResourcesName[i]);
                Debug.Log(sampleSongTitles[i]);
                Debug.Log(sampleSongArtists[i]);
                DisableSampleSongs();
                break;
            }
        }
    }

    /// <summary>
    /// Only the three public arrays are emptied; sampleSongDurations keeps its full length and any
    /// values already written.
    /// </summary>
    void DisableSampleSongs() {
        Debug.LogError("sample songs not found, disabling them");
        sampleSongTitles = new string[0];
        sampleSongArtists = new string[0];
        sampleSongResourcesName = new string[0];
    }
}
