/*
 * Gets a chosen song ready to play and offers prescan helpers that turn audio into per-step
 * loudness sums. A SongChanged message restarts the SongSelected coroutine. That coroutine
 * downloads a URL song to a cache file when needed, tries stored ash sums from AshBank, and
 * otherwise decodes with FastDecodeSong and saves the result, then fills the progress slider and
 * shows the launch button. Each decode step pulls one 512-point FFT from MediaPlayer's prescan and
 * sums the square roots of bins 1 to 511. The static busy flag and instance field are shared with
 * other code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SongLoader : MonoBehaviour {
    public GameObject launchButton;
    public UISlider decodeProgressSlider;
    public GUIText gtext;
  
    /// <summary>
    /// Last SongLoader to wake; a second one logs an error and takes its place.
    /// </summary>
    public static SongLoader instance;

    /// <summary>
    /// Written by the WebClient callbacks and read each frame by waitForDownload.
    /// </summary>
    float downloadProgress;
    volatile bool downloadDone;
    bool downloadFailed;


    // for debugging
    bool bFastDecodingSongForNewASH = false;

    void Awake() {
        busy = false;
        if (instance != null) {
            Debug.LogError("second instance of SongLoader created. Oops");
        }
        instance = this;
    }

    /// <summary>
    /// These listeners are removed again in OnDisable so a disabled loader gets no messages.
    /// </summary>
    void OnEnable() {
        Messenger<Song>.AddListener("SongChanged", OnSongChanged);
        Messenger.AddListener("GameplayStart", OnGameplayStart);
        Messenger.AddListener("SongEnded", OnSongEnded);
    }

    void Start() {
        if (gtext == null) {
            gtext = gameObject.GetComponentInChildren<GUIText>();
        }

        launchButton.SetActive(false);
        decodeProgressSlider.gameObject.SetActive(false);
    }

    void OnDisable() {
        Messenger<Song>.RemoveListener("SongChanged", OnSongChanged);
        Messenger.RemoveListener("GameplayStart", OnGameplayStart);
        Messenger.RemoveListener("SongEnded", OnSongEnded);
    }

    /// <summary>
    /// Set while SongSelected runs and cleared when it finishes or a download fails.
    /// </summary>
    public static bool busy = false;

    void OnGameplayStart() {
        launchButton.SetActive(false);
    }

    void OnSongEnded() {
        launchButton.SetActive(true);
    }

    void OnSongChanged(Song theSong) {
        gtext.text = theSong.Name + " - " + theSong.artist.Name;

        // Stopping by name cancels an earlier load and a nested decode that was started by name
        // before the new song begins.
        StopCoroutine("SongSelected");
        StopCoroutine("FastDecodeSong");
        StartCoroutine("SongSelected", theSong);
    }

    IEnumerator waitForDownload(System.Net.WebClient client) {
        // Loops until the client is idle and the completion callback has set downloadDone, copying
        // the latest progress to the slider each frame.
        while (client.IsBusy || !downloadDone) {
            decodeProgressSlider.Value = downloadProgress;
            yield return null;
        }
    }

    void onDownloadFinish(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
        // A cancelled or errored download counts as failed.
        downloadFailed = e.Cancelled || e.Error != null;
        downloadDone = true;
    }

    void onDownloadProgress(object sender, System.Net.DownloadProgressChangedEventArgs e) {
        // Maps percent onto the slider range, so 45 becomes 0.45.
        downloadProgress = e.ProgressPercentage / 100f;
    }

        
    IEnumerator SongSelected(Song theSong) {
        busy = true;
        decodeProgressSlider.enabled = true;
        launchButton.active = false;
        bool useASHfiles = true;

        //Download the song if it's url
        string path = theSong.getSpecialPath();
        if (path.StartsWith("http://") || path.StartsWith("https://")) {
            string cacheFilename = AshBank.Instance.GetCachePath(theSong, "songs");

            // An existing cache file is used as it is, with no download.
            if (!System.IO.File.Exists(cacheFilename)) {
                //Download the song and save it cache path
                decodeProgressSlider.gameObject.SetActive(true);
                System.Net.WebClient client = new System.Net.WebClient();
                client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(onDownloadFinish);
                client.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(onDownloadProgress);
                downloadDone = false;
                downloadFailed = false;
                client.DownloadFileAsync(new System.Uri(path), cacheFilename);

                yield return StartCoroutine(waitForDownload(client));

                decodeProgressSlider.gameObject.SetActive(false);
                if (downloadFailed) {
                    Debug.LogError("song download failed: " + path);
                    // The partial file is deleted so a later attempt does not take it for a
                    // finished cache entry.
                    if (System.IO.File.Exists(cacheFilename)) {
                        System.IO.File.Delete(cacheFilename);
                    }
                    busy = false;
                    yield break;
                }
            }
            // From here on the ash load and the decode work on the local cache file rather than
            // the URL.
            theSong.specialPath = cacheFilename;
        }


        //Load the ash data. Song is now local file.
        AshBank.Instance.SetAshSums(null);
        
        // The sums were cleared just before, so a non-null ashSums after this load means stored
        // sums were found.
        if (useASHfiles) {
            yield return StartCoroutine(AshBank.Instance.AttemptLoadAsh(theSong));
        }

        decodeProgressSlider.gameObject.SetActive(true);
        
        //Decode the ash data if we couldnt find it
        if (AshBank.Instance.ashSums != null) {
            Debug.Log("ash found");
        } else {
            Debug.Log("ash NOT found");
            // Started by name so OnSongChanged can stop it; it leaves its sums in AshBank, and
            // those are what get saved.
            yield return StartCoroutine("FastDecodeSong", theSong);

            if (useASHfiles) {
                yield return StartCoroutine(AshBank.Instance.SaveAsh(theSong, AshBank.Instance.ashSums));
            }
        }

        PlayerPrefs.SetString("Audiosurf2PreviousSong", theSong.Path);
        Game.Instance.playerCount = 1;

        float prescanProgress = 1f;
        // Shows 0.99 for one frame, then 1 once that frame has ended.
        decodeProgressSlider.Value = prescanProgress * 0.99f;
        yield return new WaitForEndOfFrame();

        decodeProgressSlider.Value = 1f;
        launchButton.SetActive(true);
        decodeProgressSlider.enabled = false;

        busy = false;
    }
 
    /// <summary>
    /// Cuts each FFT step into numBins equal bands and sums the square roots of their
    /// negative-clamped values, giving one list of per-step values per band. With numBins 4 each
    /// band is 128 wide: 1-127, 128-255, 256-383, 384-511, so index 0 is left out. With numBins 3
    /// the width is 170 and bins 510 and 511 fall outside every band.
    /// </summary>
    public List<List<float>> PrescanFrequencyBins(Song theSong, int numBins) {
        MediaPlayer.Instance.StartPrescan(theSong.getSpecialPath());

        float[] fft = MediaPlayer.Instance.fft;

        List<List<float>> theBins = new List<List<float>>();
            
        for (int j = 0; j < numBins; j++) {
            theBins.Add(new List<float>());
        }

        int numFreqbins = 512 / numBins;

        while (true) {
            int endOfSong = MediaPlayer.Instance.GetFFT512KISS();
            // A return value below 1 ends the scan.
            if (endOfSong < 1) break;

            int index1 = 1;
            int index2 = numFreqbins ;
            for (int j = 0; j < numBins; j++) {
                float sum = 0;
                for (int i = index1; i < index2; i++) {
                    sum += Mathf.Sqrt( Mathf.Max(0f, fft[i]));
                }
                theBins[j].Add(sum);

                index1 = index2;
                index2 += numFreqbins;

            }   
        }

        return theBins;
    }

    /// <summary>
    /// Returns stored sums when asked to and when they exist. Otherwise it decodes the whole song
    /// on this thread, publishes the sums to AshBank and, when ash files are on, writes them out.
    /// </summary>
    public float[] Prescan(Song theSong,bool useAshFiles = false) {
        if (useAshFiles) {
            AshBank.Instance.ReadAshFile(theSong, false);
            if (AshBank.Instance.ashSums != null) {
                return AshBank.Instance.ashSums;
            }
        }
        
        float[] anotherCopyOfSums = FastDecodeSongSynchronous(theSong);
        //set the global one in Bank
        AshBank.Instance.SetAshSums(anotherCopyOfSums);
        if (useAshFiles) {
            AshBank.Instance.WriteAshFile(theSong);
        }
        return anotherCopyOfSums;
    }

    float[] FastDecodeSongSynchronous(Song theSong) {
        MediaPlayer.Instance.StartPrescan(theSong.getSpecialPath());
        List<float> sums = new List<float>();
        float[]fft = MediaPlayer.Instance.fft;
        while (true) {
            float sum = FastDecodeStep(fft);
            if (sum < 0f) break;
            sums.Add(sum);
        }
        return sums.ToArray();
    }

    /// <summary>
    /// Moves the prescan on by one FFT step and returns the summed square roots of bins 1 to 511,
    /// with negative values clamped to 0. It returns -1 once the song is over, which callers use as
    /// their stop signal.
    /// </summary>
    float FastDecodeStep( float [] fft) {
        int endOfSong = MediaPlayer.Instance.GetFFT512KISS();
        if (endOfSong < 1) {
            return -1f;
        }
        float sum = 0;
        for (int i = 1; i < 512; i++) {
            sum += Mathf.Sqrt(Mathf.Max(0f, fft[i]));
        }
        return Mathf.Max(0f, sum);
    }

    IEnumerator FastDecodeSong(Song theSong) {
        bFastDecodingSongForNewASH = true;
        MediaPlayer.Instance.StartPrescan(theSong.getSpecialPath());
        List<float> sums = new List<float>();
        float[] fft = MediaPlayer.Instance.fft;

        float loopCounter = 0;
        // Expected step count for the progress bar: duration times MediaPlayer.Rate over 1024, so
        // 180 s at a rate of 44100 gives about 7752.
        float totalLoops = theSong.DurationSeconds* MediaPlayer.Rate / 1024f;
        bool isLooping = true;

        int stutteredYieldCounter = 0;
        while(isLooping) {
            float sum = FastDecodeStep(fft);
            if (sum < 0f) {
                isLooping = false;
                break;
            }
            sums.Add(sum);

            loopCounter ++;
            decodeProgressSlider.Value = loopCounter / totalLoops;

            // The post-increment check passes when the counter was 501, so the coroutine yields
            // once every 502 steps and the frame stays responsive.
            if (stutteredYieldCounter++ > 500) {
                stutteredYieldCounter = 0;
                yield return new WaitForEndOfFrame();
            }
        }

        bFastDecodingSongForNewASH = false;
        // The sums are published only when the decode reaches the end; a stopped coroutine leaves
        // ashSums as it was.
        AshBank.Instance.SetAshSums(sums.ToArray());
    }
}
