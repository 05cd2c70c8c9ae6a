using System;
using UnityEngine;

/// <summary>
/// The current song and its playback: set by the song browser, played through an AudioSource from
/// "GameplayStart" with the playhead (SongSync) following it, broadcasting "SongEnded" at its end.
/// </summary>
public class Music : MonoBehaviour
{
	public static bool isCurrentSongFromXboxHDD = false;
	public string gameLibraryPath;

	static Music instance;
	Song currentSong;
	Song clipSong;
	AudioSource source;
	float[] samples;
	bool playing;
	bool paused;
	float volume = 1f;
	float[] liveFFT = new float[512];
	float[] fft16 = new float[16];
	float[] window = new float[1024];
	int fftFrame = -1;

	/// <summary>
	/// Made on first use as a persistent object "Music" when no scene holds one.
	/// </summary>
	public static Music Instance
	{
		get {
			if (instance == null)
			{
				GameObject go = new GameObject("Music");
				DontDestroyOnLoad(go);
				go.AddComponent<Music>();
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
		gameLibraryPath = Application.persistentDataPath + "/Music";
		source = GetComponent<AudioSource>();
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
	}

	void OnEnable()
	{
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
	}

	public void SetCurrentSong(Song song)
	{
		currentSong = song;
		Messenger<Song>.Broadcast("SongChanged", song);
	}

	public Song GetCurrentSong()
	{
		return currentSong;
	}

	public void SetCurrentSongDuration(float seconds)
	{
		currentSong.DurationSeconds = seconds;
		currentSong.durationMilliseconds = (uint)(seconds * 1000f);
	}

	public void SetCurrentSongSumsPerSecond(float sumsPerSecond)
	{
		currentSong.sumsPerSecond = sumsPerSecond;
	}

	/// <summary>
	/// The length the decoder reads from the file; 0 (with an error in the log) when it is missing
	/// or not audio, specialDuration for a streamed song not yet downloaded.
	/// </summary>
	public float GetDuration(Song song)
	{
		string path = song.getSpecialPath();
		if (path.StartsWith("http"))
		{
			return song.specialDuration;
		}
		using (MediaPlayer.Source s = MediaPlayer.Source.Open(path))
		{
			return s == null ? 0f : (float)s.seconds;
		}
	}

	/// <summary>
	/// Title, artist and length from the file's tags; the file name when there is no title.
	/// </summary>
	public Song GetSongWithMetaData(string path)
	{
		Song song = new Song(path);
		try
		{
			using (TagLib.File f = TagLib.File.Create(path))
			{
				if (!string.IsNullOrEmpty(f.Tag.Title)) song.Name = f.Tag.Title;
				// A WAV's artist (RIFF INFO IART) is read as the album artist.
				string artist = string.IsNullOrEmpty(f.Tag.FirstPerformer) ? f.Tag.FirstAlbumArtist : f.Tag.FirstPerformer;
				if (!string.IsNullOrEmpty(artist)) song.artist.Name = artist;
				song.DurationSeconds = (float)f.Properties.Duration.TotalSeconds;
				song.durationMilliseconds = (uint)(song.DurationSeconds * 1000f);
			}
		}
		catch (Exception e)
		{
			Debug.Log("Music: no tags read from " + path + ": " + e.Message);
		}
		return song;
	}

	void OnGameplayStart()
	{
		if (currentSong == null)
		{
			return;
		}
		if (clipSong != currentSong || source.clip == null)
		{
			MediaPlayer.Source s = MediaPlayer.Source.Open(currentSong.getSpecialPath());
			if (s == null)
			{
				return;
			}
			float[] all = new float[(int)(s.seconds * MediaPlayer.Rate) + 1024];
			float[] buf = new float[65536];
			int count = 0;
			for (int n; (n = s.ReadMono(buf)) > 0; count += n)
			{
				if (count + n > all.Length) Array.Resize(ref all, (count + n) * 2);
				Array.Copy(buf, 0, all, count, n);
			}
			s.Dispose();
			Array.Resize(ref all, count);
			samples = all;
			source.clip = AudioClip.Create(currentSong.Name, Math.Max(1, count), 1, MediaPlayer.Rate, false, false);
			source.clip.SetData(samples, 0);
			clipSong = currentSong;
		}
		source.volume = volume * Game.Instance.settings.musicVolume;
		source.Stop();
		source.Play();
		playing = true;
		paused = false;
	}

	void Update()
	{
		if (playing && !paused && !source.isPlaying)
		{
			playing = false;
			Messenger.Broadcast("SongEnded");
		}
		else if (playing)
		{
			SongSync.Update(source.time);
		}
	}

	/// <summary>
	/// Freezes play and the song clock; false resumes from the same sample.
	/// </summary>
	public void Pause(bool pause)
	{
		if (!playing || pause == paused)
		{
			return;
		}
		paused = pause;
		if (pause)
		{
			source.Pause();
		}
		else
		{
			source.Play();
		}
	}

	public void Stop()
	{
		source.Stop();
		playing = false;
		paused = false;
	}

	/// <summary>
	/// A fraction of the music volume of the settings.
	/// </summary>
	public void SetVolume(float v)
	{
		volume = v;
		source.volume = v * Game.Instance.settings.musicVolume;
	}

	/// <summary>
	/// Power spectrum of the 1024 samples from the play position, computed once a frame; silence
	/// when nothing plays.
	/// </summary>
	public float[] GetLiveUnalignedFFT512()
	{
		if (fftFrame != Time.frameCount)
		{
			fftFrame = Time.frameCount;
			int at = playing ? (int)(source.time * MediaPlayer.Rate) : -1;
			for (int i = 0; i < window.Length; i++)
			{
				window[i] = at >= 0 && at + i < samples.Length ? samples[at + i] : 0f;
			}
			MediaPlayer.PowerSpectrum(window, liveFFT);
			for (int b = 0; b < 16; b++)
			{
				fft16[b] = 0f;
				for (int k = 0; k < 32; k++) fft16[b] += liveFFT[b * 32 + k];
			}
		}
		return liveFFT;
	}

	/// <summary>
	/// The live spectrum in 16 bands of 32 bins each.
	/// </summary>
	public float[] GetFFT16()
	{
		GetLiveUnalignedFFT512();
		return fft16;
	}
}
